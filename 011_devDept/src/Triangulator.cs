using System;
using devDept.Eyeshot.v2025;

internal sealed class Triangulator
{
	public static int TryTriangulate(Geometry2 geometry, PixelGrid cells, PixelGrid neighbors, UIntVector owners, IDoubleVector data, UIntVector targets, bool skipExisting)
	{
		uint count = geometry.GetColumns();
		// An empty target list succeeds before any argument is checked. Negative codes name the
		// first failed check; both neighbour checks share -3.
		if (targets.IsEmpty())
		{
			return 0;
		}

		if (geometry.GetRows() != 3)
		{
			return -1;
		}

		if (cells.GetWidth() != 4)
		{
			return -2;
		}

		if (neighbors.GetWidth() != 4)
		{
			return -3;
		}

		if (cells.GetHeight() != neighbors.GetHeight())
		{
			return -3;
		}

		if (owners.GetLength() != count)
		{
			return -4;
		}

		if (data.GetLength() != count)
		{
			return -5;
		}

		if (!MeshElementUtils.CheckIndices(targets, count))
		{
			return -6;
		}

		DimensionTag dimension = new DimensionTag(3u);
		BoundedWork coordinates = new BoundedWork(data, dimension);
		Transfer(geometry, cells, neighbors, owners, coordinates, targets, skipExisting);
		return 0;
	}

	private static void Transfer(Geometry2 geometry, PixelGrid cells, PixelGrid neighbors, UIntVector owners, BoundedWork values, UIntVector targets, bool skipExisting)
	{
		uint count = geometry.GetColumns();
		SelectionIndex index = new SelectionIndex(geometry, cells, neighbors, owners);
		Sample sample = new Sample();
		double[] point = new double[3];
		double[] weights = new double[3];
		Criteria criteria = new Criteria(new BoundedRandom(1u), 4u);
		// uint.MaxValue marks a vertex with no owner and a failed nearest-point search.
		uint none = uint.MaxValue;
		index.Query();
		values.ClearAt(count);
		for (uint i = 0u; i < targets.GetLength(); i++)
		{
			uint target = targets.GetValueAt(i);
			// Only vertices with no owner receive values; owned ones keep theirs.
			if (owners[target] != none)
			{
				continue;
			}

			values.CopyValueTo(target, sample);
			if (skipExisting && sample.IsFinite())
			{
				continue;
			}

			uint cell = none;
			VectorKernels.CopyThree(geometry.ToOffset(target), geometry, 0u, point);
			// When no cell contains the point within the 1E-06 tolerance, the value of the nearest
			// point is copied instead of interpolated.
			bool found = index.TryPickDefault(point, ref cell, weights, 1E-06, true, criteria);
			if (found)
			{
				found = MeshUtilities.EvaluateElementNodes(weights, new TetraElement(cells.RowOffset(cell), cells), sample, values);
			}
			else
			{
				uint closest = index.FindClosest(point);
				found = closest != none;
				if (found)
				{
					values.CopyValueTo(closest, sample);
				}
			}

			// A target whose lookup fails in both ways is left unchanged.
			if (found)
			{
				values.SetValue(target, (double)sample);
			}
		}
	}
}
