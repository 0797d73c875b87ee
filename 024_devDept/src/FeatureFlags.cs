/// <summary>
/// Process-wide mutable switches; changes affect every caller.
/// </summary>
internal static class FeatureFlags
{
    public static bool LegacyMode = false;
    public static bool DebugMode = false;
    public static bool Smoothing = true;
    public static bool CacheEnabled = true;
    public static bool StrictChecks = false;
}
