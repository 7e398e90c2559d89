/*
 * Decides whether a worksheet item's original readings went over the voltage threshold of its
 * method family.
 */
using WelmeTia.Data.DataProcess;

namespace WelmeTia.Devices.EvteRia.Worksheet;

public static class WorksheetExtensionTools
{
    // Max Voltage < 1.25v for Overload Threshold
    public const double OverloadThresholdOf2600 = 1.249;
    // Max Voltage < 3.00v for Overload Threshold
    public const double OverloadThresholdOf2700 = 2.999;

    public static bool CheckIfAD24ReadingsOverloaded(this SyrelorWorksheetItem item, bool is2600Method, bool is2700Method)
    {
        // With neither flag set, the limit stays at double.MaxValue, so no reading can exceed it
        // and the result is false. If both flags are true, the 2600 threshold wins.
        double maxVoltage = double.MaxValue;
        if (is2600Method == true)
        {
            maxVoltage = OverloadThresholdOf2600;
        }
        else if (is2700Method == true)
        {
            maxVoltage = OverloadThresholdOf2700;
        }

        DataPoints? dataOfWorksheet = item.OriginalReadings;
        // A null readings set gives false. The test is strictly greater: under the 2600 threshold,
        // 1.249 passes and 1.2491 overloads.
        if (dataOfWorksheet != null && dataOfWorksheet.Points.Any(a => a.Y > maxVoltage) == true)
        {
            return true;
        }

        return false;
    }
}
