/// <summary>
/// Single-handle wrapper used to give the handle its own type.
/// </summary>
internal struct HandleHolder
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Handle Resource;
}
