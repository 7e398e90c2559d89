using System;
using System.ComponentModel.DataAnnotations;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.DataFrame
{
    /// <summary>
    /// I - Idle State Command:
    /// </summary>
    /// <remarks>
    /// "Query Idle State:
    /// Protocol Hex Characters: F5 B0 08 FF (proLight_0.30 version V1.26 and beyond). 
    /// These characters must be the first four character in the incomming frame. “F5 B0 08” are the frame identifiers. “FF” is the device ID number.
    /// Data Frame: 49 01 01 31 36 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 35 38 
    /// (proLight_0.30 version V1.26 and beyond). 
    /// “49”(‘I’) tells us this is a ‘Idle State’ command. “01” is the function number. “01” requests the query portion of the command. “31 36 30” are headspace oven temerature. 
    /// “2C” (‘,’) is a ASCII comma delimiter. Both, “30 30 30” and “30 2c” “30 30 30” are all expansion, or available places for additional user features. Next seventeen three byte,
    /// and two byte. ASCII groupings are valve 1 through 15 states. Valve 1 through 11 are activiated, 12 and 15 are undermined. “30 30 30 “ is the Booster Fan Idle State.
    /// “2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 38 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 30 30 30 2C 35 38 “ are all expansion, or
    /// available places for additional user features. “58” is the checksum character. 
    /// Function ID: 01
    /// The response to the controller with the idle state parameters will be as follows:
    /// prolight-v.0.30(1.26 and beyond)Data Frame # of Bytes	Description	ID Nodes in Data Frame StatusReturn
    /// All statusReturns must contain the generic start of frame sequence: “F5 B0” and device type ID byte with a count byte for a total of 5 bytes."
    /// </remarks>
    public class StatusReturn2700_08_IdleState : StatusReturn
    {

        #region Constructor

        public StatusReturn2700_08_IdleState(byte[] input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2700_08_IdleState(string input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        #endregion Constructor

        #region Backing Store

        /// <summary>
        /// The 10000 upper bound is applied only by the display setter. Values parsed from the
        /// device are not limited by it.
        /// </summary>
        public const double TrapHeaterIdleTemperature_Max = 10000;
        [Display(Name = "Trap Heater Idle Temperature (0 - Undetermined) °C", Description = "Trap Heater Idle Temperature (0 - Undetermined) °C")]
        public double TrapHeaterIdleTemperature_Display
        {
            get { return TrapHeaterIdleTemperature_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                if (value > TrapHeaterIdleTemperature_Max) value = TrapHeaterIdleTemperature_Max;
                TrapHeaterIdleTemperature_DeviceActual = value;
            }
        }
        public const double GCOvenHeaterIdleTemperature_Max = 10000;
        [Display(Name = "GC Oven Heater Idle Temperature (0 - Undetermined) °C", Description = "GC Oven Heater Idle Temperature (0 - Undetermined) °C")]
        public double GCOvenHeaterIdleTemperature_Display
        {
            get { return GCOvenHeaterIdleTemperature_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                if (value > GCOvenHeaterIdleTemperature_Max) value = GCOvenHeaterIdleTemperature_Max;
                GCOvenHeaterIdleTemperature_DeviceActual = value;
            }
        }
        public const double PyroHeaterIdleTemperature_Max = 10000;
        [Display(Name = "Pyro Heater Idle Temperature (0 - Undetermined) °C", Description = "Pyro Heater Idle Temperature (0 - Undetermined) °C")]
        public double PyroHeaterIdleTemperature_Display
        {
            get { return PyroHeaterIdleTemperature_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                if (value > PyroHeaterIdleTemperature_Max) value = PyroHeaterIdleTemperature_Max;
                PyroHeaterIdleTemperature_DeviceActual = value;
            }
        }
        public const double HotPlateHeaterIdleTemperature_Max = 10000;
        [Display(Name = "Hot Plate Heater Idle Temperature (0 - Undetermined) °C", Description = "Hot Plate Heater Idle Temperature (0 - Undetermined) °C")]
        public double HotPlateHeaterIdleTemperature_Display
        {
            get { return HotPlateHeaterIdleTemperature_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                if (value > HotPlateHeaterIdleTemperature_Max) value = HotPlateHeaterIdleTemperature_Max;
                HotPlateHeaterIdleTemperature_DeviceActual = value;
            }
        }
        public const int GCOvenFanIdleSpeed_Max = 10000;
        [Display(Name = "GC Oven Fan Idle Speed (0 - Undetermined) r/min(RPM)", Description = "GC Oven Fan Idle Speed (0 - Undetermined)  r/min(RPM)")]
        public long GCOvenFanIdleSpeed_Display
        {
            get { return GCOvenFanIdleSpeed_DeviceActual; }
            set
            {
                // The value is clamped while still a long, so the int cast below cannot overflow.
                // For example, 50000 becomes 10000 and -3 becomes 0.
                if (value < 0) value = 0; if (value > GCOvenFanIdleSpeed_Max) value = GCOvenFanIdleSpeed_Max;
                GCOvenFanIdleSpeed_DeviceActual = (int)value;
            }
        }

        #region Valve States
        [Display(Name = "Valve 01 Sample Infuse Select (3-way)", Description = "Valve 01 Sample Infuse Select (3-way) ON/OFF")]
        public bool Vavle_01_IdleState { get; set; } = false;
        [Display(Name = "Valve 02 Syringe Waste Select (3-way)", Description = "Valve 02 Syringe Waste Select (3-way) ON/OFF")]
        public bool Vavle_02_IdleState { get; set; } = false;
        [Display(Name = "Valve 03 Sparger Drain", Description = "Valve 03 Sparger Drain ON/OFF")]
        public bool Vavle_03_IdleState { get; set; } = false;
        [Display(Name = "Valve 04 Sparger Supply", Description = "Valve 04 Sparger Supply ON/OFF")]
        public bool Vavle_04_IdleState { get; set; } = false;
        [Display(Name = "Valve 05 Sparger Outlet Select (3-way)", Description = "Valve 05 Sparger Outlet Select (3-way) ON/OFF")]
        public bool Vavle_05_IdleState { get; set; } = false;
        [Display(Name = "Valve 06 Sparger Bypass Select (3-way)", Description = "Valve 06 Sparger Bypass Select (3-way) ON/OFF")]
        public bool Vavle_06_IdleState { get; set; } = false;
        [Display(Name = "Valve 07 Trap Load Vent", Description = "Valve 07 Trap Load Vent ON/OFF")]
        public bool Vavle_07_IdleState { get; set; } = false;
        [Display(Name = "Valve 08 Trap Backflush (HPR)", Description = "Valve 08 Trap Backflush (HPR) ON/OFF")]
        public bool Vavle_08_IdleState { get; set; } = false;
        [Display(Name = "Valve 09 Trap Backflush Vent", Description = "Valve 09 Trap Backflush Vent ON/OFF")]
        public bool Vavle_09_IdleState { get; set; } = false;
        [Display(Name = "Valve 10 Load/Inject", Description = "Valve 10 Load/Inject ON/OFF")]
        public bool Vavle_10_IdleState { get; set; } = false;
        [Display(Name = "Valve 11 Auto-Gas Shutoff", Description = "Valve 11 Auto-Gas Shutoff ON/OFF")]
        public bool Vavle_11_IdleState { get; set; } = false;
        #endregion Valve States

        [Display(Name = "Booster Fan", Description = "Booster Fan ON/OFF")]
        public bool BoosterFanIdleState { get; set; } = false;
        #endregion Backing Store

        #region Device Actual Properties
        protected double TrapHeaterIdleTemperature_DeviceActual { get; set; } = 0;

        protected double GCOvenHeaterIdleTemperature_DeviceActual { get; set; } = 0;

        protected double PyroHeaterIdleTemperature_DeviceActual { get; set; } = 0;

        protected double HotPlateHeaterIdleTemperature_DeviceActual { get; set; } = 0;

        protected int GCOvenFanIdleSpeed_DeviceActual { get; set; } = 0;

        #endregion Device Actual Properties

        /// <summary>
        /// These placeholders have no setter and are only ever 0. They hold fixed slots in the
        /// value list so positions line up with the device block.
        /// </summary>
        protected int NotUsed_01 { get; }
        protected int NotUsed_02 { get; }
        protected int NotUsed_03 { get; }
        protected int NotUsed_04 { get; }
        protected int NotUsed_05 { get; }
        protected int NotUsed_06 { get; }
        protected int NotUsed_07 { get; }
        protected int NotUsed_08 { get; }
        /// <summary>
        /// Emits 25 values in the positional order Parse expects. Temperatures are rounded to one
        /// place, so 160.25 is sent as 160.3 (or 160.2, depending on DoubleToString's rounding).
        /// Valves and the booster fan go as 0 or 1. The NotUsed slots are never assigned, so they
        /// always write 0 as placeholders that keep the later fields in position.
        /// </summary>
        public override string[] GetParameterValues()
        {
            return new string[]
                {
                    DoubleToString(TrapHeaterIdleTemperature_DeviceActual, 1),
                    DoubleToString(GCOvenHeaterIdleTemperature_DeviceActual, 1),
                    DoubleToString(PyroHeaterIdleTemperature_DeviceActual, 1),
                    DoubleToString(HotPlateHeaterIdleTemperature_DeviceActual, 1),
                    BoolToIntString(Vavle_01_IdleState),
                    BoolToIntString(Vavle_02_IdleState),
                    BoolToIntString(Vavle_03_IdleState),
                    BoolToIntString(Vavle_04_IdleState),
                    BoolToIntString(Vavle_05_IdleState),
                    BoolToIntString(Vavle_06_IdleState),
                    BoolToIntString(Vavle_07_IdleState),
                    BoolToIntString(Vavle_08_IdleState),
                    BoolToIntString(Vavle_09_IdleState),
                    BoolToIntString(Vavle_10_IdleState),
                    BoolToIntString(Vavle_11_IdleState),
                    NotUsed_01.ToString(),
                    NotUsed_02.ToString(),
                    GCOvenFanIdleSpeed_DeviceActual.ToString(),
                    NotUsed_03.ToString(),
                    NotUsed_04.ToString(),
                    NotUsed_05.ToString(),
                    NotUsed_06.ToString(),
                    BoolToIntString(BoosterFanIdleState),
                    NotUsed_07.ToString(),
                    NotUsed_08.ToString()
                };
        }

        /// <summary>
        /// Reads a 25-value block by fixed index. Any other count, or a null block, returns false
        /// and changes nothing.
        /// </summary>
        protected override bool Parse()
        {
            // An exact count is required because fields such as the fan speed at 17 and the
            // booster fan at 22 sit after placeholder slots. A shorter block would shift them.
            if (ResponseParameters != null && ResponseParameters.Length == 25)
            {
                // A temperature that fails to parse keeps its prior value. Values from the device
                // bypass the 0 to 10000 display clamp.
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[0], out double resultTest)) TrapHeaterIdleTemperature_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[1], out resultTest)) GCOvenHeaterIdleTemperature_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[2], out resultTest)) PyroHeaterIdleTemperature_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[3], out resultTest)) HotPlateHeaterIdleTemperature_DeviceActual = resultTest;
                // Only the trimmed text "1" reads as on. Anything else, including "01", "001" or
                // "true", reads as off. This assignment always overwrites the valve state.
                Vavle_01_IdleState = ResponseParameters[4].Trim().Equals("1");
                Vavle_02_IdleState = ResponseParameters[5].Trim().Equals("1");
                Vavle_03_IdleState = ResponseParameters[6].Trim().Equals("1");
                Vavle_04_IdleState = ResponseParameters[7].Trim().Equals("1");
                Vavle_05_IdleState = ResponseParameters[8].Trim().Equals("1");
                Vavle_06_IdleState = ResponseParameters[9].Trim().Equals("1");
                Vavle_07_IdleState = ResponseParameters[10].Trim().Equals("1");
                Vavle_08_IdleState = ResponseParameters[11].Trim().Equals("1");
                Vavle_09_IdleState = ResponseParameters[12].Trim().Equals("1");
                Vavle_10_IdleState = ResponseParameters[13].Trim().Equals("1");
                Vavle_11_IdleState = ResponseParameters[14].Trim().Equals("1");
                // Index 17 follows two placeholder slots at 15 and 16. An unparsable speed keeps
                // the prior value, and a value above 10000 from the device is kept as is.
                if (int.TryParse(ResponseParameters[17], out int test)) GCOvenFanIdleSpeed_DeviceActual = test;
                // Index 22 follows placeholder slots 18 to 21. Slots 23 and 24 are read by
                // nothing.
                BoosterFanIdleState = ResponseParameters[22].Trim().Equals("1");
                return true;
            }

            return false;
        }
    }
}
