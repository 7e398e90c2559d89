/*
 * Checks that the logger manager splits its output by level: it is created over a new temporary
 * folder, writes one info line and one trace line, and is disposed. The info line must appear only
 * in the general log and the trace line in the trace log, and the folder is deleted afterwards.
 */
using WelmeTia.Logging;
using Xunit;

namespace WelmeTia.Tests;

public class LoggerTests
{
    [Fact]
    public void LoggerWritesItsLinesToTheDailyFiles()
    {
        string folder = Path.Combine(Path.GetTempPath(), "WelmeTiaLogs-" + Guid.NewGuid().ToString("N"));
        try
        {
            var manager = WelmeTiaLogger.Create(folder);
            var logger = manager.GetLogger(typeof(LoggerTests))!;
            logger.INFO("lamp warmed up");
            logger.TRACE("frame sent");
            // The files are read only after Dispose, and their paths are still taken from the
            // disposed manager.
            manager.Dispose();

            string general = File.ReadAllText(manager.GeneralLogFileFullPath);
            Assert.Contains("lamp warmed up", general);
            Assert.DoesNotContain("frame sent", general);
            Assert.Contains("frame sent", File.ReadAllText(manager.TraceLogFileFullPath));
        }
        finally
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
