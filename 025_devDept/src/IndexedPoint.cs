/*
 * Pairs an index with a Contour. The second constructor builds a new Contour from the source's
 * closed flag and CopySegments result instead of keeping the source reference.
 */
using System;

internal sealed class IndexedPoint
{
	public IndexedPoint()
	{
	}

	public IndexedPoint(uint index, Contour contour)
	{
		this.Index = index;
		this.Point = new Contour(contour.IsClosed(), contour.CopySegments());
	}

	public uint Index;

	public Contour Point = new Contour();
}
