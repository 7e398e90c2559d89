/*
 * Turns an embedded JSON text into a Changelog object whose ReleaseList holds one ChangeLogItem
 * per release, each with a version, a release date and a list of change lines. Data flows one way:
 * the CurrentChangeLogs getter reads the ChangelogReleaseJSON string and passes it to
 * JsonSerializer, which builds a Changelog and its ChangeLogItem entries through their
 * parameterless constructors and public setters. The parsed object is kept in a static field and
 * handed to every later caller. The second embedded string, ChangelogPreReleaseJSON, has the same
 * shape but no shown code path parses it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

using WelmeTia.Utilities;

namespace EvteRia.Model
{
    /// <summary>
    /// Holds the release history shown to users, built once from the embedded release JSON and
    /// shared through CurrentChangeLogs.
    /// </summary>
    public class Changelog
    {
        /// <summary>
        /// Parameterless constructor so System.Text.Json can create the instance during
        /// deserialization.
        /// </summary>
        public Changelog() { }
        /// <summary>
        /// Filled from the "ReleaseList" array by name. Stays null on an instance made with the
        /// constructor and never deserialized.
        /// </summary>
        public List<ChangeLogItem> ReleaseList { get; set; }

        #region Singleton CurrentChangeLogs

        /// <summary>
        /// Cached result of the first successful parse. It stays null while parsing fails, so each
        /// read retries.
        /// </summary>
        static Changelog? cachedChangelog;

        //
        // Summary:
        //     Gets the current changelogs.
        //
        // Returns:
        //     Returns the current changelogs.
        public static Changelog? CurrentChangeLogs
        {
            // Once the cache is filled, every caller gets the same Changelog instance, not a copy.
            // ReleaseList and each ChangeList are ordinary mutable lists with public setters, so a
            // caller that sorts, adds to or replaces them changes what all later readers of this
            // property see. Callers that only display the history should therefore treat the
            // result as read-only.
            get
            {
                // The check and assignment are not locked, so two threads reading at once may both
                // parse. Each gets an equal list and the later one wins.
                if (cachedChangelog == null)
                {
                    // Only the parse sits inside the try, so a failure never escapes the getter.
                    // Because nothing is cached on failure, each later read parses the whole
                    // string again and passes a new exception to DebugTools.HandleException. A
                    // broken edit to the release JSON therefore shows up on every access, not just
                    // the first one.
                    try
                    {
                        // Parses the release JSON only. The pre-release list below is never read
                        // by this property.
                        Changelog? deserialized = JsonSerializer.Deserialize<Changelog>(ChangelogReleaseJSON);
                        // A null result, such as a literal "null" document, leaves the cache empty
                        // rather than storing null as a success.
                        if (deserialized != null)
                        {
                            // The check above rejects only a null result. A document of {} still
                            // deserializes to a Changelog, and because ReleaseList has no
                            // initializer it stays null; that object is cached as a success. A
                            // document with "ReleaseList": [] is cached with zero entries. Callers
                            // therefore also need to handle a null or empty ReleaseList, not just
                            // a null Changelog.
                            cachedChangelog = deserialized;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A malformed entry, for example a Version string that System.Version
                        // cannot parse, lands here and the property returns null.
                        DebugTools.HandleException(ex);
                    }
                }
                // Callers must handle null, which means no changelog could be parsed.
                return cachedChangelog;
            }
        }
        #endregion

        /// <summary>
        /// Release entries, listed newest first. Each Version must parse as System.Version, such as
        /// "1.2026.11.1" with four parts, and each ReleaseDate must be ISO 8601 with an offset so
        /// it maps to DateTimeOffset.
        /// </summary>
        private static string ChangelogReleaseJSON
        {
            // The deserializer adds entries to ReleaseList in the order they appear in this array,
            // and nothing here sorts them. Placing a new release at the top is the only thing that
            // keeps the list newest first. The default JsonSerializer options reject trailing
            // commas and comments. A stray comma after the last object or after the last
            // ChangeList string therefore makes the parse throw, and CurrentChangeLogs then
            // returns null. An escaped \" inside a change line becomes a plain quote character in
            // the parsed string.
            get
            {
                // Raw string literal, so inner quotes need only JSON escaping such as \" and no C#
                // escaping. Indentation up to the closing quotes is stripped.
                return """
                {
                    "ReleaseList": [
                        { 
                            "Version": "1.2026.11.1",
                            "ReleaseDate": "2026-11-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3840) Note 55: R2 QC check will be set as Not In Use in the built-in methods of EPA 1631 and EPA 1630. It can be enabled in the custom methods",
                                "(#4090) Support 4 X 6 250ml Rack",
                                "(#4130) Automatically save and restore the pinned status for worksheet list tab pages",
                                "(#4131) Automatically save and restore the last autosampler rack settings",
                                "(#4144) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.10.1",
                            "ReleaseDate": "2026-10-13T09:00:00-04:00",
                            "ChangeList": [
                                "(#4138) An urgent fix for failing to run EPA 1630 method in some cultures",
                                "(#4133) Allow updating incorrect serial number via update code",
                                "(#4132) Fixed a chart printing issue"
                            ]
                        },
                        { 
                            "Version": "1.2026.9.1",
                            "ReleaseDate": "2026-09-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3532) Allow importing calibration",
                                "(#4124) Fixed a severe communication issue with the early batches of 2700",
                                "(#4129) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.8.1",
                            "ReleaseDate": "2026-08-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#4097) Allow forcibly resuming the running sequence when suspended due to QC failure",
                                "(#4098) Allow removing audit mark \"X\" when performed \"Reset Selected Modified Rows to Original\"",
                                "(#4104) Fixed a severe audit bug when updating a finished sample row during running a sequence",
                                "(#4107) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.7.1",
                            "ReleaseDate": "2026-07-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#4076) Introduced the new method QC limits",
                                "(#4077) Introduced the new QC editor for the new method QC limits",
                                "(#4091) Security patch and other improvements",
                                "(#4096) Updated Clean and Sample event tables for EPA 1631 on 2600H"
                            ]
                        },
                        { 
                            "Version": "1.2026.6.1",
                            "ReleaseDate": "2026-06-19T09:00:00-04:00",
                            "ChangeList": [
                                "(#4069) Support both of culture specific and custom decimal separators when export to Excel",
                                "(#4073) Update some method QC limits",
                                "(#4085) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.5.1",
                            "ReleaseDate": "2026-05-29T09:00:00-04:00",
                            "ChangeList": [
                                "(#3808) Allow using ng/g (nanogram per gram) and ug/g (or mcg/g) (microgram per gram) as unit for any calibration related sample type in liquid based methods",
                                "(#3829) Allow to Copy/Paste(Overwrite) All Row Data to/from Clipboard",
                                "(#3872) Extra naming pattern for MD/MS/MSD sample types",
                                "(#4051) A more friendly way to choose primary species of mercury",
                                "(#4057) Bugfix: Instrument COM port list and External autosampler COM list may not be able to drop down after theme switching",
                                "(#4059) Allow using extra prefixes icv/ccv for IPR/OPR sample types",
                                "(#4061) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.4.3",
                            "ReleaseDate": "2026-04-27T09:00:00-04:00",
                            "ChangeList": [
                                "(#3936) Allow using pg (picogram) as unit for any calibration related sample types in both of liquid-based and gas-based worksheet",
                                "(#4053) Urgent bugfix for license registration"
                            ]
                        },
                        { 
                            "Version": "1.2026.4.2",
                            "ReleaseDate": "2026-04-22T09:00:00-04:00",
                            "ChangeList": [
                                "(#3935) Added pg(picogram)/trap and μg(microgram)/trap as units of Raw Result for gas-based worksheet",
                                "(#4043/#4048) Security patch and other improvements",
                                "(#4049) Urgent bugfix for license registration"
                            ]
                        },
                        { 
                            "Version": "1.2026.4.1",
                            "ReleaseDate": "2026-04-13T09:00:00-04:00",
                            "ChangeList": [
                                "(#3834) Allow using culture-specific decimal separator",
                                "(#3943) Allow viewing Event Table files in built-in default methods without creating a custom method",
                                "(#4027) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.3.1",
                            "ReleaseDate": "2026-03-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#3975) Provide support for IEH Auto Sampler",
                                "(#4006) Allow updating sample name of \"Finished\" sample rows from preset sample name list",
                                "(#4010/#4017) Security patch and other improvements"
                            ]
                        },
                        { 
                            "Version": "1.2026.2.1",
                            "ReleaseDate": "2026-02-13T09:00:00-04:00",
                            "ChangeList": [
                                "(#3969) Provide support for serial port version of 2600"
                            ]
                        },
                        { 
                            "Version": "1.2026.1.1",
                            "ReleaseDate": "2026-01-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3853) Release of version 1.2026.1.1"
                            ]
                        }
                    ]
                }
                """;
            }
        }

        /// <summary>
        /// Same shape as the release JSON, kept for earlier versions. Nothing in this class reads
        /// it.
        /// </summary>
        private static string ChangelogPreReleaseJSON
        {
            // Every Version in this list has Major 0, while the release list uses Major 1.
            // Version.CompareTo compares Major before Minor, Build and Revision. For example,
            // 0.2025.7.1 compares lower than 1.2026.1.1 because 0 < 1, and the later parts are
            // never checked. If both lists were merged and sorted by Version, all of these entries
            // would fall below every release entry.
            get
            {

                // Any edit here must keep the same schema so it can still be deserialized into
                // Changelog.
                return """
                {
                    "ReleaseList": [
                        { 
                            "Version": "0.2025.7.1",
                            "ReleaseDate": "2025-07-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#3608) Copy/Paste multiple rows of content for columns of \"Sample Name\" and \"Sample Mass\"/\"Sample Volume",
                                "(#3698) Support custom sample row input tag for each sample type",
                                "(#3761) Switch ON/OFF for printing Scan Results (AD12)",
                                "(#3762) Flags and Audit columns should not be allowed to be hidden",
                                "(#3763) Add extra information in the header (and/or) footer when print the whole worksheet",
                                "(#3769) Record serial number of instrument at Worksheet level",
                                "(#3841) Auto Sampler motion variables won't be set when switch off \"Ignore Auto Sampler\"",
                                "(#3843) Fixed bug of Peak Detect Method wasn't unchecked when reuse a worksheet editor"
                            ]
                        },
                        { 
                            "Version": "0.2025.5.1",
                            "ReleaseDate": "2025-05-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3599) Display baseline and AD12 when running Hardware Tester for 2600",
                                "(#3710) Allow inserting rows from Clipboard",
                                "(#3791) Fixed Syncfusion WPF memory leak issue",
                                "(#3814) Fixed bug of invalid character in default filename when export RAW data",
                                "(#3815) Only override ETF/ETFX for rows in the selected range",
                                "(#3821) Fixed bug of UserOut 0 - UserOut 5 had been hidden from Hardware Test for 2700"
                            ]
                        },
                        { 
                            "Version": "0.2025.4.1",
                            "ReleaseDate": "2025-04-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3463) Control Charting and Printing",
                                "(#3799) Press Delete key to remove unwanted autocomplete entries",
                                "(#3805) Force lifting auto sampler needle before running auto sampler Move command"
                            ]
                        },
                        { 
                            "Version": "0.2025.3.1",
                            "ReleaseDate": "2025-03-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#3739) Automatically assign default built-in/custom etf/etfx when the sample name of an unfinished and not-running sample row was changed"
                            ]
                        },
                        { 
                            "Version": "0.2025.2.1",
                            "ReleaseDate": "2025-02-28T09:00:00-04:00",
                            "ChangeList": [
                                "(#3469) Allow switching reporting units",
                                "(#3781-1) Fixed the bug of unable to automatically re-calculate worksheet when a peak was manually changed",
                                "(#3781-2) Close Peak Chart window when close its related Worksheet Editor",
                                "(#3783) Sort COM ports by port index"
                            ]
                        },
                        { 
                            "Version": "0.2025.1.1",
                            "ReleaseDate": "2025-01-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#3468) New Auto Sampler Picker, supports drag selection and other features",
                                "(#3522) Allow moving needle position without closing Auto Sampler Picker when performing Auto Sampler moving test",
                                "(#3706) Add a designated blank command for 2600/2700 in ETF/ETFX editor",
                                "(#3713) Batch printing peak chart of multiple selected sample rows",
                                "(#3732) Start default e-mail client when click \"Help -> Technical Support\"",
                                "(#3748) Extra protection and warning for PMT High Voltage of 2700 settings",
                                "(#3753) Lower the minimum height of peak detecting for T700 method 1630",
                                "(#3756) Refresh Worksheet Editor before starting Flush process"
                            ]
                        },
                        { 
                            "Version": "0.2024.11.1",
                            "ReleaseDate": "2024-11-29T09:00:00-04:00",
                            "ChangeList": [
                                "(#3551) Overlap peaks of two sample rows",
                                "(#3624) Peak Chart window will no longer block the main window",
                                "(#3651) Print Peak Window for one sample row"
                            ]
                        },
                        { 
                            "Version": "0.2024.10.1",
                            "ReleaseDate": "2024-10-31T09:00:00-04:00",
                            "ChangeList": [
                                "(#3478) Print the whole worksheet",
                                "(#3652) Calculate peak area as early as there is a detected peak"
                            ]
                        },
                        { 
                            "Version": "0.2024.9.1",
                            "ReleaseDate": "2024-09-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3490) Dynamic columns for different Hg species",
                                "(#3625) Allow copying a single cell instead of a whole row of worksheet",
                                "(#3660) Change behavior of pressing \"Delete\" key from \"Delete selected rows\" to \"Delete content of selected cell\". The only way to delete row(s) will be using right-click context menu.",
                                "(#3703) Install Syrelor Drivers to display friendly device name"
                            ]
                        },
                        { 
                            "Version": "0.2024.8.1",
                            "ReleaseDate": "2024-08-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3541) Replaced the legacy Peak Chart View with a more modern peak chart view",
                                "(#3586) Allow showing and logging extra trace information",
                                "(#3686) Fixed a minor defect of ETF/ETFX editor raising false error messages",
                                "(#3687) Forbid to display peak of a running sample in multiple sample peaks view",
                                "(#3695) Updated default Sample process for ASTM D6350 Natural Gas, EPA 1631 and EPA IO-5",
                                "(#3696) Add a shortcut to Logs folder under \"Help\" menu"
                            ]
                        },
                        { 
                            "Version": "0.2024.7.1",
                            "ReleaseDate": "2024-07-16T09:00:00-04:00",
                            "ChangeList": [
                                "(#3628) Fixed a switch theme app crash when enabled snap window style that was caused by third-party framework",
                                "(#3632) Provide change logs",
                                "(#3659) Fixed a press HOME key app crash that was caused by third-party framework",
                                "(#3664) Calculate and show Baseline and Baseline Deviation for 2600/2700 peaks",
                                "(#3670) Add a new flag of \"FB\" (Forced baseline)",
                                "(#3676) fixed add new peak (for non-peak retention window) bug",
                                "(#3678/#3587) Add system information at \"About\""
                            ]
                        },
                        { 
                            "Version": "0.2024.6.1",
                            "ReleaseDate": "2024-06-28T09:00:00-04:00",
                            "ChangeList": [
                                "(#3466) Added Status Panel for 2600 and 2700",
                                "(#3533) Automatically check for update",
                                "(#3621) Persistently save \"Ignore Auto Sampler\" status",
                                "(#3622) Allow toggling hide/show status for Sample Name Tooltip",
                                "(#3643) Fixed a UI bug that may cause app crash",
                                "(#3649) Only show legends and text information for selected curves in 2700 status panel",
                                "(#3653) Allow typing sample location directly in worksheet editor, and allow one click to open sample picker",
                                "(#3657) Change \"System Flush\" to \"Argon Inlet Flow\" from menu and task panel tab",
                                "(#3658) Remove V1/V2/V3 and Syringe Pump/Reset from 2700 Hardware Tester",
                                "(#3661) Fixed wrong peak re-calculating/detecting failure warning",
                                "(#3662) Use different icons for re-scanning COM ports button and re-calculating spreadsheet button",
                                "(#3673) Fixed reset edited peak bug for 2700 sample peaks"
                            ]
                        },
                        { 
                            "Version": "0.2024.5.2",
                            "ReleaseDate": "2024-05-20T09:00:00-04:00",
                            "ChangeList": [
                                "(#3616) Fixed a progress bar bug that may cause app crash",
                                "(#3630) Correct Sample.ETFX for method 1630",
                                "(#3639) Fixed a bug of app crash that was caused by Windows Update",
                                "(#3642) Set StringOut text limit to 150, and value field to \"-\" as StringOut command shows \"Note\" on the screen"
                            ]
                        },
                        { 
                            "Version": "0.2024.5.1",
                            "ReleaseDate": "2024-05-03T09:00:00-04:00",
                            "ChangeList": [
                                "(#3546/#3601) Fixed a wrong information bug when create a worksheet",
                                "(#3573) Allow type-to-edit \"Sample Name\" for existing sample rows",
                                "(#3591) Clear up \"Save As\" field when switching ETF/ETFX files in ETF/ETFX editor",
                                "(#3598) Fixed Valve switch bug for 2700",
                                "(#3594) Fixed a ETF/ETFX editor save bug",
                                "(#3600) Fixed a COM port blocking bug when there is no auto sampler connected",
                                "(#3602) Fixed a AD12 scan bug, will not suspend a running sequence when a AD12 warn occurs",
                                "(#3603) Change \"Modified Time\" when import/export a worksheet",
                                "(#3609) Add extra information about Total/Methyl Hg when create a worksheet",
                                "(#3610) Allow input operator and description when create a worksheet",
                                "(#3610) Allow input \"Aliquot Volume\", \"Analysis Volume\", \"Sample Mass\", \"External Dilution\" and \"Digest Volume\" when insert multiple rows or insert from sample pattern",
                                "(#3612) Fixed a information bug when stop a running sequence",
                                "(#3610) Allow input operator and description when create a worksheet",
                                "(#3615) A temporary fix for app crash that was caused by progress bar"
                            ]
                        },
                        { 
                            "Version": "0.2024.4.2",
                            "ReleaseDate": "2024-04-30T09:00:00-04:00",
                            "ChangeList": [
                                "(#3572) Fixed a worksheet export bug",
                                "(#3582) Add Snap (Smart Window) feature support to EvteRia",
                                "(#3584) Add some mistake-proofing on EvteRia installation"
                            ]
                        }
                    ]
                }
                """;
            }
        }
    }

    /// <summary>
    /// One release entry. Its property names must match the JSON keys "Version", "ReleaseDate" and
    /// "ChangeList".
    /// </summary>
    public class ChangeLogItem
    {
        /// <summary>
        /// ChangeLogItem has no explicit constructor, so the deserializer uses the implicit
        /// parameterless one. These initializers run first, and JSON values overwrite them only for
        /// keys that are present. An entry with no "Version" key keeps 0.0.0.0. A two-part string
        /// such as "1.2" parses with Build and Revision set to -1, so it compares lower than
        /// 1.2.0.0. Writing all four parts keeps comparisons between entries consistent.
        /// </summary>
        public Version Version { get; set; } = new Version(0, 0, 0, 0);
        /// <summary>
        /// MinValue marks a missing date. The offset in the JSON, such as -04:00, is kept as it is.
        /// </summary>
        public DateTimeOffset ReleaseDate { get; set; } = DateTimeOffset.MinValue;

        /// <summary>
        /// Starts as an empty list, so a missing "ChangeList" still gives no entries instead of
        /// null.
        /// </summary>
        public List<string> ChangeList { get; set; } = new List<string>();
    }
}
