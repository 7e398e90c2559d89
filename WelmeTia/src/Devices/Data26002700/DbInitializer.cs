/*
 * An empty static class with no members; it cannot be instantiated.
 */
namespace WelmeTia.Devices.Data26002700;

public static class DbInitializer
{
}
