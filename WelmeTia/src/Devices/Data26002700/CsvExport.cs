/*
 * Two empty abstract classes; their protected constructors allow only derived instances.
 */
namespace WelmeTia.Devices.Data26002700;

internal abstract class BaseExporter
{
    protected BaseExporter()
    {
    }
}

internal abstract class BaseImporter
{
    protected BaseImporter()
    {

    }
}
