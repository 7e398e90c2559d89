/*
 * Provides the application's persisted settings, license bookkeeping, update checks and support
 * email helpers as one static facade. Most members come in threes: a registry value name, a Get
 * method that reads it through SystemTools and then falls back to a default or clamps it to a
 * range, and a Save method that writes it back. The values sit under subkeys of GlobalRegSubDir.
 * Licenses are held in two stores at once: string values under the Licenses subkey and a JSON file
 * under the ProgramData root. AddLicense, RemoveLicense and
 * SynchronizeLicensesInRegistryAndProgramDataPath keep those two stores in step, while the
 * HasActive... checks read only the registry list. The remaining members forward to shared helpers
 * for paths, HTTP downloads, license key encoding and culture lookup, or build mailto links and
 * open them through the shell.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Windows;
using Microsoft.Win32;
using EvteRia.Model;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using static WelmeTia.Devices.AS.AutoSampler;
using static WelmeTia.Devices.AS.Rack;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace EvteRia.Utilities
{
    /// <summary>
    /// The class has no instance state. Only the auto-properties near the end (update-code
    /// lifetime, app version and the path roots) are computed once, at type initialization. Every
    /// other property is recomputed on each access, so registry key paths always reflect the
    /// current ApplicationTools values.
    /// </summary>
    public static class AppTools
    {
        #region General Info

        #region App Name

        public static string AppNameForDisplay => ApplicationTools.EvteRiaAppNameForDisplay;

        #endregion App Name

        #region App

        public static string CopyrightInformation => ApplicationTools.CopyrightInformation;

        #endregion App

        /// <summary>
        /// the maximum water alarm process duration time for instrument, in second
        /// </summary>
        /// <remarks>
        /// <para> This value is also used in Fail report generation, so we won't include them around the instrument data</para>
        /// <para>The max alarm processing time is: 60s (initial processing time so drops can be identified) + 120s (advection) + 60s (purging) + 60s (to ensure the alarm doesn't interfere with data) = 300s</para>
        /// <para>Thus, the max water alarm process duration time is 5 minutes +5s (buffer)</para>
        /// <para> * The datetime stamps should be time + date. Only time might cause the issue (regardless of which replicate we are on, the alarm occurs at the right time, but overlaps the data)</para>
        /// </remarks>
        public const int MaxWaterAlarmProcessDurationInSecond = 305; //5 minutes + 5 seconds (buffer)

        #endregion General Info

        #region Data

        /// <summary>
        /// Unlike the two consts below, this is a property, so changing it takes effect for callers
        /// in other assemblies without recompiling them. A const value is copied into each calling
        /// assembly at compile time.
        /// </summary>
        public static int DoubleDigitsForUI => 4;

        /// <summary>
        /// Changing this value (or the const on the next member) needs every dependent assembly to
        /// be rebuilt, because const values are inlined where they are used.
        /// </summary>
        public const int NumberDecimalDigitsForPeakDetect = 7;

        public const int NumberDecimalDigitsForTwoDigits = 2;

        #endregion Data

        #region Logs

        /// <summary>
        /// Convenience overload that takes the device's current type identity and returns the same
        /// folder as the identity-based overload below.
        /// </summary>
        public static string GetLogsRootPathForInstrument(Device26002700 device26002700)
        {
            return GetLogsRootPathForInstrument(device26002700.CurrentDeviceTypeIdentity);
        }

        /// <summary>
        /// Builds LogsRootPath plus one folder named by the type's friendly name, so every
        /// instrument of the same type shares this folder. GetLogPathForInstrument adds the serial
        /// number as a further level below it.
        /// </summary>
        public static string GetLogsRootPathForInstrument(DeviceTypeIdentity deviceTypeIdentity)
        {
            return Path.Combine(LogsRootPath, Types.GetFriendlyName(deviceTypeIdentity));
        }

        #endregion Logs

        #region Database

        /// <summary>
        /// Forwards on each access to EvteRiaDbContextUtilities, so the worksheet name limit and
        /// file extension used by the UI are the same values the database layer uses.
        /// </summary>
        public static int MaxLengthOfWorksheetName => EvteRiaDbContextUtilities.MaxLengthOfWorksheetName;

        public static string ExtensionOfWorksheet => EvteRiaDbContextUtilities.ExtensionOfWorksheet;

        #endregion Database

        #region Licensing

        /// <summary>
        /// Recomputed on each access from ProgramDataRootPath. The license methods below fall back
        /// to this path whenever their optional file path argument is null.
        /// </summary>
        public static string LicenseFileFullPathInProgramDataPath => Path.Combine(ProgramDataRootPath, "LicenseInfo.json");

        #endregion Licensing

        #region AutoUpdate

        /// <summary>
        /// Fixed location of the version manifest that CheckForUpdateAsync downloads and hands to
        /// AutoCheckForUpdate.
        /// </summary>
        public static string UpdateCheckUrl => "https://updates.example/files/Software/EvteRia_CheckNewVersion.json";

        /// <summary>
        /// Returns a manifest object only when an update is available. A blank download, a manifest
        /// reporting no update, and any thrown exception all end in null, so callers cannot tell
        /// "no update" apart from "check failed".
        /// </summary>
        public static async Task<AutoCheckForUpdate?> CheckForUpdateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A fresh client is created for each check and disposed when the method leaves,
                // including on the exception path.
                using var httpClient = new HttpClient();
                var jsonContent = await HttpTools.DownloadJSONFileAsync(httpClient, UpdateCheckUrl, cancellationToken);
                // Whitespace-only or empty content is treated as no manifest, and the method
                // returns before any parsing is attempted.
                if (string.IsNullOrWhiteSpace(jsonContent))
                {
                    return null;
                }

                // AutoCheckForUpdate parses the JSON text itself. A parse failure that throws is
                // caught below and turned into null.
                var autoCheckForUpdate = new AutoCheckForUpdate(jsonContent);
                if (autoCheckForUpdate.IsUpdateAvailable)
                {
                    return autoCheckForUpdate;
                }
            }
            catch (Exception e)
            {
                // OperationCanceledException also derives from Exception, so a cancelled check is
                // logged here and returns null instead of propagating to the caller.
                DebugTools.HandleException(e);
            }

            return null;
        }

        /// <summary>
        /// Downloads the installer to DownloadedInstallationSaveFilePath. It returns HttpTools'
        /// result, or false if anything throws (cancellation included, after DebugTools has handled
        /// it).
        /// </summary>
        public static async Task<bool> DownloadNewerVersionAsync(string downloadUrl, CancellationToken cancellationToken)
        {
            try
            {
                return await HttpTools.DownloadExecutableFileAsync(new HttpClient(), downloadUrl, DownloadedInstallationSaveFilePath, true, cancellationToken);
            }
            catch (Exception e)
            {
                DebugTools.HandleException(e);
            }

            return false;
        }

        #endregion AutoUpdate

        #region Logs

        /// <summary>
        /// Convenience overload that reads the type identity and serial number from the device and
        /// returns the identity-based per-instrument path.
        /// </summary>
        public static string GetLogPathForInstrument(Device26002700 device26002700)
        {
            return GetLogPathForInstrument(device26002700.CurrentDeviceTypeIdentity, device26002700.SerialNumber);
        }

        /// <summary>
        /// Produces LogsRootPath, then the type's friendly name, then the serial number. For
        /// example, a device with serial "A1" ends in "...\&lt;friendly name&gt;\A1".
        /// </summary>
        public static string GetLogPathForInstrument(DeviceTypeIdentity deviceTypeIdentity, string serialNumber)
        {
            return Path.Combine(GetLogsRootPathForInstrument(deviceTypeIdentity), serialNumber);
        }

        #endregion Logs

        #region Settings

        #region Autosampler Needle Height

        /// <summary>
        /// Root of every registry subkey in this class, made from the company and app names in
        /// ApplicationTools. Changing either name moves all settings, and values saved earlier will
        /// no longer be found.
        /// </summary>
        public static string GlobalRegSubDir => $@"SOFTWARE\{ApplicationTools.CompanyNameForRegistry}\{ApplicationTools.EvteRiaAppNameForRegistry}";

        /// <summary>
        /// Holds the needle heights, the rack lists, the two autosampler flags, and a further
        /// per-system level (AutosamplerRegSubkey\sysId) for the calibration corner positions.
        /// </summary>
        public static string AutosamplerRegSubkey => $@"{GlobalRegSubDir}\Autosampler";

        /// <summary>
        /// Renaming this value name orphans the height already stored under the old name. The
        /// paired First... property is not used by the getter; it is there for callers that need
        /// the factory default.
        /// </summary>
        public static string NeedleDownHeightFor_3X7_3X8_RegularRacksBuiltInAS_RegKey => "NeedleDownHeightFor_3X7_3X8_RegularRacks_BuiltInAS";
        public static int FirstNeedleDownHeightFor_3X7_3X8_RegularRacks_BuiltInAS => AS_AIM3000SeriesOrIEHSeries.AIM_AS_DefaultNeedleDown_Z_For_3X7_3X8_RegularRacks;

        /// <summary>
        /// Read the value stored in Windows Registry from last time use, limited to the allowed range of needle down height of AS
        /// </summary>
        public static int GetNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksFromRegistry()
        {
            // What this returns when the value is missing comes from
            // SystemTools.ReadIntFromRegistry. The result is then forced into the range 0 to
            // MaxAIM_AS_NeedleDown.
            var height = SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X7_3X8_RegularRacksBuiltInAS_RegKey);
            // A negative stored height is clamped up to 0. For example, -5 read from the registry
            // is returned as 0.
            if (height < 0)
            {
                return 0;
            }

            // A height above the built-in sampler's maximum is clamped down to that maximum rather
            // than rejected.
            if (height > AS_AIM3000SeriesOrIEHSeries.MaxAIM_AS_NeedleDown)
            {
                return AS_AIM3000SeriesOrIEHSeries.MaxAIM_AS_NeedleDown;
            }

            return height;
        }

        /// <summary>
        /// Writes the value as given with no clamping. A value outside the range is stored as-is
        /// and is only clamped when it is read back.
        /// </summary>
        public static bool SaveNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksToRegistry(int height) =>
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X7_3X8_RegularRacksBuiltInAS_RegKey, height);

        /// <summary>
        /// Value name for the irregular-rack height of the built-in sampler. It is read and clamped
        /// exactly like the regular-rack height above, against the same AIM maximum.
        /// </summary>
        public static string NeedleDownHeightFor_3X5_IrregularRackBuiltInAS_RegKey => "NeedleDownHeightFor_3X5_IrregularRack_BuiltInAS";
        public static int FirstNeedleDownHeightFor_3X5_IrregularRack_BuiltInAS => AS_AIM3000SeriesOrIEHSeries.AIM_AS_DefaultNeedleDown_Z_For_3X5_4X6_IrregularRack;

        /// <summary>
        /// Read the value stored in Windows Registry from last time use, limited to the allowed range of needle down height of AS
        /// </summary>
        public static int GetNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRacksFromRegistry()
        {
            // Same read-then-clamp sequence as the regular-rack getter: negatives become 0 and
            // values above MaxAIM_AS_NeedleDown become that maximum.
            var height = SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X5_IrregularRackBuiltInAS_RegKey);
            if (height < 0)
            {
                return 0;
            }

            if (height > AS_AIM3000SeriesOrIEHSeries.MaxAIM_AS_NeedleDown)
            {
                return AS_AIM3000SeriesOrIEHSeries.MaxAIM_AS_NeedleDown;
            }

            return height;
        }

        public static bool SaveNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRackToRegistry(int height) =>
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X5_IrregularRackBuiltInAS_RegKey, height);

        /// <summary>
        /// Height for the external sampler's 3X8 rack. Unlike the built-in sampler heights above,
        /// it is clamped against MaxIEH_AS_NeedleDown.
        /// </summary>
        public static string NeedleDownHeightFor_3X8_RegularRackExternalAS_RegKey => "NeedleDownHeightFor_3X8_RegularRack_ExternalAS";
        public static int FirstNeedleDownHeightFor_3X8_RegularRack_ExternalAS => AS_AIM3000SeriesOrIEHSeries.IEH_AS_DefaultNeedleDown_Z_For_3X8_RegularRacks;

        /// <summary>
        /// Read the value stored in Windows Registry from last time use, limited to the allowed range of needle down height of AS
        /// </summary>
        public static int GetNeedleDownHeight_ExternalAS_For_3X8_RegularRacksFromRegistry()
        {
            // Clamped to the range 0 to MaxIEH_AS_NeedleDown. The AIM limit used above does not
            // apply to the external sampler.
            var height = SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X8_RegularRackExternalAS_RegKey);
            if (height < 0)
            {
                return 0;
            }

            if (height > AS_AIM3000SeriesOrIEHSeries.MaxIEH_AS_NeedleDown)
            {
                return AS_AIM3000SeriesOrIEHSeries.MaxIEH_AS_NeedleDown;
            }

            return height;
        }

        public static bool SaveNeedleDownHeight_ExternalAS_For_3X8_RegularRacksToRegistry(int height) =>
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_3X8_RegularRackExternalAS_RegKey, height);


        /// <summary>
        /// Second external-sampler height, kept under its own value name so the 3X8 and 4X6 rack
        /// heights are stored independently.
        /// </summary>
        public static string NeedleDownHeightFor_4X6_RegularRackExternalAS_RegKey => "NeedleDownHeightFor_4X6_RegularRack_ExternalAS";
        public static int FirstNeedleDownHeightFor_4X6_RegularRack_ExternalAS => AS_AIM3000SeriesOrIEHSeries.IEH_AS_DefaultNeedleDown_Z_For_4X6_RegularRacks;

        /// <summary>
        /// Read the value stored in Windows Registry from last time use, limited to the allowed range of needle down height of AS
        /// </summary>
        public static int GetNeedleDownHeight_ExternalAS_For_4X6_RegularRacksFromRegistry()
        {
            // Same clamping as the 3X8 external getter, with the IEH maximum as the upper bound.
            var height = SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_4X6_RegularRackExternalAS_RegKey);
            if (height < 0)
            {
                return 0;
            }

            if (height > AS_AIM3000SeriesOrIEHSeries.MaxIEH_AS_NeedleDown)
            {
                return AS_AIM3000SeriesOrIEHSeries.MaxIEH_AS_NeedleDown;
            }

            return height;
        }

        public static bool SaveNeedleDownHeight_ExternalAS_For_4X6_RegularRacksToRegistry(int height) =>
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, NeedleDownHeightFor_4X6_RegularRackExternalAS_RegKey, height);

        #region Auto-Index-Main(AIM) Autosampler

        #region 1st Dead Air Volume Position

        /// <summary>
        /// This value and its seven siblings (X and Y for A1, A4, A21 and A24) are stored as
        /// strings under AutosamplerRegSubkey\sysId, so each connected system keeps its own corner
        /// calibration.
        /// </summary>
        public static string X_Position_A1For4X6_AIM_RegKey => "TopLeft_X";//xPos of position A1, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstX_Position_A1For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A1;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetX_Position_A1For4X6_AIMFromRegistry(string sysId)
        {
            // The sysId is appended as a further subkey level. Any backslash inside sysId would
            // therefore create deeper subkeys rather than form part of one key name.
            var xPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A1For4X6_AIM_RegKey);
            // Parsed with the invariant culture and NumberStyles.Float, matching how the save
            // method formats the number. Empty, missing or unparseable text makes the getter
            // return the built-in default on the following line instead.
            if (double.TryParse(xPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double xValue))
            {
                return xValue;
            }

            return FirstX_Position_A1For4X6_AIM_RegKey;
        }

        /// <summary>
        /// Formats with "F2" in the invariant culture, so only two decimals survive a round trip.
        /// For example, 12.3456 is stored as "12.35" and read back as 12.35.
        /// </summary>
        public static bool SaveX_Position_A1For4X6_AIMToRegistry(string sysId, double xPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A1For4X6_AIM_RegKey, xPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        public static string Y_Position_A1For4X6_AIM_RegKey => "TopLeft_Y";//yPos of position A1, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstY_Position_A1For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A1;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetY_Position_A1For4X6_AIMFromRegistry(string sysId)
        {
            // The Y counterpart of the A1 getter: same subkey, same invariant parse, with the
            // default Y for A1 as the fallback.
            var yPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A1For4X6_AIM_RegKey);
            if (double.TryParse(yPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double yValue))
            {
                return yValue;
            }

            return FirstY_Position_A1For4X6_AIM_RegKey;
        }

        /// <summary>
        /// Also rounds to two decimals with the invariant culture, so the Y stored for A1 reads
        /// back identically on machines with a comma decimal separator.
        /// </summary>
        public static bool SaveY_Position_A1For4X6_AIMToRegistry(string sysId, double yPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A1For4X6_AIM_RegKey, yPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        #endregion 1st Dead Air Volume Position

        #region 4th Dead Air Volume Position

        /// <summary>
        /// The value name for the A4 corner. It lives next to the A1 values in the same per-system
        /// subkey.
        /// </summary>
        public static string X_Position_A4For4X6_AIM_RegKey => "TopRight_X";//xPos of position A4, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstX_Position_A4For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A4;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetX_Position_A4For4X6_AIMFromRegistry(string sysId)
        {
            // Same parse rule as the A1 getters. Only the value name and the fallback default
            // differ.
            var xPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A4For4X6_AIM_RegKey);
            if (double.TryParse(xPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double xValue))
            {
                return xValue;
            }

            return FirstX_Position_A4For4X6_AIM_RegKey;
        }

        public static bool SaveX_Position_A4For4X6_AIMToRegistry(string sysId, double xPos) =>
             SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A4For4X6_AIM_RegKey, xPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// The Y value name for the A4 corner, under the same per-system subkey.
        /// </summary>
        public static string Y_Position_A4For4X6_AIM_RegKey => "TopRight_Y";//yPos of position A4, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstY_Position_A4For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A4;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetY_Position_A4For4X6_AIMFromRegistry(string sysId)
        {
            var yPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A4For4X6_AIM_RegKey);
            if (double.TryParse(yPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double yValue))
            {
                return yValue;
            }

            return FirstY_Position_A4For4X6_AIM_RegKey;
        }

        public static bool SaveY_Position_A4For4X6_AIMToRegistry(string sysId, double yPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A4For4X6_AIM_RegKey, yPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        #endregion 4th Dead Air Volume Position

        #region 21st Dead Air Volume Position

        /// <summary>
        /// The value name for the A21 corner. Its getter and setter follow the same string round
        /// trip as A1.
        /// </summary>
        public static string X_Position_A21For4X6_AIM_RegKey => "BottomLeft_X";//xPos of position A21, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstX_Position_A21For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A21;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetX_Position_A21For4X6_AIMFromRegistry(string sysId)
        {
            // Invariant-culture parse with the A21 default as the fallback.
            var xPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A21For4X6_AIM_RegKey);
            if (double.TryParse(xPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double xValue))
            {
                return xValue;
            }

            return (FirstX_Position_A21For4X6_AIM_RegKey);
        }

        public static bool SaveX_Position_A21For4X6_AIMToRegistry(string sysId, double xPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A21For4X6_AIM_RegKey, xPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        public static string Y_Position_A21For4X6_AIM_RegKey => "BottomLeft_Y";//yPos of position A21, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstY_Position_A21For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A21;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetY_Position_A21For4X6_AIMFromRegistry(string sysId)
        {
            var yPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A21For4X6_AIM_RegKey);
            if (double.TryParse(yPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double yValue))
            {
                return yValue;
            }

            return FirstY_Position_A21For4X6_AIM_RegKey;
        }

        public static bool SaveY_Position_A21For4X6_AIMToRegistry(string sysId, double yPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A21For4X6_AIM_RegKey, yPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        #endregion 21st Dead Air Volume Position

        #region 24th Dead Air Volume Position

        /// <summary>
        /// The value name for the A24 corner, completing the four X/Y pairs kept per system.
        /// </summary>
        public static string X_Position_A24For4X6_AIM_RegKey => "BottomRight_X";//xPos of position A24, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstX_Position_A24For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A24;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetX_Position_A24For4X6_AIMFromRegistry(string sysId)
        {
            var xPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A24For4X6_AIM_RegKey);
            if (double.TryParse(xPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double xValue))
            {
                return xValue;
            }

            return FirstX_Position_A24For4X6_AIM_RegKey;
        }

        public static bool SaveX_Position_A24For4X6_AIMToRegistry(string sysId, double xPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, X_Position_A24For4X6_AIM_RegKey, xPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        public static string Y_Position_A24For4X6_AIM_RegKey => "BottomRight_Y";//yPos of position A24, for 4X6_AIM Rack(first dead air volume position)
        public static double FirstY_Position_A24For4X6_AIM_RegKey => AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A24;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not, uses default values for needle down height of AS
        /// </summary>
        public static double GetY_Position_A24For4X6_AIMFromRegistry(string sysId)
        {
            // Invariant-culture parse with the A24 default as the fallback.
            var yPos = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A24For4X6_AIM_RegKey);
            if (double.TryParse(yPos, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double yValue))
            {
                return yValue;
            }

            return FirstY_Position_A24For4X6_AIM_RegKey;
        }

        public static bool SaveY_Position_A24For4X6_AIMToRegistry(string sysId, double yPos) =>
            SystemTools.WriteStringToRegistry(AutosamplerRegSubkey + "\\" + sysId, Y_Position_A24For4X6_AIM_RegKey, yPos.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

        #endregion 24th Dead Air Volume Position

        /// <summary>
        /// Stored as an integer flag, not a string. The Get method treats any non-zero value as
        /// true.
        /// </summary>
        public static string IgnoreAutoSampler_RegKey => "IgnoreAutoSampler";
        
        /// <summary>
        /// Any stored integer other than 0 reads as true. What a missing value reads as depends on
        /// ReadIntFromRegistry.
        /// </summary>
        public static bool GetIgnoreAutoSamplerFromRegistry() => SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, IgnoreAutoSampler_RegKey) != 0;

        /// <summary>
        /// Writes 1 for true and 0 for false, so reading back gives the same boolean.
        /// </summary>
        public static bool SaveIgnoreAutoSamplerToRegistry(bool ignoreAutosampler) => 
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, IgnoreAutoSampler_RegKey, ignoreAutosampler ? 1 : 0);

        /// <summary>
        /// An integer flag with the same 1/0 encoding as IgnoreAutoSampler, kept under the same
        /// Autosampler subkey.
        /// </summary>
        public static string UseExternalAutoSampler_RegKey => "UseExternalAutoSampler";

        public static bool GetUseExternalAutoSamplerFromRegistry() => SystemTools.ReadIntFromRegistry(AutosamplerRegSubkey, UseExternalAutoSampler_RegKey) != 0;

        public static bool SaveUseExternalAutoSamplerToRegistry(bool useExternalAutosampler) =>
            SystemTools.WriteIntToRegistry(AutosamplerRegSubkey, UseExternalAutoSampler_RegKey, useExternalAutosampler ? 1 : 0);

        /// <summary>
        /// There is one rack-list value per sampler family. GetLastRackSettings and
        /// SaveLastRackSettings choose between these two names from the sampler model.
        /// </summary>
        public static string LastRacksSettingsForAIMAutosamplerRegKey => "LastRacksSettingsFor_2621_Autosampler";
        public static string LastRacksSettingsForIEHAutosamplerRegKey => "LastRacksSettingsFor_2622_Autosampler";

        /// <summary>
        /// Returns the rack types saved for the sampler family of the given model. Entries that do
        /// not parse are skipped, so the list can be shorter than what was saved, or empty.
        /// </summary>
        public static List<AutoSamplerRackType> GetLastRackSettings(AutoSamplerModel autoSamplerModel)
        {
            // The three AIM models and any model not listed share the AIM value name. Only IEH01
            // gets the separate name, so an unknown model reads the AIM list.
            var key = autoSamplerModel switch
            {
                AutoSamplerModel.AIM3200 or AutoSamplerModel.AIM3300 or AutoSamplerModel.AIM3600 => LastRacksSettingsForAIMAutosamplerRegKey,
                AutoSamplerModel.IEH01 => LastRacksSettingsForIEHAutosamplerRegKey,
                _ => LastRacksSettingsForAIMAutosamplerRegKey
            };

            // Read and split
            var rackTypeTexts = SystemTools.ReadStringFromRegistry(AutosamplerRegSubkey, key).Split('|', StringSplitOptions.RemoveEmptyEntries);

            // Enum.TryParse accepts the numeric text written by SaveLastRackSettings. It also
            // succeeds for a number that has no named member, so such a value is added as is.
            var result = new List<AutoSamplerRackType>();
            for (var i = 0; i < rackTypeTexts.Length; i++)
            {
                // Text that is neither a member name nor a number is dropped silently rather than
                // failing the whole read.
                if (Enum.TryParse(rackTypeTexts[i], out AutoSamplerRackType rackType))
                {
                    result.Add(rackType);
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the list as the racks' integer values joined by '|'. For example, racks with
        /// values 2 and 5 become "2|5". An empty list writes an empty string, which reads back as
        /// an empty list.
        /// </summary>
        public static bool SaveLastRackSettings(AutoSamplerModel autoSamplerModel, List<AutoSamplerRackType> lastRacks)
        {
            // Uses the same model-to-name mapping as GetLastRackSettings. Keep the two switches
            // identical or a saved list will be read from the wrong value.
            var key = autoSamplerModel switch
            {
                AutoSamplerModel.AIM3200 or AutoSamplerModel.AIM3300 or AutoSamplerModel.AIM3600 => LastRacksSettingsForAIMAutosamplerRegKey,
                AutoSamplerModel.IEH01 => LastRacksSettingsForIEHAutosamplerRegKey,
                _ => LastRacksSettingsForAIMAutosamplerRegKey
            };

            // Enum integer values are stored, not names. Renaming a member keeps saved lists
            // readable, but renumbering one changes which rack a saved number means.
            var value = string.Join("|", lastRacks.Select(a => ((int)a).ToString()));
            return SystemTools.WriteStringToRegistry(AutosamplerRegSubkey, key, value);
        }

        #endregion Auto-Index-Main(AIM) Autosampler

        #endregion

        #region UI

        /// <summary>
        /// Parent subkey for theme, language, last chosen method and device, and worksheet column
        /// visibility.
        /// </summary>
        public static string UIRegSubkey => $@"{GlobalRegSubDir}\UI";

        public static string ThemeNameRegKey => "ThemeName";
        /// <summary>
        /// Not applied by GetUIThemeNameFromRegistry, which returns the raw stored text. Callers
        /// must substitute this when that text is empty or unusable.
        /// </summary>
        public static string FirstTimeTheme => "FluentLight";

        /// <summary>
        /// Read the value stored in Windows Registry from last time use
        /// </summary>
        public static string GetUIThemeNameFromRegistry()
        {
            // No fallback is applied here. The caller gets whatever ReadStringFromRegistry returns
            // for a missing value.
            return SystemTools.ReadStringFromRegistry(UIRegSubkey, ThemeNameRegKey);
        }

        public static bool SaveUIThemeNameToRegistry(string themeName) =>
            SystemTools.WriteStringToRegistry(UIRegSubkey, ThemeNameRegKey, themeName);

        public static string LanguageRegKey => "Language";
        /// <summary>
        /// Like FirstTimeTheme, this default is not applied by the language getter. The caller is
        /// responsible for using it.
        /// </summary>
        public static string FirstTimeCulture => "en-CA";

        /// <summary>
        /// Read the value stored in Windows Registry from last time use
        /// </summary>
        public static string GetUILanguageFromRegistry()
        {
            return SystemTools.ReadStringFromRegistry(UIRegSubkey, LanguageRegKey);
        }

        public static bool SaveUILanguageToRegistry(string language) =>
            SystemTools.WriteStringToRegistry(UIRegSubkey, LanguageRegKey, language);

        public static string ChoosingMethodRegKey => "ChoosingMethodFriendlyName";
        /// <summary>
        /// The default is the friendly name of the EPA_1631 method, looked up through Types each
        /// time it is read.
        /// </summary>
        public static string FirstChoosingMethod => Types.GetFriendlyName_MethodType(MethodType.EPA_1631);

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static string GetChoosingMethodFriendlyNameFromRegistry()
        {
            // A blank or whitespace-only stored name is replaced by the EPA_1631 friendly name.
            // Any other text is returned unchecked, even if no method has that name any more.
            var methodName = SystemTools.ReadStringFromRegistry(UIRegSubkey, ChoosingMethodRegKey);
            if (string.IsNullOrWhiteSpace(methodName))
            {
                return FirstChoosingMethod;
            }

            return methodName;
        }

        public static bool SaveChoosingMethodFriendlyNameToRegistry(string methodName) => 
            SystemTools.WriteStringToRegistry(UIRegSubkey, ChoosingMethodRegKey, methodName);

        /// <summary>
        /// The combo box entry format. For example, a unique name "A" and friendly name "B" give
        /// "[A] - B". The default list name below is built with this same format.
        /// </summary>
        public static string GetMethodComboBoxListName(string uniqueName, string friendlyName)
        {
            return $"[{uniqueName}] - {friendlyName}";
        }

        public static string ChoosingMethodComboxListNameRegKey => "ChoosingMethodComboxListName";

        /// <summary>
        /// Built from the EPA_1631 unique name and friendly name, so it matches the entry format
        /// used in the method combo box.
        /// </summary>
        public static string FirstChoosingMethodComboxListName =>
            GetMethodComboBoxListName(Types.GetMethodName(MethodType.EPA_1631), Types.GetFriendlyName_MethodType(MethodType.EPA_1631));

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static string GetChoosingMethodComboxListNameFromRegistry()
        {
            // Falls back to the EPA_1631 entry when the stored text is blank. The text is not
            // checked against the current list.
            var methodName = SystemTools.ReadStringFromRegistry(UIRegSubkey, ChoosingMethodComboxListNameRegKey);
            if (string.IsNullOrWhiteSpace(methodName))
            {
                return FirstChoosingMethodComboxListName;
            }

            return methodName;
        }

        /// <summary>
        /// The only setter here that refuses to store blank text. An empty or whitespace name is
        /// replaced by the default entry before writing, so the getter never meets a blank value
        /// written by this method.
        /// </summary>
        public static bool SaveChoosingMethodComboBoxListNameToRegistry(string methodName)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                methodName = FirstChoosingMethodComboxListName;
            }

            return SystemTools.WriteStringToRegistry(UIRegSubkey, ChoosingMethodComboxListNameRegKey, methodName);
        }

        /// <summary>
        /// Only a temporary value used to save the last chosen device for creating new worksheet, used in small/minimized worksheet panel
        /// </summary>
        public static string ChoosingDeviceTypeIndentityForCreatingWorksheetRegKey => "ChoosingDeviceIdentityForCreatingWorksheet";

        /// <summary>
        /// BeginFlag is the fallback used when the stored integer is not a defined member of
        /// DeviceTypeIdentity.
        /// </summary>
        public static DeviceTypeIdentity DefaultChoosingDeviceTypeIdentity => DeviceTypeIdentity.BeginFlag;

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static DeviceTypeIdentity GetChoosingDeviceTypeIdentityForCreatingWorksheetFromRegistry()
        {
            // The identity is stored as its integer value by the matching Save method.
            var value = SystemTools.ReadIntFromRegistry(UIRegSubkey, ChoosingDeviceTypeIndentityForCreatingWorksheetRegKey);
            // Enum.IsDefined rejects integers with no named member. Any such value, including one
            // left from an older member numbering, gives BeginFlag.
            if (Enum.IsDefined(typeof(DeviceTypeIdentity), value))
            {
                return (DeviceTypeIdentity)value;
            }

            return DefaultChoosingDeviceTypeIdentity;
        }

        public static bool SaveChoosingDeviceTypeIdentityForCreatingWorksheetToRegistry(DeviceTypeIdentity deviceTypeIdentity) =>
            SystemTools.WriteIntToRegistry(UIRegSubkey, ChoosingDeviceTypeIndentityForCreatingWorksheetRegKey, (int)deviceTypeIdentity);

        /// <summary>
        /// Only a temporary value used to save the last chosen method for creating new worksheet, used in small/minimized worksheet panel
        /// </summary>
        public static string ChoosingMethodUniqueNameForCreatingWorksheetRegKey => "ChoosingMethodUniqueNameForCreatingWorksheet";

        /// <summary>
        /// Uses the method unique name (not the friendly name) of EPA_1631 as the default for the
        /// worksheet creation panel.
        /// </summary>
        public static string FirstChoosingMethodUniqueNameForCreatingWorksheet => Types.GetMethodName(MethodType.EPA_1631);

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static string GetChoosingMethodUniqueNameForCreatingWorksheetFromRegistry()
        {
            // A blank stored value gives the EPA_1631 unique name. Any other text is returned as
            // is.
            var methodName = SystemTools.ReadStringFromRegistry(UIRegSubkey, ChoosingMethodUniqueNameForCreatingWorksheetRegKey);
            if (string.IsNullOrWhiteSpace(methodName))
            {
                return FirstChoosingMethodUniqueNameForCreatingWorksheet;
            }

            return methodName;
        }

        public static bool SaveChoosingMethodUniqueNameForCreatingWorksheetToRegistry(string methodUniqueName) =>
            SystemTools.WriteStringToRegistry(UIRegSubkey, ChoosingMethodUniqueNameForCreatingWorksheetRegKey, methodUniqueName);

        /// <summary>
        /// The aqueous and gaseous column visibility strings are stored as two separate values.
        /// Both are read and written together by the two methods below.
        /// </summary>
        public static string WorksheetAqueousColumnsHideShowSettingsRegKey => "WorksheetAqueousColumnsHideShowSettings";
        public static string WorksheetGaseousColumnsHideShowSettingsRegKey => "WorksheetGaseousColumnsHideShowSettings";

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static WorksheetColumnHeaderHideShowSettings GetWorksheetColumnsHideShowFromRegistry()
        {
            // Both strings are read before construction. How a missing or malformed string is
            // interpreted is left to WorksheetColumnHeaderHideShowSettings.
            var aqueousString = SystemTools.ReadStringFromRegistry(UIRegSubkey, WorksheetAqueousColumnsHideShowSettingsRegKey);
            var gaseousString = SystemTools.ReadStringFromRegistry(UIRegSubkey, WorksheetGaseousColumnsHideShowSettingsRegKey);
            return new WorksheetColumnHeaderHideShowSettings(aqueousString, gaseousString);
        }

        /// <summary>
        /// Returns false for null without touching the registry.
        /// </summary>
        public static bool SaveWorksheetColumnsHideShowSettingsToRegistry(WorksheetColumnHeaderHideShowSettings settings)
        {
            if (settings == null)
                return false;

            // The && short-circuits. If the aqueous write fails, the gaseous write is never
            // attempted, and the method returns false with the gaseous value unchanged.
            return SystemTools.WriteStringToRegistry(UIRegSubkey, WorksheetAqueousColumnsHideShowSettingsRegKey, settings.AqueousColumnHeaderHiddenSettingsString) &&
                   SystemTools.WriteStringToRegistry(UIRegSubkey, WorksheetGaseousColumnsHideShowSettingsRegKey, settings.GaseousColumnHeaderHiddenSettingsString);
        }

        #endregion UI

        #region Worksheet

        /// <summary>
        /// Parent subkey for the worksheet naming counter and the workstation name tag.
        /// </summary>
        public static string WorksheetSubKey => $@"{GlobalRegSubDir}\Worksheet";

        /// <summary>
        /// This is for Worksheet Name auto matically naming counting, DO NOT CHANGE the value if you are not willing to modify the code for adaption
        /// </summary>
        public static string NamingCounterRegKey => "NamingCounter";

        /// <summary>
        /// Reads the counter and writes the counter plus one, returning the value read, so
        /// successive calls hand out consecutive numbers. For example, a stored 7 returns 7 and
        /// leaves 8. The write result is ignored. At int.MaxValue the unchecked addition wraps to
        /// int.MinValue.
        /// </summary>
        public static int GetNamingCounterFromRegistry()
        {
            var counter = SystemTools.ReadIntFromRegistry(WorksheetSubKey, NamingCounterRegKey);
            SystemTools.WriteIntToRegistry(WorksheetSubKey, NamingCounterRegKey, counter + 1);
            return counter;
        }

        public static string CustomNameTagForWorkstationRegKey => "WorkstationNameTag";

        /// <summary>
        /// Returns the stored tag as is. Characters invalid in paths were already replaced when it
        /// was saved.
        /// </summary>
        public static string GetCustomNameTagForWorkstationFromRegistry()
        {
            return SystemTools.ReadStringFromRegistry(WorksheetSubKey, CustomNameTagForWorkstationRegKey);
        }

        public static bool SaveCustomNameTagForWorkstationToRegistry(string nameTag)
        {
            // Characters that are invalid in file names or paths are replaced with '_' before
            // storing, so the tag can be used directly in generated worksheet names.
            nameTag = SystemTools.ReplaceInvalidCharsForPathAndFilename(nameTag, '_');
            return SystemTools.WriteStringToRegistry(WorksheetSubKey, CustomNameTagForWorkstationRegKey, nameTag);
        }

        #endregion Worksheet

        #region StatusPanel

        /// <summary>
        /// Parent subkey for the status panel polling interval, chart range, item visibility and
        /// chart axis settings.
        /// </summary>
        public static string StatusPanelSubKey => $@"{GlobalRegSubDir}\StatusPanel";

        public static string StatusPanelPollingIntervalSecondsRegKey => "PollingIntervalSeconds";

        public static int GetStatusPanelPollingIntervalSeconds()
        {
            // Returned without range checking. A zero or negative interval is passed straight to
            // the caller.
            return SystemTools.ReadIntFromRegistry(StatusPanelSubKey, StatusPanelPollingIntervalSecondsRegKey);
        }

        public static bool SaveStatusPanelPollingIntervalSeconds(int pollingIntervalSeconds)
        {
            return SystemTools.WriteIntToRegistry(StatusPanelSubKey, StatusPanelPollingIntervalSecondsRegKey, pollingIntervalSeconds);
        }

        public static string StatusPanelShowingDataRangeMinutesRegKey => "ShowingDataRangeMinutes";

        public static int GetStatusPanelShowingDataRangeMinutes()
        {
            // Like the polling interval, the minutes value is returned without validation.
            return SystemTools.ReadIntFromRegistry(StatusPanelSubKey, StatusPanelShowingDataRangeMinutesRegKey);
        }

        public static bool SaveStatusPanelShowingDataRangeMinutes(int showingDataRangeMinutes)
        {
            return SystemTools.WriteIntToRegistry(StatusPanelSubKey, StatusPanelShowingDataRangeMinutesRegKey, showingDataRangeMinutes);
        }

        /// <summary>
        /// There are three visibility strings, one for each instrument family. They are read and
        /// written as a group.
        /// </summary>
        public static string StatusPanelItemsHideShowSettings_Legacy2600RegKey => "StatusPanelItemsHideShowSettings_Legacy2600";
        public static string StatusPanelItemsHideShowSettings_2700RegKey => "StatusPanelItemsHideShowSettings_2700";
        public static string StatusPanelItemsHideShowSettings_2600HRegKey => "StatusPanelItemsHideShowSettings_2600H";

        /// <summary>
        /// Check if there are values stored in Windows Registry from last time use. If not uses default settings
        /// </summary>
        public static StatusPanelItemsHideShowSettings GetStatusPanelItemsHideShowSettingsFromRegistry()
        {
            // All three strings are read every time and given to the settings constructor
            // together. That constructor decides what an empty string means.
            var legacy2600Settings = SystemTools.ReadStringFromRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_Legacy2600RegKey);
            var settings2700 = SystemTools.ReadStringFromRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_2700RegKey);
            var settings2600H = SystemTools.ReadStringFromRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_2600HRegKey);
            return new StatusPanelItemsHideShowSettings(legacy2600Settings, settings2700, settings2600H);
        }

        /// <summary>
        /// Null settings return false without writing anything.
        /// </summary>
        public static bool SaveStatusPanelItemsHideShowSettingsToRegistry(StatusPanelItemsHideShowSettings settings)
        {
            if (settings != null)
            {
                // Chained with &&. A failed write stops the chain, so later families keep their
                // old values and the method returns false.
                return SystemTools.WriteStringToRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_Legacy2600RegKey, settings.HideShowSettings_Legacy2600_String) &&
                       SystemTools.WriteStringToRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_2700RegKey, settings.HideShowSettings_2700_String) &&
                       SystemTools.WriteStringToRegistry(StatusPanelSubKey, StatusPanelItemsHideShowSettings_2600HRegKey, settings.HideShowSettings_2600H_String);
            }

            return false;
        }

        /// <summary>
        /// Both axis defaults come from BaseViewModel, so the status chart and the view model share
        /// one definition.
        /// </summary>
        public static double DefaultStatusPanelChart_YAxisMax => EvteRia.ViewModel.BaseViewModel.DefaultYScaleRange_High_ForSystemStatusPanel;

        public static double DefaultStatusPanelChart_YAxisMin => EvteRia.ViewModel.BaseViewModel.DefaultYScaleRange_Low_ForSystemStatusPanel;

        public static string StatusPanelChart_YAxisMaxRegKey => "Chart_YAxisMax";

        /// <summary>
        /// Read Chart Y Axis Max value from Registry, if any value is not found, uses the default value.
        /// </summary>
        public static double GetStatusPanelChart_YAxisMax()
        {
            // TryParseDoubleWithOrWithoutCulture is tried on the stored text. If it fails,
            // including when nothing is stored, the view model's default maximum is returned.
            if (StringTools.TryParseDoubleWithOrWithoutCulture(SystemTools.ReadStringFromRegistry(StatusPanelSubKey, StatusPanelChart_YAxisMaxRegKey), out var value))
            {
                return value;
            }

            return DefaultStatusPanelChart_YAxisMax;
        }

        public static bool SaveStatusPanelChart_YAxisMax(double yAxisMax)
        {
            // Formatted with the current culture by double.ToString(). The lenient parser above is
            // what allows a value written under one culture to be read under another.
            return SystemTools.WriteStringToRegistry(StatusPanelSubKey, StatusPanelChart_YAxisMaxRegKey, yAxisMax.ToString());
        }

        public static string StatusPanelChart_YAxisMinRegKey => "Chart_YAxisMin";

        /// <summary>
        /// Read Chart Y Axis Min value from Registry, if any value is not found, uses 0. Note: 0 is treated as a valid value
        /// </summary>
        public static double GetStatusPanelChart_YAxisMin()
        {
            // An unparseable or missing value gives 0 rather than the view model's minimum
            // default. A stored 0 is also returned as 0.
            if (StringTools.TryParseDoubleWithOrWithoutCulture(SystemTools.ReadStringFromRegistry(StatusPanelSubKey, StatusPanelChart_YAxisMinRegKey), out var value))
            {
                return value;
            }

            return 0d;
        }

        public static bool SaveStatusPanelChart_YAxisMin(double yAxisMin)
        {
            return SystemTools.WriteStringToRegistry(StatusPanelSubKey, StatusPanelChart_YAxisMinRegKey, yAxisMin.ToString());
        }

        /// <summary>
        /// The default applied when reading the autoscale flag reports an error.
        /// </summary>
        public static bool DefaultStatusPanelChart_AutoScaleSettingRegKey => true;

        public static string StatusPanelChart_AutoScaleSettingRegKey => "Chart_AutoScaleSetting";

        /// <summary>
        /// Read the Autoscale setting from registry. If autoscale is false, the chart will not override user zoom/pan settings
        /// </summary>
        public static bool GetStatusChart_AutoScaleSetting(out string errorInfo)
        {
            // errorInfo is passed back to the caller unchanged even when the default is used, so
            // the caller can still see why the stored value was ignored.
            var autoScaleSetting = SystemTools.ReadBoolFromRegistry(StatusPanelSubKey, StatusPanelChart_AutoScaleSettingRegKey, out errorInfo);
            // Only an empty error text counts as a successful read. Any error text makes the
            // method return the default of true instead of the value read.
            if (string.IsNullOrWhiteSpace(errorInfo)) return autoScaleSetting;
            return DefaultStatusPanelChart_AutoScaleSettingRegKey;
        }

        /// <summary>
        /// Save the autoscale setting to registry. If autoscale is false, the chart will not override user zoom/pan settings
        /// </summary>
        public static bool SaveStatusChart_AutoScaleSetting(bool autoScaleSetting, out string errorInfo)
        {
            // The write result and its error text come straight from
            // SystemTools.WriteBoolToRegistry.
            return SystemTools.WriteBoolToRegistry(StatusPanelSubKey, StatusPanelChart_AutoScaleSettingRegKey, autoScaleSetting, out errorInfo);
        }

        #endregion StatusPanel

        #region WorksheetEditor

        /// <summary>
        /// Parent subkey for worksheet editor options. The sample name prefixes live in a further
        /// SampleNamePrefix subkey.
        /// </summary>
        public static string WorksheetEditorSubKey => $@"{GlobalRegSubDir}\WorksheetEditor";

        public static string HideToolTip_SampleName_RegKey => "HideToolTipSampleName";

        /// <summary>
        /// Any non-zero stored integer means the tooltip is hidden.
        /// </summary>
        public static bool GetHideToolTip_SampleNameFromRegistry() => SystemTools.ReadIntFromRegistry(WorksheetEditorSubKey, HideToolTip_SampleName_RegKey) != 0;

        public static bool SaveHideToolTip_SampleNameToRegistry(bool hideToolTip_SampleName) =>
            SystemTools.WriteIntToRegistry(WorksheetEditorSubKey, HideToolTip_SampleName_RegKey, hideToolTip_SampleName ? 1 : 0);

        #region Sample Name Prefix List

        /// <summary>
        /// It must be only one character to be splitter for the string storage
        /// </summary>
        private static char SeparatorForCustomPrefixes => '|';

        /// <summary>
        /// Holds one value per sample type, named by the type's enum ToString(). Renaming an enum
        /// member therefore orphans that type's saved prefixes.
        /// </summary>
        public static string WorksheetEditorSampleNamePrefixSubKey => $@"{WorksheetEditorSubKey}\SampleNamePrefix";

        public static SampleNamePrefixList GetCurrentSampleNamePrefixListFromRegistry()
        {
            // If nothing is stored, this object is returned without SetCustomPrefixOfSampleList
            // being called, so it keeps whatever its constructor sets.
            var sampleNamePrefixList = new SampleNamePrefixList();

            // Read every possible custom prefix list. 
            // Note that number 0 is the Sample Type that has no custom prefix list (Regular Sample)
            // Those Sample Types which have no custom prefix list will have no key-value pair in the dictionary
            var allSampleTypesExceptRegularSample = WelmeTia.Devices.Types.ListOfSampleTypesExceptRegularSample;
            // Only sample types with a non-blank stored value get an entry. Types with no value
            // are missing from the dictionary rather than mapped to an empty list.
            var readDictionary = new Dictionary<SampleTypeOf26002700, ReadOnlyCollection<string>>();
            foreach (var sampleType in allSampleTypesExceptRegularSample)
            {
                var readValue = SystemTools.ReadStringFromRegistry(WorksheetEditorSampleNamePrefixSubKey, sampleType.ToString());
                if (!string.IsNullOrWhiteSpace(readValue))
                {
                    // Empty entries are dropped. The trailing separator written by the save method
                    // therefore does not produce an empty prefix, so "ab|cd|" reads back as "ab"
                    // and "cd".
                    var customPrefixes = new ReadOnlyCollection<string>(readValue.Split(SeparatorForCustomPrefixes, StringSplitOptions.RemoveEmptyEntries));
                    readDictionary.Add(sampleType, customPrefixes);
                }
            }

            // The custom list is replaced only when at least one type had stored prefixes.
            if (readDictionary.Count > 0)
            {
                sampleNamePrefixList.SetCustomPrefixOfSampleList(readDictionary.AsReadOnly());
            }

            return sampleNamePrefixList;
        }

        /// <summary>
        /// Save the dictionary to registry. The first character must be a letter (either lower or upper case) if want to use it to replace the corresponding prefix (add '-') and the rest can be any characters except '-'
        /// </summary>
        public static bool SaveCurrentSampleNamePrefixListToRegistry(SampleNamePrefixList sampleNamePrefixList)
        {
            // Returns false without writing when either the object or its prefix dictionary is
            // null.
            if (sampleNamePrefixList == null || sampleNamePrefixList.CustomPrefixOfSampleList == null)
            {
                return false;
            }

            // The write comes first in the && below, so every sample type is written even after an
            // earlier failure. The result is false if any write failed.
            var success = true;
            foreach (var item in sampleNamePrefixList.CustomPrefixOfSampleList)
            {
                // A null or empty prefix list leaves the builder empty. The value is then written
                // as an empty string, which the reader skips as having no custom prefixes.
                var sb = new StringBuilder();
                if (item.Value != null && item.Value.Count > 0)
                {
                    foreach (var itemValue in item.Value)
                    {
                        // Each prefix is lower-cased with the invariant culture and trimmed, then
                        // followed by the separator. For example, "Ab " and "CD" become "ab|cd|".
                        // A prefix that itself contains '|' would be split into two on reading.
                        sb.Append(itemValue.ToLowerInvariant().Trim());
                        sb.Append(SeparatorForCustomPrefixes);
                    }
                }

                success = SystemTools.WriteStringToRegistry(WorksheetEditorSampleNamePrefixSubKey, item.Key.ToString(), sb.ToString()) && success;
            }

            return success;
        }

        #endregion Sample Name Prefix List

        #endregion WorksheetEditor

        #region ExtraTraceInformation

        /// <summary>
        /// Parent subkey for the auto turn-off time of extra trace logging.
        /// </summary>
        public static string ExtraTraceInformationRegSubkey => $@"{GlobalRegSubDir}\ExtraTraceInformation";
        
        public static int DefaultExtraInformationAutoTurnOffTimeInMinutes => 20;

        public static int MaxExtraInformationAutoTurnOffTimeInMinutes => 60;

        public static int MinExtraInformationAutoTurnOffTimeInMinutes => 1;

        public static int StepExtraInformationAutoTurnOffTimeInMinutes => 10;

        public static string ExtraTraceInformationLogTime_RegKey => "LogTimeInMinutes";

        /// <summary>
        /// Returns the stored minutes only when they fall in the range 1 to 60. Otherwise it
        /// returns 20. For example, 45 gives 45, while 0 or 61 gives 20.
        /// </summary>
        public static int GetExtraInformationAutoTurnOffTimeInMinutesFromRegistry()
        {
            var logTime = SystemTools.ReadIntFromRegistry(ExtraTraceInformationRegSubkey, ExtraTraceInformationLogTime_RegKey);
            if (logTime >= MinExtraInformationAutoTurnOffTimeInMinutes && logTime <= MaxExtraInformationAutoTurnOffTimeInMinutes)
            {
                return logTime;
            }

            return DefaultExtraInformationAutoTurnOffTimeInMinutes;
        }

        /// <summary>
        /// Stores the value unchecked. An out-of-range value is saved but replaced by the default
        /// of 20 when it is read.
        /// </summary>
        public static bool SaveExtraInformationAutoTurnOffTimeInMinutesToRegistry(int logTime) =>
            SystemTools.WriteIntToRegistry(ExtraTraceInformationRegSubkey, ExtraTraceInformationLogTime_RegKey, logTime);

        #endregion ExtraTraceInformation

        #region LastConnectedCOMPorts

        /// <summary>
        /// Parent subkey for the names of the serial ports used on the last connection.
        /// </summary>
        public static string LastConnectedCOMPortsRegSubKey => $@"{GlobalRegSubDir}\LastConnectedCOMPorts";

        public static string LastConnectedInstrumentAndBuiltAS_COMPort_RegKey => "InstrumentCOMPortName";

        public static string GetLastConnectedInstrumentAndBuiltAS_COMPortFromRegistry()
        {
            // Returns the stored port name without checking that the port still exists.
            return SystemTools.ReadStringFromRegistry(LastConnectedCOMPortsRegSubKey, LastConnectedInstrumentAndBuiltAS_COMPort_RegKey);
        }

        public static bool SaveLastConnectedInstrumentAndBuiltAS_COMPortToRegistry(string comPortName)
        {
            return SystemTools.WriteStringToRegistry(LastConnectedCOMPortsRegSubKey, LastConnectedInstrumentAndBuiltAS_COMPort_RegKey, comPortName);
        }

        public static string LastConnectedExternalAS_COMPort_RegKey => "ExternalCOMPortName";

        public static string GetLastConnectedExternalAS_COMPortFromRegistry()
        {
            // The external sampler's port is stored separately from the instrument port, so the
            // two can be restored independently.
            return SystemTools.ReadStringFromRegistry(LastConnectedCOMPortsRegSubKey, LastConnectedExternalAS_COMPort_RegKey);
        }

        public static bool SaveLastConnectedExternalAS_COMPortToRegistry(string comPortName)
        {
            return SystemTools.WriteStringToRegistry(LastConnectedCOMPortsRegSubKey, LastConnectedExternalAS_COMPort_RegKey, comPortName);
        }

        #endregion LastConnectedCOMPorts

        #region Print

        public static string PrintSubKey => $@"{GlobalRegSubDir}\Print";

        #region PeakChart

        public static string PrintScanResultsWhenPrintPeakChartSettings_RegKey => "AllowPrintScanResultsWhenPrintPeakChart";

        /// <summary>
        /// Non-zero means scan results are printed along with the peak chart.
        /// </summary>
        public static bool GetAllowPrintScanResultsWhenPrintPeakChartFromRegistry() =>
            SystemTools.ReadIntFromRegistry(PrintSubKey, PrintScanResultsWhenPrintPeakChartSettings_RegKey) != 0;

        public static bool SaveAllowPrintScanResultsWhenPrintPeakChartToRegistry(bool allowPrintScanResultsWhenPrintPeakChart) =>
             SystemTools.WriteIntToRegistry(PrintSubKey, PrintScanResultsWhenPrintPeakChartSettings_RegKey, allowPrintScanResultsWhenPrintPeakChart ? 1 : 0);

        #endregion PeakChart

        #endregion Print

        #region Syncfusion 

        public static void SyncfusionInitialization()
        {
            // The licensing version selector is fixed here. A different major version of the
            // control library would need a different selector passed in.
            SyncfusionTools.SyncfusionInitialization(SyncfusionTools.SyncfusionLicensingVersion.Version_33_X_X);
        }

        #endregion Syncfusion 

        #region Tabs

        /// <summary>
        /// Parent subkey for the pinned tab list.
        /// </summary>
        public static string TabsSubKey => $@"{GlobalRegSubDir}\Tabs";

        public static string PinnedTabsSettings_RegKey => "PinnedTabs";

        public static List<string> GetPinnedTabsSettingsFromRegistry()
        {
            // Tab names are stored joined by '|'. A name containing '|' would come back split into
            // two names.
            var value = SystemTools.ReadStringFromRegistry(TabsSubKey, PinnedTabsSettings_RegKey);
            if (string.IsNullOrWhiteSpace(value))
            {
                // Blank or missing text gives an empty list rather than null.
                return [];
            }
            // RemoveEmptyEntries makes the "|" written for an empty list read back as an empty
            // list as well.
            return value.Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static bool SavePinnedTabsSettingsToRegistry(List<string> pinnedTabs)
        {
            // A null or empty list is stored as a single "|", which the reader turns back into an
            // empty list.
            if (pinnedTabs == null || pinnedTabs.Count == 0)
            {
                return SystemTools.WriteStringToRegistry(TabsSubKey, PinnedTabsSettings_RegKey, "|");
            }

            var valueToSave = string.Join('|', pinnedTabs);
            return SystemTools.WriteStringToRegistry(TabsSubKey, PinnedTabsSettings_RegKey, valueToSave);
        }

        #endregion Tabs

        #endregion Settings

        #region Network

        #region internet connectivity

        /// <summary>
        /// A pass-through. The caller owns the client and its lifetime, unlike CheckForUpdateAsync,
        /// which creates its own client.
        /// </summary>
        public static Task<bool> CheckConnectivityOfWebSiteAsync(HttpClient httpClient, string url, CancellationToken cancellationToken) =>
            HttpTools.CheckConnectivityOfWebSiteAsync(httpClient, url, cancellationToken);

        #endregion internet connectivity

        #region Email And Software Application Configuration

        #region Email Addresses

        #region Syrelor Support Email

        public static string SyrelorSupportEmail => ApplicationTools.SyrelorSupportEmail;

        public static string SyrelorSupportEmailName => ApplicationTools.SyrelorSupportEmailName;

        #endregion Syrelor Support Email

        #region Syrelor License/Registration Email

        public static string SyrelorSoftwareRegisterEmail => ApplicationTools.SyrelorSoftwareRegisterEmail;

        public static string SyrelorSoftwareRegisterEmailName => ApplicationTools.SyrelorSoftwareRegisterEmailName;

        #endregion Syrelor License/Registration Email

        #endregion Email Addresses

        #region Send Pre-populated Email

        /// <summary>
        /// Opens a pre-filled email to the registration address containing the license application
        /// string. If any of the three inputs is blank, it returns at once and nothing is shown.
        /// </summary>
        public static void SendEmailToApplyForLicense(string licenseApplicationString, string instrumentType, string instrumentSerialNumber)
        {
            if (string.IsNullOrWhiteSpace(licenseApplicationString) ||
                string.IsNullOrWhiteSpace(instrumentType) ||
                string.IsNullOrWhiteSpace(instrumentSerialNumber))
            {
                return;
            }

            var toEmail = SyrelorSoftwareRegisterEmail;
            var toName = SyrelorSoftwareRegisterEmailName;

            // UrlEncode escapes a literal '+' in the text as %2B. The later replacement of '+'
            // with %20 therefore only changes the encoded spaces.
            var body = HttpUtility.UrlEncode(
                "=====Automatic generated license application information, Please DO NOT change=====" +
                $"\nInstrument Type: {instrumentType}\nInstrument Serial Number: {instrumentSerialNumber}\nLicense Application String: " +
                $"\n{licenseApplicationString}\n\n" +
                "=====Contact Information=====" +
                "\nName:" +
                "\nPhone:" +
                "\nOrganization: [Optional]" +
                "\nSpecial Instructions: [Optional]");

            // Need to replace "+" with "%20" for mailto 's body part to work
            body = body.Replace(@"+", "%20");

            // The recipient is percent-encoded as a quoted display name followed by the address in
            // angle brackets. The subject text is inserted without encoding, while the body is
            // encoded.
            var mailto = $@"mailto:%22{toName}%22%3c{toEmail}%3e" +
                         $"?subject=Apply for license for {instrumentType}(SN:{instrumentSerialNumber}) on the current computer" +
                         $"&body={body}";

            try
            {
                // UseShellExecute must be true. Only then does the mailto URI go to the system's
                // registered mail handler instead of being launched as a program.
                Process.Start(new ProcessStartInfo(mailto)
                {
                    UseShellExecute = true,
                    Verb = "open"
                });
            }
            catch
            {
                // Shown only when Process.Start throws. The application string is included in the
                // message so the user can still send it by hand.
                MessageBox.Show($"Couldn't find default email app.\n\nPlease send email to: {toEmail}" +
                                $" \n\nwith License Application String:\n{licenseApplicationString}\n\nto apply for license.",
                    "No Email App",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a support email with system specs and the issue text. After trying to open it, it
        /// always copies the same text to the clipboard and shows a follow-up message, whether or
        /// not a mail client started.
        /// </summary>
        public static void SendEmailToTechSupport(string? instrumentInformation = null, string? issueDescription = null)
        {
            // Blank inputs are replaced with placeholder text, so the email and the clipboard text
            // always contain both sections.
            if (string.IsNullOrWhiteSpace(instrumentInformation))
            {
                instrumentInformation = "No instrument information available (not connected)";
            }

            if (string.IsNullOrWhiteSpace(issueDescription))
            {
                issueDescription = "[Please add issue description here]";
            }

            var toEmail = SyrelorSupportEmail;
            var toName = SyrelorSupportEmailName;

            // Kept as plain text so it can be reused unencoded in the clipboard text further down.
            // Only the copy placed in the URI is encoded.
            var systemSpecs =
                $"   - CPU: {SystemSpecsInformation.CPUInformation}\n" +
                $"   - RAM: {SystemSpecsInformation.RAMInGBs:F1} GB" + $"\n" +
                $"   - OS: {SystemSpecsInformation.OSInformation}\n" +
                $"   - .NET: {SystemSpecsInformation.DotNetInformation}\n" +
                $"   - Instrument: {instrumentInformation}\n" +
                $"   - EvteRia Version: {CurrentAppVersion}"
                ;
            // Encoded separately from the surrounding template. The newlines become %0A while the
            // template adds its own %0D%0A line breaks.
            var systemSpecs_EncodedForEmail = HttpUtility.UrlEncode(systemSpecs);
            systemSpecs_EncodedForEmail = systemSpecs_EncodedForEmail.Replace(@"+", "%20");

            var issueDescriptionEncodedForEmail = HttpUtility.UrlEncode(issueDescription);
            issueDescriptionEncodedForEmail = issueDescriptionEncodedForEmail.Replace(@"+", "%20");

            // The subject and the report date are inserted without URL encoding, unlike the two
            // encoded blocks that follow.
            var mailto = $@"mailto:%22{toName}%22%3c{toEmail}%3e" +
                         "?subject=EvteRia technical support for [Add a brief title of the issue here]&body=Report Date: " +
                         $"{SystemTools.LogDate_DTS(DateTimeOffset.Now)}%0D%0A" +
                         "System Information: %0D%0A" +
                         $"{systemSpecs_EncodedForEmail}%0D%0A%0D%0A" +
                         $"Issue Description:%0D%0A" +
                         $"{issueDescriptionEncodedForEmail}%0D%0A%0D%0A";

            try
            {
                // A failure here only skips the launch. Execution continues to the clipboard copy
                // and the message box below.
                Process.Start(new ProcessStartInfo(mailto)
                {
                    UseShellExecute = true,
                    Verb = "open"
                });
            }
            catch
            {
                MessageBox.Show($"Couldn't find default email app.\n\nPlease send email to: {toEmail} to request technical support.",
                    "No Email App",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Saving the information text in system's Clipboard so that user can quick paste them in mannually opened email clients

            var textForSupport = $"Report Date: {SystemTools.LogDate_DTS(DateTimeOffset.Now)}\n" +
                                 $"System Information:" +
                                 $"\n{systemSpecs}\n" +
                                 $"Issue Description:" +
                                 $"\n{issueDescription}";

            // WPF's Clipboard needs an STA thread, so this method has to be called from the UI
            // thread.
            Clipboard.SetText(textForSupport);

            MessageBox.Show($"If the mail client hasn't been started properly, please send support request email to" +
                            $"\n\n{toEmail}\n\n" +
                            $"Please add the following information to the email" +
                            $"\n" +
                            $"(it is in system Clipboard already, please use Ctrl-V to paste):" +
                            $"\n==================\n{textForSupport}",
                "Send Support Email Manually",
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion Send Pre-populated Email

        #endregion Email And Software Application Configuration

        #region Globalization

        /// <summary>
        /// A pass-through to GlobalizationTools.
        /// </summary>
        public static CultureInfo GetSystemDefaultCulture()
        {
            return GlobalizationTools.GetSystemDefaultCulture();
        }

        #endregion Globalization

        #endregion Network

        #region GNB Devices

        #region Syrelor Device Recognization

        #region Brand Device Naming in System Serial Port

        public const string SyrelorCOMPortPrefix = "Main Port";

        public static string SyrelorInstrumentPortPrefix => ApplicationTools.SyrelorInstrumentPortPrefix;

        public static string SyrelorInstrumentMainPortSuffix => ApplicationTools.SyrelorInstrumentMainPortSuffix;

        public static string SyrelorInstrumentDebugSufffix => ApplicationTools.SyrelorInstrumentDebugSufffix;

        #endregion Brand Device Naming in System Serial Port

        #endregion Syrelor Device Recognization

        #region Licensing and Version Locking

        /// <summary>
        /// Every value under this subkey is treated as a license string.
        /// GetLicenseStringListFromRegistry reads this subkey directly through Registry.CurrentUser
        /// instead of through SystemTools.
        /// </summary>
        public static string LicensesSubKey => $@"{GlobalRegSubDir}\Licenses";

        #region License Generating Logics : Offline, Online

        #region Generate License Key

        /// <summary>
        /// generate the license Key for the purchased instrument
        /// </summary>
        private static string GenerateLicenseKey(LicenseRequiredInformation licenseRequiredInformation)
        {
            // Unpacks the four fields of LicenseRequiredInformation in the order LicenseTools
            // expects: the offline flag, the machine or user id, the instrument identity and the
            // expiration date.
            return LicenseTools.EvteRia_GenerateLicenseKey(licenseRequiredInformation.IsOfflineLicense,
                licenseRequiredInformation.UniqueHardwareIdOrUserIdString,
                licenseRequiredInformation.InstrumentSerialNumberAndTypeIdentity,
                licenseRequiredInformation.ExpirationDate);
        }

        /// <summary>
        /// generate the Offline license Key for the purchased instrument. which instrument is determined by the input parameter:  "instrumentSerialNumberAndTypeIdentity"
        /// </summary>
        public static string GenerateOfflineLicenseKey(string instrumentSerialNumberAndTypeIdentity, DateTime expirationDate)
        {
            // Offline keys use GetUniqueMachineId() as their id. Because that method returns a
            // fixed constant, the same inputs give the same id part on every machine.
            return GenerateLicenseKey(new LicenseRequiredInformation(true, GetUniqueMachineId(),
                instrumentSerialNumberAndTypeIdentity, expirationDate));
        }

        /// <summary>
        /// generate the Online license Key for the purchased instrument. which instrument is determined by the input parameter:  "instrumentSerialNumberAndTypeIdentity"
        /// </summary>
        public static string GenerateOnlineLicenseKey(string uniqueOnlineUserId, string instrumentSerialNumberAndTypeIdentity, DateTime expirationDate)
        {
            // Online keys carry the caller's user id instead of the machine id, with the offline
            // flag set to false.
            return GenerateLicenseKey(new LicenseRequiredInformation(false, uniqueOnlineUserId,
                instrumentSerialNumberAndTypeIdentity, expirationDate));
        }

        public static bool ParseLicenseKey(string licenseKey, out LicenseRequiredInformation licenseRequiredInformation, out DateTimeOffset issueTimeStamp)
        {
            // Set to null first so a failed parse leaves it null. RemoveExpiredLicenses relies on
            // this null to detect unparseable licenses.
            licenseRequiredInformation = null;

            // Only on success is a LicenseRequiredInformation built from the parsed parts. The
            // timestamp output is whatever LicenseTools assigned in either case.
            if (LicenseTools.EvteRia_ParseLicenseKey(licenseKey, out var isOfflineLicense, out var uniqueHardwareIdOrUserIdString, out var instrumentSerialNumberAndTypeIdentity, out var expirationDate, out issueTimeStamp))
            {
                licenseRequiredInformation = new LicenseRequiredInformation(isOfflineLicense, uniqueHardwareIdOrUserIdString, instrumentSerialNumberAndTypeIdentity, expirationDate);
                return true;
            }

            return false;
        }

        #endregion Generate License Key

        #region Generate License Application String and License Key

        /// <summary>
        /// Generate License Application String by UniqueMachineId and Hardware fingerprint
        /// </summary>
        public static string GenerateOfflineLicenseApplicationString(string instrumentSerialNumberAndTypeIdentity)
        {
            // The application string combines the fixed id from GetUniqueMachineId with the
            // instrument identity, and ParseLicenseApplicationString reads those two parts back.
            return LicenseTools.EvteRia_GenerateLicenseApplicationString(GetUniqueMachineId(), instrumentSerialNumberAndTypeIdentity);
        }

        public static bool ParseLicenseApplicationString(string licenseApplicationString, out string uniqueMachineId, out string instrumentSerialNumberAndTypeIdentity)
        {
            return LicenseTools.EvteRia_ParseLicenseApplicationString(licenseApplicationString, out uniqueMachineId, out instrumentSerialNumberAndTypeIdentity);
        }

        /// <summary>
        /// Turns a customer's application string straight into a key. Whether it is offline and its
        /// expiration are decided by the caller.
        /// </summary>
        public static string GenerateLicenseKeyFromApplicationString(string licenseApplicationString, bool isOfflineLicense, DateTime expirationDate)
        {
            return LicenseTools.EvteRia_GenerateLicenseKeyFromApplicationString(licenseApplicationString, isOfflineLicense, expirationDate);
        }

        #endregion Generate License Application String and License Key

        #region Instrument Serial Number And Type Identity

        /// <summary>
        /// Joins the serial number and the type name. The parser below requires exactly one
        /// non-empty part on each side of it.
        /// </summary>
        public const string InstrumentSerialNumberAndTypeIdentitySeparator = "_";

        /// <summary>
        /// Produces serial, separator, constant unique type name. For example, serial "123" gives
        /// "123_" followed by the type's constant name.
        /// </summary>
        public static string GenerateInstrumentSerialNumberAndTypeIdentity(string serialNumber, DeviceTypeIdentity deviceTypeIdentity)
        {
            return $"{serialNumber}{InstrumentSerialNumberAndTypeIdentitySeparator}{Types.GetConstantUniqueName(deviceTypeIdentity)}";
        }

        public static bool ParseInstrumentSerialNumberAndTypeIdentity(string instrumentSerialNumberAndType,
            out string serialNumber, out DeviceTypeIdentity deviceTypeIdentity)
        {
            // Outputs are set before any check, so a false return always leaves an empty serial
            // and BeginFlag.
            serialNumber = string.Empty;
            deviceTypeIdentity = DeviceTypeIdentity.BeginFlag;

            if (string.IsNullOrWhiteSpace(instrumentSerialNumberAndType))
            {
                return false;
            }

            // RemoveEmptyEntries drops leading, trailing and doubled separators. A serial or type
            // name that contains '_' yields more than two parts and makes the parse fail.
            var array = instrumentSerialNumberAndType.Split(InstrumentSerialNumberAndTypeIdentitySeparator, StringSplitOptions.RemoveEmptyEntries);
            if (2 == array.Length)
            {
                serialNumber = array[0];

                // The result of this lookup is not checked. The method returns true whenever there
                // are two parts, whatever identity comes back for an unknown name.
                deviceTypeIdentity = Types.FindDeviceIdentityOf26002700ByConstantUniqueName(DeviceTypeIdentity.BeginFlag, array[1]);
                return true;
            }

            return false;
        }

        #endregion Instrument Serial Number And Type Identity

        #endregion License Generating Logics : Offline, Online

        #region License Expiration Date

        /// <summary>
        /// The expiration grace period for EvteRia, the period of time in which to always allow the software to run, even with an expired license (but with limited number of samples to be run)
        /// </summary>
        public const int EvteRiaLicenseGracePeriodDays = 30;

        /// <summary>
        /// the maximum number of samples to be run when license is expired but still in grace period to run the instrument
        /// </summary>
        public const int MaxSampleRowsToBeRunForOutOfGracePeriod = 40;

        #endregion License Expiration Date

        #region Fix Wrong Serial Number

        /// <summary>
        /// The validity window for serial number update codes. Only this class can change it,
        /// through the private setter.
        /// </summary>
        public static TimeSpan SerialNumberUpdateCodeExpirationInDays { get; private set; } = TimeSpan.FromDays(30); //Valid for 30 day

        /// <summary>
        /// Produces a code that records the type, the wrong and correct serial numbers, and the
        /// timestamp. ParseSerialNumberUpdateCode recovers those four values.
        /// </summary>
        public static string GenerateSerialNumberUpdateCode(string instrumentTypeUniqueName,
            string wrongSerialNumber, string correctSerialNumber,
            DateTimeOffset datetimeStamp)
        {
            return LicenseTools.EvteRia_GenerateSerialNumberUpdateCode(instrumentTypeUniqueName,
                wrongSerialNumber, correctSerialNumber,
                datetimeStamp);
        }

        public static bool ParseSerialNumberUpdateCode(string serialNumberCorrectionCode,
            out string? instrumentTypeUniqueName,
            out string? wrongSerialNumber,
            out string? correctSerialNumber,
            out DateTimeOffset datetimeStamp)
        {
            return LicenseTools.EvteRia_ParseSerialNumberUpdateCode(serialNumberCorrectionCode,
                out instrumentTypeUniqueName,
                out wrongSerialNumber,
                out correctSerialNumber,
                out datetimeStamp);
        }

        #endregion Fix Wrong Serial Number

        #region Serial Number

        #region Maintnence of Registered License

        #region Read RegisteredLicense String List

        /// <summary>
        /// Get original string value list
        /// </summary>
        private static Dictionary<string, string> GetLicenseStringList()
        {
            // The single entry point used by the read and check methods. It currently reads only
            // the registry and never the ProgramData file.
            return GetLicenseStringListFromRegistry();
        }

        /// <summary>
        /// Read the string-type values saved in LicenseSubKey, which are all license strings
        /// </summary>
        private static Dictionary<string, string> GetLicenseStringListFromRegistry()
        {
            // A missing subkey gives an empty dictionary. Keys are the registry value names
            // (license ids) and values are the license text.
            var licenseStringList = new Dictionary<string, string>();
            using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(LicensesSubKey))
            {
                if (key != null)
                {
                    var valueNames = key.GetValueNames();
                    if (valueNames != null)
                    {
                        foreach (var valueName in valueNames)
                        {
                            // Values of any registry type are converted with ToString(), so a
                            // non-string value is still returned as text.
                            var valueObj = key.GetValue(valueName);
                            if (valueObj != null)
                            {
                                var strValue = valueObj.ToString();
                                if (strValue != null)
                                {
                                    licenseStringList.Add(valueName, strValue);
                                }
                            }
                        }
                    }
                }

                return licenseStringList;
            }
        }

        /// <summary>
        /// Reads the JSON license file. A missing file, empty content, a failed import or any
        /// exception all give an empty dictionary. Exceptions are only written to the console.
        /// </summary>
        private static Dictionary<string, string> GetLicenseStringListFromProgramDataPath(string? licenseFullFilePathInProgramData = null)
        {
            // Null selects the default ProgramData license file. The synchronize method passes an
            // explicit path here, while the others call it with no argument.
            licenseFullFilePathInProgramData ??= LicenseFileFullPathInProgramDataPath;
            if (File.Exists(licenseFullFilePathInProgramData))
            {
                try
                {
                    string jsonContent = File.ReadAllText(licenseFullFilePathInProgramData);
                    if (!string.IsNullOrEmpty(jsonContent))
                    {
                        var licenseListContentForJson = new LicensesListForJson();
                        if (licenseListContentForJson.ImportFromJson(jsonContent, out Dictionary<string, string> dictFromJson))
                        {
                            return dictFromJson;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading license file: " + ex.Message);
                }
            }

            return [];
        }

        #endregion Read RegisteredLicense String List

        /// <summary>
        /// Read all available licenses from LicenseSubKey and return the valid items and LicenseDetailInformation
        /// </summary>
        public static List<LicenseDetailInformation> GetLicenseDetailInformationList()
        {
            // A pass-through to the registry version. Like that method, it also deletes any stored
            // license that fails to parse.
            return GetLicenseDetailInformationListFromRegistry();
        }

        /// <summary>
        /// Read all available licenses from LicenseSubKey and return the valid items and LicenseDetailInformation
        /// </summary>
        public static List<LicenseDetailInformation> GetLicenseDetailInformationListFromRegistry()
        {
            // This read has a side effect. Every value that parses as empty is deleted from both
            // stores at the end of the method.
            var licenseStringList = GetLicenseStringList();

            var useFullLicenseDetailInformation = new List<LicenseDetailInformation>();

            //Filter out the wrong parsed license of UserLicensingInformation
            var wrongLicenseList = new List<string>();

            foreach (var item in licenseStringList.Values)
            {
                // A license counts as valid here only if LicenseDetailInformation does not report
                // IsEmpty after parsing.
                var licenseDetailInfo = new LicenseDetailInformation(item);

                if (!licenseDetailInfo.IsEmpty)
                {
                    useFullLicenseDetailInformation.Add(licenseDetailInfo);
                }
                else
                {
                    wrongLicenseList.Add(item);
                }
            }

            // sort by ExpirationDate and Instrument without remove any of them, so that it would not affect 
            // the display of right licenses of other instruments. (otherwise it will automatically show the same license for different instruments)
            // sorting rule: ExpirationDate -> instrument, from latest to oldest
            useFullLicenseDetailInformation.Sort((x, y) =>
            {
                // The order is by expiration date, newest first. Ties are broken by
                // DeviceTypeIdentityString in ascending order, so equal dates from different
                // instruments keep a stable order.
                if (x.ExpirationDate.CompareTo(y.ExpirationDate) == 0)
                {
                    return x.DeviceTypeIdentityString.CompareTo(y.DeviceTypeIdentityString);
                }

                return -x.ExpirationDate.CompareTo(y.ExpirationDate);
            });

            // delete the wrong license from registry values
            foreach (var wrongLicenseString in wrongLicenseList)
            {
                // RemoveLicense removes the first registry value and the first file entry with
                // identical text. If the same bad text is stored twice, it appears twice in this
                // list and each call removes one copy.
                RemoveLicense(wrongLicenseString);
            }

            return useFullLicenseDetailInformation;
        }

        /// <summary> 
        /// AddLicense and Synchronizing the RegistryData and ProgramDataData
        /// return false when operation failed
        /// isExistingLicense serves as a output parameter to let the caller whether the license is already 
        /// existing in the system or a new one
        /// </summary>
        public static bool AddLicense(string licenseValue, out bool isExistingLicense, string? licenseFullFilePathInProgramData = null)
        {
            // Writes the license to the registry and to the ProgramData JSON under the same new
            // id. The return value reports only the registry write; file errors are logged to the
            // console and otherwise ignored.
            licenseFullFilePathInProgramData ??= LicenseFileFullPathInProgramDataPath;
            // Set before validation, so a blank license returns false with this flag still false.
            isExistingLicense = false;

            // First try to write to Registry
            var isWriteLicenseToRegistrySuccess = true;

            if (string.IsNullOrWhiteSpace(licenseValue))
            {
                return false;
            }

            // Trimmed before the duplicate checks and storage, so surrounding whitespace never
            // creates a second copy.
            licenseValue = licenseValue.Trim();

            // Generated once and used in both stores. A license added in one call therefore has
            // the same id in the registry and in the JSON file.
            string licenseId = Guid.CreateVersion7().ToString();

            // Duplicates are found by parsed equality (IsEqualTo), not by text. A license whose
            // text parses as empty is never treated as existing, so it is always written.
            if (!IsLicenseAlreadyExistsInRegistry(licenseValue))
            {
                isWriteLicenseToRegistrySuccess = SystemTools.WriteStringToRegistry(LicensesSubKey, licenseId, licenseValue);
            }
            else
            {
                // Reflects only the registry check. A license already in the registry but not yet
                // in the file is still added to the file below.
                isExistingLicense = true;
            }

            // Try to write to ProgramData
            if (!IsLicenseAlreadyExistsInProgramDataPath(licenseValue))
            {
                // Adds the license to the existing file contents and rewrites the whole file.
                var currentLicenseList = GetLicenseStringListFromProgramDataPath();

                currentLicenseList.Add(licenseId, licenseValue);

                // Serialize to JSON
                var licenseListJson = new LicensesListForJson(currentLicenseList);
                string jsonContent = licenseListJson.ExportToJson();

                // Write to file
                try
                {
                    File.WriteAllText(licenseFullFilePathInProgramData, jsonContent);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error writing license file: " + ex.Message);
                }
            }

            return isWriteLicenseToRegistrySuccess;
        }

        private static bool IsLicenseAlreadyExistsInRegistry(string license)
        {
            if (string.IsNullOrWhiteSpace(license))
            {
                return false;
            }

            license = license.Trim();

            var licenseDetailInformation = new LicenseDetailInformation(license);
            if (!licenseDetailInformation.IsEmpty)
            {
                var licenseStringListInRegistry = GetLicenseStringListFromRegistry();
                foreach (var itemValue in licenseStringListInRegistry.Values)
                {
                    var oldDetailInformation = new LicenseDetailInformation(itemValue);
                    if (!oldDetailInformation.IsEmpty)
                    {
                        if (oldDetailInformation.IsEqualTo(licenseDetailInformation))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static bool IsLicenseAlreadyExistsInProgramDataPath(string license)
        {
            if (string.IsNullOrWhiteSpace(license))
            {
                return false;
            }

            license = license.Trim();

            var licenseDetailInformation = new LicenseDetailInformation(license);
            if (!licenseDetailInformation.IsEmpty)
            {
                var licenseStringListInProgramData = GetLicenseStringListFromProgramDataPath();
                foreach (var itemValue in licenseStringListInProgramData.Values)
                {
                    var oldDetailInformation = new LicenseDetailInformation(itemValue);
                    if (!oldDetailInformation.IsEmpty)
                    {
                        if (oldDetailInformation.IsEqualTo(licenseDetailInformation))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary> 
        /// RemoveLicense. This will remove the license from the application
        /// </summary>
        internal static bool RemoveLicense(string licenseValue, string? licenseFullFilePathInProgramData = null)
        {
            // Removes the license by exact text match after trimming, unlike AddLicense, which
            // matches by parsed content. The result reflects only the registry deletion and is
            // true when the text was not in the registry at all.
            licenseFullFilePathInProgramData ??= LicenseFileFullPathInProgramDataPath;

            // First try to write to Registry
            var isWriteLicenseToRegistrySuccess = true;

            if (string.IsNullOrWhiteSpace(licenseValue))
            {
                return false;
            }

            licenseValue = licenseValue.Trim();

            // Remove license from Registry
            var licenseListInRegistry = GetLicenseStringListFromRegistry();
            if (licenseListInRegistry.ContainsValue(licenseValue))
            {
                // Only the first value with matching text is removed in each call.
                var licenseIdInRegistry = licenseListInRegistry.FirstOrDefault(x => x.Value == licenseValue).Key;

                if (licenseIdInRegistry != null)
                {
                    isWriteLicenseToRegistrySuccess = SystemTools.DeleteValueFromRegistry(LicensesSubKey, licenseIdInRegistry);
                }
            }

            // Remove license from ProgramData 
            var licenseListInProgramData = GetLicenseStringListFromProgramDataPath();
            // The file is rewritten only when the text was found. Otherwise it is left untouched.
            if (licenseListInProgramData.ContainsValue(licenseValue))
            {
                var licenseIdInProgramData = licenseListInProgramData.FirstOrDefault(x => x.Value == licenseValue).Key;

                if (licenseIdInProgramData != null)
                {
                    licenseListInProgramData.Remove(licenseIdInProgramData);

                    // Serialize to JSON
                    var licenseListJson = new LicensesListForJson(licenseListInProgramData);
                    var jsonContent = licenseListJson.ExportToJson();

                    // Write to file
                    try
                    {
                        File.WriteAllText(licenseFullFilePathInProgramData, jsonContent);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error writing license file: " + ex.Message);
                    }
                }
            }

            return isWriteLicenseToRegistrySuccess;
        }

        /// <summary>
        /// Remvoe any license from the machine if it's expired
        /// </summary>
        /// <param name="removeExpiredLicenseWithinGracePeriod">
        /// true - remove any expired license;
        /// false - keep any expired license within the grace period
        /// </param>
        public static void RemoveExpiredLicenses(bool removeExpiredLicenseWithinGracePeriod = false)
        {
            // This dictionary is a separate copy of the registry values, so removing licenses
            // inside the loop does not disturb the enumeration.
            var licenseStringList = GetLicenseStringList();

            foreach (var itemValue in licenseStringList.Values)
            {
                // The bool result is not used. A failed parse is detected by the output being
                // null, which ParseLicenseKey guarantees on failure.
                ParseLicenseKey(itemValue, out var licenseRequiredInformation, out var issueTimeStamp);

                // remove any invalid license from the system as well
                if (licenseRequiredInformation == null)
                {
                    RemoveLicense(itemValue);
                    continue;
                }

                // Passing true removes every expired license. With the default false, an expired
                // license is kept while it is no more than EvteRiaLicenseGracePeriodDays past
                // expiry, and removed after that.
                if (IsLicenseDateExpired(licenseRequiredInformation.ExpirationDate, TimeProvider.System))
                {
                    if (removeExpiredLicenseWithinGracePeriod || !IsExpirationDateWithinGracePeriod(licenseRequiredInformation.ExpirationDate, TimeProvider.System))
                    {
                        RemoveLicense(itemValue);
                    }
                }
            }
        }

        /// <summary>
        /// Synchronize the license string list between reigstry and ProgramData path
        /// </summary>
        /// <remarks>
        /// This is needed to be called when software is started up
        /// </remarks>
        public static void SynchronizeLicensesInRegistryAndProgramDataPath(string? licenseFullFilePathInProgramData = null)
        {
            // Intended to run at startup. It makes the file's directory, then copies file-only
            // licenses into the registry and registry-only licenses into the file, comparing by
            // exact text.
            licenseFullFilePathInProgramData ??= LicenseFileFullPathInProgramDataPath;

            try
            {
                string? directoryPath = Path.GetDirectoryName(licenseFullFilePathInProgramData);
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating license directory: " + ex.Message);
                // If the directory cannot be created, nothing is synchronized and neither store is
                // touched.
                return;
            }

            var licensesInRegistry = GetLicenseStringListFromRegistry();

            var licensesInProgramData = GetLicenseStringListFromProgramDataPath(licenseFullFilePathInProgramData);

            // program data path -> registry

            var licensesInProgramData_ButNotExistsInRegistry = new Dictionary<string, string>();
            // File entries whose text is not in the registry are collected first. AddLicense then
            // gives each of them a new id in the registry rather than reusing the file's id.
            foreach (var kvDataPath in licensesInProgramData.Where(a => !licensesInRegistry.ContainsValue(a.Value)))
            {
                licensesInProgramData_ButNotExistsInRegistry.Add(kvDataPath.Key, kvDataPath.Value);
            }

            foreach (var item in licensesInProgramData_ButNotExistsInRegistry)
            {
                AddLicense(item.Value, out _);
            }

            // registry -> program data path

            var licensesInRegistry_ButNotExistsInProgramData = new Dictionary<string, string>();
            // Registry-only entries keep their registry ids in the file. The combined dictionary
            // is then written out in full.
            foreach (var kvRegistry in licensesInRegistry.Where(a => !licensesInProgramData.ContainsValue(a.Value)))
            {
                licensesInRegistry_ButNotExistsInProgramData.Add(kvRegistry.Key, kvRegistry.Value);
            }

            foreach (var item in licensesInRegistry_ButNotExistsInProgramData)
            {
                licensesInProgramData.Add(item.Key, item.Value);
            }

            // Serialize to JSON

            var licenseListJson = new LicensesListForJson(licensesInProgramData);
            string jsonContent = licenseListJson.ExportToJson();

            // Write to file

            try
            {
                File.WriteAllText(licenseFullFilePathInProgramData, jsonContent);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error writing license file: " + ex.Message);
            }
        }

        #endregion Maintnence of Registered License

        #region Judges to Valid Licensing

        /// <summary>
        ///  Check if the expirationDate is of "day" before current day
        /// </summary>
        public static bool IsLicenseDateExpired(DateTime expirationDate, TimeProvider timeProvider)
        {
            // Compares against midnight today. An expiration date of today or later counts as
            // still valid for the whole of today.
            var now = timeProvider.GetLocalNow();
            var currentDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Unspecified);
            // DateTime comparison ignores Kind. For example, an expiration at 23:59 yesterday is
            // earlier than today's midnight and so is expired.
            return expirationDate < currentDate;
        }

        /// <summary>
        /// Determine if the expiration date is of "day" and within grace period
        /// </summary>
        public static bool IsExpirationDateWithinGracePeriod(DateTime expirationDate, TimeProvider timeProvider)
        {
            // Returns true only after the expiration instant has passed and the whole days elapsed
            // are at most the grace period. For example, 30 days and 10 hours past gives Days of
            // 30 and is within the grace period, while 31 days past is not.
            var currentTime = timeProvider.GetLocalNow();
            if (currentTime > expirationDate)
            {
                // grace period 30 days, compare only day part
                var dayDiff = (currentTime - expirationDate).Days;
                // TimeSpan.Days truncates toward zero, so part of a day is not counted as a full
                // day.
                return dayDiff <= EvteRiaLicenseGracePeriodDays;
            }

            return false;
        }

        /// <summary>
        /// The license counts as active if any stored license for this instrument identity, of the
        /// requested offline or online kind, has not expired. theLatestExpirationDate is the latest
        /// expiration among those licenses, or DateTime.MinValue if there are none.
        /// </summary>
        private static bool HasActiveLicenseOfParticularInstrument(string uniqueHardwareIdOrUserIdString,
            string instrumentSerialNumberAndTypeIdentity,
            bool isOfflineLicense,
            out DateTime theLatestExpirationDate,
            out bool hasNoAnyLicense)
        {
            theLatestExpirationDate = DateTime.MinValue;

            var hasActiveLicense = false;
            hasNoAnyLicense = true;

            var licenseStringList = GetLicenseStringList();
            foreach (var itemValue in licenseStringList.Values)
            {
                // Despite its name, this flag is true when the license parses and its instrument
                // identity string matches the requested one exactly.
                bool IsValidMachineId = ParseLicenseKey(itemValue, out var licenseRequiredInformation, out DateTimeOffset issueTimeStamp)
                                        &&
                                        licenseRequiredInformation?.InstrumentSerialNumberAndTypeIdentity == instrumentSerialNumberAndTypeIdentity;

                if (IsValidMachineId)
                {
                    // Cleared by any matching license of either kind. A caller can therefore see
                    // "not active" together with "has a license" when only the other kind exists.
                    hasNoAnyLicense = false;
                }

                // Only licenses later than the latest one seen so far are examined. Any unexpired
                // license is later than every expired one, so it is never skipped when deciding
                // whether the license is active.
                if (licenseRequiredInformation is not null &&
                    isOfflineLicense == licenseRequiredInformation.IsOfflineLicense &&
                    IsValidMachineId && theLatestExpirationDate < licenseRequiredInformation.ExpirationDate)
                {
                    if (!IsLicenseDateExpired(licenseRequiredInformation.ExpirationDate, TimeProvider.System)) // isOfflineLicense, Version: latest
                    {
                        hasActiveLicense = true;
                    }

                    theLatestExpirationDate = licenseRequiredInformation.ExpirationDate;
                }
            }

            return hasActiveLicense;
        }

        /// <summary>
        /// Like the per-instrument check, but any parseable license of the requested kind counts,
        /// whatever instrument it names.
        /// </summary>
        private static bool HasActiveLicenseWithoutConnectedInstrument(string uniqueHardwareIdOrUserIdString,
            bool isOfflineLicense,
            out DateTime theLatestExpirationDate,
            out bool hasNoAnyLicense)
        {
            theLatestExpirationDate = DateTime.MinValue;

            var hasActiveLicense = false;
            hasNoAnyLicense = true;

            var licenseStringList = GetLicenseStringList();
            foreach (var itemValue in licenseStringList.Values)
            {
                bool IsValidMachineId = ParseLicenseKey(itemValue, out var licenseRequiredInformation, out DateTimeOffset issueTimeStamp);

                if (IsValidMachineId)
                {
                    hasNoAnyLicense = false;
                }

                if (licenseRequiredInformation is not null &&
                    isOfflineLicense == licenseRequiredInformation.IsOfflineLicense &&
                    IsValidMachineId && theLatestExpirationDate < licenseRequiredInformation.ExpirationDate)
                {
                    if (!IsLicenseDateExpired(licenseRequiredInformation.ExpirationDate, TimeProvider.System)) // isOfflineLicense, Version: latest
                    {
                        hasActiveLicense = true;
                    }

                    theLatestExpirationDate = licenseRequiredInformation.ExpirationDate;
                }
            }

            return hasActiveLicense;
        }

        /// <summary>
        /// Offline check with no instrument: it uses the fixed id from GetUniqueMachineId and looks
        /// only at offline licenses.
        /// </summary>
        public static bool HasActiveOfflineLicenseWithoutConnectedInstrument(out DateTime theLatestExpirationDate, out bool hasNoAnyLicense)
        {
            return HasActiveLicenseWithoutConnectedInstrument(GetUniqueMachineId(), true, out theLatestExpirationDate, out hasNoAnyLicense);
        }

        public static bool HasActiveOnlineLicenseWithoutConnectedInstrument(string uniqueOnlineUserId, out DateTime theLatestExpirationDate, out bool hasNoAnyLicense)
        {
            return HasActiveLicenseWithoutConnectedInstrument(uniqueOnlineUserId, false, out theLatestExpirationDate, out hasNoAnyLicense);
        }

        /// <summary>
        /// Per-instrument offline check. The identity string must match the one
        /// GenerateInstrumentSerialNumberAndTypeIdentity produced for that instrument.
        /// </summary>
        public static bool HasActiveOfflineLicenseOfParticularInstrument(string instrumentSerialNumberAndTypeIdentity, out DateTime theLatestExpirationDate, out bool hasNoAnyLicense)
        {
            return HasActiveLicenseOfParticularInstrument(GetUniqueMachineId(), instrumentSerialNumberAndTypeIdentity, true, out theLatestExpirationDate, out hasNoAnyLicense);
        }

        public static bool HasActiveOnlineLicenseOfParticularInstrument(string uniqueOnlineUserId, string instrumentSerialNumberAndTypeIdentity, out DateTime theLatestExpirationDate, out bool hasNoAnyLicense)
        {
            return HasActiveLicenseOfParticularInstrument(uniqueOnlineUserId, instrumentSerialNumberAndTypeIdentity, false, out theLatestExpirationDate, out hasNoAnyLicense);
        }

        #endregion Judges to Valid Licensing

        #region Hardware md5 and is this md5 a valid license

        public const string SyrelorNonMachineSpecficUniqueIdForLicense = "SyrelorCustomerUniqueID";

        /// <summary>
        /// GetUniqueMachineId
        /// Either this uses hardware-specific unique id
        /// or this do not consider hardware-specific unique id
        /// Based on this option, the checking of activeness of license would not check the hardware unique id (or not)
        /// The check is to ensure the license given to Syrelor's customer can be only used by the mahines with the specific hardware unique id 
        /// </summary>
        public static string GetUniqueMachineId()
        {
            // Always returns the constant declared above. Offline keys and application strings
            // therefore carry the same id on every computer.
            return SyrelorNonMachineSpecficUniqueIdForLicense;
        }

        /// <summary>
        /// Read once, when the type is initialized. The support email reports this value.
        /// </summary>
        public static Version CurrentAppVersion { get; } = SystemTools.CurrentVersion;

        #endregion Hardware md5 and is this md5 a valid license

        #endregion Serial Number

        #endregion Licensing and Version Locking

        #endregion GNB Devices

        #region Paths

        /// <summary>
        /// These path roots are static initializers that run once, in declaration order, when the
        /// class is first used.
        /// </summary>
        public static string RootPathOfSavingDataOfEvteRia { get; } = ApplicationTools.EvteRiaMyDocumentDataPathForCurrentUser;

        public static string LogsRootPath { get; } = ApplicationTools.EvteRiaLogFullPath;

        public static string TempRootPath { get; } = ApplicationTools.EvteRiaTempFullPath;

        /// <summary>
        /// DownloadedInstallationSaveFilePath is initialized from TempRootPath, so it must stay
        /// declared after it. If it were moved above, TempRootPath would still be null and
        /// Path.Combine would throw during type initialization.
        /// </summary>
        public static string ProgramDataRootPath { get; } = ApplicationTools.EvteRiaPathInProgramDataForAllUsers;

        /// <summary>
        /// Path to save the temporary Downloaded installation file. This is used for manual update
        /// </summary>
        public static string DownloadedInstallationSaveFilePath { get; } = Path.Combine(TempRootPath, "EvteRia_x64.exe");

        #endregion Paths
    }
}
