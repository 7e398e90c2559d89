using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class GlobalizationTools
    {
        public const string DefaultCultureName = "en-US";

        /// <summary>
        /// Only the default culture is listed; the read-only view wraps this list, so it changes if
        /// the list does.
        /// </summary>
        private static readonly List<string> listOfLocalizableCultureNames;

        public static ReadOnlyCollection<string> LocalizableCultureNames { get; }

        private const string ResourcesStringsFileName_Suffix = "_ResStrings";

        /// <summary>
        /// Function to retrieve ResourcesStrings FileName
        /// </summary>
        /// <param name="cultureName"></param>
        /// <returns>*.resx FileName</returns>
        public static string GetResourcesStringsFileName(string cultureName)
        {
            // For example "en-US" gives "en-US_ResStrings".
            return cultureName + ResourcesStringsFileName_Suffix;
        }

        /// <summary>
        /// Windows API Call
        /// </summary>
        /// <returns>one (1) integer value retrieved from Windows API</returns>
        [DllImport("kernel32.dll")]
        private static extern int GetSystemDefaultLCID();

        /// <summary>
        /// Function to retrieve P.C. OS Form.Culture Info
        /// </summary>
        /// <returns>en-US: returned (1033) Japan: returned(1041)</returns>
        public static CultureInfo GetSystemDefaultCulture()
        {
            // The LCID is the system default, not the current user or thread culture, for example
            // 1033 for en-US.
            return new CultureInfo(GlobalizationTools.GetSystemDefaultLCID());
        }


        static GlobalizationTools()
        {
            listOfLocalizableCultureNames = [DefaultCultureName];

            LocalizableCultureNames = new ReadOnlyCollection<string>(listOfLocalizableCultureNames);
        }
    }
}
