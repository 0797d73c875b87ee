/*
 * Returns the distance between two mesh nodes. When caching is on, it first looks up the nodes'
 * three-dimensional points in the model's distance cache, then falls back to direct computation.
 * It can optionally replace distances above 1 with their reciprocal.
 */
using System;

internal sealed class DistanceCalculator
{
	public DistanceCalculator(MeshModel model, bool useCache)
	{
		this.model = model;
		this.useCache = useCache;
	}

	public double GetDistance(uint first, uint second, bool invert)
	{
		MetricSet metrics = this.model.GetMetrics();
		NodalVector vector = this.model.GetNodalVector();
		double distance = 0.0;
		if (this.useCache)
		{
			distance = this.model.GetDistanceCache().Lookup(BufferPool.GetPoint(metrics.GetNodeIndex(first), metrics, Convert.ToUInt32(AngleCalculator.SpaceDimension.REFERENCE_DIM)), BufferPool.GetPoint(metrics.GetNodeIndex(second), metrics, Convert.ToUInt32(AngleCalculator.SpaceDimension.REFERENCE_DIM)));
		}
		// A cached zero counts as a miss, so a true distance of zero is always recomputed.
		if (distance == 0.0)
		{
			distance = vector.ComputeDistance(metrics, first, second, false);
		}
		// Only distances above 1 are inverted. For example, 4 becomes 0.25 while 0.5 and 1 pass
		// through, so with invert set the result never exceeds 1.
		if (distance > 1.0 && invert)
		{
			distance = 1.0 / distance;
		}
		return distance;
	}

	public double GetDistance(Edge4 edge, bool invert)
	{
		return this.GetDistance(edge.GetNode(0u), edge.GetNode(1u), invert);
	}

	private MeshModel model;

	private bool useCache;
}
