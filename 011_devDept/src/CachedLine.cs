/*
 * Extends IndexLine with three debugger-hidden public arrays of doubles, tagged points and flags;
 * the constructor just forwards both positions and allocates none of them.
 */
using devDept.Geometry;
using System.Diagnostics;

/// <summary>
/// CachedLine class.
/// Derives from IndexLine.
/// </summary>
internal sealed class CachedLine : IndexLine
{
	#region Implementation
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double[] CachedValues;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public TaggedPoint[] TaggedPoints;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool[] CachedFlags;
	#endregion

	public CachedLine(int pos, int pos2) : base(pos, pos2)
	{
	}
}
