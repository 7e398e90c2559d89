/*
 * Holds shared UI values: the string names of the WPF Visibility states, fixed size limits,
 * culture codes, caution-text brushes for each theme, and palette lookups that forward to
 * UIColorTools.
 */
using System.Windows.Media;
using WelmeTia.Utilities;
using EvteRia.Utilities;

namespace EvteRia
{
    public static class UIConstants
    {
        #region Visibility
        /// <summary>
        /// Spelled like the System.Windows.Visibility members, so they can be parsed or bound as
        /// those values.
        /// </summary>
        public static string VisibilityHidden => "Hidden";
        public static string VisibilityVisible => "Visible";
        public static string VisibilityCollapsed => "Collapsed";
        #endregion
        public static int MaxWidth { get; } = 1000000;
        public static int MaxHeight { get; } = 1000000;

        /// <summary>
        /// English is the culture the program starts in (AppTools.FirstTimeCulture).
        /// </summary>
        public static string CultureCode_English => AppTools.FirstTimeCulture;
        public static string CultureCode_Chinese => "zh-CN";
        
        /// <summary>
        /// Caution text is blue on the light theme and yellow on the dark one.
        /// </summary>
        public static SolidColorBrush LightThemeCautionTextColor => Brushes.Blue;
        public static SolidColorBrush DarkThemeCautionTextColor => Brushes.Yellow;

        /// <summary>
        /// Both lookups pass the zero-based index straight to UIColorTools, which decides the
        /// palette and the valid range.
        /// </summary>
        public static SolidColorBrush GetLightColorBrush(int zeroBasedIndex) => UIColorTools.GetLightColorBrush(zeroBasedIndex);
        public static SolidColorBrush GetDarkColorBrush(int zeroBasedIndex) => UIColorTools.GetDarkColorBrush(zeroBasedIndex);
    }
}
