/*
 * Builds one value per mesh node from the mesh's faces and edges, then passes those values to
 * SolverDispatch.ExecuteChecked twice: first with the faces as three-node facets, then with the
 * edges as two-node edges. Each node keeps a running sum in the values vector and a weight in a
 * parallel counts vector. Faces, edge flux and normalization are applied in that order before
 * either dispatch runs. A negative status from the facet pass skips the edge pass, and every
 * overload reports failure as false.
 */
using System;

internal sealed class BoundaryAssembler : SolverBase3
{
	public BoundaryAssembler(double tolerance) : base(tolerance)
	{
	}

	public bool Compute(Geometry2 mesh, PixelGrid faces, PixelGrid edges, IDoubleVector values)
	{
		uint nodeCount = mesh.GetColumns();
		UIntVector counts = new UIntVector(nodeCount, 0u);
		int status = 0;

		// values is resized to one zero per mesh column, so earlier contents never carry over; the
		// length check below catches a resize that did not take.
		values.ResizeFill(nodeCount, 0d);

		bool okay = (values.GetLength() == nodeCount) && (counts.GetLength() == nodeCount);

		if (okay)
		{
			AccumulateFaces(mesh, faces, values, counts);
			SolverBase3.AccumulateEdgeFlux(mesh, edges, values, counts);
			SolverBase3.NormalizeByCounts(values, counts);
		}

		if (okay)
		{
			status = SolverDispatch.ExecuteChecked(mesh, faces, Cm2ElementType.CM2_FACET3,
				new UIntVector(), true, 1, Tolerance, values);
		}

		// & binds looser than >=, so this reads okay & (status >= 0); a negative status from the
		// facet pass stops the edge pass.
		okay = okay & status >= 0;

		if (okay)
		{
			status = SolverDispatch.ExecuteChecked(mesh, edges, Cm2ElementType.CM2_EDGE2,
				new UIntVector(), true, 1, Tolerance, values);
		}

		return okay & status >= 0;
	}

	/// <summary>
	/// Delegates to the mesh overload, casting the context to Geometry2 and passing catalog.gwu as
	/// the faces and catalog.FaceData as the edges.
	/// </summary>
	public bool Compute(Context2 context, Configuration.ErrorCatalog catalog, IDoubleVector values)
	{
		return Compute((Geometry2)context, catalog.gwu, catalog.FaceData, values);
	}

	/// <summary>
	/// Uses the same sizing and accumulate-then-normalize steps as Compute, but the sums come from
	/// the optimizer's triangle edges and no dispatch follows.
	/// </summary>
	public static bool ComputeChecked(Geometry2 mesh, TriangleEdgeOptimizer optimizer, IDoubleVector values)
	{
		uint nodeCount = mesh.GetColumns();
		UIntVector counts = new UIntVector(nodeCount, 0u);

		values.ResizeFill(nodeCount, 0d);

		bool okay = (values.GetLength() == nodeCount) && (counts.GetLength() == nodeCount);

		if (okay)
		{
			SolverBase3.AccumulateTriangleEdges(mesh, optimizer, values, counts);
			SolverBase3.NormalizeByCounts(values, counts);
		}

		return okay;
	}

	private static void AccumulateFaces(Geometry2 mesh, PixelGrid faces, IDoubleVector values, UIntVector counts)
	{
		uint faceCount = faces.GetHeight();
		SurfaceFitter fitter = new SurfaceFitter();
		double[] center = new double[3];
		double ratio = 0d;

		// An empty face grid leaves values and counts untouched.
		if (faces.IsEmpty())
			return;

		for (uint face = 0u; face < faceCount; face++)
		{
			uint offset = faces.RowOffset(face);
			double quality = Triangle4.ComputeQuality(mesh, offset, faces);

			// A face of quality exactly 0 adds each side's length to both of its endpoints with
			// count 1; a side whose endpoints coincide is skipped.
			if (quality == 0d)
			{
				for (uint side = 0u; side < 3u; side++)
				{
					uint start = faces.GetValueAt(offset + side);
					uint end = faces.GetValueAt(offset + (side + 1u) % 3u);

					if (start == end)
						continue;

					double length = VectorKernels.Distance(mesh.ToOffset(start), mesh, mesh.ToOffset(end), mesh);

					values.SetAt(start, values.GetAt(start) + length);
					values.SetAt(end, values.GetAt(end) + length);

					counts.SetAt(start, counts.GetValueAt(start) + 1u);
					counts.SetAt(end, counts.GetValueAt(end) + 1u);
				}
			}
			else
			{
				fitter.Fit(mesh, new Triangle4(offset, faces), center, ratio, 0.01);

				// Example: quality 0.5 gives scale ≈ 0.7071 and ratio ≈ 0.7071 / 1.2071 ≈ 0.586,
				// so scale becomes 1 / 0.586 ≈ 1.71 and weight becomes 1. A ratio at or below
				// 0.001 uses 1000 instead, and Math.Max keeps weight at least 1.
				double scale = 1.4142135623730951 * quality;
				ratio = scale / (1d + scale - quality);

				scale = 1000d;
				if (ratio > 0.001)
					scale = 1d / ratio;

				uint weight = (uint)Math.Max(scale, 1d);

				for (uint corner = 0u; corner < 3u; corner++)
				{
					uint node = faces.GetValueAt(offset + corner);
					double distance = VectorKernels.Distance(0u, center, mesh.ToOffset(node), mesh);

					// Each corner adds its distance to the fitted center, multiplied by weight,
					// and its count rises by that same weight, so a low-ratio face counts more.
					values.SetAt(node, values.GetAt(node) + weight * distance);
					counts.SetAt(node, counts.GetValueAt(node) + weight);
				}
			}
		}
	}
}
