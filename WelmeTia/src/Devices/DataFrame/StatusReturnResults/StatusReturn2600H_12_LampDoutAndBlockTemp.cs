/*
 * Holds the lamp Dout and lamp block temperature reported by an Instrument2600HMI device, each
 * kept as an integer in thousandths. Parse and GetParameterValues move the integers unchanged. The
 * double properties scale by 1000 and apply the Min/Max constants only when a value is written
 * through them.
 */
using LiteDB;
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Devices.DataFrame.StatusReturnResults
{
    /// <summary> 
    /// This class is for receiving the return (response) for 0x12 Get Lamp Dout & Block Temperature.
    /// </summary>
    public class StatusReturn2600H_12_LampDoutAndBlockTemp : StatusReturn
    {
        /// <summary>
        /// Limits applied by the double setters only.
        /// </summary>
        public const double MinLampDout = 0;
        public const double MaxLampDout = 2.1;
        public const double MinLampBlockTemperature = 40;
        public const double MaxLampBlockTemperature = 70;

        /// <summary>
        /// Thousandths of a volt; the default 1000 reads as 1.0.
        /// </summary>
        [Editable(false)]
        protected int LampDout_Actual { get; private set; } = 1000;
        /// <summary>
        /// Thousandths of a degree; the default 45000 reads as 45.0 °C.
        /// </summary>
        [Editable(false)]
        protected int LampBlockTemperature_Actual { get; private set; } = 45000;

        public StatusReturn2600H_12_LampDoutAndBlockTemp(byte[] input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2600H_12_LampDoutAndBlockTemp(string input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }

        [Display(Name = "Lamp Dout (0.01 - 2.1)", Description = "Lamp Dout (0.01 - 2.1)")]
        public double LampDout
        {
            get => (double)this.LampDout_Actual / 1000;
            set
            {
                // Input is clamped to 0 to 2.1, so 3.0 becomes 2.1 before scaling.
                if (value < StatusReturn2600H_12_LampDoutAndBlockTemp.MinLampDout) value = StatusReturn2600H_12_LampDoutAndBlockTemp.MinLampDout;
                if (value > StatusReturn2600H_12_LampDoutAndBlockTemp.MaxLampDout) value = StatusReturn2600H_12_LampDoutAndBlockTemp.MaxLampDout;
                this.LampDout_Actual = (int)(value * 1000);
            }
        }
        [BsonIgnore]
        public string LampDoutString => $"{this.LampDout:F2} volts";

        [Display(Name = "Lamp Block Temperature (40°C - 70°C)", Description = "Lamp Block Temperature (40°C - 70°C)")]
        public double LampBlockTemperature
        {
            get => (double)this.LampBlockTemperature_Actual / 1000;
            set
            {
                // 75 becomes 70 and is stored as 70000; 35 becomes 40.
                if (value < StatusReturn2600H_12_LampDoutAndBlockTemp.MinLampBlockTemperature) value = StatusReturn2600H_12_LampDoutAndBlockTemp.MinLampBlockTemperature;
                if (value > StatusReturn2600H_12_LampDoutAndBlockTemp.MaxLampBlockTemperature) value = StatusReturn2600H_12_LampDoutAndBlockTemp.MaxLampBlockTemperature;
                this.LampBlockTemperature_Actual = (int)(value * 1000);
            }
        }
        [BsonIgnore]
        public string LampBlockTemperatureString => $"{this.LampBlockTemperature:F1} °C";

        /// <summary>
        /// Direct access that skips the clamping.
        /// </summary>
        public void SetLampDout_Actual(int value) => this.LampDout_Actual = value;
        public int GetLampDout_Actual() => this.LampDout_Actual;
        public void SetLampBlockTemperature_Actual(int value) => this.LampBlockTemperature_Actual = value;
        public int GetLampBlockTemperature_Actual() => this.LampBlockTemperature_Actual;

        /// <summary>
        /// Accepts exactly two parameters from an Instrument2600HMI device; otherwise it returns
        /// false and leaves both values as they were.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 2 && this.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
            {
                int i;
                // A field that fails int.TryParse keeps its current value.
                if (int.TryParse(this.ResponseParameters[0], out i))
                    this.LampDout_Actual = i;
                if (int.TryParse(this.ResponseParameters[1], out i))
                    this.LampBlockTemperature_Actual = i;

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns raw thousandths in the same order Parse reads them.
        /// </summary>
        public override string[] GetParameterValues()
        {
            List<string> values = new List<string>()
            {
                this.LampDout_Actual.ToString(),
                this.LampBlockTemperature_Actual.ToString()
            };
            return values.ToArray();
        }
    }
}
