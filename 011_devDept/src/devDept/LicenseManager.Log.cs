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

        /// <summary>
        /// Tells the licence manager of a licence violation: the message goes to the log, and is
        /// thrown as a licence exception when throwException is set (LicenseChecker throws its own).
        /// </summary>
        internal static void SignalLicenseException(string message, TraceLevel level, Exception exception, bool throwException)
        {
            Log(message, level, exception);

            if (throwException)
                throw new System.ComponentModel.LicenseException(typeof(LicenseManager), null, message, exception);
        }
    }
}
