/*
 * Converts between raw integer device settings and friendly flow values by scaling against the DAC
 * maximum and rounding half up. The MFC pair uses the chosen MFC type's integer value as full
 * scale. The ETF pair uses a fixed 200 and clamps its inputs and outputs.
 */
using static System.Math;

namespace WelmeTia.Devices;

public static class DeviceTools
{
    /// <summary>
    /// A device value equal to MaxSetting26002700DACValue returns exactly (int)mFCType, and half of
    /// it returns half of that.
    /// </summary>
    public static double ActualDeviceMfcToFriendlyValueOfMfc(int actualDeviceMFC, Types.MFCType mFCType = Types.MFCType.MFC500)
    {
        return (int)mFCType * ((double)actualDeviceMFC / Constants.MaxSetting26002700DACValue);
    }

    /// <summary>
    /// 0-500, not 100%
    /// </summary>
    /// <param name="friendlyValue"></param>
    /// <returns></returns>
    public static int FriendlyValueOfMfcToActualDeviceMfc(double friendlyValue, Types.MFCType mFCType = Types.MFCType.MFC500)
    {
        // Adding 0.5 before Floor rounds non-negative results to the nearest integer. No clamping
        // is done here.
        return (int)Floor((friendlyValue / (int)mFCType * Constants.MaxSetting26002700DACValue) + 0.5);
    }

    public static double ETF_MFC_Value_To_FriendlyValue(int ETF_MFC_int)
    {
        // Clamps the raw value into the range 0 to MaxSetting_ETF_MFC_Value before it is scaled.
        if (ETF_MFC_int < 0) ETF_MFC_int = 0;
        if (ETF_MFC_int > Constants.MaxSetting_ETF_MFC_Value) ETF_MFC_int = Constants.MaxSetting_ETF_MFC_Value;
        return ETF_MFC_Value_To_FriendlyValue((double)ETF_MFC_int);
    }

    public static double ETF_MFC_Value_To_FriendlyValue(double ETF_MFC_double)
    {
        return (ETF_MFC_double / Constants.MaxSetting26002700DACValue * 200);
    }

    /// <summary>
    /// 0-500, not 100%
    /// </summary>
    /// <param name="friendlyValue"></param>
    /// <returns></returns>
    public static double FriendlyValue_To_ETF_MFC_Value(double friendlyValue)
    {
        if (friendlyValue < 0) friendlyValue = 0;
        if (friendlyValue > 500) friendlyValue = 500;

        // A friendly value of 100 gives half of MaxSetting26002700DACValue, rounded. Inputs above
        // 200 go past the DAC maximum before the cap below is applied.
        double ETF_MFC_double = (Floor(friendlyValue / 200 * Constants.MaxSetting26002700DACValue + 0.5));

        if (ETF_MFC_double < 0)
        {
            ETF_MFC_double = 0;
        }

        // The result never exceeds MaxSetting_ETF_MFC_Value, even though it is returned as a
        // double.
        if (ETF_MFC_double > Constants.MaxSetting_ETF_MFC_Value)
        {
            ETF_MFC_double = Constants.MaxSetting_ETF_MFC_Value;
        }

        return ETF_MFC_double;
    }
}
