/*
 * Holds the channel status records read back from a 2700 device, one property per channel. The
 * properties are marked non-editable for annotation-aware views, and Clone copies the object
 * shallowly.
 */
using WelmeTia.Devices.DataFrame;
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Devices;

public class EEPROMSettings2700 : BaseEEPROMSettings
{

    /// <summary>
    /// Only channels 1, 3, 6, 9, 10 and 12 have a property here; no other channel number is
    /// represented in this class.
    /// </summary>
    [Editable(false)]
    [Display(Name = "Channel 01 General Device", Description = "Channel 1 General Device")]
    public StatusReturn2700_01_GeneralDevice StatusReturn2700_01_GeneralDevice { get; set; }
    [Editable(false)]
    [Display(Name = "Channel 03 Aux Port Characteristics", Description = "Channel 3 Aux Port Characteristics")]
    public StatusReturn2700_03_AuxPortChar StatusReturn2700_03_AuxPortChar { get; set; }

    [Editable(false)]
    [Display(Name = "Channel 06 Detector and Lamp Limits", Description = "Channel 6 Detector and Lamp Limits")]
    public StatusReturn2700_06_DetectorAndLampLimits StatusReturn2700_06_DetectorAndLampLimits { get; set; }
    [Editable(false)]
    [Display(Name = "Channel 09 Pressure Sensor Parameters", Description = "Channel 09 Pressure Sensor Parameters")]
    public StatusReturn2700_09_PressureSensorParameters StatusReturn2700_09_PressureSensorParameters { get; set; }
    [Editable(false)]
    [Display(Name = "Channel 10 Water Detect Parameters", Description = "Channel 10 Water Detect Parameters")]
    public StatusReturn2700_10_WaterDetectParameters StatusReturn2700_10_WaterDetectParameters { get; set; }
    [Editable(false)]
    [Display(Name = "Channel 12 Water Detect Alarm Actions", Description = "Channel 12 Water Detect Alarm Actions")]
    public StatusReturn2700_12_WaterDetectAlarmAction StatusReturn2700_12_WaterDetectAlarmAction { get; set; }

    /// <summary>
    /// Changing a field inside a cloned channel record of reference type also changes the original.
    /// To make the clone diverge, assign a whole new record to the property.
    /// </summary>
    public override object Clone()
    {
        return MemberwiseClone();
    }
}
