/*
 * Plain value type holding counts named for rows, columns, non-zeros, capacity and pivots,
 * together with index bounds and four BlockInfo blocks. Its root reference is reachable only
 * through GetRootNode and SetRootNode, and every field is hidden from the debugger view.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
internal struct PlanState : BindableBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private OwnerRef rootNode;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint rowCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint columnCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint nonZeroCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint capacity;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo values;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint rowIndexCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint colStart;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint rowEnd;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo indices;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint pivotCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo scratch;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo workspace;
	[SpecialName]
	public OwnerRef GetRootNode()
	{
		return rootNode;
	}
	[SpecialName]
	public void SetRootNode(OwnerRef value)
	{
		rootNode = value;
	}
}
