/*
 * Carries a fail-safe configuration of four heater set points and eleven valve on/off states
 * between the device's positional reply and an editable object. Parse reads ResponseParameters
 * into the protected set-point values and the public valve flags, GetParameterValues writes them
 * back in the same seventeen positions, and the display properties let an editor change them in
 * between. The set points pass through setters that raise negatives to 0, while the valve flags
 * are plain auto-properties that both the editor and Parse assign directly. The last two positions
 * carry nothing: they are skipped on input and sent as fixed zeros on output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using static WelmeTia.Devices.DataFrame.BaseDataFrame;
using static WelmeTia.Devices.Types;
using static WelmeTia.Devices.DataFrame.StatusReturn2700_12_WaterDetectAlarmAction;

using static WelmeTia.Devices.DataFrame.StatusReturn;
using static WelmeTia.Utilities.StringTools;

namespace WelmeTia.Devices.DataFrame
{
    /// <summary>
    /// Status reply with the fail-safe heater set points and the fail-safe state of valves 1 to 11,
    /// seventeen parameters including two trailing placeholders.
    /// </summary>
    public class StatusReturn2700_12_WaterDetectAlarmAction : StatusReturn
    {
        #region Constructors
        /// <summary>
        /// Both constructors pass the same true flag and identity to StatusReturn, differing only
        /// in whether the reply arrives as bytes or text.
        /// </summary>
        public StatusReturn2700_12_WaterDetectAlarmAction(byte[] input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2700_12_WaterDetectAlarmAction(string input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        #endregion

        #region Display Variables
        /// <summary>
        /// Each heater set point follows the same pattern: a public display property over a
        /// protected value with a private setter.
        /// </summary>
        [Display(Name = "Trap Heater Faile-safe Setpoint (0 - Undetermined) °C", Description = "Trap Heater Faile-safe Setpoint (0 - Undetermined) °C")]
        public double TrapHeaterSetpoint_Display
        {
            get { return TrapHeaterSetpoint_DeviceActual; }
            // Negative temperatures are raised to 0 before storing, so a set point below 0 °C
            // cannot be entered here.
            set { if (value < 0) { value = 0; } TrapHeaterSetpoint_DeviceActual = value; }
        }
        /// <summary>
        /// As with the trap heater, entering -10 here stores 0; positive values are kept as
        /// entered, with no upper limit.
        /// </summary>
        [Display(Name = "GC Oven Heater Faile-safe Setpoint (0 - Undetermined) °C", Description = "GC Oven Heater Faile-safe Setpoint (0 - Undetermined) °C")]
        public double GCOvenHeaterSetpoint_Display
        {
            get { return GCOvenHeaterSetpoint_DeviceActual; }
            set { if (value < 0) { value = 0; } GCOvenHeaterSetpoint_DeviceActual = value; }
        }
        [Display(Name = "Pyro Heater Faile-safe Setpoint (0 - Undetermined) °C", Description = "Pyro Heater Faile-safe Setpoint (0 - Undetermined) °C")]
        public double PyroHeaterSetpoint_Display
        {
            get { return PyroHeaterSetpoint_DeviceActual; }
            set { if (value < 0) { value = 0; } PyroHeaterSetpoint_DeviceActual = value; }
        }
        [Display(Name = "Hot Plate Heater Faile-safe Setpoint (0 - Undetermined) °C", Description = "Hot Plate Heater Faile-safe Setpoint (0 - Undetermined) °C")]
        public double HotPlateHeaterSetpoint_Display
        {
            get { return HotPlateHeaterSetpoint_DeviceActual; }
            set { if (value < 0) { value = 0; } HotPlateHeaterSetpoint_DeviceActual = value; }
        }
        /// <summary>
        /// The valve states have no backing field or limit; the property view writes them directly
        /// and Parse overwrites them.
        /// </summary>
        [Display(Name = "Valve 01 Sample Infuse Fail-safe State ON/OFF", Description = "Valve 01 Sample Infuse Fail-safe State ON/OFF")]
        public bool Vavle_01_IdleState { get; set; }
        /// <summary>
        /// Valve 01 sits at position 4 and each later valve takes the next position, so valve 02 is
        /// position 5 and valve 11 is position 14, both when sent and when parsed.
        /// </summary>
        [Display(Name = "Valve 02 Syringe Waste Fail-safe State ON/OFF", Description = "Valve 02 Syringe Waste Fail-safe State ON/OFF")]
        public bool Vavle_02_IdleState { get; set; }
        [Display(Name = "Valve 03 Sparger Drain Fail-safe State ON/OFF", Description = "Valve 03 Sparger Drain Fail-safe State ON/OFF")]
        public bool Vavle_03_IdleState { get; set; }
        [Display(Name = "Valve 04 Sparger Supply Fail-safe State ON/OFF", Description = "Valve 04 Sparger Supply Fail-safe State ON/OFF")]
        public bool Vavle_04_IdleState { get; set; }
        [Display(Name = "Valve 05 Sparger Outlet Fail-safe State ON/OFF", Description = "Valve 05 Sparger Outlet Fail-safe State ON/OFF")]
        public bool Vavle_05_IdleState { get; set; }
        [Display(Name = "Valve 06 Sparger Bypass Fail-safe State ON/OFF", Description = "Valve 06 Sparger Bypass Fail-safe State ON/OFF")]
        public bool Vavle_06_IdleState { get; set; }
        [Display(Name = "Valve 07 Trap Load Fail-safe State ON/OFF", Description = "Valve 07 Trap Load Fail-safe State ON/OFF")]
        public bool Vavle_07_IdleState { get; set; }
        [Display(Name = "Valve 08 Trap Backflush HPR Fail-safe State ON/OFF", Description = "Valve 08 Trap Backflush HPR Fail-safe State ON/OFF")]
        public bool Vavle_08_IdleState { get; set; }
        [Display(Name = "Valve 09 Trap Backflush Vent Fail-safe State ON/OFF", Description = "Valve 09 Trap Backflush Vent Fail-safe State ON/OFF")]
        public bool Vavle_09_IdleState { get; set; }
        [Display(Name = "Valve 10 Load/Inject Fail-safe State ON/OFF", Description = "Valve 10 Load/Inject Fail-safe State ON/OFF")]
        public bool Vavle_10_IdleState { get; set; }
        [Display(Name = "Valve 11 Auto-Gas Fail-safe State ON/OFF", Description = "Valve 11 Auto-Gas Fail-safe State ON/OFF")]
        public bool Vavle_11_IdleState { get; set; }

        #endregion
        #region Properties that are actual from the instrument
        /// <summary>
        /// Only this class writes these: Parse stores any value that parses, negatives included,
        /// and the display setters store 0 for negative input.
        /// </summary>
        protected double TrapHeaterSetpoint_DeviceActual { get; private set; }
        protected double GCOvenHeaterSetpoint_DeviceActual { get; private set; }
        protected double PyroHeaterSetpoint_DeviceActual { get; private set; }
        protected double HotPlateHeaterSetpoint_DeviceActual { get; private set; }
        /// <summary>
        /// These fill the last two of the seventeen positions so the outgoing list has the length
        /// Parse requires; they are always sent as 0.
        /// </summary>
        protected int NotUsed_01 { get; } = 0;
        /// <summary>
        /// Getter-only with an initializer, so neither the editor nor Parse can change it.
        /// </summary>
        protected int NotUsed_02 { get; } = 0;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Order must match Parse: four heater set points, eleven valve states, then the two
        /// placeholders.
        /// </summary>
        public override string[] GetParameterValues()
        {
            // Set points go out through DoubleToString with 1 as the second argument, valve flags
            // through BoolToIntString, and the placeholders as the text of 0.
            List<string> strings = new List<string>
            {
                DoubleToString(TrapHeaterSetpoint_DeviceActual,1),
                DoubleToString(GCOvenHeaterSetpoint_DeviceActual, 1),
                DoubleToString(PyroHeaterSetpoint_DeviceActual, 1),
                DoubleToString(HotPlateHeaterSetpoint_DeviceActual, 1),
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
            };


            return strings.ToArray();
        }
        /// <summary>
        /// Returns false and keeps the previous values unless exactly 17 parameters arrived;
        /// positions 15 and 16 are not read.
        /// </summary>
        protected override bool Parse()
        {
            if (ResponseParameters != null)
            {
                // Sixteen or eighteen entries fail the whole reply, so neither set points nor
                // valve flags are updated from a reply of the wrong length.
                if (ResponseParameters.Length == 17)
                {
                    double doubleValue;
                    // A set point whose text does not parse keeps its earlier value.
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[0], out doubleValue)) { TrapHeaterSetpoint_DeviceActual = doubleValue; }
                    // Each set point is independent: if position 1 holds text that cannot be read
                    // as a number, only the GC oven value stays as it was, and positions 2 and 3
                    // are still applied.
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[1], out doubleValue)) { GCOvenHeaterSetpoint_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[2], out doubleValue)) { PyroHeaterSetpoint_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[3], out doubleValue)) { HotPlateHeaterSetpoint_DeviceActual = doubleValue; }
                    // Surrounding spaces are trimmed and only the exact text "1" means on; any
                    // other value, including "2" or "on", is read as off.
                    Vavle_01_IdleState = ResponseParameters[4].Trim().Equals("1");
                    // Unlike the set points, every valve flag is reassigned on each accepted
                    // reply, so an unreadable entry such as "x" turns a true flag to false instead
                    // of keeping it.
                    Vavle_02_IdleState = ResponseParameters[5].Trim().Equals("1");
                    Vavle_03_IdleState = ResponseParameters[6].Trim().Equals("1");
                    Vavle_04_IdleState = ResponseParameters[7].Trim().Equals("1");
                    Vavle_05_IdleState = ResponseParameters[8].Trim().Equals("1");
                    Vavle_06_IdleState = ResponseParameters[9].Trim().Equals("1");
                    Vavle_07_IdleState = ResponseParameters[10].Trim().Equals("1");
                    Vavle_08_IdleState = ResponseParameters[11].Trim().Equals("1");
                    Vavle_09_IdleState = ResponseParameters[12].Trim().Equals("1");
                    Vavle_10_IdleState = ResponseParameters[13].Trim().Equals("1");
                    // Position 14 is the last entry read, so a reply whose final two entries are
                    // nonzero or not numbers is still accepted.
                    Vavle_11_IdleState = ResponseParameters[14].Trim().Equals("1");
                    // True reports only that seventeen entries arrived; it says nothing about how
                    // many set points parsed.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A null parameter array leaves the four set points and all eleven valve flags as
                // they were.
                return false;
            }
        }
        #endregion
    }
}
