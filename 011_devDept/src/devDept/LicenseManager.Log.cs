using System;
using System.Diagnostics;

namespace devDept
{
    /// <summary>
    /// Licence messages go to the workspace log. The build leaves this file out until Workspace
    /// compiles.
    /// </summary>
    public static partial class LicenseManager
    {
        internal static void Log(string message, TraceLevel level, Exception exception)
        {
            Eyeshot.Control.Workspace.LogByLevel(message, level, exception, null);
        }
    }
}
