namespace EvteRia.Utilities
{
    /// <summary>
    /// Theme names the skin manager takes; each is the middle part of its theme assembly's name
    /// (Syncfusion.Themes.{name}.WPF).
    /// </summary>
    public static class WelmeTiaUIConstants
    {
        public static string SyncfusionTheme_Office2019Black => "Office2019Black";
        public static string SyncfusionTheme_Office2019Colorful => "Office2019Colorful";
        public static string SyncfusionTheme_Office2019White => "Office2019White";
        public static string SyncfusionTheme_Office2019WhiteBlue => "Office2019WhiteBlue";
        public static string SyncfusionTheme_Office2019WhiteBlack => "Office2019WhiteBlack";
    }
}
