/*
 * Pairs a write destination with its payload; both type parameters are covariant.
 */
namespace WelmeTia.Data.DataOps;

public interface IWriteItem<out TUri, out TBody>
{
    TUri URI { get; }
    TBody Body { get; }
}
