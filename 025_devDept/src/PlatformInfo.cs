using System;

/// <summary>
/// What the licence runtime asks about the platform it runs on: Windows (kernel32, WMI, the
/// registry and the debugger check are used only there) or another system such as Mono on Linux.
/// </summary>
internal static class PlatformInfo
{
    private static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT
        || Environment.OSVersion.Platform == PlatformID.Win32Windows;

    public static bool IsWindows()
    {
        return isWindows;
    }

    /// <summary>
    /// The registry is a Windows store; other systems have none the runtime reads.
    /// </summary>
    public static bool HasRegistry()
    {
        return isWindows;
    }

    /// <summary>
    /// The activation state the licence checker keeps; only the runtime's hidden code sets it.
    /// </summary>
    internal enum ActivationKind
    {
    }
}
