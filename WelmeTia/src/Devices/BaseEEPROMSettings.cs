/*
 * Abstract base for device EEPROM settings objects, each of which must implement Clone.
 */
namespace WelmeTia.Devices;

public abstract class BaseEEPROMSettings : ICloneable
{
    public abstract object Clone();

    protected BaseEEPROMSettings()
    {

    }
}
