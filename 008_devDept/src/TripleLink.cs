/// <summary>
/// Holds three LinkNode fields in fixed order, First to Third, then a TailRef named Tail, all
/// hidden from debugger windows.
/// </summary>
internal struct TripleLink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public LinkNode First;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public LinkNode Second;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public LinkNode Third;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TailRef Tail;
}
