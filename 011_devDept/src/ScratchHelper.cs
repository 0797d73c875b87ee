/// <summary>
/// Locates the segment's two end nodes in the element and orders their local positions with
/// TetraElement.SortN. It then passes grid.MatchesMask two four-entry arrays, each starting with id
/// and one end's global index, followed by the two sorted node indices in opposite orders.
/// </summary>
internal sealed class ScratchHelper
{
	public void SplitTriangle(TetraElement element, Segment2 segment, uint id, PixelGrid grid)
	{
		uint startLocal = element.WhichN(segment.NodeAt(0u));
		uint endLocal = element.WhichN(segment.NodeAt(1u));
		uint first = 0u;
		uint second = 0u;
		TetraElement.SortN(startLocal, endLocal, ref first, ref second);
		uint secondNode = element.GetIndex(second);
		uint firstNode = element.GetIndex(first);
		grid.MatchesMask(new uint[4]
		{
			id,
			element.GetIndex(startLocal),
			secondNode,
			firstNode
		}, 1u);
		grid.MatchesMask(new uint[4]
		{
			id,
			element.GetIndex(endLocal),
			firstNode,
			secondNode
		}, 1u);
	}
}
