/// <summary>
/// Groups five integers (Mode, Level, Layers, Samples, Quality) with a StateBlock Config and a
/// ResourceMeta Adapter, all public and hidden from debugger views.
/// </summary>
internal struct FrameInfo
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Mode;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Level;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Layers;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Samples;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Quality;

	/// <summary>
	/// StateBlock and ResourceMeta also appear together in ResourceDescriptor, where they are named
	/// Desc and Meta.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public StateBlock Config;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceMeta Adapter;
}
