/*
 * Turns the field list of a status reply into numeric readings for two instrument variants, then
 * formats those readings as text. The base class supplies ResponseParameters, DeviceTypeIdentity
 * and _IsValid. Parse, an override of the base class, picks a field layout only when both the
 * device type and the field count agree: 8 fields for the legacy unit and 11 for the H unit. It
 * stores converted values in private-set properties. The string properties, the bit-test flags and
 * the three ToString methods only read those stored values, and the static name properties supply
 * the labels that all three text layouts share.
 */
using LiteDB;
using System.Runtime.CompilerServices;
using System.Reflection.PortableExecutable;
using System.Text;
using WelmeTia.Utilities;
using static WelmeTia.Devices.DataFrame.StatusReturn2600_20_AD12;
using static System.Net.Mime.MediaTypeNames;
namespace WelmeTia.Devices.DataFrame;

/// <summary>
/// Read-only view of one status reply: every reading has a private setter, so only code in this
/// class, mainly Parse, can change it after construction.
/// </summary>
public class StatusReturn2600_20_AD12 : StatusReturn
{
    #region


    /// <summary>
    /// Field count that selects the legacy layout in Parse; a reply whose length is neither this
    /// nor the H count is rejected.
    /// </summary>
    public const int ResultLengthForLegacy2600 = 8;
    /// <summary>
    /// Indices 0 to 10 are read in the H layout, and index 10 holds the integer status bit mask.
    /// </summary>
    public const int ResultLengthFor2600H = 11; // 2600H  --- has 11 Result sections.  for the 5310 02 20 InstStatus

    #endregion



    #region
    /// <summary>
    /// Builds an instance without handing any reply to the base class, so every reading starts at
    /// zero.
    /// </summary>
    public StatusReturn2600_20_AD12()
    {

    }

    /// <summary>
    /// Passes the reply text, false for the base flag argument and the device type to the base
    /// constructor; the device type later decides which layout Parse uses.
    /// </summary>
    public StatusReturn2600_20_AD12(string resBody, Types.DeviceTypeIdentity deviceTypeIdentity) : base(resBody,false,deviceTypeIdentity)
    {

    }
    /// <summary>
    /// Same as the text overload, but takes the raw reply bytes.
    /// </summary>
    public StatusReturn2600_20_AD12(byte[] resBody, Types.DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity)
    {

    }
    #endregion


    #region
    /// <summary>
    /// Fraction of full scale, not a percentage: Parse divides the raw count by 4095, so raw 2048
    /// gives about 0.5001 and raw 4095 gives 1.0.
    /// </summary>
    public double MFC_Speed_Percent
    {
        get;
        private set;

    }

    /// <summary>
    /// BsonIgnore keeps this computed value out of LiteDB documents, as it does on each derived
    /// string and flag below.
    /// </summary>
    [BsonIgnore]
    public string MFC_Speed_PercentString
    {
        get
        {

            // The P format multiplies by 100 and appends the culture's percent sign with two
            // decimals, so a stored 0.5001 shows as about 50.01 %.
            return MFC_Speed_Percent.ToString($"P{2}");

        }
    }

    [BsonIgnore]
    public double MFC_Speed_Flow
    {
        get
        {
            // Computed on each read by scaling the stored fraction by MFC_MaxCapacity, so 0.5 with
            // a capacity of 200 gives 100; nothing is cached.
            return MFC_Speed_Percent * MFC_MaxCapacity;
        }
    }

    [BsonIgnore]
    public string MFC_Speed_FlowString
    {
        get
        {

            // DoubleToStringFormatChar supplies the format letter and 2 is passed as its
            // precision, then the unit text is appended.
            return MFC_Speed_Flow.ToString($"{DoubleToStringFormatChar}{2}") + " ml/min";

        }
    }



    /// <summary>
    /// Filled only by the legacy layout from field 3; it stays 0 for the H layout.
    /// </summary>
    public double Pump_Speed_Rpm
    {
        get;
        private set;
    }


    [BsonIgnore]
    public string Pump_Speed_RpmString
    {
        get
        {

            // The cast to int truncates toward zero before formatting, so 60.1447 shows as "60
            // rpm" and any value between -1 and 1 shows as "0 rpm".
            return ((int)Pump_Speed_Rpm).ToString("D") + " rpm";

        }
    }

    /// <summary>
    /// Filled only by the legacy layout from field 4 as 5 × raw / 4095, so raw 2048 gives about
    /// 2.50 A.
    /// </summary>
    public double Pump_Current_Amps
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string Pump_Current_AmpsString
    {
        get
        {

            return Pump_Current_Amps.ToString($"{DoubleToStringFormatChar}{2}") + " a.";

        }
    }

    #region
    /// <summary>
    /// Filled only by the H layout from field 1; the raw integer is divided by 1000, so 1500
    /// becomes 1.5 ml/min.
    /// </summary>
    public double SpargeFlow_mlPerMin
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string SpargeFlowString
    {
        get
        {

            return SpargeFlow_mlPerMin.ToString($"{DoubleToStringFormatChar}{2}") + " ml/min";

        }
    }






    /// <summary>
    /// Filled only by the H layout from field 2, with the same scaling as the sparge flow.
    /// </summary>
    public double PurgeFlow_mlPerMin
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string PurgeFlowString
    {
        get
        {

            return PurgeFlow_mlPerMin.ToString($"{DoubleToStringFormatChar}{2}") + " ml/min";

        }
    }


    /// <summary>
    /// Filled only by the H layout from field 3, with the same scaling as the sparge flow.
    /// </summary>
    public double SpareFlow_mlPerMin
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string SpareFlowString
    {
        get
        {

            return SpareFlow_mlPerMin.ToString($"{DoubleToStringFormatChar}{2}") + " ml/min";

        }
    }

    #endregion








    /// <summary>
    /// Filled only by the H layout from field 4; raw 1200000 becomes 1200 V after division by 1000.
    /// </summary>
    public double PMTHighVoltage_Volts
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string PMTHighVoltageString
    {
        get
        {

            return PMTHighVoltage_Volts.ToString($"{DoubleToStringFormatChar}{2}") + " v.";

        }
    }


    /// <summary>
    /// Filled only by the H layout from field 8; the raw value is divided by 1000.
    /// </summary>
    public double LampCurrent_mA
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string LampCurrentString
    {
        get
        {

            return LampCurrent_mA.ToString($"{DoubleToStringFormatChar}{2}") + " mA.";

        }
    }


    /// <summary>
    /// Filled only by the H layout from field 9 as 5 × raw / VoltCalcDenominatorFor2600, so a raw
    /// value equal to that denominator gives 5 V and half of it gives 2.5 V.
    /// </summary>
    public double BaselineVoltage_Volts
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string BaselineVoltageString
    {
        get
        {

            return BaselineVoltage_Volts.ToString($"{DoubleToStringFormatChar}{2}") + " v.";

        }
    }



    /// <summary>
    /// Set by both layouts from field 5 as 0.0229 × raw − 5.4234; raw 1000 gives 22.9 − 5.4234 =
    /// 17.4766.
    /// </summary>
    public double Lamp_Temperature_Celsius
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string Lamp_Temperature_CelsiusString
    {
        get
        {

            return Lamp_Temperature_Celsius.ToString($"{DoubleToStringFormatChar}{2}") + " °C";

        }
    }



    /// <summary>
    /// Set by both layouts from field 6 as 5 × raw / 4095, so raw 4095 gives 5 V and raw 0 gives 0
    /// V.
    /// </summary>
    public double Lamp_Intensity_Volts
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string Lamp_Intensity_VoltsString
    {
        get
        {

            return Lamp_Intensity_Volts.ToString($"{DoubleToStringFormatChar}{2}") + " v.";

        }
    }



    /// <summary>
    /// Set by both layouts from field 7 as 20 × raw / 4095, so raw 4095 gives 20 V and raw 2048
    /// gives about 10 V.
    /// </summary>
    public double Lamp_DriveVoltage_Volts
    {
        get;
        private set;
    }

    [BsonIgnore]
    public string Lamp_DriveVoltage_VoltsString
    {
        get
        {

            return Lamp_DriveVoltage_Volts.ToString($"{DoubleToStringFormatChar}{2}") + " v.";

        }
    }





    /// <summary>
    /// Integer mask from field 10 of the H layout. The flags below test bits 0, 3, 4, 5, 6 and 7;
    /// bits 1 and 2 and any bit above 7 are not exposed. The mask stays 0 for the legacy layout, so
    /// every flag then reads false.
    /// </summary>
    public int StatusOf2600H_Bits
    {
        get;
        private set;
    }


    #region

    /// <summary>
    /// Each flag masks one bit with 1 &lt;&lt; n; a mask of 72 (64 + 8) sets bits 3 and 6, so water
    /// reads detected, the UV lamp reads disconnected and the other flags read false.
    /// </summary>
    [BsonIgnore]
    public bool Status_OutputEventTimerActive
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 0)) != 0; // LSB 0
        }
    }

    /// <summary>
    /// The string forms map true and false to fixed words, and the meaning of true differs from
    /// flag to flag, so check each pair before reusing one.
    /// </summary>
    [BsonIgnore]
    public string Status_OutputEventTimerActiveString
    {
        get
        {
            if (Status_OutputEventTimerActive)
                return "Active";
            else
                return "Inactive";
        }
    }


    [BsonIgnore]
    public bool Status_WaterDetected
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 3)) != 0; // LSB 0
        }
    }

    [BsonIgnore]
    public string Status_WaterDetectedString
    {
        get
        {
            if (Status_WaterDetected)
                return "Water Detected";
            else
                return "No Water";
        }
    }



    /// <summary>
    /// A set bit 4 reads as fixed lamp mode, and a clear bit reads as auto.
    /// </summary>
    [BsonIgnore]
    public bool Status_LampMode
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 4)) != 0; // LSB 0
        }
    }

    [BsonIgnore]
    public string Status_LampModeString
    {
        get
        {
            if (Status_LampMode)
                return "Fixed";
            else
                return "Auto";
        }
    }


    /// <summary>
    /// A set bit 5 reads as disconnected, so a zero mask reports the board as connected.
    /// </summary>
    [BsonIgnore]
    public bool Status_UDMBoardDisconnected
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 5)) != 0; // LSB 0
        }
    }

    [BsonIgnore]
    public string Status_UDMBoardDisconnectedString
    {
        get
        {
            if (Status_UDMBoardDisconnected)
                return "Disconnected";
            else
                return "Connected";
        }
    }


    [BsonIgnore]
    public bool Status_UVLampDisconnected
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 6)) != 0; // LSB 0
        }
    }


    [BsonIgnore]
    public string Status_UVLampDisconnectedString
    {
        get
        {
            if (Status_UVLampDisconnected)
                return "Disconnected";
            else
                return "Connected";
        }
    }


    /// <summary>
    /// A set bit 7 means the lamp is off, so a zero mask reports the UV lamp as ON.
    /// </summary>
    [BsonIgnore]
    public bool Status_UVLampOFF
    {
        get
        {

            return (StatusOf2600H_Bits & (1 << 7)) != 0; // LSB 0
        }
    }

    [BsonIgnore]
    public string Status_UVLampOFFString
    {
        get
        {
            if (Status_UVLampOFF)
                return "OFF";
            else
                return "ON";
        }
    }

    #endregion







    /// <summary>
    /// Returns false only when the field list is missing or its length is neither 8 nor 11.
    /// Otherwise it returns true, even when the device type and the length don't pair up (a legacy
    /// type with 11 fields, an H type with 8, or another type), and in that case no reading is
    /// touched.
    /// </summary>
    protected override bool Parse()
    {
        if (ResponseParameters == null)
            return false;

        if (ResponseParameters.Length != ResultLengthForLegacy2600 && ResponseParameters.Length != ResultLengthFor2600H)
            return false; // 2600HMI:  0x2700 Response Result has 11 sections.   2600 older:  0x2600  Result against the 0x02 0x20 Status has 8 sections.



        // The legacy layout fills the MFC, pump speed, pump current and three lamp readings, and
        // reads nothing from fields 1 and 2.
        if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy && ResponseParameters.Length == ResultLengthForLegacy2600)
        {
            double v;
            // Each field is parsed on its own: one that fails to parse leaves its property
            // unchanged, which is zero on a fresh instance, and the fields after it still parse.
            if (ResponseParameters[0].TryParseDoubleWithOrWithoutCulture(out v))
                MFC_Speed_Percent = v / 4095.0;

            
            // Example: raw 1000 gives 1000 × 0.0611 − 0.9553 = 60.1447 rpm.
            if (ResponseParameters[3].TryParseDoubleWithOrWithoutCulture(out v))
                Pump_Speed_Rpm = v * 0.0611 - 0.9553;   // PumpSpeed = τ × 0.0611 − 0.9553
                                                       // "The pump's commanded speed in rpm is computed by the following formula"   
            
            if (ResponseParameters[4].TryParseDoubleWithOrWithoutCulture(out v))
                Pump_Current_Amps = 5.0 * v / (4095.0);

            if (ResponseParameters[5].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_Temperature_Celsius = 0.0229 * v - 5.4234;    // Internal document uses a Fahrenheit formula; as device is C,  converted to C.

            if (ResponseParameters[6].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_Intensity_Volts = 5.0 * v / (4095.0);

            if (ResponseParameters[7].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_DriveVoltage_Volts = 20.0 * v / (4095.0);

            return true;

        }
        else if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI && ResponseParameters.Length == ResultLengthFor2600H)
        {


            // The H layout reads all eleven fields: fields 0 and 5 to 7 use the legacy
            // conversions, fields 1 to 4 and 8 are divided by 1000, field 9 uses the shared
            // voltage constant and field 10 is the bit mask.
            double v;
            if (ResponseParameters[0].TryParseDoubleWithOrWithoutCulture(out v))
                MFC_Speed_Percent = v / 4095.0;


            if (ResponseParameters[1].TryParseDoubleWithOrWithoutCulture(out v))
                SpargeFlow_mlPerMin = v / 1000.0;  // Syrelor gives ml/min as int value, but in thousandths.

            if (ResponseParameters[2].TryParseDoubleWithOrWithoutCulture(out v))
                PurgeFlow_mlPerMin = v / 1000.0;  // Syrelor gives ml/min as int value, but in thousandths.

            if (ResponseParameters[3].TryParseDoubleWithOrWithoutCulture(out v))
                SpareFlow_mlPerMin = v / 1000.0;  // Syrelor gives ml/min as int value, but in thousandths.

            if (ResponseParameters[4].TryParseDoubleWithOrWithoutCulture(out v))
                PMTHighVoltage_Volts = v / 1000.0;  // Syrelor gives value in millivolts; so scaling to volts here.






            if (ResponseParameters[5].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_Temperature_Celsius = 0.0229 * v - 5.4234;    // Internal document uses a Fahrenheit formula; as device is C,  converted to C.

            if (ResponseParameters[6].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_Intensity_Volts = 5.0 * v / (4095.0);

            if (ResponseParameters[7].TryParseDoubleWithOrWithoutCulture(out v))
                Lamp_DriveVoltage_Volts = 20.0 * v / (4095.0);



            if (ResponseParameters[8].TryParseDoubleWithOrWithoutCulture(out v))
                LampCurrent_mA = v / 1000.0;  // Syrelor gives value in thousandths; scaled here.

            if (ResponseParameters[9].TryParseDoubleWithOrWithoutCulture(out v))
                BaselineVoltage_Volts = v * 5.0 / Constants.VoltCalcDenominatorFor2600; // 2^26 full scale



            // The mask is parsed as a decimal integer, not as a double, so text such as "72.0" or
            // a hex string fails and leaves the previous mask in place.
            if (int.TryParse(ResponseParameters[10], out int _StatusOf2600H_Bits))
                StatusOf2600H_Bits = _StatusOf2600H_Bits;



            return true;


        }
        else
            return true;
        
    }


    #region
    /// <summary>
    /// Returns the largest selected reading, for use as a chart maximum; the MFC term is the scaled
    /// flow, not the stored fraction. Example: MFC flow 100, lamp temperature 17.5, intensity 2.5
    /// and drive 10 give 100 with all four flags true, and 17.5 with only the lamp flags true.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public double YMaxForStatusPanel(bool visible_2600_MFC, bool visible_2600_LampTemperature, bool visible_2600_LampIntensity, bool visible_2600_LampDriveVoltage)
    {
        // Starting at double.MinValue means that when all four flags are false this value is
        // returned unchanged, so callers must expect it.
        double Y_Max = double.MinValue;

        if (visible_2600_MFC)
            Y_Max = MFC_Speed_Flow > Y_Max ? MFC_Speed_Flow : Y_Max;


        if (visible_2600_LampTemperature)
            Y_Max = Lamp_Temperature_Celsius > Y_Max ? Lamp_Temperature_Celsius : Y_Max;

        if (visible_2600_LampIntensity)
            Y_Max = Lamp_Intensity_Volts > Y_Max ? Lamp_Intensity_Volts : Y_Max;

        if (visible_2600_LampDriveVoltage)
            Y_Max = Lamp_DriveVoltage_Volts > Y_Max ? Lamp_DriveVoltage_Volts : Y_Max;


        return Y_Max;
    }


    #endregion





    public override string[] GetParameterValues()
    {
        return []; // This Particular class dont support Get Command.  As this is derived from Status calss,   subsequent derivations/implmentation/forcing to need a non-null override.
    }


    #region
    /// <summary>
    /// These labels are fixed text shared by the three formatting methods.
    /// </summary>
    [BsonIgnore]
    public static string MFC_ParameterName_2600Legacy
    {
        get
        {
            return "MFC Flow"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }


    [BsonIgnore]
    public static string PumpSpeed_ParameterName_2600Legacy
    {
        get
        {
            return "Pump Speed"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }


    [BsonIgnore]
    public static string PumpCurrent_ParameterName_2600Legacy
    {
        get
        {
            return "Pump Current"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }


    [BsonIgnore]
    public static string LampTemperature_ParameterName_2600Legacy
    {
        get
        {
            return "Lamp Temperature"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }


    [BsonIgnore]
    public static string LampIntensity_ParameterName_2600Legacy
    {
        get
        {
            return "Lamp Intensity"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }


    [BsonIgnore]
    public static string LampDriveVoltage_ParameterName_2600Legacy
    {
        get
        {
            return "Lamp Drive Voltage"; // Little clunky that the Parameter Name is exactly the same as the Properties Name,  but convention from the manufacturer Syrelor.

        }
    }





    /// <summary>
    /// Returns the legacy label, so renaming the legacy MFC label renames the H one too; the three
    /// lamp labels below work the same way.
    /// </summary>
    [BsonIgnore]
    public static string MFC_ParameterName_2600H
    {
        get
        {
            return MFC_ParameterName_2600Legacy;
        }
    }


    [BsonIgnore]
    public static string SpargeFlow_ParameterName_2600H
    {
        get
        {
            return "Sparge Flow";
        }
    }

    [BsonIgnore]
    public static string PurgeFlow_ParameterName_2600H
    {
        get
        {
            return "Purge Flow";
        }
    }

    [BsonIgnore]
    public static string SpareFlow_ParameterName_2600H
    {
        get
        {
            return "Spare Flow";
        }
    }



    [BsonIgnore]
    public static string PMTHighVoltage_ParameterName_2600H
    {
        get
        {
            return "PMT High Voltage";
        }
    }



    [BsonIgnore]
    public static string LampTemperature_ParameterName_2600H
    {
        get
        {
            return LampTemperature_ParameterName_2600Legacy;
        }
    }

    [BsonIgnore]
    public static string LampIntensity_ParameterName_2600H
    {
        get
        {
            return LampIntensity_ParameterName_2600Legacy;
        }
    }

    [BsonIgnore]
    public static string LampDriveVoltage_ParameterName_2600H
    {
        get
        {
            return LampDriveVoltage_ParameterName_2600Legacy;
        }
    }


    [BsonIgnore]
    public static string LampCurrent_ParameterName_2600H
    {
        get
        {
            return "Lamp Current";
        }
    }

    [BsonIgnore]
    public static string BaselineVoltage_ParameterName_2600H
    {
        get
        {
            return "Baseline Voltage";
        }
    }




    // Status Names
    [BsonIgnore]
    public static string StatusNamesOf2600_Title_2600H
    {
        get
        {
            return "Status of 2600H";
        }
    }

    [BsonIgnore]
    public static string StatusNamesOf2600_Bit0_OutputEventTimer_2600H
    {
        get
        {
            return "Output Event Timer";
        }
    }

    [BsonIgnore]
    public static string StatusNamesOf2600_Bit3_WaterDetection_2600H
    {
        get
        {
            return "Water Detection";
        }
    }


    [BsonIgnore]
    public static string StatusNamesOf2600_Bit4_LampMode_2600H
    {
        get
        {
            return "Lamp Mode";
        }
    }

    [BsonIgnore]
    public static string StatusNamesOf2600_Bit5_UDMBoard_2600H
    {
        get
        {
            return "UDM Board";
        }
    }

    [BsonIgnore]
    public static string StatusNamesOf2600_Bit6_UVLamp_2600H
    {
        get
        {
            return "UV Lamp";
        }
    }


    [BsonIgnore]
    public static string StatusNamesOf2600_Bit7_UVLampPower_2600H
    {
        get
        {
            return "UV Lamp Power";
        }
    }

    #endregion






    /// <summary>
    /// Gives an empty string when _IsValid is false, and also when the type is neither variant,
    /// because the builder then stays empty. Label and value pairs are joined with eight leading
    /// spaces, and each AppendLine closes a row, so one to four pairs share a line.
    /// </summary>
    public string ToStringForEvteRia_AD12View()
    {
        // Returns string but does not end with a carriage return
        // Roughly equivalent to what is displayed in the EvteRia_AD12View StatusPanel

        // CRLF used to break between screenwidths.   e.g., '\r', '\n'


        if (!_IsValid)
            return string.Empty;

        var sb = new StringBuilder();

        if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy)
        {
            // The legacy row holds the MFC flow and the three lamp readings on one line, and
            // leaves out the pump values.
            sb.Append($"        {MFC_ParameterName_2600Legacy}: {MFC_Speed_FlowString}");
            sb.Append($"        {LampTemperature_ParameterName_2600Legacy}: {Lamp_Temperature_CelsiusString}");
            sb.Append($"        {LampIntensity_ParameterName_2600Legacy}: {Lamp_Intensity_VoltsString}");
            sb.AppendLine($"        {LampDriveVoltage_ParameterName_2600Legacy}: {Lamp_DriveVoltage_VoltsString}");

        }
        else if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
        {
            // The H output has three rows of three pairs, baseline voltage on a row of its own, a
            // blank line, the status title and then two rows of three status flags.
            sb.Append($"        {MFC_ParameterName_2600H}: {MFC_Speed_FlowString}");
            sb.Append($"        {SpargeFlow_ParameterName_2600H}: {SpargeFlowString}");
            sb.AppendLine($"        {PurgeFlow_ParameterName_2600H}: {PurgeFlowString}");
            sb.Append($"        {SpareFlow_ParameterName_2600H}: {SpareFlowString}");
                sb.Append($"        {PMTHighVoltage_ParameterName_2600H}: {PMTHighVoltageString}");


                sb.AppendLine($"        {LampTemperature_ParameterName_2600H}: {Lamp_Temperature_CelsiusString}");
                sb.Append($"        {LampIntensity_ParameterName_2600H}: {Lamp_Intensity_VoltsString}");
                sb.Append($"        {LampDriveVoltage_ParameterName_2600H}: {Lamp_DriveVoltage_VoltsString}");
                sb.AppendLine($"        {LampCurrent_ParameterName_2600H}: {LampCurrentString}");
                sb.AppendLine($"        {BaselineVoltage_ParameterName_2600H}: {BaselineVoltageString}");
            sb.AppendLine();

            sb.AppendLine($"        {StatusNamesOf2600_Title_2600H}:");
            sb.Append($"            {StatusNamesOf2600_Bit0_OutputEventTimer_2600H}: {Status_OutputEventTimerActiveString}");
            sb.Append($"            {StatusNamesOf2600_Bit3_WaterDetection_2600H}: {Status_WaterDetectedString}");
            sb.AppendLine($"            {StatusNamesOf2600_Bit4_LampMode_2600H}: {Status_LampModeString}");
            sb.Append($"            {StatusNamesOf2600_Bit5_UDMBoard_2600H}: {Status_UDMBoardDisconnectedString}");
            sb.Append($"            {StatusNamesOf2600_Bit6_UVLamp_2600H}: {Status_UVLampDisconnectedString}");
            sb.AppendLine($"            {StatusNamesOf2600_Bit7_UVLampPower_2600H}: {Status_UVLampOFFString}");
            
        }



        return sb.ToString();
    }



    /// <summary>
    /// Writes one pair per line, with the label and colon padded to 30 characters so the values
    /// line up. For example "MFC Flow:" (9 characters) gets 21 spaces. A longer label is not cut,
    /// and its value then starts past the column. Only the H type produces text; a valid reply of
    /// any other type returns an empty string.
    /// </summary>
    public string ToStringForEvteRia_2600H_LampAndDetectorView()
    {
        // Created for EvteRia_2600H_LampAndDetectorView
        //      lower screen where it shows the table with  the paramter display at at 60 wide characters,
        //          for readability/appearance regular spaces are used


        // Returns string but does not end with a carriage return

        // CRLF used to break between screenwidths.   e.g., '\r', '\n'


        if (!_IsValid)
            return string.Empty;

        var sb = new StringBuilder();

        if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
        {
            const int ParameterNameColumnWidth = 30;     // ' ' is a regular space

            sb.AppendLine((MFC_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + MFC_Speed_FlowString);
            sb.AppendLine((SpargeFlow_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + SpargeFlowString);
            sb.AppendLine((PurgeFlow_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + PurgeFlowString);
            sb.AppendLine((SpareFlow_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + SpareFlowString);
            sb.AppendLine((PMTHighVoltage_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + PMTHighVoltageString);


            sb.AppendLine((LampTemperature_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + Lamp_Temperature_CelsiusString);
            sb.AppendLine((LampIntensity_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + Lamp_Intensity_VoltsString);
            sb.AppendLine((LampDriveVoltage_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + Lamp_DriveVoltage_VoltsString);
            sb.AppendLine((LampCurrent_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + LampCurrentString);
            sb.AppendLine((BaselineVoltage_ParameterName_2600H + ":").PadRight(ParameterNameColumnWidth) + BaselineVoltageString);
            

            sb.AppendLine();

            sb.AppendLine($"{StatusNamesOf2600_Title_2600H}:");
            // Status labels get a three-space indent inside the same 30-character column, so their
            // values line up with the readings above.
            sb.AppendLine(("   " + StatusNamesOf2600_Bit0_OutputEventTimer_2600H + ":").PadRight(ParameterNameColumnWidth) + Status_OutputEventTimerActiveString);
            sb.AppendLine(("   " + StatusNamesOf2600_Bit3_WaterDetection_2600H + ":").PadRight(ParameterNameColumnWidth) +  Status_WaterDetectedString);
            sb.AppendLine(("   " + StatusNamesOf2600_Bit4_LampMode_2600H + ":").PadRight(ParameterNameColumnWidth) + Status_LampModeString);
            sb.AppendLine(("   " + StatusNamesOf2600_Bit5_UDMBoard_2600H + ":").PadRight(ParameterNameColumnWidth) + Status_UDMBoardDisconnectedString);
            sb.AppendLine(("   " + StatusNamesOf2600_Bit6_UVLamp_2600H + ":").PadRight(ParameterNameColumnWidth) +  Status_UVLampDisconnectedString);
            sb.AppendLine(("   " + StatusNamesOf2600_Bit7_UVLampPower_2600H + ":").PadRight(ParameterNameColumnWidth) + Status_UVLampOFFString);


        }



        return sb.ToString();
    }









    /// <summary>
    /// The legacy branch adds pump speed and current and puts three pairs on each of two lines. The
    /// H branch lists one pair per line with a two-space indent, and the status flags, indented six
    /// spaces, follow a blank line and the title. Gives an empty string when _IsValid is false or
    /// the type is neither variant.
    /// </summary>
    public string ToStringForSyrelorInstrumentTester_DetectorStatus()
    {
        if (!_IsValid)
            return string.Empty;

        var sb = new StringBuilder();

        if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy) // Syrelor 2600
        {
            sb.Append($"        {MFC_ParameterName_2600Legacy}: {MFC_Speed_FlowString}");
            sb.Append($"        {PumpSpeed_ParameterName_2600Legacy}: {Pump_Speed_RpmString}");
            sb.AppendLine($"        {PumpCurrent_ParameterName_2600Legacy}: {Pump_Current_AmpsString}");
            sb.Append($"        {LampTemperature_ParameterName_2600Legacy}: {Lamp_Temperature_CelsiusString}");
            sb.Append($"        {LampIntensity_ParameterName_2600Legacy}: {Lamp_Intensity_VoltsString}");
            sb.AppendLine($"        {LampDriveVoltage_ParameterName_2600Legacy}: {Lamp_DriveVoltage_VoltsString}");

        }
        else if (DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
        {
            sb.AppendLine($"  {MFC_ParameterName_2600H}: {MFC_Speed_FlowString}");
            sb.AppendLine($"  {SpargeFlow_ParameterName_2600H}: {SpargeFlowString}");
            sb.AppendLine($"  {PurgeFlow_ParameterName_2600H}: {PurgeFlowString}");
            sb.AppendLine($"  {SpareFlow_ParameterName_2600H}: {SpareFlowString}");
            sb.AppendLine($"  {PMTHighVoltage_ParameterName_2600H}: {PMTHighVoltageString}");


            sb.AppendLine($"  {LampTemperature_ParameterName_2600H}: {Lamp_Temperature_CelsiusString}");
            sb.AppendLine($"  {LampIntensity_ParameterName_2600H}: {Lamp_Intensity_VoltsString}");
            sb.AppendLine($"  {LampDriveVoltage_ParameterName_2600H}: {Lamp_DriveVoltage_VoltsString}");
            sb.AppendLine($"  {LampCurrent_ParameterName_2600H}: {LampCurrentString}");
            sb.AppendLine($"  {BaselineVoltage_ParameterName_2600H}: {BaselineVoltageString}");

            sb.AppendLine();
            sb.AppendLine($"  {StatusNamesOf2600_Title_2600H}:");
            sb.AppendLine($"      {StatusNamesOf2600_Bit0_OutputEventTimer_2600H}: {Status_OutputEventTimerActiveString}");
            sb.AppendLine($"      {StatusNamesOf2600_Bit3_WaterDetection_2600H}: {Status_WaterDetectedString}");
            sb.AppendLine($"      {StatusNamesOf2600_Bit4_LampMode_2600H}: {Status_LampModeString}");
            sb.AppendLine($"      {StatusNamesOf2600_Bit5_UDMBoard_2600H}: {Status_UDMBoardDisconnectedString}");
            sb.AppendLine($"      {StatusNamesOf2600_Bit6_UVLamp_2600H}: {Status_UVLampDisconnectedString}");
            sb.AppendLine($"      {StatusNamesOf2600_Bit7_UVLampPower_2600H}: {Status_UVLampOFFString}");

        }

        return sb.ToString();
    }






    #endregion
}
