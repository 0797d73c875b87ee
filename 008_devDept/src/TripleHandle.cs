/// <summary>
/// Holds three colours stored in a fixed order.
/// </summary>
internal struct TripleHandle
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Color4 Primary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Color4 Secondary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Color4 Tertiary;
}
