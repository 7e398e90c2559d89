/*
 * Turns the 25-field AD12 "return all process value" response into typed readings for heaters,
 * flap, booster fan, detector lamp, pressure gauges and supply voltages. Parse reads fixed
 * positions of ResponseParameters, which the StatusReturn base supplies, into double properties
 * with private setters. The BsonIgnore string properties format those doubles with units each time
 * they are read, and are left out of LiteDB documents. YMaxForStatusPanel picks the largest
 * plotted reading to scale a chart axis, and ToStringForEvteRia_AD12View lays the readings out as
 * text under the static parameter-name labels. Any reading that Parse has not set stays at its
 * default of zero.
 */
using LiteDB;
using System.Text;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.DataFrame
{
    /// <summary> This class is for receiving the return (response) for AD12 Return All Process value. </summary>
    public class StatusReturn2700_20_AD12ReturnAllProcessValue : StatusReturn
    {
        /// <summary>
        /// Filled from position 0 of the response, and stays unchanged when that field does not
        /// parse.
        /// </summary>
        public double TrapHeaterTemperature { get; private set; }
        /// <summary>
        /// Computed from the double on every read, so it holds no state; the format is
        /// DoubleToStringFormatChar followed by "2", then the unit.
        /// </summary>
        [BsonIgnore]
        public string TrapHeaterTemperatureString { get => TrapHeaterTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        /// <summary>
        /// Filled from position 1.
        /// </summary>
        public double GCOvenHeaterTemperature { get; private set; }
        [BsonIgnore]
        public string GCOvenHeaterTemperatureString { get => GCOvenHeaterTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        /// <summary>
        /// Filled from position 2.
        /// </summary>
        public double PyroHeaterTemperature { get; private set; }
        [BsonIgnore]
        public string PyroHeaterTemperatureString { get => PyroHeaterTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        /// <summary>
        /// Filled from position 3.
        /// </summary>
        public double HotPlateTemperature { get; private set; }
        [BsonIgnore]
        public string HotPlateTemperatureString { get => HotPlateTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        public double CoolingFanSpeed_Real { get; private set; }
        /// <summary>
        /// The speed is truncated toward zero before formatting, so 1234.9 gives "1234rpm", with no
        /// space before the unit.
        /// </summary>
        [BsonIgnore]
        public string CoolingFanSpeed_RealString { get => ((int)CoolingFanSpeed_Real).ToString("D") + "rpm"; }

        /// <summary>
        /// Stored in LiteDB under the field name "CoolingFanStep" instead of the property name;
        /// Parse fills it with the raw step count from position 6.
        /// </summary>
        [BsonField("CoolingFanStep")]
        public double FlapAngleStep { get; private set; }
        /// <summary>
        /// The step count is truncated to an integer, so 150.7 gives "150".
        /// </summary>
        [BsonIgnore]
        public string FlapAngleStepString { get => (((int)FlapAngleStep).ToString("D") ?? ""); }

        /// <summary> FlapAngles changes from:0 to 90 degrees,0 to 200 cooling fan steps, where 1-step ≈ 0.45 degree. </summary>
        [BsonIgnore]
        public double FlapAngle { get => FlapAngleStep / 200d * 90d; }
        /// <summary>
        /// Formats FlapAngle, which maps 200 steps to 90°; a step of 100 gives 100 / 200 × 90 = 45,
        /// shown with two decimals.
        /// </summary>
        [BsonIgnore]
        public string FlapAngleString { get => FlapAngle.ToString($"{DoubleToStringFormatChar}{2}") + " °"; }

        /// <summary>
        /// The backing double is kept under the document field name "BoosterFanStep", and the
        /// public int BoosterFanStatus wraps it.
        /// </summary>
        [BsonField("BoosterFanStep")]
        private double BoosterFanStatusDoubleLegacy { get; set; }
        [BsonIgnore]
        public int BoosterFanStatus
        {
            // Reading truncates the double, so a stored 1.9 reads back as 1.
            get => (int)BoosterFanStatusDoubleLegacy;
            // Writing widens the int to a double, and no value is lost.
            set => BoosterFanStatusDoubleLegacy = value;
        }
        /// <summary>
        /// Any non-zero status, negatives included, shows "ON"; only 0 shows "OFF".
        /// </summary>
        [BsonIgnore]
        public string BoosterFanStatusString { get => (BoosterFanStatus != 0 ? "ON" : "OFF"); }

        /// <summary>
        /// Filled from position 10.
        /// </summary>
        public double PMTSignal { get; private set; }
        [BsonIgnore]
        public string PMTSignalString { get => PMTSignal.ToString($"{DoubleToStringFormatChar}{2}") + " mV."; }

        //
        // 11. Detector Lamp Status (1text) - Note 1↓
        //     Text: Close, Warmup, QuikCal, Normal
        // 
        public string DetectorLampStatus { get; private set; } = string.Empty;

        /// <summary>
        /// Positions 12 to 15 fill LampDriveVoltage, LampCurrent, LampBlockTemperature and
        /// LampDOut, in that order.
        /// </summary>
        public double LampDriveVoltage { get; private set; }
        [BsonIgnore]
        public string LampDriveVoltageString { get => LampDriveVoltage.ToString($"{DoubleToStringFormatChar}{2}") + " mV."; }

        public double LampCurrent { get; private set; }
        [BsonIgnore]
        public string LampCurrentString { get => LampCurrent.ToString($"{DoubleToStringFormatChar}{2}") + " mA."; }

        public double LampBlockTemperature { get; private set; }
        [BsonIgnore]
        public string LampBlockTemperatureString { get => LampBlockTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        public double LampDOut { get; private set; }
        [BsonIgnore]
        public string LampDOutString { get => LampDOut.ToString($"{DoubleToStringFormatChar}{2}") + " mV."; }

        /// <summary>
        /// Positions 16, 17 and 18 fill PG1, PG2 and PG3.
        /// </summary>
        public double PG1Pressure { get; private set; }
        [BsonIgnore]
        public string PG1PressureString { get => PG1Pressure.ToString($"{DoubleToStringFormatChar}{2}") + " psi."; }

        public double PG2Pressure { get; private set; }
        [BsonIgnore]
        public string PG2PressureString { get => PG2Pressure.ToString($"{DoubleToStringFormatChar}{2}") + " psi."; }

        public double PG3Pressure { get; private set; }
        [BsonIgnore]
        public string PG3PressureString { get => PG3Pressure.ToString($"{DoubleToStringFormatChar}{2}") + " psi."; }

        /// <summary>
        /// Filled from position 20.
        /// </summary>
        public double WaterDetectVoltage { get; private set; }
        [BsonIgnore]
        public string WaterDetectVoltageString { get => WaterDetectVoltage.ToString($"{DoubleToStringFormatChar}{2}") + " mV."; }

        /// <summary>
        /// Filled from position 21.
        /// </summary>
        public double ACVoltage { get; private set; }
        [BsonIgnore]
        public string ACVoltageString { get => ACVoltage.ToString($"{DoubleToStringFormatChar}{2}") + " V."; }

        /// <summary>
        /// Filled from position 22.
        /// </summary>
        public double ColdJunctionTemperature { get; private set; }
        [BsonIgnore]
        public string ColdJunctionTemperatureString { get => ColdJunctionTemperature.ToString($"{DoubleToStringFormatChar}{2}") + " °C"; }

        /// <summary>
        /// Filled from position 23.
        /// </summary>
        public double WaterDetectChangeValue { get; private set; }
        [BsonIgnore]
        public string WaterDetectChangeValueString { get => WaterDetectChangeValue.ToString($"{DoubleToStringFormatChar}{2}") + " mV."; }

        /// <summary>
        /// Leaves every reading in this class at zero and DetectorLampStatus empty.
        /// </summary>
        public StatusReturn2700_20_AD12ReturnAllProcessValue() : base() { }
        /// <summary>
        /// Both overloads pass the response body to StatusReturn with false as the second argument;
        /// they differ only in the type of the body.
        /// </summary>
        public StatusReturn2700_20_AD12ReturnAllProcessValue(string resBody, Types.DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity) { }
        public StatusReturn2700_20_AD12ReturnAllProcessValue(byte[] resBody, Types.DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity) { }

        /// <summary>
        /// Returns false when there are no parameters or the count is not exactly 25. Otherwise it
        /// copies the known positions and returns true, even if some fields fail to parse.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null)
            {
                // A list of the wrong length is rejected as a whole, so no property changes and
                // the fixed indexes below cannot run past the end.
                if (this.ResponseParameters.Length != 25)
                    return false;

                // d is reused for every field, and each assignment is guarded, so a field that
                // fails to parse leaves its property at its previous value.
                double d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[0], out d))
                    this.TrapHeaterTemperature = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[1], out d))
                    this.GCOvenHeaterTemperature = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[2], out d))
                    this.PyroHeaterTemperature = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[3], out d))
                    this.HotPlateTemperature = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[6], out d))
                    this.FlapAngleStep = d;    // 0 to 200, degree 0 to 90, use FlapAngle to get degree value.

                // Parsed as an integer, not through the double helper, so text such as "1.0" fails
                // and leaves BoosterFanStatus unchanged.
                if (int.TryParse(this.ResponseParameters[7], out int i1))
                    this.BoosterFanStatus = i1;    // 0: OFF; Not 0: ON

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[10], out d))
                    this.PMTSignal = d;

                // Copied as raw text, with no check against a set of known states.
                this.DetectorLampStatus = this.ResponseParameters[11];

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[12], out d))
                    this.LampDriveVoltage = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[13], out d))
                    this.LampCurrent = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[14], out d))
                    this.LampBlockTemperature = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[15], out d))
                    this.LampDOut = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[16], out d))
                    this.PG1Pressure = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[17], out d))
                    this.PG2Pressure = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[18], out d))
                    this.PG3Pressure = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[20], out d))
                    this.WaterDetectVoltage = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[21], out d))
                    this.ACVoltage = d;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[22], out d))
                    this.ColdJunctionTemperature = d;

                if (StringTools.TryParseDoubleWithOrWithoutCulture(this.ResponseParameters[23], out d))
                    this.WaterDetectChangeValue = d;

                // Reached even when every field failed to parse, because only the count is
                // checked.
                return true;
            }
            else
                return false;
        }
        //
        // YAxis update for some of parameters exist such as "Cooling Fan Speed."
        //
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public double YMaxForStatusPanel(
            bool visible_2700_PMTSignal,
            bool visible_2700_TrapHeater,
            bool visible_2700_GCOven,
            bool visible_2700_Pyrolyzer,
            bool visible_2700_HeatedPlate,
            bool visible_2700_FlapAngle,
            bool visible_2700_LampDriveVoltage,
            bool visible_2700_LampCurrent,
            bool visible_2700_LampBlockTemperature,
            bool visible_2700_PG1_TenaxPressure,
            bool visible_2700_PG2_GCPressure,
            bool visible_2700_PG3_InletPressure,
            bool visible_2700_WaterDetectVoltage,
            bool visible_2700_ACVoltage,
            bool visible_2700_ColdJunctionTemperature,
            bool visible_2700_WaterDetectChangeValue)
        {
            // Any visible value, even a negative one, replaces double.MinValue; with every flag
            // false the method returns double.MinValue itself.
            double m = double.MinValue;
            // Each line keeps the larger of m and the flagged reading; with PMTSignal 120 and GC
            // oven 250 both visible, the result is 250.
            if (visible_2700_PMTSignal) m = this.PMTSignal > m ? this.PMTSignal : m;
            if (visible_2700_TrapHeater) m = this.TrapHeaterTemperature > m ? this.TrapHeaterTemperature : m;
            if (visible_2700_GCOven) m = this.GCOvenHeaterTemperature > m ? this.GCOvenHeaterTemperature : m;
            if (visible_2700_Pyrolyzer) m = this.PyroHeaterTemperature > m ? this.PyroHeaterTemperature : m;
            if (visible_2700_HeatedPlate) m = this.HotPlateTemperature > m ? this.HotPlateTemperature : m;
            // Uses FlapAngle in degrees, not the raw step, so 200 steps counts as 90.
            if (visible_2700_FlapAngle) m = this.FlapAngle > m ? this.FlapAngle : m;
            if (visible_2700_LampDriveVoltage) m = this.LampDriveVoltage > m ? this.LampDriveVoltage : m;
            if (visible_2700_LampCurrent) m = this.LampCurrent > m ? this.LampCurrent : m;
            if (visible_2700_LampBlockTemperature) m = this.LampBlockTemperature > m ? this.LampBlockTemperature : m;
            if (visible_2700_PG1_TenaxPressure) m = this.PG1Pressure > m ? this.PG1Pressure : m;
            if (visible_2700_PG2_GCPressure) m = this.PG2Pressure > m ? this.PG2Pressure : m;
            if (visible_2700_PG3_InletPressure) m = this.PG3Pressure > m ? this.PG3Pressure : m;
            if (visible_2700_WaterDetectVoltage) m = this.WaterDetectVoltage > m ? this.WaterDetectVoltage : m;
            if (visible_2700_ACVoltage) m = this.ACVoltage > m ? this.ACVoltage : m;
            if (visible_2700_ColdJunctionTemperature) m = this.ColdJunctionTemperature > m ? this.ColdJunctionTemperature : m;
            if (visible_2700_WaterDetectChangeValue) m = this.WaterDetectChangeValue > m ? this.WaterDetectChangeValue : m;
            // The raw maximum is returned, and no axis margin is added here.
            return m;
        }
        /// <summary>
        /// Returns an empty array instead of the parsed readings.
        /// </summary>
        public override string[] GetParameterValues() => Array.Empty<string>();
        
        /// <summary>
        /// These static names are the labels that ToStringForEvteRia_AD12View puts in front of each
        /// value.
        /// </summary>
        [BsonIgnore]
        public static string TrapHeater_ParameterName_2700 => "TrapHeater Temperature";
        [BsonIgnore]
        public static string GCOvenHeater_ParameterName_2700 => "GC Oven Heater Temperature";
        [BsonIgnore]
        public static string PyroHeater_ParameterName_2700 => "PyroHeater Temperature";
        [BsonIgnore]
        public static string HeatedPlate_ParameterName_2700 => "Heated Plate Temperature";
        [BsonIgnore]
        public static string CoolingFan_ParameterName_2700 => "Cooling Fan Speed";
        [BsonIgnore]
        public static string BoosterFan_ParameterName_2700 => "Booster Fan Status";
        [BsonIgnore]
        public static string FlapAngle_ParameterName_2700 => "Flap Angle";
        [BsonIgnore]
        public static string PMTSignal_ParameterName_2700 => "Detector Signal";
        [BsonIgnore]
        public static string DetectorState_ParameterName_2700 => "Detector State";
        [BsonIgnore]
        public static string LampDriveVoltage_ParameterName_2700 => "Lamp Drive Voltage";
        [BsonIgnore]
        public static string LampCurrent_ParameterName_2700 => "Lamp Current";
        [BsonIgnore]
        public static string LampBlockTemperature_ParameterName_2700 => "Lamp Block Temperature";
        [BsonIgnore]
        public static string LampDOut_ParameterName_2700 => "Lamp DOut";
        [BsonIgnore]
        public static string PG1_TenaxPressure_ParameterName_2700 => "PG1 Tenax Pressure";
        [BsonIgnore]
        public static string PG2_GCPressure_ParameterName_2700 => "PG2 GC Pressure";
        [BsonIgnore]
        public static string PG3_InletPressure_ParameterName_2700 => "PG3 Inlet Pressure";
        [BsonIgnore]
        public static string WaterDetectVoltage_ParameterName_2700 => "Water Detect Voltage";
        [BsonIgnore]
        public static string ACVoltage_ParameterName_2700 => "AC Voltage";
        [BsonIgnore]
        public static string ColdJunctionTemperature_ParameterName_2700 => "Cold Junction Temperature";
        [BsonIgnore]
        public static string WaterDetectChangeValue_ParameterName_2700 => "Water Detect Change Value";

        /// <summary>
        /// Returns empty text when _IsValid is false; otherwise it builds lines of "name: value"
        /// items, each indented by eight spaces.
        /// </summary>
        public string ToStringForEvteRia_AD12View()
        {
            if (!this._IsValid)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            // Append keeps items on one line and AppendLine ends the line, so trap, GC oven and
            // pyrolyzer share the first line and heated plate has its own.
            sb.Append($"        {TrapHeater_ParameterName_2700}: {this.TrapHeaterTemperatureString}");
            sb.Append($"        {GCOvenHeater_ParameterName_2700}: {this.GCOvenHeaterTemperatureString}");
            sb.AppendLine($"        {PyroHeater_ParameterName_2700}: {this.PyroHeaterTemperatureString}");
            sb.AppendLine($"        {HeatedPlate_ParameterName_2700}: {this.HotPlateTemperatureString}");

            // A "-" line separates the heater group from the detector and lamp group.
            sb.AppendLine($"        -");

            sb.Append($"        {PMTSignal_ParameterName_2700}: {this.PMTSignalString}");
            sb.Append($"        {LampDriveVoltage_ParameterName_2700}: {this.LampDriveVoltageString}");
            sb.AppendLine($"        {LampCurrent_ParameterName_2700}: {this.LampCurrentString}");
            sb.Append($"        {LampBlockTemperature_ParameterName_2700}: {this.LampBlockTemperatureString}");
            sb.AppendLine($"        {LampDOut_ParameterName_2700}: {this.LampDOutString}");

            sb.AppendLine($"        -");

            // The three gauge pressures share one line, followed by a "-" separator.
            sb.Append($"        {PG1_TenaxPressure_ParameterName_2700}: {this.PG1PressureString}");
            sb.Append($"        {PG2_GCPressure_ParameterName_2700}: {this.PG2PressureString}");
            sb.AppendLine($"        {PG3_InletPressure_ParameterName_2700}: {this.PG3PressureString}");
            sb.AppendLine($"        -");

            // Flap angle, water detect voltage and AC voltage share the last line, which ends with
            // a newline.
            sb.Append($"        {FlapAngle_ParameterName_2700}: {this.FlapAngleString}");

            sb.Append($"        {WaterDetectVoltage_ParameterName_2700}: {this.WaterDetectVoltageString}");
            sb.AppendLine($"        {ACVoltage_ParameterName_2700}: {this.ACVoltageString}");

            return sb.ToString();
        }
    }
}
