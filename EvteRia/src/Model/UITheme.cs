/*
 * Simple settings objects describing a selectable UI language and a UI theme.
 */
using System.Windows;
using Syncfusion.SfSkinManager;

namespace EvteRia.Model
{
    public class UILanguage
    {
        public string LanguageFriendlyName { get; set; } = string.Empty;
        public string CultureName { get; set; } = string.Empty;
        public int FontSizeInPt { get; set; }
    }

    public class UITheme
    {
        public string FriendlyName { get; set; } = string.Empty;
        public string ThemeName { get; set; } = string.Empty;

        /// <summary>
        /// A theme counts as light unless the flag is cleared explicitly.
        /// </summary>
        public bool IsLightTheme { get; set; } = true;
    }
}
