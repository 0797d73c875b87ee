/*
 * Plain value record of a level, slot, depth and leaf flag, whose ToString shows only the depth.
 */
using System;


internal struct PolylineSegmentData
{
	public override string ToString() {
		return string.Format("{0}", Depth);
	}
	public int Level;
	public int Slot;
	public int Depth;
	public bool IsLeaf;
	public PolylineSegmentData(int level, int slot, int depth, bool isLeaf)
	{
		Level = level;
		Slot = slot;
		Depth = depth;
		this.IsLeaf = isLeaf;
	}
}
