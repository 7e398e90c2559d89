namespace Syncfusion.Themes.Material3Dark.WPF
{
    /// <summary>
    /// Material3 Dark colors.
    /// </summary>
    public enum Material3Palette
    {
        /// <summary>
        /// Default
        /// </summary>
        Default,

        /// <summary>
        /// EnglishRed
        /// </summary>
        EnglishRed,

        /// <summary>
        /// JungleGreen
        /// </summary>
        JungleGreen,

        /// <summary>
        /// DarkYellow
        /// </summary>
        DarkYellow,

        /// <summary>
        /// SlateBlue
        /// </summary>
        SlateBlue,

        /// <summary>
        /// OldLavender
        /// </summary>
        OldLavender,
    }
}
