/// <summary>
/// Two integers, Low and High; nothing enforces Low not exceeding High.
/// </summary>
internal struct IndexPair
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Low;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int High;
}
