/*
 * Saves and reloads a cursor's table node, bounds, count and stamp through a CursorState record:
 * Capture copies each field out, Restore copies them back field for field, and Query touches only
 * the node.
 */
using System.Runtime.InteropServices;

internal struct CursorSnapshot
{
	public NativeState Table;
	public nint Start;
	public nint End;
	public int Count;
	public long Stamp;

	internal void Query(ref CursorSnapshot.CursorState state)
	{
		Table.QueryNode(ref state.Node);
	}

	internal void Restore(ref CursorSnapshot.CursorState state)
	{
		Table.RestoreNode(ref state.Node);
		Start = state.Head;
		End = state.Tail;
		Count = state.Rank;
		Stamp = state.Serial;
	}

	internal void Capture(ref CursorSnapshot.CursorState state)
	{
		Table.CaptureNode(ref state.Node);
		state.Head = Start;
		state.Tail = End;
		state.Rank = Count;
		state.Serial = Stamp;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct CursorState
	{
		public NativeState.Node Node;
		public nint Head;
		public nint Tail;
		public int Rank;
		public long Serial;
	}
}
