/// <summary>
/// Two long values, Low then High, sixteen bytes in sequential layout.
/// </summary>
internal struct Int64Pair
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Low;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long High;
}
