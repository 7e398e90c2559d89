namespace WelmeTia.Devices;

/// <summary>
/// The GF range of ±20 and the invalid value match MaxOutput, MinOutput and InvalidOutput in
/// ForInstrumentsTester.
/// </summary>
public enum CalControllerType_11301135
{
    /// <summary>
    /// Voltage output in 0-10 (+2)ppm, actually output 0.2-6.2 Vdc.
    /// 
    /// For the purpose of changing ...10..., the output range might be changed. 
    /// 
    /// For cmd "GF", the output is within -20 ppm to +20 ppm.<br></br>
    /// For cmd "RF", the output is within -1.7976931348623157E+308ppm to 1.7976931348623157E+308ppm.<br></br>
    /// For invalid calibration output, the relative Rs output will be the invalid number "-1.7976931348623157E+308 ppm".
    /// </summary>
    CAL3300,
    /// <summary>
    /// Voltage output in 0-10 (+0)ppm, actually 0.0 - 6.0 Vdc.
    /// 
    /// For the purpose of changing ...10..., the output range might be changed. 
    /// 
    /// For cmd "GF", the output is within -20 ppm to +20 ppm.<br></br>
    /// For cmd "RF", the output is within -1.7976931348623157E+308ppm to 1.7976931348623157E+308ppm.<br></br>
    /// For invalid calibration output, the relative Rs output will be the invalid number "-1.7976931348623157E+308 ppm".
    /// </summary>
    N1020
}
