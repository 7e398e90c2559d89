/*
 * Carries text, a target path and an optional separator for a file write. Encoding is UTF-8 unless
 * the second constructor supplies one.
 */
using System.Text;

namespace WelmeTia.Data.DataOps;

public class WriteItemTextToFile : IWriteItem<string, string>
{
    //--------------------------------------------------      constructor
    private WriteItemTextToFile() { }
    public WriteItemTextToFile(string body, string uri, string separator = "")
    {
        // The body is stored as given, so a null argument replaces the empty-string default.
        this.Body = body;
        this.Separator = separator;
        this.URI = uri;
    }
    public WriteItemTextToFile(Encoding encoding, string body, string uri, string separator = "")
    {
        this.Body = body;
        this.Separator = separator;
        this.URI = uri;
        this.Encoding = encoding;
    }

    //--------------------------------------------------      properties
    public string URI { get; } = string.Empty;
    public string Body { get; } = string.Empty;
    /// <summary>
    /// Separator and Encoding are virtual, so a subclass override takes precedence over the values
    /// these constructors set.
    /// </summary>
    public virtual string Separator { get; } = string.Empty;
    public virtual Encoding Encoding { get; } = Encoding.UTF8;
}
