/*
 * Supplies light- and dark-theme background color strings; the row modification colors reuse the
 * peak area colors, so changing one changes both.
 */
namespace EvteRia.UIConverters
{
    public abstract class BaseConverter
    {
        public static string Std_PeakArea_BackColorForLightTheme { get => System.Drawing.Color.Ivory.Name; }
        public static string Std_PeakArea_BackColorForDarkTheme { get => "#FF484848"; }

        public static string Row_ModificationStatus_BackColorForLightTheme { get => Std_PeakArea_BackColorForLightTheme; }
        public static string Row_ModificationStatus_BackColorForDarkTheme { get => Std_PeakArea_BackColorForDarkTheme; }
    }
}
