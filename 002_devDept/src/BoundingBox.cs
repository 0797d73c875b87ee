/*
 * Holds an axis-aligned rectangle as four long coordinates, built from explicit bounds or copied
 * field by field from another box; nothing checks that each minimum lies below its maximum.
 */
#pragma warning disable 0162, 1522, 612, 618, 660, 661, 1591, 169
using System.Diagnostics;

internal struct LongBoundingBox {
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long MinX;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long MinY;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long MaxX;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long MaxY;
	
	public LongBoundingBox (long minX, long minY, long maxX, long maxY) {
		MinX = minX;
		MinY = minY;
		MaxX = maxX;
		MaxY = maxY;
	}
	
	public LongBoundingBox (LongBoundingBox other) {
		MinX = other.MinX;
		MinY = other.MinY;
		MaxX = other.MaxX;
		MaxY = other.MaxY;
	}
}
