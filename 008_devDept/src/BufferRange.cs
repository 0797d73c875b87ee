/// <summary>
/// Pairs a BufferRef with an integer Offset, both hidden from debugger views.
/// </summary>
internal struct BufferRange
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferRef Buffer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Offset;
}
