/*
 * A Point2D that also carries four child links named by compass quadrant, a nullable side flag and
 * a nullable depth; every added field is hidden from the debugger's variable view.
 */
using devDept.Geometry;

internal sealed class QuadNode2 : Point2D
{
	/// <summary>
	/// Nullable types let left and Depth stay unset (null) rather than defaulting to false and 0.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool? left;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int? Depth;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public QuadNode2 NorthWest;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public QuadNode2 NorthEast;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public QuadNode2 SouthWest;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public QuadNode2 SouthEast;

	public QuadNode2(double p, double q) : base(p, q) { }
}
