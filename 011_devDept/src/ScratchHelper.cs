internal sealed class ScratchHelper
{
	/// <summary>
	/// Writes two triangles sharing id and the pair from nup; the pair appears in opposite order in
	/// each.
	/// </summary>
	public void SplitTriangle(TetraElement element, Segment2 segment, uint id, PixelGrid grid)
	{
		uint num = element.WhichN(segment.NodeAt(0u));
		uint num2 = element.WhichN(segment.NodeAt(1u));
		uint first = 0u;
		uint second = 0u;
		TetraElement.SortN(num, num2, ref first, ref second);
		uint num3 = element.GetIndex(second);
		uint num4 = element.GetIndex(first);
		grid.MatchesMask(new uint[4]
		{
			id,
			element.GetIndex(num),
			num3,
			num4
		}, 1u);
		grid.MatchesMask(new uint[4]
		{
			id,
			element.GetIndex(num2),
			num4,
			num3
		}, 1u);
	}
}
