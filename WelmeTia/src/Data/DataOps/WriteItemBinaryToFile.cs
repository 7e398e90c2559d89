/*
 * Carries a byte payload and a target path for a file write. A null body is replaced by an empty
 * array, so Body is never null.
 */
namespace WelmeTia.Data.DataOps;

public class WriteItemBinaryToFile : IWriteItem<string, byte[]>
{
    //--------------------------------------------------      constructor
    private WriteItemBinaryToFile() { }
    public WriteItemBinaryToFile(byte[] body, string uri)
    {
        this.Body = (null == body ? [] : body);
        this.URI = uri;
    }

    //--------------------------------------------------      properties
    public string URI { get; } = string.Empty;
    public byte[] Body { get; } = [];
}
