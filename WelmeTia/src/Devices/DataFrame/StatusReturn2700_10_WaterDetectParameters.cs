/*
 * Holds the four water-detect settings a device reports and accepts back, moving them between a
 * positional string array and typed values. Parse fills the protected device-actual properties
 * from ResponseParameters, the display properties expose the same values to an editor with
 * negatives raised to 0, and GetParameterValues turns the current values back into strings in the
 * same four positions. Because the display properties read and write the device-actual values
 * directly, an edit is exactly what GetParameterValues will send, until a later successful Parse
 * replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using static WelmeTia.Devices.DataFrame.BaseDataFrame;
using static WelmeTia.Devices.Types;
using static WelmeTia.Devices.DataFrame.StatusReturn2700_10_WaterDetectParameters;

using static WelmeTia.Devices.DataFrame.StatusReturn;
using static WelmeTia.Utilities.StringTools;


namespace WelmeTia.Devices.DataFrame
{
    /// <summary>
    /// Status reply with the water-detect measuring interval, change threshold, maximum count and
    /// warm-up delay, four parameters in a fixed order.
    /// </summary>
    public class StatusReturn2700_10_WaterDetectParameters : StatusReturn
    {
        #region Constructors
        /// <summary>
        /// Both forms hand the reply and the device type identity to StatusReturn with the same
        /// true flag; only the input type differs.
        /// </summary>
        public StatusReturn2700_10_WaterDetectParameters(byte[] input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2700_10_WaterDetectParameters(string input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        #endregion

        #region Display Variables
        [Display(Name = "Time Interval to measure Water Detect change (0 - Undetermined) ms.", Description = "Time Interval to measure water detect change (0 - Undetermined) ms.")]
        public int WaterDetectMeasureInterval_Display
        {
            get { return WaterDetectMeasureInterval_DeviceActual; }
            // Negative entries become 0 so the device never receives a negative interval.
            set { if (value < 0) { value = 0; } WaterDetectMeasureInterval_DeviceActual = value; }
        }
        [Display(Name = "Water Detect change threshold (0 - Undetermined) mV", Description = "Water Detect change threshold (0 - Undetermined) mV")]
        public double WaterDetectThreshhold_Display
        {
            get { return WaterDetectThreshhold_DeviceActual; }
            set { if (value < 0) { value = 0; } WaterDetectThreshhold_DeviceActual = value; }
        }
        [Display(Name = "Max count threshold of Water Detect (0 - Undetermined) times", Description = "Max count threshold of Water Detect (0 - Undetermined) times")]
        public int WaterDetectMax_Display
        {
            get { return WaterDetectMax_DeviceActual; }
            set { if (value < 0) { value = 0; } WaterDetectMax_DeviceActual = value; }
        }
        [Display(Name = "Water Detect warmup delay (0 - Undetermined) sec.", Description = "Water Detect warmup delay (0 - Undetermined) sec.")]
        public int WaterDetectWarmUpDelay_Display
        {
            get { return WaterDetectWarmUpDelay_DeviceActual; }
            set { if (value < 0) { value = 0; } WaterDetectWarmUpDelay_DeviceActual = value; }
        }
        #endregion
        #region Properties that are actual from the instrument
        /// <summary>
        /// Private setters mean only this class writes these: Parse with any value that parses,
        /// negatives included, and the display setters with negatives raised to 0.
        /// </summary>
        protected int WaterDetectMeasureInterval_DeviceActual { get; private set; }
        protected double WaterDetectThreshhold_DeviceActual { get; private set; }
        protected int WaterDetectMax_DeviceActual { get; private set; }
        protected int WaterDetectWarmUpDelay_DeviceActual { get; private set; }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Order here must match the positions Parse reads: interval, threshold, maximum count,
        /// warm-up delay.
        /// </summary>
        public override string[] GetParameterValues()
        {
            // Integers go out through ToString and the threshold through DoubleToString with 3 as
            // its second argument.
            List<string> strings = new List<string>
            {
                WaterDetectMeasureInterval_DeviceActual.ToString(),
                DoubleToString(WaterDetectThreshhold_DeviceActual, 3),
                WaterDetectMax_DeviceActual.ToString(),
                WaterDetectWarmUpDelay_DeviceActual.ToString()
            };


            return strings.ToArray();
        }
        /// <summary>
        /// Returns false and keeps the previous values unless exactly four parameters arrived.
        /// </summary>
        protected override bool Parse()
        {
            if (ResponseParameters != null)
            {
                // A reply with three or five entries is rejected as a whole, so no field is partly
                // updated from a reply of the wrong shape.
                if (ResponseParameters.Length == 4)
                {
                    int intValue;
                    // A field whose text does not parse keeps its earlier value while the rest are
                    // still updated.
                    if (Int32.TryParse(ResponseParameters[0], out intValue)) { WaterDetectMeasureInterval_DeviceActual = intValue; }
                    double doubleValue;
                    if (Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[1], out doubleValue)) { WaterDetectThreshhold_DeviceActual = doubleValue; }
                    // Int32.TryParse rejects decimal text and numbers beyond the int range, so
                    // "2.5" or "3000000000" leaves the count unchanged; a sign is accepted, so
                    // "-1" is stored as -1 without the display clamp.
                    if (Int32.TryParse(ResponseParameters[2], out intValue)) { WaterDetectMax_DeviceActual = intValue; }
                    if (Int32.TryParse(ResponseParameters[3], out intValue)) { WaterDetectWarmUpDelay_DeviceActual = intValue; }
                    // True means the count matched, not that all four entries parsed; a reply
                    // whose fields are all unreadable still returns true with the old values kept.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A missing parameter array, as opposed to one of the wrong length, also reports
                // failure without touching any value.
                return false;
            }
        }
        #endregion
    }
}
