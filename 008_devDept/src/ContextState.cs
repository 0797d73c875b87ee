/*
 * Carries a Brush2 session, a resource type, a buffer layout and extra schema data, plus three int
 * counters: depth, version and revision. All fields are public and hidden from debuggers.
 */
using System.Diagnostics;

internal struct ContextState
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Brush2 Session;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ResourceType Cursor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BufferLayout Transaction;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ExtraData Schema;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Depth;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Version;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Revision;
}
