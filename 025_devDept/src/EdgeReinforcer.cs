/// <summary>
/// Builds a BaseProcessor and, while constructing, widens the given bounds by the context extents.
/// It passes every edge with at least one endpoint inside those bounds to Utility.Split. The
/// shorter constructors fall back to the context extents, a new GeometryFactory and the registered
/// operations.
/// </summary>
internal sealed class EdgeReinforcer : BaseProcessor
{
	public EdgeReinforcer(Context3 context)
		: this(context, context.Extents, new GeometryFactory(), Registry2.GetOperations())
	{
	}

	public EdgeReinforcer(Context3 context, Bounds bounds)
		: this(context, bounds, new GeometryFactory(), Registry2.GetOperations())
	{
	}

	public EdgeReinforcer(Context3 context, Bounds bounds, IGeometryKernel kernel, IGeometryOps operations)
		: base(context, kernel, operations, true)
	{
		bounds.Include(context.Extents);
		ReinforceEdges(bounds);
	}

	private void ReinforceEdges(Bounds bounds)
	{
		foreach (Edge3 item in Edges)
		{
			NodeBase start = item.Node;
			NodeBase end = item.Next.Node;
			if (bounds.Contains(start) || bounds.Contains(end))
			{
				Utility.Split(bounds, start, end, ref end);
			}
		}
	}
}
