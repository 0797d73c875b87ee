/// <summary>
/// Single-handle wrapper.
/// </summary>
internal struct ObjectWrapper
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Handle Holder;
}
