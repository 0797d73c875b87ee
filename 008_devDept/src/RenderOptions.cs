/// <summary>
/// Process-wide mutable switches; caching and fallback default on, the rest off.
/// </summary>
static class RenderOptions
{
	public static bool DisableVsync = false;
	public static bool ShowDebugOverlay = false;
	public static bool UseCache = true;
	public static bool AllowFallback = true;
	public static bool ForceSoftware = false;
}
