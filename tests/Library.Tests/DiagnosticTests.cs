using System;
using System.Diagnostics;
using System.IO;
using devDept.Diagnostic;
using Xunit;

public class DiagnosticTests
{
    [Fact]
    public void LoggerWritesOnlyEntriesAtOrAboveTheSwitchLevel()
    {
        Logger log = Logger.Instance;
        TraceLevel previous = log.TraceSwitch.Level;
        try
        {
            log.TraceSwitch.Level = TraceLevel.Warning;
            log.Trace("ws7", "trace entry {0}", 1);
            log.Info("info entry");
            log.Warn("ws7", "warn entry {0}", 2);
            log.Error("error entry", new InvalidOperationException("boom"));

            string text = File.ReadAllText(log.FilePath);
            Assert.DoesNotContain("trace entry", text);
            Assert.DoesNotContain("info entry", text);
            Assert.Contains("<ws7> warn entry 2", text);
            Assert.Contains("error entry", text);
            Assert.Contains("InvalidOperationException: boom", text);
        }
        finally
        {
            log.TraceSwitch.Level = previous;
            File.Delete(log.FilePath);
        }
    }
}
