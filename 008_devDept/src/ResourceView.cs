/// <summary>
/// Describes a view by integer Width and Height, a BlockHeader Format and a SampleDescription
/// Usage; a default instance has zero size.
/// </summary>
internal struct ResourceView
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BlockHeader Format;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SampleDescription Usage;
}
