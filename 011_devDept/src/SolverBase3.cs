/// <summary>
/// A base class holding Tolerance (4 by default) plus static helpers that turn edge lists into
/// per-node averages. Both accumulate methods read edges, from PixelGrid rows or a
/// TriangleEdgeOptimizer. Each edge's length is added to both endpoints' sums, and both endpoints'
/// counts go up by one. NormalizeByCounts then divides each sum by its count, giving the mean
/// incident edge length per node.
/// </summary>
internal class SolverBase3
{
	protected double Tolerance;

	public SolverBase3()
	{
		Tolerance = 4d;
	}

	public SolverBase3(double tolerance)
	{
		Tolerance = tolerance;
	}

	/// <summary>
	/// Each edge row holds its two node indices in its first two slots. An edge whose ends are the
	/// same node adds neither length nor count. sums and counts are only added to here, never
	/// cleared.
	/// </summary>
	protected static void AccumulateEdgeFlux(Geometry2 geometry, PixelGrid edges, IDoubleVector sums, UIntVector counts)
	{
		uint edgeCount = edges.GetHeight();
		if (edges.IsEmpty())
		{
			return;
		}

		for (uint edge = 0u; edge < edgeCount; edge++)
		{
			uint offset = edges.RowOffset(edge);
			uint first = edges.GetValueAt(offset);
			uint second = edges.GetValueAt(offset + 1u);
			if (first != second)
			{
				double length = Segment2.Norm(geometry, first, second);
				sums.SetAt(first, sums.GetAt(first) + length);
				sums.SetAt(second, sums.GetAt(second) + length);
				counts.SetAt(first, counts.GetValueAt(first) + 1u);
				counts.SetAt(second, counts.GetValueAt(second) + 1u);
			}
		}
	}

	protected static void AccumulateTriangleEdges(Geometry2 geometry, TriangleEdgeOptimizer edges, IDoubleVector sums, UIntVector counts)
	{
		Segment2 segment = new Segment2();
		while (edges.TryGetNext(segment))
		{
			uint first = segment.NodeAt(0u);
			uint second = segment.NodeAt(1u);
			if (first != second)
			{
				double length = Segment2.Norm(geometry, first, second);
				sums.SetAt(first, sums.GetAt(first) + length);
				sums.SetAt(second, sums.GetAt(second) + length);
				counts.SetAt(first, counts.GetValueAt(first) + 1u);
				counts.SetAt(second, counts.GetValueAt(second) + 1u);
			}
		}
	}

	/// <summary>
	/// Values and counts are walked in step from their own start offsets, and nodes with count 0
	/// keep their value. Example: edges of length 2 and 4 at one node give sum 6 and count 2, which
	/// normalizes to 3.
	/// </summary>
	protected static void NormalizeByCounts(IDoubleVector values, UIntVector counts)
	{
		uint length = values.GetLength();
		uint valueIndex = values.GetStartIndex();
		uint countIndex = counts.GetBaseOffset();
		for (uint n = 0u; n < length; n++, valueIndex++, countIndex++)
		{
			uint count = counts.GetValueAt(countIndex);
			if (count != 0u)
			{
				values.SetAt(valueIndex, values.GetAt(valueIndex) / count);
			}
		}
	}
}
