namespace Syncfusion.Themes.Material3Light.WPF
{
    /// <summary>
    /// Specifies the look and feel of the application.
    /// </summary>
    public enum Material3Palette
    {
        /// <summary>
        /// To consume the default color palette of this theme.
        /// </summary>
        Default = 0,

        /// <summary>
        /// To consume the English Red color palette of this theme.
        /// </summary>
        EnglishRed = 1,

        /// <summary>
        /// To consume the Jungle Green color palette of this theme.
        /// </summary>
        JungleGreen = 2,

        /// <summary>
        /// To consume the Dark Yellow color palette of this theme.
        /// </summary>
        DarkYellow = 3,

        /// <summary>
        /// To consume the Slate Blue color palette of this theme.
        /// </summary>
        SlateBlue = 4,

        /// <summary>
        /// To consume the Old Lavender color palette of this theme.
        /// </summary>
        OldLavender = 5
    }
}
