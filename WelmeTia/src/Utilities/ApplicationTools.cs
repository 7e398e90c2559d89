/*
 * Holds fixed names and folder paths for the application, both per user and machine-wide, plus
 * display text, contact addresses, companion app names and port name parts. The path properties
 * are static auto-property initializers. They are computed once, in declaration order, when the
 * class is first touched, from folder roots returned by SystemTools and the company/app relative
 * path.
 */
using System.IO;

namespace WelmeTia.Utilities
{
    public static class ApplicationTools
    {
        public const string CompanyNameForDataFilePath_EvteRia = "Syrelor Instruments";
        public const string EvteRiaAppNameForDataFilePath = "EvteRia";

        //it can be used to name path strings for the local files. Keywords "Temp" and "Logs" can not be changed.
        private const string EvteRiaLogRelativePath = "Logs";
        private const string EvteRiaTempRelativePath = "Temp";

        //work path
        public static string EvteRiaDataSaveRelativePath { get; } = Path.Combine(CompanyNameForDataFilePath_EvteRia, EvteRiaAppNameForDataFilePath);
        public static string EvteRiaAppDataPathForCurrentUser { get; } = Path.Combine(SystemTools.GetPathOfRoamingAppData(), EvteRiaDataSaveRelativePath);
        public static string EvteRiaMyDocumentDataPathForCurrentUser { get; } = Path.Combine(SystemTools.GetPathOfMyDocuments(), EvteRiaDataSaveRelativePath);
        /// <summary>
        /// Log and temp folders sit under the Documents-based data path, not the roaming AppData
        /// one; e.g. the log path is &lt;Documents root&gt;/&lt;company name&gt;/EvteRia/Logs.
        /// </summary>
        public static string EvteRiaLogFullPath { get; } = Path.Combine(EvteRiaMyDocumentDataPathForCurrentUser, EvteRiaLogRelativePath);
        public static string EvteRiaTempFullPath { get; } = Path.Combine(EvteRiaMyDocumentDataPathForCurrentUser, EvteRiaTempRelativePath);
        public static string EvteRiaPathInProgramDataForAllUsers { get; } = Path.Combine(SystemTools.GetPathOfProgramData(), EvteRiaDataSaveRelativePath);

        /// <summary>
        /// All three company-name properties return the same constant, so editing it also changes
        /// every path built from it above.
        /// </summary>
        public static string CompanyName => CompanyNameForDataFilePath_EvteRia;
        public static string CompanyNameForFilePath => CompanyNameForDataFilePath_EvteRia;
        public static string CompanyNameForRegistry => CompanyNameForDataFilePath_EvteRia;

        //just for display
        public static string CopyrightInformation { get; } = "© Syrelor ® Instruments Corporation, Inc. All Rights Reserved.";
        
        public static string SyrelorSupportEmail { get; } = "support@vendor.example";
        /// <summary>
        /// These name strings are stored percent-encoded, with %20 in place of each space.
        /// </summary>
        public static string SyrelorSupportEmailName { get; } = "EvteRia%20Technical%20Support";
        public static string SyrelorSoftwareRegisterEmail { get; } = "software-register@vendor.example";
        public static string SyrelorSoftwareRegisterEmailName { get; } = "Software%20Register%20Syrelor";

        public static string SyrelorInstrumentTesterAppName { get; } = "Syrelor Instrument Tester";
        public static string SyrelorHgLoggerPlusAppName { get; } = "Hg Logger Plus";
        public static string Syrelor2537EvaluationAppName { get; } = "2537 Evaluation";
        public static string SyrelorModbusTCPTesterAppName { get; } = "Modbus TCP Tester";

        public static string SyrelorInstrumentPortPrefix { get; } = "Syrelor";
        public static string SyrelorInstrumentMainPortSuffix { get; } = "Main Port";
        public static string SyrelorInstrumentDebugSufffix { get; } = "Debug Port";

        public static string EvteRiaAppNameForDisplay { get; } = "EvteRia";
        public static string EvteRiaAppNameForRegistry { get; } = EvteRiaAppNameForDataFilePath;
    }
}
