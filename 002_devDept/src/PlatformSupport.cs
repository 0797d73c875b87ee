/*
 * Reads the OS version once in the static constructor and caches two flags. The first is true for
 * Windows NT 6.0 or later. The second is computed only when the first is true, and it is false on
 * releases below 6.2.9200 when the process runs in session 0.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class PlatformSupport
{
    private static readonly bool _permitted;
    private static readonly bool _fullPermissions;

    static PlatformSupport()
    {
        var platform_version = Environment.OSVersion;
        _permitted = platform_version.Platform == PlatformID.Win32NT &&
                     platform_version.Version >= new Version(6, 0);
        if (IsVistaOrLater())
        {
            try
            {
                _fullPermissions = PostUAC(platform_version);
            }
            catch
            {
                _fullPermissions = false;
            }
        }
    }

    public static bool IsVistaOrLater() => _permitted;

    public static bool IsSessionSupported() => _fullPermissions;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool PostUAC(OperatingSystem version)
    {
        // For example, 6.1 in session 0 gives false, while 6.1 in session 1, or 6.2.9200 in any
        // session, gives true.
        if (version.Platform == PlatformID.Win32NT && version.Version < new Version(6, 2, 9200) && Process.GetCurrentProcess().SessionId == 0)
        {
            return false;
        }

        return true;
    }
}
