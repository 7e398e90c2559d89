namespace WelmeTia.NET5_;

/// <summary>
/// The entry point is empty, so starting this assembly shows nothing.
/// </summary>
internal static class Program
{
    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
    }
}
