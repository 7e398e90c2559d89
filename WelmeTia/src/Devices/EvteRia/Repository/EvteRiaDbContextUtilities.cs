/*
 * Constant folder names, file extensions, file names and a name-length limit for worksheet and
 * configuration storage, each returned by an expression-bodied property.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeTia.Devices.EvteRia.Repository
{
    public static class EvteRiaDbContextUtilities
    {
        public static string RelativePathOfTemporary => "Temp";
        public static string RelativePathOfWorksheets => "Data";

        public static string RelativePathOfConfigurations => "Configurations";
        public static string RelativePathOfUserExperience => "UserExperience";

        public static string ExtensionOfWorksheet => "ws";
        public static string ExtensionOfWorksheetToExport => "worksheet";
        public static string ExtensionOfConfiguration => "cfg";
        public static string ExtensionOfConfigurationToExport => "method";

        public static string FilenameOfAutoComplete => "Autocomplete.data";
        public static string FilenameOSamplePatterns => "SamplePatterns.data";
        public static string FilenameOfReportingUnit => "ReportingUnit.data";

        public static string SuffixOfLiteDBLogFile => "-log";
        /// <summary>
        /// Combines to "-log.ws", the log suffix followed by the worksheet extension.
        /// </summary>
        public static string EndOfDatabaseLogFile => SuffixOfLiteDBLogFile + "." + ExtensionOfWorksheet;


        /// <summary>
        /// Length limit of 200 for worksheet names.
        /// </summary>
        public static int MaxLengthOfWorksheetName => 200;
    }
}
