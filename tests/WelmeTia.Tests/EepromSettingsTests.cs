/*
 * Tests that the EEPROM settings groups of the 2600 and 2700 instruments parse their ASCII
 * comma-separated reply bodies into typed fields and give back the same text from
 * GetParameterValues. Each group is built from a reply body and a DeviceTypeIdentity, checked with
 * IsValid, and read through its _Display properties. The 2600 test also shows that edits are
 * clamped to range. The 2700 test reads the values back under a comma-decimal culture. Both tests
 * check that a body with the wrong field count is refused.
 */
using System.Globalization;
using System.IO.Ports;
using System.Text;
using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame;
using Xunit;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Tests;

public class EepromSettingsTests
{
    /// <summary>
    /// Builds the raw bytes of a reply body. Each StatusReturn constructor takes these bytes.
    /// </summary>
    private static byte[] Body(string text) => Encoding.ASCII.GetBytes(text);

    /// <summary>
    /// EEPROM settings as the device reads them from the instrument's reply bodies, and the values it
    /// writes back for the groups that can be set, field for field the same.
    /// </summary>
    [Fact]
    public void Settings2600FromAndToTheirBytes()
    {
        var type = DeviceTypeIdentity.Instrument2600Legacy;
        var settings = new EEPROMSettings2600
        {
            StatusReturn2600_03_AuxPortChar = new StatusReturn2600_03_AuxPortChar(Body("9600,E,7,2"), type),
            StatusReturn2600_05_PWMHeaterMaxLimits = new StatusReturn2600_05_PWMHeaterMaxLimits(Body("120,60,40,45"), type),
            StatusReturn2600_06_WatchDog_DAC_Cal = new StatusReturn2600_06_WatchDog_DAC_Cal(Body("30,4095,4000,0,2,Y"), type),
        };

        var aux = settings.StatusReturn2600_03_AuxPortChar;
        Assert.True(aux.IsValid());
        // The fourth field "2" becomes StopBits.Two, while GetParameterValues still returns the
        // text "2".
        Assert.Equal(StopBits.Two, aux.AuxCOMPort_StopBits);
        Assert.Equal(["9600", "E", "7", "2"], aux.GetParameterValues());
        var heaters = settings.StatusReturn2600_05_PWMHeaterMaxLimits;
        Assert.Equal((120, 60, 40, 45), (heaters.MaxHeaterATime_Display, heaters.MaxHeaterBTime_Display, heaters.HeaterA_ActiveTriggerLevel_Display, heaters.HeaterB_ActiveTriggerLevel_Display));
        Assert.True(settings.StatusReturn2600_06_WatchDog_DAC_Cal.InhibitAD24);

        // Edits are held to the instrument's ranges before they are written.
        heaters.MaxHeaterATime_Display = 5000;
        heaters.HeaterB_ActiveTriggerLevel_Display = 0;
        // The edits above are clamped. Heater A's 5000 comes back as 3000 and heater B's trigger
        // level 0 comes back as 1. The fields left alone keep 60 and 40.
        Assert.Equal(["3000", "60", "40", "1"], heaters.GetParameterValues());

        // A reply with a field missing is not taken as settings.
        Assert.False(new StatusReturn2600_05_PWMHeaterMaxLimits(Body("120,60,40"), type).IsValid());
    }

    [Fact]
    public void Settings2700FromAndToTheirBytes()
    {
        var type = DeviceTypeIdentity.Instrument2700Legacy;
        string aux = "19200,O,8,1,1";
        string limits = "9600,N,8,1,12.00,8.00,10.00,40.00,1.00,5,30.00,60.00,4.00";
        string pressure = "0.100,1.000,0.200,1.500,0.300,2.000,10.000,20.000,30.000,4,60,5,10";
        string water = "10,0.500,100,60";
        // The alarm body has 17 fields. The last check adds an eighteenth, which must make it
        // invalid.
        string alarm = "20.0,30.0,40.0,50.0,1,0,0,1,0,0,0,0,0,0,1,0,0";
        var settings = new EEPROMSettings2700
        {
            StatusReturn2700_03_AuxPortChar = new StatusReturn2700_03_AuxPortChar(Body(aux), type),
            StatusReturn2700_06_DetectorAndLampLimits = new StatusReturn2700_06_DetectorAndLampLimits(Body(limits), type),
            StatusReturn2700_09_PressureSensorParameters = new StatusReturn2700_09_PressureSensorParameters(Body(pressure), type),
            StatusReturn2700_10_WaterDetectParameters = new StatusReturn2700_10_WaterDetectParameters(Body(water), type),
            StatusReturn2700_12_WaterDetectAlarmAction = new StatusReturn2700_12_WaterDetectAlarmAction(Body(alarm), type),
        };

        Assert.Equal(30.0, settings.StatusReturn2700_09_PressureSensorParameters.PressureSensor_01_SetPoint_Display);
        Assert.Equal(0.5, settings.StatusReturn2700_10_WaterDetectParameters.WaterDetectThreshhold_Display);

        // The values go to the instrument as comma-separated text, so a comma-decimal Windows must not change them.
        var culture = CultureInfo.CurrentCulture;
        // The culture is process-wide state, so the finally block restores it and later tests
        // don't run under de-DE.
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            StatusReturn[] groups = [settings.StatusReturn2700_03_AuxPortChar, settings.StatusReturn2700_06_DetectorAndLampLimits,
                settings.StatusReturn2700_09_PressureSensorParameters, settings.StatusReturn2700_10_WaterDetectParameters, settings.StatusReturn2700_12_WaterDetectAlarmAction];
            // The joined text must match each body exactly. For example, "0.500" must not come
            // back as "0,5" or "0,500" under de-DE.
            Assert.Equal([aux, limits, pressure, water, alarm], groups.Select(g => string.Join(",", g.GetParameterValues())));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // One field too many is refused, just as one field too few is for the 2600 heater limits.
        Assert.False(new StatusReturn2700_12_WaterDetectAlarmAction(Body(alarm + ",0"), type).IsValid());
    }
}
