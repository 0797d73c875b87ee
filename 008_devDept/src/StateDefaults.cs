/// <summary>
/// Keeps fixed defaults: a size of 10, a null fallback size, and two flags that are false. It also
/// holds a NamedHandler wrapping ProcessFrame. ProcessFrame pops a value from the primary buffer,
/// uses it as an index into the lookup table, and walks that entry's items in order, pushing each
/// double and dispatching each handler.
/// </summary>
internal static class StateDefaults {
	public static readonly byte DefaultSize = 10;
	public static readonly byte? FallbackSize = null;
	private static readonly bool enabled = false;
	private static readonly bool debugMode = false;
	private static readonly NamedHandler frameHandler = new NamedHandler( ResourceStrings.GetString( 984688224 ), ProcessFrame );
	public static bool IsEnabled() {
		return enabled;
	}
	public static bool IsDebugMode() {
		return debugMode;
	}
	public static NamedHandler GetFrameHandler() {
		return frameHandler;
	}
	public static void ProcessFrame(ItemIndex a) {
		var mode = a.GetPrimaryBuffer().Pop();
		foreach (ResolverRegistry<double, NamedHandler> entry in a.GetLookupTable()[ (int)mode ].GetItems())
			if (entry.TryGetFirst( out double value ))
				a.GetPrimaryBuffer().Push( value );
			else if (entry.TryGetSecond( out NamedHandler handler ))
				handler.Dispatch( a );
	}
}
