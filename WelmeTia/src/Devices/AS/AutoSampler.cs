/*
 * Abstract base for autosampler drivers. It holds the active model, the per-model message suffixes
 * and rack limits, the rack and mat configuration, the error-code text lookup, and the handler
 * hooks. Concrete subclasses build the device commands and parse the replies. The static Create
 * factories pick a subclass by model and pass it either a ready Mat or lists of rack types. The
 * suffix, family and limit properties read the current model on every call, so they follow a model
 * change at once. Racks are built either by SetRackSettings from rack types or copied from a Mat,
 * and SetMat stores a mat before copying its racks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using static WelmeTia.Devices.AS.Rack;

namespace WelmeTia.Devices.AS
{
    /// <summary>
    /// Only a subclass can create an instance, because the parameterless constructor is private and
    /// every other path goes through a protected constructor that takes a model.
    /// </summary>
    public abstract class AutoSampler
    {
        /// <summary>
        /// Public key strings for the X and Y values of four corners; this class does not read them
        /// itself.
        /// </summary>
        public const string TopLeft_X_Name = "TopLeft_X";
        public const string TopLeft_Y_Name = "TopLeft_Y";
        public const string TopRight_X_Name = "TopRight_X";
        public const string TopRight_Y_Name = "TopRight_Y";
        public const string BottomLeft_X_Name = "BottomLeft_X";
        public const string BottomLeft_Y_Name = "BottomLeft_Y";
        public const string BottomRight_X_Name = "BottomRight_X";
        public const string BottomRight_Y_Name = "BottomRight_Y";

        /// <summary>
        /// AIM models end both commands and responses with CR LF; GetCommandSuffix chooses these
        /// for every model except IEH01.
        /// </summary>
        public const string AIM_ASCommandSuffix = "\r\n";
        public const string AIM_ASCommandResponseSuffix = "\r\n";

        /// <summary>
        /// The reset response ends with CR alone for both families, unlike ordinary AIM responses.
        /// </summary>
        public const string AIM_IEH_resetCommandSuffix = "\r";
        /// <summary>
        /// IEH01 uses a single CR for both commands and responses.
        /// </summary>
        public const string IEH_ASCommandSuffix = "\r";
        public const string IEH_ASCommandResponseSuffix = "\r";

        /// <summary>
        /// The numeric values are used as indices into the per-model lists below, so they must stay
        /// contiguous from 0.
        /// </summary>
        public enum AutoSamplerModel
        {
            AIM3200 = 0,
            AIM3300 = 1,
            AIM3600 = 2,
            IEH01 = 3,
        }
        /// <summary>
        /// Lists are indexed by the AutoSamplerModel value, so entry order must match the enum
        /// values 0..3.
        /// </summary>
        private static readonly List<string> _AutoSamplerModelList = new List<string>(4)
        {
            "AIM 3200",
            "AIM 3300",
            "AIM 3600",
            "IEH 01"
        };

        /// <summary>
        /// Each rack-limit list has one entry per model, in enum order. A model added to the enum
        /// without an entry here falls back to index 0 in AutoSamplerModelToInt.
        /// </summary>
        private static readonly List<int> _MaxNumberOfWashStationRack = new List<int>(4) { 1, 1, 1, 1 };
        private static readonly List<int> _MaxNumberOfStandardRack = new List<int>(4) { 1, 1, 1, 1 };
        /// <summary>
        /// Standards racks may have at most 22 ways on AIM 3300 and AIM 3600, and at most 10 on AIM
        /// 3200 and IEH01.
        /// </summary>
        private static readonly List<int> _MaxWaysOfStandardsRack = new List<int>(4) { 10, 22, 22, 10 };
        /// <summary>
        /// Sample-rack counts per model, for example 7 for AIM 3600. SetRackSettings also uses this
        /// list to cap the number of standards rack settings.
        /// </summary>
        private static readonly List<int> _MaxNumbersOfSampleRack = new List<int>(4) { 2, 3, 7, 3 };

        /// <summary>
        /// Codes 0..25 form one block and 100..106 form another. Beginning, Divider1, Divider2 and
        /// Ending are aliases that mark the block bounds used to size and shift the message table.
        /// Several names share a value, so turning such a value back into a name may give either
        /// alias.
        /// </summary>
        public enum ErrorNumber
        {
            Beginning = 0,
            NoError = 0,
            ElectronicsError = 1,
            ProgramMemoryChecksumError = 2,
            ConfigurationMemoryChecksumError = 3,
            RAMTestError = 4,
            AxisInitialisationError = 5,
            X_AxisPositionErrorCollisionWasDetected = 6,
            Y_AxisPositionErrorCollisionWasDetected = 7,
            Z_AxisPositionErrorCollisionWasDetected = 8,
            Reserved1 = 9,
            Reserved2 = 10,
            X_AxisMovementError = 11,
            Y_AxisMovementError = 12,
            Z_AxisMovementError = 13,
            Reserved3 = 14,
            Reserved4 = 15,
            InvalidCommand = 16,
            InvalidNumberOfParameters = 17,
            ParameterOutOfRange = 18,
            InvalidConfigurationVariable = 19,
            SpecifiedConfigurationValueOutOfRange = 20,
            EnvelopeError = 21,
            EEPROMReadError = 22,
            EEPROMWriteError = 23,
            TimedMoveError = 24,
            ProfileLengthError = 25,
            Divider1 = 25,
            Divider2 = 100,
            RackNumberError = 100,
            SampleNumberError = 101,
            MatTypeError = 102,
            RackTypeError = 103,
            DiluterConfigurationError = 104,
            DiluterCommunicationError = 105,
            UnknownAutoSamplerError = 106,
            Ending = 106
        }

        /// <summary>
        /// Builds a fresh list on every read, so callers may modify the result without affecting
        /// later lookups.
        /// </summary>
        protected static List<string> ErrorInformationList
        {
            get
            {
                // The table has no slots for 26..99. Capacity is 26 device-side codes (0..25) plus
                // 7 host-side codes (100..106), so 33 entries.
                var capacity = ((int)ErrorNumber.Divider1 - (int)ErrorNumber.Beginning + 1) + ((int)ErrorNumber.Ending - (int)ErrorNumber.Divider2 + 1);
                // The capacity only reserves memory, and the list still has Count 0 until SetCount
                // runs.
                var result = new List<string>(capacity);
                // SetCount makes the 33 slots addressable through the span; every slot is then
                // filled below.
                System.Runtime.InteropServices.CollectionsMarshal.SetCount(result, capacity);
                // The span writes straight into the list's backing array. It is only used here,
                // before the list is returned, while the list is not resized.
                var span = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(result);
                // Shifts host-side codes down so code 100 lands at index 26: 25 + 1 - 100 = -74,
                // and 100 - 74 = 26.
                var offset = (int)ErrorNumber.Divider1 + 1 - (int)ErrorNumber.Divider2;

                // Device-side codes 0..25 map one to one onto indices 0..25.
                span[(int)ErrorNumber.NoError] = "No Error";
                span[(int)ErrorNumber.ElectronicsError] = "Electronics error - The main PCB must be replaced";
                span[(int)ErrorNumber.ProgramMemoryChecksumError] = "Program memory checksum error";
                span[(int)ErrorNumber.ConfigurationMemoryChecksumError] = "Configuration memory checksum error";
                span[(int)ErrorNumber.RAMTestError] = "RAM Test error";
                span[(int)ErrorNumber.AxisInitialisationError] = "Axis initialisation error";
                span[(int)ErrorNumber.X_AxisPositionErrorCollisionWasDetected] = "X-Axis position error - Collision was detected";
                span[(int)ErrorNumber.Y_AxisPositionErrorCollisionWasDetected] = "Y-Axis position error - Collision was detected";
                span[(int)ErrorNumber.Z_AxisPositionErrorCollisionWasDetected] = "Z-Axis position error - Collision was detected";
                span[(int)ErrorNumber.Reserved1] = "Reserved";
                span[(int)ErrorNumber.Reserved2] = "Reserved";
                span[(int)ErrorNumber.X_AxisMovementError] = "X-axis movement error - Movement was detected on the X-axis without being commanded to move";
                span[(int)ErrorNumber.Y_AxisMovementError] = "Y-axis movement error - Movement was detected on the T-axis without being commanded to move";
                span[(int)ErrorNumber.Z_AxisMovementError] = "Z-axis movement error - Movement was detected on the Z-axis without being commanded to move";
                span[(int)ErrorNumber.Reserved3] = "Reserved";
                span[(int)ErrorNumber.Reserved4] = "Reserved";
                span[(int)ErrorNumber.InvalidCommand] = "Invalid command";
                span[(int)ErrorNumber.InvalidNumberOfParameters] = "Invalid number of parameters - the command had too many or too few parameters";
                span[(int)ErrorNumber.ParameterOutOfRange] = "Parameter out of range - one of the parameters supplied by the command is out of range";
                span[(int)ErrorNumber.InvalidConfigurationVariable] = "Invalid configuration variable";
                span[(int)ErrorNumber.SpecifiedConfigurationValueOutOfRange] = "Specified configuration value out of range";
                span[(int)ErrorNumber.EnvelopeError] = "Envelope error - the probe was commanded to move to a position outside of its operating envelope";
                span[(int)ErrorNumber.EEPROMReadError] = "EEPROM read error";
                span[(int)ErrorNumber.EEPROMWriteError] = "EEPROM write error";
                span[(int)ErrorNumber.TimedMoveError] = "Timed move error - the probe did not perform the move in the required time";
                span[(int)ErrorNumber.ProfileLengthError] = "Profile length error - Vi, Vf, A and J parameters result in a profile too large to fit in memory";
                // The host-side block uses the offset. For example, RackNumberError (100) lands at
                // 26 and UnknownAutoSamplerError (106) at 32, the last slot.
                span[(int)ErrorNumber.RackNumberError + offset] = "Rack number error - the specified rack number is out of range";
                span[(int)ErrorNumber.SampleNumberError + offset] = "Sample number error - the specified sample number is out of range.";
                span[(int)ErrorNumber.MatTypeError + offset] = "Mat type error - the specified mat type is invalid";
                span[(int)ErrorNumber.RackTypeError + offset] = "Rack type error - the specified rack type is out of range";
                span[(int)ErrorNumber.DiluterConfigurationError + offset] = "Diluter Configuration Error -the specified configuration is out of range";
                span[(int)ErrorNumber.DiluterCommunicationError + offset] = "Diluter Communication Error - diluter failed to respond to communication from the Autosampler";
                span[(int)ErrorNumber.UnknownAutoSamplerError + offset] = "Unknown auto sampler error";

                return result;
            }
        }

        /// <summary>
        /// Codes 0..25 index the table directly, and codes 100..106 are shifted to indices 26..32.
        /// Any other code, including 26..99 and negatives, yields an empty string.
        /// </summary>
        public static string GetErrorInformation(int errNo)
        {
            // Each call to ErrorInformationList builds all 33 strings anew before one entry is
            // read. For example, 18 returns the parameter-out-of-range text.
            if (errNo <= (int)ErrorNumber.ProfileLengthError && errNo >= (int)ErrorNumber.NoError)
                return ErrorInformationList[errNo];
            else if (errNo <= (int)ErrorNumber.UnknownAutoSamplerError && errNo >= (int)ErrorNumber.RackNumberError)
                return ErrorInformationList[errNo + ((int)ErrorNumber.Divider1) - (int)ErrorNumber.RackNumberError + 1];

            // Unknown codes return an empty string rather than null or an exception, so callers
            // can use the result without a null check.
            return "";
        }

        /// <summary>
        /// Each subclass returns an ASCommand for one device action; nothing in this class sends
        /// the commands.
        /// </summary>
        public abstract ASCommand GetCommandModelStatus();
        public abstract ASCommand GetCommandReset();
        public abstract ASCommand GetCommandMoveUp();
        public abstract ASCommand GetCommandMoveDown();
        public abstract ASCommand GetCommandWashStation();
        public abstract ASCommand GetCommandMoveToXYPosition(NeedlePosition position);
        public abstract ASCommand GetCommandMoveToSample(SamplePosition position);
        public abstract ASCommand GetCommandCurrentNeedlePosition();
        public abstract ASCommand GetCommandCurrentSysId();
        /// <summary>
        /// If no mat type is given, FlatPackSampleMat is used, the same type the list-based
        /// constructor gives Mat.Create.
        /// </summary>
        public abstract ASCommand GetCommandSetMat(Mat.AutoSamplerMatType matType = Mat.AutoSamplerMatType.FlatPackSampleMat);
        public abstract ASCommand GetCommandSetRack(int rackIndex, int waysOfRack);

        /// <summary>
        /// The overloads accept the reply as text or as raw bytes. The bool return and the out
        /// parameters carry the parsed body and any error number and text.
        /// </summary>
        public abstract bool ParseResponse(string originalResponse, out string responseBody, out bool isError, out int errorNumber, out string errorInformation);
        public abstract bool ParseResponse(byte[] response, out string responseBody, out bool isError, out int errorNumber, out string errorInformation);
        public abstract bool ParsePositionReadResponse(byte[] response, out NeedlePosition position, out bool isError, out int errorNumber, out string errorInformation);

        public abstract string Name { get; }
        public abstract string Description { get; }
        /// <summary>
        /// Starts empty, and ClearUniqueIdentifier sets it back to empty rather than null.
        /// </summary>
        public string UniqueIdentifier { get; protected set; } = string.Empty;
        public abstract NeedlePosition CurrentNeedlePosition { get; protected set; }
        /// <summary>
        /// The private setter means only the constructors and ChangeCurrentAutoSamplerModel can
        /// change the model.
        /// </summary>
        public AutoSamplerModel CurrentAutoSamplerModel { get; private set; }

        public void SetUniqueIdentifier(string uniqueIdentifier)
        {
            UniqueIdentifier = uniqueIdentifier;
        }

        public void ClearUniqueIdentifier()
        {
            UniqueIdentifier = string.Empty;
        }

        /// <summary>
        /// Any model other than IEH01 counts as AIM, because IsIEHAutoSamplerModel returns false by
        /// default.
        /// </summary>
        public bool IsIEH_AutoSampler
        {
            get
            {
                return IsIEHAutoSamplerModel(CurrentAutoSamplerModel);
            }
        }
        /// <summary>
        /// Always the opposite of IsIEH_AutoSampler, so any model value outside the enum counts as
        /// AIM.
        /// </summary>
        public bool IsAIM_AutoSampler
        {
            get
            {
                return (!IsIEH_AutoSampler);
            }
        }

        /// <summary>
        /// Reads the model on each access. IEH01 gets a single CR and every other model gets CR LF.
        /// </summary>
        public string CommandSuffix
        {
            get
            {
                return GetCommandSuffix(CurrentAutoSamplerModel);
            }
        }
        /// <summary>
        /// Encodes a new array on every read: two bytes for AIM models and one byte for IEH01.
        /// </summary>
        public byte[] CommandSuffixBytes
        {
            get
            {
                return Encoding.ASCII.GetBytes(CommandSuffix);
            }
        }
        public string CommandResponseSuffix
        {
            get
            {
                return GetCommandResponseSuffix(CurrentAutoSamplerModel);
            }
        }
        public byte[] CommandResponseSuffixBytes
        {
            get
            {
                return Encoding.ASCII.GetBytes(CommandResponseSuffix);
            }
        }
        /// <summary>
        /// Does not depend on the model: it is always the single CR, even for AIM, whose other
        /// responses end in CR LF.
        /// </summary>
        public byte[] ResetCommandResponseSuffixBytes
        {
            get
            {
                return Encoding.ASCII.GetBytes(AIM_IEH_resetCommandSuffix);
            }
        }

        /// <summary>
        /// Checks for IEH01 directly instead of calling IsIEHAutoSamplerModel. Both give the same
        /// split for the four defined models.
        /// </summary>
        public static string GetCommandSuffix(AutoSamplerModel autoSamplerModel)
        {
            // IEH01 does not use "LF" suffix
            return ((autoSamplerModel == AutoSamplerModel.IEH01) ? IEH_ASCommandSuffix : AIM_ASCommandSuffix);
        }
        public static string GetCommandResponseSuffix(AutoSamplerModel autoSamplerModel)
        {
            // IEH01 does not use "LF" suffix
            return ((autoSamplerModel == AutoSamplerModel.IEH01) ? IEH_ASCommandResponseSuffix : AIM_ASCommandResponseSuffix);
        }

        /// <summary>
        /// Only the model field changes. Racks, rack-type settings and the mat built for the
        /// previous model stay as they are, while suffixes, family flags and limits switch at once.
        /// </summary>
        public void ChangeCurrentAutoSamplerModel(AutoSamplerModel autoSamplerModel)
        {
            this.CurrentAutoSamplerModel = autoSamplerModel;
        }

        public abstract void SetNeedleDownHeight(int regularHeight_BuiltIn, int irregularHeight_BuiltIn, int regularHeight_3X8_External, int regularHeight_4X6_External);

        /// <summary>
        /// Field initializers run before either constructor body, so every instance starts with
        /// this wash-station rack.
        /// </summary>
        protected Rack WashStationRack = new Rack_WashStation_1_By_1();   // Default Wash Station Type
        /// <summary>
        /// Each type-settings list runs in parallel with a Rack list. SetRackSettings fills both
        /// from one input, but SetStandardRacks and SetSampleRacks replace only the Rack lists.
        /// </summary>
        protected List<AutoSamplerRackType> StandardsRackTypeSettings = new List<AutoSamplerRackType>();
        protected List<Rack> StandardRacks = new List<Rack>();
        protected List<AutoSamplerRackType> SampleRackTypeSettings = new List<AutoSamplerRackType>();
        protected List<Rack> SampleRacks = new List<Rack>();

        /// <summary>
        /// Private, so no subclass can skip choosing a model.
        /// </summary>
        private AutoSampler()
        {
        }

        /// <summary>
        /// Empty or null sample settings leave SampleRacks empty. The mat is still built from
        /// whatever racks were set.
        /// </summary>
        protected AutoSampler(AutoSamplerModel model, IList<AutoSamplerRackType> standardsRackSettings, IList<AutoSamplerRackType> sampleRackSettings)
        {
            // The model must be set first, because SetRackSettings caps the count with
            // MaxNumberOfSampleRack, which reads the current model.
            CurrentAutoSamplerModel = model;

            // Runs even for null or empty input, which only clears the lists and returns false;
            // the result is ignored here.
            SetStandardRackTypes(standardsRackSettings);
            if (sampleRackSettings != null && sampleRackSettings.Count > 0)
                SetSampleRackTypes(sampleRackSettings);

            // The mat is always created on this path, even when both rack lists are empty, so
            // CurrentMat is not null after this constructor.
            MatSettings = Mat.Create(model, StandardRacks, SampleRacks, null, Mat.AutoSamplerMatType.FlatPackSampleMat);
        }

        /// <summary>
        /// With a null mat, racks stay empty and MatSettings stays null.
        /// </summary>
        protected AutoSampler(AutoSamplerModel model, Mat mat)
        {
            CurrentAutoSamplerModel = model;

            if (mat != null)
            {
                // If the mat's standards list is null or empty, the racks stay empty. The
                // rack-type settings lists are never filled on this path.
                SetStandardRacks(mat.StandardRacks);
                SetSampleRacks(mat.SampleRacks);

                // The mat reference itself is kept, while its racks were copied element by element
                // into this object's own lists, so later edits to the mat's lists do not reach
                // StandardRacks or SampleRacks.
                MatSettings = mat;
            }
        }

        /// <summary>
        /// Set only through SetWashStationPosition or a subclass; nothing here derives it from
        /// WashStationRack.
        /// </summary>
        public NeedlePosition WashStationPosition { get; protected set; }
        public void SetWashStationPosition(NeedlePosition position)
        {
            this.WashStationPosition = position;
        }
        /// <summary>
        /// These limit properties look up the static per-model tables through the current model on
        /// every read.
        /// </summary>
        public int MaxNumberOfWashStationRack
        {
            get
            {
                return GetMaxNumberOfWashStationRack(CurrentAutoSamplerModel);
            }
        }
        public int MaxWaysOfStandardRack
        {
            get
            {
                return GetMaxWaysOfStandardRack(CurrentAutoSamplerModel);
            }
        }
        public int MaxNumberOfSampleRack
        {
            get
            {
                return GetMaxNumberOfSampleRack(CurrentAutoSamplerModel);
            }
        }
        /// <summary>
        /// These are settable properties, not events, so any holder can replace or invoke them. No
        /// code in this class raises any of them.
        /// </summary>
        public EventHandler<AutoSamplerTimeOutEventArgs> OnAutoSamplerTimeOut { get; set; }
        public EventHandler<AutoSamplerErrorEventArgs> OnAutoSamplerWrongRackNumber { get; set; }
        public EventHandler<AutoSamplerErrorEventArgs> OnAutoSamplerWrongRackType { get; set; }
        public EventHandler<AutoSamplerErrorEventArgs> OnAutoSamplerWrongSampleNumber { get; set; }
        public EventHandler<AutoSamplerErrorEventArgs> OnAutoSamplerWrongMatType { get; set; }
        public EventHandler<AutoSamplerCollisionEventArgs> OnAutoSamplerCollision { get; set; }
        public EventHandler<AutoSamplerErrorEventArgs> OnAutoSamplerError { get; set; }
        public EventHandler<AutoSamplerSucceededEventArgs> OnAutoSamplerSucceeded { get; set; }
        /// <summary>
        /// Virtual, so a subclass can add behaviour to connection-state changes;
        /// ChangeConnectStatus only assigns the flag.
        /// </summary>
        public virtual bool IsConnected { get; protected set; } = false;
        public virtual void ChangeConnectStatus(bool newStatus)
        {
            this.IsConnected = newStatus;
        }

        /// <summary>
        /// Gives a read-only view of MatSettings. It is null only after the Mat constructor is
        /// given a null mat.
        /// </summary>
        public Mat CurrentMat { get { return MatSettings; } }
        protected Mat MatSettings { get; set; } = null;
        /// <summary>
        /// Goes through SetRackSettings, so it also clears and rebuilds StandardsRackTypeSettings
        /// and caps the count by the sample-rack limit.
        /// </summary>
        protected bool SetStandardRackTypes(IList<AutoSamplerRackType> rackSettings)
        {
            return this.SetRackSettings(ref this.StandardsRackTypeSettings, ref this.StandardRacks, rackSettings);
        }
        /// <summary>
        /// Replaces only the built racks and leaves StandardsRackTypeSettings as it is.
        /// </summary>
        protected bool SetStandardRacks(IList<Rack> stdRacks)
        {
            bool ret = false;
            // A null or empty list leaves the existing racks untouched and returns false.
            if (stdRacks != null && stdRacks.Count > 0)
            {
                ret = true;
                // The list object is kept and refilled, not replaced.
                this.StandardRacks.Clear();
                this.StandardRacks.AddRange(stdRacks);
            }
            return ret;
        }
        /// <summary>
        /// Public, unlike the standards counterpart. With null or empty input it still clears both
        /// sample lists before returning false.
        /// </summary>
        public bool SetSampleRackTypes(IList<AutoSamplerRackType> rackSettings)
        {
            return this.SetRackSettings(ref this.SampleRackTypeSettings, ref this.SampleRacks, rackSettings);
        }
        protected bool SetSampleRacks(IList<Rack> smpRacks)
        {
            bool ret = false;
            if (smpRacks != null && smpRacks.Count > 0)
            {
                ret = true;
                this.SampleRacks.Clear();
                this.SampleRacks.AddRange(smpRacks);
            }
            return ret;
        }
        /// <summary>
        /// Returns a copy, so callers can change the result without touching the stored settings.
        /// </summary>
        public virtual IList<AutoSamplerRackType> GetSampleRackTypes()
        {
            return (new List<AutoSamplerRackType>(this.SampleRackTypeSettings));
        }

        /// <summary>
        /// A null mat is replaced by a default for the current family before being stored. The
        /// return value reports whether both rack lists were replaced.
        /// </summary>
        public virtual bool SetMat(Mat mat)
        {
            if (mat == null)
            {
                // The overload that takes a bool picks a default mat for the IEH or AIM family of
                // the current model.
                mat = Mat.Create(IsIEH_AutoSampler);
            }

            MatSettings = mat;
            // MatSettings is assigned before the racks are copied, so after a false return
            // CurrentMat can hold a mat whose racks were not applied.
            return SetRacksByMat(mat);
        }

        /// <summary>
        /// SetMat never passes null, so the null check only matters for overrides or direct calls.
        /// </summary>
        protected virtual bool SetRacksByMat(Mat mat)
        {
            bool ret = false;
            if (mat != null)
            {
                // The && short-circuits, so when the standard racks are empty the sample racks are
                // left unchanged.
                ret = SetStandardRacks(mat.StandardRacks) && SetSampleRacks(mat.SampleRacks);
            }
            return ret;
        }

        /// <summary>
        /// Both target lists are cleared before validation, so a rejected input still wipes the
        /// previous racks.
        /// </summary>
        protected bool SetRackSettings(ref List<AutoSamplerRackType> targetSettings, ref List<Rack> targetPacks, IList<AutoSamplerRackType> rackSettings)
        {
            // The lists are cleared before the input is checked, which is why rejected input still
            // empties them.
            if (null != targetSettings)
                targetSettings.Clear();
            if (null != targetPacks)
                targetPacks.Clear();

            if (rackSettings == null || rackSettings.Count < 1 || targetPacks == null || targetSettings == null)
                return false; // invalid setup

            // The count is capped by the model's sample-rack limit for both standard and sample
            // settings. For example, with AIM 3200 and five settings, only the first two are kept.
            var setupSize = (this.MaxNumberOfSampleRack > rackSettings.Count) ? rackSettings.Count : this.MaxNumberOfSampleRack;

            for (int i = 0; i < setupSize; ++i)
            {
                targetSettings.Add((AutoSamplerRackType)rackSettings[i]);
                // One Rack is created per accepted setting, keeping both target lists the same
                // length and order.
                targetPacks.Add(Rack.Create(rackSettings[i]));
            }
            return true;
        }

        /// <summary>
        /// Throws NotImplementedException for any value outside the four listed models.
        /// </summary>
        public static AutoSampler Create(AutoSamplerModel autoSamplerModel, Mat mat)
        {
            AutoSampler autoSampler;
            // The mat, possibly null, goes unchanged to the subclass constructor; only a value
            // outside the four models throws.
            switch (autoSamplerModel)
            {
                case AutoSamplerModel.AIM3200:
                    autoSampler = new AS_AIM3200(mat);
                    break;
                case AutoSamplerModel.AIM3300:
                    autoSampler = new AS_AIM3300(mat);
                    break;
                case AutoSamplerModel.AIM3600:
                    autoSampler = new AS_AIM3600(mat);
                    break;
                case AutoSamplerModel.IEH01:
                    autoSampler = new AS_IEH01(mat);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return autoSampler;
        }

        public static AutoSampler Create(AutoSamplerModel autoSamplerModel, IList<AutoSamplerRackType> standardsRackSettings, IList<AutoSamplerRackType> sampleRackSettings)
        {
            AutoSampler autoSampler;
            // Null or empty rack lists are passed straight through; the base constructor treats
            // them as no racks rather than as an error.
            switch (autoSamplerModel)
            {
                case AutoSamplerModel.AIM3200:
                    autoSampler = new AS_AIM3200(standardsRackSettings, sampleRackSettings);
                    break;
                case AutoSamplerModel.AIM3300:
                    autoSampler = new AS_AIM3300(standardsRackSettings, sampleRackSettings);
                    break;
                case AutoSamplerModel.AIM3600:
                    autoSampler = new AS_AIM3600(standardsRackSettings, sampleRackSettings);
                    break;
                case AutoSamplerModel.IEH01:
                    autoSampler = new AS_IEH01(standardsRackSettings, sampleRackSettings);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return autoSampler;
        }
        /// <summary>
        /// A default branch returning false makes every value outside the enum count as AIM,
        /// matching IsAIM_AutoSampler.
        /// </summary>
        public static bool IsIEHAutoSamplerModel(AutoSamplerModel model)
        {
            bool ret;
            switch (model)
            {
                case AutoSamplerModel.AIM3200:
                    ret = false;
                    break;
                case AutoSamplerModel.AIM3300:
                    ret = false;
                    break;
                case AutoSamplerModel.AIM3600:
                    ret = false;
                    break;
                case AutoSamplerModel.IEH01:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Returns a copy, so callers cannot alter the shared model list.
        /// </summary>
        public static List<string> AutoSamplerModelList
        {
            get
            {
                // ToList makes a new list on every read.
                return (_AutoSamplerModelList.ToList());
            }
        }

        /// <summary>
        /// The attribute only hints to the JIT to inline these small lookups; results are the same
        /// either way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetMaxNumberOfWashStationRack(AutoSamplerModel model)
        {
            // The index from AutoSamplerModelToInt is always 0..3, and all four limit lists have
            // exactly four entries.
            return _MaxNumberOfWashStationRack[AutoSamplerModelToInt(model)];
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetMaxWaysOfStandardRack(AutoSamplerModel model)
        {
            return _MaxWaysOfStandardsRack[AutoSamplerModelToInt(model)];
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetMaxNumberOfSampleRack(AutoSamplerModel model)
        {
            return _MaxNumbersOfSampleRack[AutoSamplerModelToInt(model)];
        }

        /// <summary>
        /// Returns 1 for every model, since every entry in that list is 1.
        /// </summary>
        public static int GetMaxNumberOfStandardRack(AutoSamplerModel model)
        {
            return _MaxNumberOfStandardRack[AutoSamplerModelToInt(model)];
        }

        /// <summary>
        /// Out-of-range model values map to index 0, so an unknown model gets the AIM 3200 limits
        /// rather than throwing.
        /// </summary>
        private static int AutoSamplerModelToInt(AutoSamplerModel model)
        {
            int idx = (int)model;
            // The bound is checked against one list, but it holds for all four because each has
            // four entries. For example, (AutoSamplerModel)9 gives index 0, so the limits are 1
            // wash station, 10 ways and 2 sample racks.
            if (idx < 0 || idx > (_MaxWaysOfStandardsRack.Count - 1))
                return 0; // 3200 : the full spec
            else
                return idx;
        }
    }
}
