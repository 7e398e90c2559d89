/*
 * Result objects for database operations: a success flag and an error message, plus subclasses
 * that add what each operation produced. These extras include an exported URI, an imported method
 * or worksheet name, sigma-limit controls, or imported calibration rows. The calibration result
 * also derives checks on how old and how complete the imported calibration is. Values are set in
 * the constructors.
 */
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Worksheet;
using LiteDB;
using System.Windows;

namespace WelmeTia.Devices.EvteRia.Repository
{
    public class DbOpsReturnValue
    {
        private DbOpsReturnValue() { }
        public DbOpsReturnValue(bool isSuccess, string errorMessage)
        {
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
        public bool IsSuccess { get; protected set; }
        /// <summary>
        /// Defaults to empty when the private parameterless constructor is used.
        /// </summary>
        public string ErrorMessage { get; protected set; } = string.Empty;
    }

    public class DbOpsReturnValueExportMethod : DbOpsReturnValue
    {
        public DbOpsReturnValueExportMethod(bool isSuccess, string errorMessage, string exportedUri) : base(isSuccess, errorMessage)
        {
            ExportedUri = exportedUri;
        }

        public string ExportedUri { get; protected set; }
    }

    public class DbOpsReturnValueExportWorksheet : DbOpsReturnValue
    {
        public DbOpsReturnValueExportWorksheet(bool isSuccess, string errorMessage, string exportedUri) : base(isSuccess, errorMessage)
        {
            ExportedUri = exportedUri;
        }

        public string ExportedUri { get; protected set; }
    }

    public class DbOpsReturnValueGetQCSigmaLimitsControl : DbOpsReturnValue
    {
        public DbOpsReturnValueGetQCSigmaLimitsControl(bool isSuccess, string errorMessage, List<QCSigmaLimitsControlItem> controls, bool isAqueousMethod) : base(isSuccess, errorMessage)
        {
            Controls = controls;
            IsAqueousMethod = isAqueousMethod;
        }

        public List<QCSigmaLimitsControlItem> Controls { get; private set; }
        public bool IsAqueousMethod { get; private set; }
    }

    public class DbOpsReturnValueImportCalibration : DbOpsReturnValue
    {
        /// <summary>
        /// Holds the same list reference as ImportedCalibrationSampleRows and may be null.
        /// </summary>
        private List<SyrelorWorksheetItem>? calibrationSampleRows;
        public DbOpsReturnValueImportCalibration(bool isSuccess, string errorMessage, CalibrationResult importedCalibrationResult, List<SyrelorWorksheetItem>? importedCalibrationSampleRows) : base(isSuccess, errorMessage)
        {
            calibrationSampleRows = importedCalibrationSampleRows;

            // Fixed 12-hour threshold read by IsWarningTimeRangeSurpassed.
            WarningTimeRangeInHours = 12;

            ImportedCalibrationResult = importedCalibrationResult;
            ImportedCalibrationSampleRows = calibrationSampleRows;
        }

        [BsonIgnore]
        public int WarningTimeRangeInHours { get; private set; }

        [BsonIgnore]
        public bool IsWarningTimeRangeSurpassed
        {
            get
            {
                if (calibrationSampleRows != null)
                {
                    // Keeps finished Standard rows, sorts them by EndRunDateTime ascending and
                    // takes the first.
                    var lastCalibration = calibrationSampleRows.Select(a => a).Where(a => a.SampleType == Types.SampleTypeOf26002700.Standard && a.IsFinished).OrderBy(a => a.EndRunDateTime).FirstOrDefault();

                    if (lastCalibration != null)
                    {
                        // True when that row ended more than 12 hours before now, so 13 h ago
                        // gives true and exactly 12 h or less gives false. A null list or no
                        // finished Standard row gives false.
                        if ((DateTimeOffset.Now - lastCalibration.EndRunDateTime).TotalHours > this.WarningTimeRangeInHours) { return true;}
                    }
                }

                return false;
            }
        }

        public CalibrationResult ImportedCalibrationResult { get; private set; }
        public List<SyrelorWorksheetItem>? ImportedCalibrationSampleRows { get; private set; }


        [BsonIgnore]
        public bool HasImportedCalibrationResult
        {
            get
            {
                bool result = false;

                if (ImportedCalibrationSampleRows != null)
                {
                    // Needs more than two Standard rows, whether finished or not, so 3 counts as
                    // imported and 2 does not; a null list gives false.
                    if (ImportedCalibrationSampleRows.Count(a => a.SampleType == Types.SampleTypeOf26002700.Standard) > 2) { result = true; }
                }

                return result;
            }
        }
    }

    public class DbOpsReturnValueImportMethod : DbOpsReturnValue
    {
        public DbOpsReturnValueImportMethod(bool isSuccess, string errorMessage, EPA_Method newMethod, string newMethodUniqueName) : base(isSuccess, errorMessage)
        {
            NewMethod = newMethod;
            NewMethodUniqueName = newMethodUniqueName;
        }

        public EPA_Method NewMethod { get; private set; }

        public string NewMethodUniqueName { get; private set; }
    }

    public class DbOpsReturnValueImportWorksheet : DbOpsReturnValue
    {
        public DbOpsReturnValueImportWorksheet(bool isSuccess, string errorMessage, bool sameNameTargetExisted, string newWorksheetFileName) : base(isSuccess, errorMessage)
        {
            SameNameTargetExisted = sameNameTargetExisted;
            NewWorksheetFileName = newWorksheetFileName;
        }

        public bool SameNameTargetExisted { get; private set; }

        public string NewWorksheetFileName { get; private set; }
    }
}
