/// <summary>
/// Holds three texture handles stored in a fixed order.
/// </summary>
internal struct TripleHandle
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TextureHandle Primary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TextureHandle Secondary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TextureHandle Tertiary;
}
