/*
 * Holds the PMT baseline gain, baseline offset and high voltage reported by an Instrument2600HMI
 * device. Each value is kept as an integer in thousandths, and Parse and GetParameterValues pass
 * these integers through unchanged. The double properties divide by 1000 when read, and clamp and
 * multiply by 1000 when written. The Set/Get_Actual methods reach the integers directly and apply
 * no range check.
 */
using LiteDB;
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Devices.DataFrame.StatusReturnResults
{
    /// <summary> 
    /// This class is for receiving the return (response) for 0x11 Get PMT Baseline Gain & HV.
    /// </summary>
    public class StatusReturn2600H_11_PMTBaselineAndHV : StatusReturn
    {
        /// <summary>
        /// Limits used only by the double setters; Parse and the Set..._Actual methods do not apply
        /// them.
        /// </summary>
        public const double MinPMTBaselineGain = 0.01;
        public const double MaxPMTBaselineGain = 30.00;
        public const double MinPMTBaselineOffset = -1.0;
        public const double MaxPMTBaselineOffset = 0.5;
        public const double MinPMTHighVoltage = 0;
        public const double MaxPMTHighVoltage = 1.2;

        /// <summary>
        /// Thousandths of a gain unit; the default 1000 reads as 1.0.
        /// </summary>
        [Editable(false)]
        protected int PMTBaselineGain_Actual { get; private set; } = 1000;
        /// <summary>
        /// The default 500 reads as 0.5 volts.
        /// </summary>
        [Editable(false)]
        protected int PMTBaselineOffset_Actual { get; private set; } = 500;
        /// <summary>
        /// The default 400 reads as 0.4 volts.
        /// </summary>
        [Editable(false)]
        protected int PMTHighVoltage_Actual { get; private set; } = 400;

        public StatusReturn2600H_11_PMTBaselineAndHV(byte[] input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2600H_11_PMTBaselineAndHV(string input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }

        [Display(Name = "PMT Baseline Gain (0.01 - 30.0)", Description = "PMT Baseline Gain (0.01 - 30.0)")]
        public double PMTBaselineGain
        {
            // Casting to double before dividing avoids integer division, so 2500 gives 2.5.
            get => (double)this.PMTBaselineGain_Actual / 1000;
            set
            {
                // Out-of-range input is clamped, not rejected, so 40 becomes 30 and is stored as
                // 30000.
                if (value < StatusReturn2600H_11_PMTBaselineAndHV.MinPMTBaselineGain) value = StatusReturn2600H_11_PMTBaselineAndHV.MinPMTBaselineGain;
                if (value > StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTBaselineGain) value = StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTBaselineGain;
                // The cast truncates toward zero, so any part finer than a thousandth is dropped.
                this.PMTBaselineGain_Actual = (int)(value * 1000);
            }
        }
        /// <summary>
        /// Shows two decimals, so 2.5 shows as "2.50 units".
        /// </summary>
        [BsonIgnore]
        public string PMTBaselineGainString => $"{this.PMTBaselineGain:F2} units";

        [Display(Name = "PMT Baseline Offset (-1.0 - 0.5 volts)", Description = "PMT Baseline Offset (-1.0 - 0.5 volts)")]
        public double PMTBaselineOffset
        {
            get => (double)this.PMTBaselineOffset_Actual / 1000;
            set
            {
                if (value < StatusReturn2600H_11_PMTBaselineAndHV.MinPMTBaselineOffset) value = StatusReturn2600H_11_PMTBaselineAndHV.MinPMTBaselineOffset;
                if (value > StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTBaselineOffset) value = StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTBaselineOffset;
                // Negative offsets scale the same way, so -0.25 is stored as -250.
                this.PMTBaselineOffset_Actual = (int)(value * 1000);
            }
        }
        /// <summary>
        /// Shows one decimal, so finer settings kept in the thousandths do not appear in this text.
        /// </summary>
        [BsonIgnore]
        public string PMTBaselineOffsetString => $"{this.PMTBaselineOffset:F1} volts";

        [Display(Name = "PMT High Voltage (0.0 - 1.2 volts)", Description = "PMT High Voltage (0.0 - 1.2 volts)")]
        public double PMTHighVoltage
        {
            get => (double)this.PMTHighVoltage_Actual / 1000;
            set
            {
                if (value < StatusReturn2600H_11_PMTBaselineAndHV.MinPMTHighVoltage) value = StatusReturn2600H_11_PMTBaselineAndHV.MinPMTHighVoltage;
                if (value > StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTHighVoltage) value = StatusReturn2600H_11_PMTBaselineAndHV.MaxPMTHighVoltage;
                this.PMTHighVoltage_Actual = (int)(value * 1000);
            }
        }
        [BsonIgnore]
        public string PMTHighVoltageString => $"{this.PMTHighVoltage:F1} volts";

        /// <summary>
        /// These skip the clamping in the double setters, so any integer can be stored, including
        /// one outside the listed ranges.
        /// </summary>
        public void SetPMTBaselineGain_Actual(int value) => this.PMTBaselineGain_Actual = value;
        public int GetPMTBaselineGain_Actual() => this.PMTBaselineGain_Actual;
        public void SetPMTBaselineOffset_Actual(int value) => this.PMTBaselineOffset_Actual = value;
        public int GetPMTBaselineOffset_Actual() => this.PMTBaselineOffset_Actual;
        public void SetPMTHighVoltage_Actual(int value) => this.PMTHighVoltage_Actual = value;
        public int GetPMTHighVoltage_Actual() => this.PMTHighVoltage_Actual;

        /// <summary>
        /// Accepts only exactly three parameters from an Instrument2600HMI device; any other
        /// identity or count returns false and changes nothing.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 3 && this.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
            {
                int i;
                // Raw integers are stored without clamping; a field that fails to parse keeps its
                // current value, starting from the default.
                if (int.TryParse(this.ResponseParameters[0], out i))
                    this.PMTBaselineGain_Actual = i;
                if (int.TryParse(this.ResponseParameters[1], out i))
                    this.PMTBaselineOffset_Actual = i;
                if (int.TryParse(this.ResponseParameters[2], out i))
                    this.PMTHighVoltage_Actual = i;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the raw thousandths in the order Parse reads them, so this output parses back to
        /// the same values.
        /// </summary>
        public override string[] GetParameterValues()
        {
            List<string> values = new List<string>()
            {
                this.PMTBaselineGain_Actual.ToString(),
                this.PMTBaselineOffset_Actual.ToString(),
                this.PMTHighVoltage_Actual.ToString()
            };
            return values.ToArray();
        }
    }
}
