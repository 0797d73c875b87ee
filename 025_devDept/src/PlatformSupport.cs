/*
 * Reads the OS version once in the static constructor and caches two flags: whether this is
 * Windows NT 6.0 or later, and whether sessions are supported. The public getters only return the
 * cached values.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class PlatformSupport
{
    #region Static Fields
    private static readonly bool isVistaOrLater;

    private static readonly bool sessionSupported;
    #endregion

    #region Constructors and Destructors

    static PlatformSupport()
    {
        OperatingSystem osInfo = Environment.OSVersion;

        isVistaOrLater = osInfo.Platform == PlatformID.Win32NT && osInfo.Version >= new Version(6, 0);

        // Must follow the assignment above, since it reads that flag. Before 6.0 the session flag
        // stays false.
        if (IsWindowsVistaOrLater())
        {
            try
            {
                sessionSupported = CheckSessionSupport(osInfo);
            }
            catch
            {
                // Any exception from the check is treated as no session support.
                sessionSupported = false;
            }
        }
    }
    #endregion

    #region Public Methods and Operators
    public static bool IsWindowsVistaOrLater()
    {
        return isVistaOrLater;
    }

    public static bool GetSessionSupported()
    {
        return sessionSupported;
    }

    /// <summary>
    /// Returns false only for NT versions below 6.2.9200 running in session 0. For example, 6.1 in
    /// session 0 gives false, while 6.1 in session 1 gives true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckSessionSupport(OperatingSystem osInfo)
    {
        if (osInfo.Platform == PlatformID.Win32NT && osInfo.Version < new Version(6, 2, 9200) && Process.GetCurrentProcess().SessionId == 0)
        {
            return false;
        }

        return true;
    }
    #endregion
}
