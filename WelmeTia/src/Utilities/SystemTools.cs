/*
 * Gives the rest of the program its name, version, folders, log time stamps and stored settings.
 * The integer and boolean registry helpers store their values as text through the string read and
 * write, so the read side parses exactly what the write side produced. Every read and write of the
 * registry catches its own exceptions and reports failure through its return value. All time
 * stamps are formatted with the invariant culture, so log files and file names look the same
 * whatever the user's locale is.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace WelmeTia.Utilities
{
    /// <summary>
    /// Operating-system helpers: paths, the program's name and version, time stamps for logs and
    /// files, the single-copy mutex, the registry under HKEY_CURRENT_USER, and keeping the system awake.
    /// </summary>
    public static class SystemTools
    {
        #region Program
        /// <summary>
        /// Assembly.GetEntryAssembly can return null, for example when the program is hosted by
        /// unmanaged code; the assembly holding this class is then used instead.
        /// </summary>
        private static Assembly ProgramAssembly => Assembly.GetEntryAssembly() ?? typeof(SystemTools).Assembly;

        public static string GetAppName() => ProgramAssembly.GetName().Name ?? string.Empty;

        public static Version CurrentVersion => ProgramAssembly.GetName().Version ?? new Version(0, 0);

        /// <summary>
        /// Path.GetFileName keeps only the last part of the path, so only "App.exe" is returned for
        /// a full path to it; when the process path is unknown, the assembly name is used.
        /// </summary>
        public static string GetAppExecutableName() => Path.GetFileName(Environment.ProcessPath ?? GetAppName());

        /// <summary>The folder the program runs from.</summary>
        public static string GetAppExecutablePath() => AppContext.BaseDirectory;

        public static string GetComputerName() => Environment.MachineName;

        /// <summary>
        /// For example "EvteRia v1.2.3", or "EvteRia v1.2.3.4" with the full version.
        /// </summary>
        public static string GenerateMainFormTitleBase(string appName, bool isShowingFullVersion)
            => $"{appName} v{CurrentVersion.ToString(isShowingFullVersion ? 4 : 3)}";

        /// <summary>
        /// Keeping the mutex in a static field keeps it reachable, so it stays held for the life of
        /// the process.
        /// </summary>
        private static Mutex? _singleCopyMutex;

        /// <summary>
        /// Takes the named mutex that every copy of the program shares; a second copy finds it taken
        /// and ends itself.
        /// </summary>
        public static void CreateMutexWrapper(string mutexName)
        {
            // With initiallyOwned set, only the first copy owns the mutex; isCreatedNew comes back
            // false when a mutex of that name already exists.
            _singleCopyMutex = new Mutex(true, mutexName, out bool isCreatedNew);
            if (!isCreatedNew)
            {
                Environment.Exit(0);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>Keeps the system from sleeping while the program runs.</summary>
        public static void PreventSleep()
        {
            // ES_CONTINUOUS keeps the request in force until the next call, instead of only
            // resetting the idle timer once.
            const uint ES_CONTINUOUS = 0x80000000, ES_SYSTEM_REQUIRED = 0x00000001;
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }

        public static void OpenFolderInExplorer(string? folderPath)
        {
            if (!string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
            {
                // Quoting the path keeps a folder name with spaces as a single argument.
                Process.Start(new ProcessStartInfo("explorer.exe", $"\"{folderPath}\"") { UseShellExecute = true });
            }
        }

        public static long GetEnvironmentTickCount64() => Environment.TickCount64;

        /// <summary>
        /// Times out only when strictly more than the timeout has passed: with a previous count of
        /// 1000 and a timeout of 3000, a count of 4000 gives false and 4001 gives true.
        /// </summary>
        public static bool IsEnvironmentTickCountTimeout(long previousTickCount, long timeoutInMilliseconds)
            => Environment.TickCount64 - previousTickCount > timeoutInMilliseconds;
        #endregion

        #region Paths
        public static string GetPathOfMyDocuments() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// Trimming a trailing separator first lets GetFileName return the last folder name instead
        /// of an empty string.
        /// </summary>
        public static string GetFriendlyNameOfMyDocuments() => Path.GetFileName(GetPathOfMyDocuments().TrimEnd(Path.DirectorySeparatorChar));

        public static string GetPathOfRoamingAppData() => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public static string GetPathOfProgramData() => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>Creates the folder if it is missing; false with the reason when that fails.</summary>
        public static bool CreateFolder(string folderPath, out string errorInfo)
        {
            errorInfo = string.Empty;
            try
            {
                // Returns true when the folder already exists, because CreateDirectory does
                // nothing then.
                Directory.CreateDirectory(folderPath);
                return true;
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
                return false;
            }
        }

        public static string ReplaceInvalidCharsForPathAndFilename(string name, char replacement)
        {
            // The file-name set includes the directory separators, so slashes are replaced too.
            // The result is one name, not a path; on Windows, "a/b:c" with '_' becomes "a_b_c".
            var invalidChars = Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).ToHashSet();
            return new string(name.Select(c => invalidChars.Contains(c) ? replacement : c).ToArray());
        }
        #endregion

        #region Time stamps
        public static string LogDate_DT(DateTimeOffset dateTime) => dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        public static string LogDate_DTS(DateTimeOffset dateTime) => LogDate_DT(dateTime);

        /// <summary>
        /// "zzz" appends the offset from UTC, such as "+02:00".
        /// </summary>
        public static string LogDateTimeDTS(DateTimeOffset dateTime, bool isWithTimeZone)
            => dateTime.ToString(isWithTimeZone ? "yyyy-MM-dd HH:mm:ss zzz" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        public static string LogDateTimeMillisecond_DTS(DateTimeOffset dateTime) => dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        public static string LogNowDateTimeMillisecond_DTS() => LogDateTimeMillisecond_DTS(DateTimeOffset.Now);

        /// <summary>Today's date, usable in a file name, e.g. "2024-05-31".</summary>
        public static string LogDateAsFilename_DTS() => LogDate_DT(DateTimeOffset.Now);
        #endregion

        #region Registry (HKEY_CURRENT_USER)
        public static string? ReadStringFromRegistry(string subKey, string valueName)
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.OpenSubKey(subKey);
                // Gives null when the key or the value is missing; a value that is not a string,
                // such as a DWORD, comes back as its text.
                return key?.GetValue(valueName)?.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool WriteStringToRegistry(string subKey, string valueName, string value)
        {
            try
            {
                using RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey);
                // CreateSubKey opens the key for writing, creating it first when needed, and the
                // value is stored as a string.
                key.SetValue(valueName, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The stored number, or -1 when there is none.</summary>
        public static int ReadIntFromRegistry(string subKey, string valueName)
            => int.TryParse(ReadStringFromRegistry(subKey, valueName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : -1;

        /// <summary>
        /// Writes invariant text, which ReadIntFromRegistry parses back; a stored -1 reads the same
        /// as a missing value.
        /// </summary>
        public static bool WriteIntToRegistry(string subKey, string valueName, int value)
            => WriteStringToRegistry(subKey, valueName, value.ToString(CultureInfo.InvariantCulture));

        public static bool ReadBoolFromRegistry(string subKey, string valueName, out string errorInfo)
        {
            errorInfo = string.Empty;
            // bool.TryParse ignores case, so it reads the "True" and "False" that
            // WriteBoolToRegistry stores.
            if (bool.TryParse(ReadStringFromRegistry(subKey, valueName), out bool value))
            {
                return value;
            }
            // A missing or unreadable value also returns false; only errorInfo tells it apart from
            // a stored false.
            errorInfo = $"No setting {valueName} under {subKey}.";
            return false;
        }

        public static bool WriteBoolToRegistry(string subKey, string valueName, bool value, out string errorInfo)
        {
            bool success = WriteStringToRegistry(subKey, valueName, value.ToString());
            errorInfo = success ? string.Empty : $"Failed to save {valueName} under {subKey}.";
            return success;
        }

        public static bool DeleteValueFromRegistry(string subKey, string valueName)
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.OpenSubKey(subKey, true);
                // Passing false means a missing value raises no exception. The result only says
                // whether the key exists, so it is also true when the value was not there.
                key?.DeleteValue(valueName, false);
                return key != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
