/// <summary>
/// Process-wide mutable switches; changes affect every caller.
/// </summary>
internal static class RuntimeSwitches
{
    public static bool LegacyMode = false;
    public static bool DebugMode = false;
    public static bool Smoothing = true;
    public static bool CacheEnabled = true;
    public static bool StrictChecks = false;
}
