using System;
using System.Diagnostics;
using devDept.Diagnostic;

namespace devDept.Eyeshot.Control
{
    // LogByLevel, moved from 008's WPF copy of Workspace (Workspace.3.cs), which stays out for this
    // copy; devDept.LicenseManager.Log writes through it. Its hidden step goes to EventLogger, the
    // declared hidden-step entry.
    public abstract partial class Workspace
    {
        internal static void LogByLevel(string message, TraceLevel level, Exception exception, object[] args)
        {
            if (!(bool)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "qYRo#qu?Tm", null))
                return;

            switch (level)
            {
                case TraceLevel.Error:
                    Logger.Instance.Error(message, exception, args);
                    break;
                case TraceLevel.Warning:
                    Logger.Instance.Warn(message, exception, args);
                    break;
                case TraceLevel.Info:
                    Logger.Instance.Info(message, args);
                    break;
                case TraceLevel.Verbose:
                    Logger.Instance.Trace(message, args);
                    break;
            }
        }
    }
}
