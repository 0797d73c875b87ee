/// <summary>
/// Integer Index and Slot with a StateBlock and a ResourceMeta; FrameInfo carries the same two
/// types as Config and Adapter.
/// </summary>
internal struct ResourceDescriptor
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Index;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Slot;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public StateBlock Desc;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceMeta Meta;
}
