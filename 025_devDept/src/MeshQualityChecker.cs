/*
 * Builds a per-vertex size field in bounds for a mesh, then checks the mesh's triangles and edges
 * against it. Both entry points resize bounds to the vertex count, sum contributions into it
 * alongside a matching per-vertex count, and divide through NormalizeByWeights. ValidateMesh then
 * runs ContactChecker on the facets and, only if that succeeds, on the edges.
 */
using System;

/// <summary>
/// Gathers per-vertex weights of a mesh and checks its facets and edges.
/// </summary>
internal sealed class MeshQualityChecker : FluxSolver
{
	public MeshQualityChecker(double factor)
		: base(factor)
	{
	}

	public bool ValidateMesh(Context2 context, DenseMatrix facets, DenseMatrix edges, Bounds2 bounds)
	{
		uint vertexCount = context.GetVertexCount();
		IndexedSequence counts = new IndexedSequence(vertexCount, 0u);
		int status = 0;
		bounds.Resize(vertexCount, 0d);
		// Both sequences must hold one slot per vertex; if resizing falls short, nothing is
		// accumulated or checked and the result is false.
		bool sized = bounds.Length() == vertexCount && counts.Length() == vertexCount;
		if (sized)
		{
			AccumulateWeights(context, facets, bounds, counts);
			FluxSolver.ApplyIndexedFlux(context, edges, bounds, counts);
			FluxSolver.NormalizeByWeights(bounds, counts);
		}
		if (sized)
		{
			status = ContactChecker.Check(context, facets, Cm2ElementType.CM2_FACET3, new IndexedSequence(), true, 1, Factor, bounds);
		}
		bool valid = sized & status >= 0;
		if (valid)
		{
			status = ContactChecker.Check(context, edges, Cm2ElementType.CM2_EDGE2, new IndexedSequence(), true, 1, Factor, bounds);
		}
		return valid & status >= 0;
	}

	public bool ValidateMesh(MetricSet metrics, ModelNamespace.ExportRecord record, Bounds2 bounds)
	{
		return ValidateMesh((Context2)metrics, record.Facets, record.Edges, bounds);
	}

	public static bool ValidateTopology(Context2 context, SurfaceData surface, Bounds2 bounds)
	{
		uint vertexCount = context.GetVertexCount();
		IndexedSequence counts = new IndexedSequence(vertexCount, 0u);
		bounds.Resize(vertexCount, 0d);
		bool sized = bounds.Length() == vertexCount && counts.Length() == vertexCount;
		if (sized)
		{
			FluxSolver.ApplyEnumeratedFlux(context, surface, bounds, counts);
			FluxSolver.NormalizeByWeights(bounds, counts);
		}
		return sized;
	}

	private static void AccumulateWeights(Context2 context, DenseMatrix facets, Bounds2 bounds, IndexedSequence counts)
	{
		uint facetCount = facets.GetRowCount();
		ParameterEstimator estimator = new ParameterEstimator();
		double[] parameters = new double[3];
		double ratio = 0d;
		if (facets.IsEmpty())
		{
			return;
		}
		// Each facet row is a triangle of three vertex ids, and corner + 1 mod 3 walks the edges
		// 0-1, 1-2 and 2-0.
		for (uint facet = 0u; facet < facetCount; facet++)
		{
			uint start = facets.GetRowStart(facet);
			double distortion = CellKey.ComputeDistortion(context, start, facets);
			if (distortion == 0d)
			{
				for (uint corner = 0u; corner < 3u; corner++)
				{
					uint first = facets.GetAt(start + corner);
					uint second = facets.GetAt(start + (corner + 1u) % 3u);
					// A repeated vertex gives a zero-length edge, so it is left out of both the
					// sums and the counts.
					if (first != second)
					{
						double length = ContourOps.Distance(context.GetVertex(first), context, context.GetVertex(second), context);
						bounds.SetValue(first, bounds.GetValue(first) + length);
						bounds.SetValue(second, bounds.GetValue(second) + length);
						uint firstCount = counts.GetAt(first);
						firstCount++;
						counts.SetAt(first, firstCount);
						uint secondCount = counts.GetAt(second);
						secondCount++;
						counts.SetAt(second, secondCount);
					}
				}
			}
			else
			{
				// Here the ratio argument still holds the value from the previous distorted facet,
				// or 0 for the first one.
				estimator.EstimateParameters(context, new CellKey(start, facets), parameters, ratio, 0.01);
				// A distorted facet counts several times. With distortion 0.001, weight is about
				// 0.0014142, ratio about 0.0014136 and multiplicity 707. Distortion 1 gives ratio
				// 1 and multiplicity 1, and a ratio at or below 0.001 gives 1000.
				double weight = 1.4142135623730951 * distortion;
				ratio = weight / (1d + weight - distortion);
				weight = 1000d;
				if (ratio > 0.001)
				{
					weight = 1d / ratio;
				}
				uint multiplicity = (uint)Math.Max(weight, 1d);
				for (uint corner = 0u; corner < 3u; corner++)
				{
					uint vertex = facets.GetAt(start + corner);
					double length = ContourOps.Distance(0u, parameters, context.GetVertex(vertex), context);
					double current = bounds.GetValue(vertex);
					bounds.SetValue(vertex, current + multiplicity * length);
					uint count = counts.GetAt(vertex);
					counts.SetAt(vertex, count + multiplicity);
				}
			}
		}
	}
}
