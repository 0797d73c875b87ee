/// <summary>
/// Declared as BufferInfoBundle: bundles a Brush2, a ResourceType, a BufferLayout and an ExtraData
/// with an integer Version, all hidden from debugger windows.
/// </summary>
internal struct BufferInfoBundle
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Brush2 Meta;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceType Data;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferLayout Table;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ExtraData Extra;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Version;
}
