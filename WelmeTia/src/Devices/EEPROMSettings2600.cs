/*
 * Gathers the per-channel status records read back from a 2600 device into one settings object.
 * Each property holds one channel's record and carries display metadata. Clone produces a shallow
 * copy.
 */
using WelmeTia.Devices.DataFrame;
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Devices;

public class EEPROMSettings2600 : BaseEEPROMSettings
{

    /// <summary>
    /// Editable(false) and Display are DataAnnotations metadata that only affect UI or binding code
    /// that reads them. The properties still have public setters that code can call.
    /// </summary>
    [Editable(false)]
    [Display(Name = "Channel 01 General Device", Description = "Channel 1 General Device")]
    public StatusReturn2600_01_GeneralDevice StatusReturn2600_1_GeneralDevice { get; set; }

    [Editable(false)]
    [Display(Name = "Channel 02 Main Port", Description = "Channel 2 Main Port")]
    public StatusReturn2600_02_MainPortChar StatusReturn2600_2_MainPortChar { get; set; }


    [Editable(false)]
    [Display(Name = "Channel 04 Main Port Miscellaneous", Description = "Channel 4 Main Port Miscellaneous")]
    public StatusReturn2600_04_MainPortCharMisc StatusReturn2600_04_MainPortMiscChar { get; set; }

    [Editable(false)]
    [Display(Name = "Channel 06 Watchdog & H/W DAC Calibration", Description = "Channel 6 Watchdog & H/W DAC Calibration")]
    public StatusReturn2600_06_WatchDog_DAC_Cal StatusReturn2600_06_WatchDog_DAC_Cal { get; set; }

    [Editable(false)]
    [Display(Name = "Channel 03 Aux Port Characteristics", Description = "Channel 3 Aux Port Characteristics")]
    public StatusReturn2600_03_AuxPortChar StatusReturn2600_03_AuxPortChar { get; set; }

    [Editable(false)]
    [Display(Name = "Channel 05 PWM Heater Max Limits (Channel 1 & 2)", Description = "Channel 5 PWM Heater Max Limits (Channel 1 & 2)")]
    public StatusReturn2600_05_PWMHeaterMaxLimits StatusReturn2600_05_PWMHeaterMaxLimits { get; set; }

    /// <summary>
    /// MemberwiseClone copies each property value, so any reference-typed channel record is shared
    /// between the original and the clone rather than duplicated.
    /// </summary>
    public override object Clone()
    {
        return MemberwiseClone();
    }
}
