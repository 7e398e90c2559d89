/*
 * Holds one device reply carrying pressure-sensor parameters: an offset, a gain and a set point
 * for each of three sensors, plus a monitored valve index and three timing values. Parse, an
 * override of StatusReturn, reads the thirteen strings in ResponseParameters into the protected
 * DeviceActual properties. GetParameterValues writes those same properties back out as thirteen
 * strings in the same positions. The Display properties are the public view over that shared
 * state: each getter returns the stored value, and each setter clamps its input before storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using static WelmeTia.Devices.DataFrame.BaseDataFrame;
using static WelmeTia.Devices.Types;
using static WelmeTia.Devices.DataFrame.StatusReturn2700_09_PressureSensorParameters;

using static WelmeTia.Devices.DataFrame.StatusReturn;
using static WelmeTia.Utilities.StringTools;


namespace WelmeTia.Devices.DataFrame
{
    /// <summary>
    /// Every value lives in a protected property with a private setter. Only this class's Display
    /// setters and Parse can change one, while subclasses can read them.
    /// </summary>
    public class StatusReturn2700_09_PressureSensorParameters : StatusReturn
    {
        #region Constructors
        /// <summary>
        /// Both constructors pass the reply, the same true flag and the device identity to
        /// StatusReturn. They differ only in whether the reply arrives as bytes or as a string.
        /// </summary>
        public StatusReturn2700_09_PressureSensorParameters(byte[] input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2700_09_PressureSensorParameters(string input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        #endregion

        #region Display Variables
        /// <summary>
        /// The Display attributes supply a label and description with a unit. "Undetermined" marks
        /// an upper bound that no code in this class enforces.
        /// </summary>
        [Display(Name = "Pressure Sensor 1 Offset (0 - Undetermined) mV", Description = "Pressure Sensor 1 Offset (0 - Undetermined) mV")]
        public double PressureSensor_01_Offset_Display
        {
            get { return PressureSensor_01_Offset_DeviceActual; }
            // Negative input is raised to 0 before storing, so -2.5 stores 0 and 3.2 stores 3.2.
            // The other offset, gain, set point and timing setters below follow the same rule.
            set { if (value < 0) { value = 0; } PressureSensor_01_Offset_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 2 Offset (0 - Undetermined) mV", Description = "Pressure Sensor 2 Offset (0 - Undetermined) mV")]
        public double PressureSensor_02_Offset_Display
        {
            get { return PressureSensor_02_Offset_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_02_Offset_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 3 Offset (0 - Undetermined) mV", Description = "Pressure Sensor 3 Offset (0 - Undetermined) mV")]
        public double PressureSensor_03_Offset_Display
        {
            get { return PressureSensor_03_Offset_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_03_Offset_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 1 Gain (0 - Undetermined) Multiplier", Description = "Pressure Sensor 1 Gain (0 - Undetermined) Multiplier")]
        public double PressureSensor_01_Gain_Display
        {
            get { return PressureSensor_01_Gain_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_01_Gain_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 2 Gain (0 - Undetermined) Multiplier", Description = "Pressure Sensor 2 Gain (0 - Undetermined) Multiplier")]
        public double PressureSensor_02_Gain_Display
        {
            get { return PressureSensor_02_Gain_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_02_Gain_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 3 Gain (0 - Undetermined) Multiplier", Description = "Pressure Sensor 3 Gain (0 - Undetermined) Multiplier")]
        public double PressureSensor_03_Gain_Display
        {
            get { return PressureSensor_03_Gain_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_03_Gain_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 1 Set Point (0 - Undetermined) mV", Description = "Pressure Sensor 1 Set Point (0 - Undetermined) mV")]
        public double PressureSensor_01_SetPoint_Display
        {
            get { return PressureSensor_01_SetPoint_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_01_SetPoint_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 2 Set Point (0 - Undetermined) mV", Description = "Pressure Sensor 2 Set Point (0 - Undetermined) mV")]
        public double PressureSensor_02_SetPoint_Display
        {
            get { return PressureSensor_02_SetPoint_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_02_SetPoint_DeviceActual = value; }
        }
        [Display(Name = "Pressure Sensor 3 Set Point (0 - Undetermined) mV", Description = "Pressure Sensor 3 Set Point (0 - Undetermined) mV")]
        public double PressureSensor_03_SetPoint_Display
        {
            get { return PressureSensor_03_SetPoint_DeviceActual; }
            set { if (value < 0) { value = 0; } PressureSensor_03_SetPoint_DeviceActual = value; }
        }
        /// <summary>
        /// The valve index is the one value clamped at both ends. Setting 0 stores 1, setting 15
        /// stores 11, and setting 7 stores 7.
        /// </summary>
        [Display(Name = "Index of the Monitored Valve (1 - 11)", Description = "Index of the Monitored Valve (1 - 11)")]
        public int MonitoredVavleIndex_Display
        {
            get { return MonitoredVavleIndex_DeviceActual; }
            set { if (value < 1) { value = 1; } if (value > 11) { value = 11; } MonitoredVavleIndex_DeviceActual = value; }
        }
        [Display(Name = "Alarm Time Period (0 - Undetermined) ms.", Description = "Alarm Time Period (0 - Undetermined) ms.")]
        public int AlarmTimePeriod_Display
        {
            get { return AlarmTimePeriod_DeviceActual; }
            set { if (value < 0) { value = 0; } AlarmTimePeriod_DeviceActual = value; }
        }
        /// <summary>
        /// Uses the same lower-bound-only rule as the other timing values. Only negatives are
        /// changed, to 0.
        /// </summary>
        [Display(Name = "Alarm of the Monitored Vavle On Delay??? (0 - Undetermined) sec.", Description = "Alarm of the Monitored Vavle On Delay??? (0 - Undetermined) sec.")]
        public int AlarmVxxOnDelay_Display
        {
            get { return AlarmVxxOnDelay_DeviceActual; }
            set { if (value < 0) { value = 0; } AlarmVxxOnDelay_DeviceActual = value; }
        }
        [Display(Name = "Time Interval of Valve Monitoring (0 - Undetermined) sec.", Description = "Time Interval of Valve Monitoring (0 - Undetermined) sec.")]
        public int MonitorTimeInterval_Display
        {
            get { return MonitorTimeInterval_DeviceActual; }
            set { if (value < 0) { value = 0; } MonitorTimeInterval_DeviceActual = value; }
        }
        #endregion
        #region Properties that are actual from the instrument
        /// <summary>
        /// These are the values as last read from the device or written through a Display setter.
        /// Parse stores whatever the reply holds without the Display clamping, so a negative number
        /// from the device is returned unchanged by the matching Display getter.
        /// </summary>
        protected double PressureSensor_01_Offset_DeviceActual { get; private set; }
        protected double PressureSensor_01_Gain_DeviceActual { get; private set; }
        protected double PressureSensor_02_Offset_DeviceActual { get; private set; }
        protected double PressureSensor_02_Gain_DeviceActual { get; private set; }
        protected double PressureSensor_03_Offset_DeviceActual { get; private set; }
        protected double PressureSensor_03_Gain_DeviceActual { get; private set; }
        protected double PressureSensor_01_SetPoint_DeviceActual { get; private set; }
        protected double PressureSensor_02_SetPoint_DeviceActual { get; private set; }
        protected double PressureSensor_03_SetPoint_DeviceActual { get; private set; }
        /// <summary>
        /// Starts at 1 rather than 0 so the value stays inside the 1 to 11 range that its Display
        /// setter enforces, even before a reply has been parsed.
        /// </summary>
        protected int MonitoredVavleIndex_DeviceActual { get; private set; } = 1;
        protected int AlarmTimePeriod_DeviceActual { get; private set; }
        protected int AlarmVxxOnDelay_DeviceActual { get; private set; }
        protected int MonitorTimeInterval_DeviceActual { get; private set; }


        #endregion

        #region Protected Methods
        /// <summary>
        /// Produces the thirteen values in the same order Parse reads them, so the output of one
        /// lines up with the input of the other. Any reordering has to be made in both methods
        /// together.
        /// </summary>
        public override string[] GetParameterValues()
        {
            List<string> strings = new List<string>
            {
                DoubleToString(PressureSensor_01_Offset_DeviceActual, 3),
                DoubleToString(PressureSensor_01_Gain_DeviceActual, 3),
                DoubleToString(PressureSensor_02_Offset_DeviceActual, 3),
                DoubleToString(PressureSensor_02_Gain_DeviceActual, 3),
                DoubleToString(PressureSensor_03_Offset_DeviceActual, 3),
                DoubleToString(PressureSensor_03_Gain_DeviceActual, 3),
                DoubleToString(PressureSensor_03_SetPoint_DeviceActual, 3),
                DoubleToString(PressureSensor_02_SetPoint_DeviceActual, 3),
                DoubleToString(PressureSensor_01_SetPoint_DeviceActual, 3),
                MonitoredVavleIndex_DeviceActual.ToString(),
                AlarmTimePeriod_DeviceActual.ToString(),
                AlarmVxxOnDelay_DeviceActual.ToString(),
                MonitorTimeInterval_DeviceActual.ToString()
            };


            return strings.ToArray();
        }
        /// <summary>
        /// Fills the properties from ResponseParameters and reports whether the reply had the
        /// expected shape. The return value says nothing about whether the individual fields
        /// parsed.
        /// </summary>
        protected override bool Parse()
        {
            // A null parameter array leaves every property unchanged and returns false.
            if (ResponseParameters != null)
            {
                // Exactly thirteen entries are required. Twelve or fourteen returns false without
                // touching any property, so a wrong-length reply cannot shift values into the
                // wrong fields.
                if (ResponseParameters.Length == 13)
                {
                    double doubleValue;
                    // Each field is parsed on its own. If one string fails, that property keeps
                    // its previous value, which is 0 or the last parsed value, and parsing
                    // continues with the next index.
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[0], out doubleValue)) { PressureSensor_01_Offset_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[1], out doubleValue)) { PressureSensor_01_Gain_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[2], out doubleValue)) { PressureSensor_02_Offset_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[3], out doubleValue)) { PressureSensor_02_Gain_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[4], out doubleValue)) { PressureSensor_03_Offset_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[5], out doubleValue)) { PressureSensor_03_Gain_DeviceActual = doubleValue; }
                    // Index 6 goes to sensor 3's set point and index 8 to sensor 1's, the reverse
                    // of the offset and gain order above. GetParameterValues mirrors this.
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[6], out doubleValue)) { PressureSensor_03_SetPoint_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[7], out doubleValue)) { PressureSensor_02_SetPoint_DeviceActual = doubleValue; }
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[8], out doubleValue)) { PressureSensor_01_SetPoint_DeviceActual = doubleValue; }
                    int intValue;
                    // Int32.TryParse is called without a culture or style argument, unlike the
                    // doubles above, which go through the StringTools helper. A value that fails
                    // here, such as "abc", leaves the index at 1 or its last parsed value. A
                    // successful parse is stored even if it falls outside 1 to 11.
                    if (Int32.TryParse(ResponseParameters[9], out intValue)) { MonitoredVavleIndex_DeviceActual = intValue; }
                    if (Int32.TryParse(ResponseParameters[10], out intValue)) { AlarmTimePeriod_DeviceActual = intValue; }
                    if (Int32.TryParse(ResponseParameters[11], out intValue)) { AlarmVxxOnDelay_DeviceActual = intValue; }
                    if (Int32.TryParse(ResponseParameters[12], out intValue)) { MonitorTimeInterval_DeviceActual = intValue; }
                    // Reached whenever the count is thirteen, even if every individual parse
                    // failed.
                    return true;
                }
                else
                {
                    // Handles a non-null array of the wrong length.
                    return false;
                }
            }
            else
            {
                // Handles a missing parameter array.
                return false;
            }
        }
        #endregion
    }
}
