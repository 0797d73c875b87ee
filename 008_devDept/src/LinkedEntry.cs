/// <summary>
/// Pairs a BlockHeader with a LinkTarget, both hidden from debugger windows.
/// </summary>
internal struct LinkedEntry
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BlockHeader Header;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public LinkTarget Target;
}
