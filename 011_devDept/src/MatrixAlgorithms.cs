/// <summary>
/// Appends, resamples and links curve data stored as columns of a geometry, returning 0 or a kernel
/// status on success and a negative code for the first failed check. ExportBuffer turns a knot list
/// into consecutive index pairs. The Evaluate and Apply methods either extend a curve from a given
/// start column, or first grow a three-row curve by numq + 1 columns and cut it back if the kernel
/// returns a negative result. LinkWithSteps feeds LinkWithWeights, which feeds LinkPaths, which
/// calls SolveBounded once per consecutive pair of indices. Resample and ComputeCurvatureWeights
/// read and write geometry columns directly.
/// </summary>
internal static class MatrixAlgorithms
{
	public static int ExportBuffer(UIntVector knots, PixelGrid idxs)
	{
		uint length = knots.GetLength();
		// Not used when length is 0, where it would wrap around; otherwise it is the number of
		// pairs to append.
		uint segments = length - 1u;
		uint height = idxs.GetHeight();
		uint offset = knots.GetBaseOffset();
		if (length == 0u)
		{
			return 0;
		}
		if (length < 2u)
		{
			return -1;
		}
		// An empty grid is accepted at any width; a non-empty one must already be 2 wide.
		if (!idxs.IsEmpty() && idxs.GetWidth() != 2u)
		{
			return -2;
		}
		if (!idxs.CanExpandInPlace(2u, height + segments, 2u))
		{
			return -199;
		}
		// New rows start after the existing height, so earlier pairs are kept; for example, knots
		// 5, 7, 9 append the rows (5, 7) and (7, 9).
		idxs.Resize(2u, height + segments);
		uint row = idxs.RowOffset(height);
		uint pitch = idxs.GetPitch();
		for (uint i = 0u; i < segments; i++)
		{
			idxs.SetAt(row, knots.GetValueAt(offset));
			offset++;
			idxs.SetAt(row + 1u, knots.GetValueAt(offset));
			row += pitch;
		}
		return 0;
	}

	public static int EvaluateRange(Geometry2 curve, uint start, double[] qs, uint numq, UIntVector coordsDestination)
	{
		if (numq == 0u)
		{
			return 0;
		}
		return SolverKernels.ExtendCoefficients(curve, start, qs, 0.0, 0.0, numq, false, coordsDestination);
	}

	public static int EvaluateBuffered(Geometry2 curve, double[] qs, double[] coords, uint numq, UIntVector coordsDestination)
	{
		uint count = curve.GetColumns();
		if (numq == 0u)
		{
			return 0;
		}
		if (!curve.IsEmpty() && curve.GetRows() != 3u)
		{
			return -1;
		}
		// Grows the curve by numq + 1 columns before the kernel writes from column count onward.
		if (!curve.TryReshapeFast(3u, count + numq + 1u, 1u))
		{
			return -199;
		}
		ArrayMath.TrySetVector(qs, curve);
		int result = SolverKernels.ExtendCoefficients(curve, count, coords, 0.0, 0.0, numq, false, coordsDestination);
		// On kernel failure the curve is cut back to its original column count, so no partial
		// columns remain.
		if (result < 0)
		{
			curve.Reshape(curve.GetRows(), count);
		}
		return result;
	}

	public static int ApplyRange(Geometry2 curve, uint start, double[] qs, double[] weights, uint numq, UIntVector coordsDestination)
	{
		if (numq == 0u)
		{
			// Returns -5 for numq 0, whereas EvaluateRange returns 0 in that case.
			return -5;
		}
		return SolverKernels.ExtendVectorRow(curve, start, qs, weights, 0.0, 0.0, numq, false, coordsDestination);
	}

	public static int ApplyBuffered(Geometry2 curve, double[] points, double[] qs, double[] weights, uint numq, UIntVector coordsDestination)
	{
		uint count = curve.GetColumns();
		if (numq == 0u)
		{
			return 0;
		}
		if (!curve.IsEmpty() && curve.GetRows() != 3u)
		{
			return -1;
		}
		if (!curve.TryReshapeFast(3u, count + numq + 1u, 1u))
		{
			return -199;
		}
		ArrayMath.TrySetVector(points, curve);
		int result = SolverKernels.ExtendVectorRow(curve, count, qs, weights, 0.0, 0.0, numq, false, coordsDestination);
		if (result < 0)
		{
			curve.Reshape(3u, count);
		}
		return result;
	}

	public static int SolveBounded(Geometry2 c, UIntVector init, IDoubleVector tol, IDoubleVector prev, bool closed, uint maxIterations, uint historySize, double minTBoundary, double maxTBoundary, UIntVector result, IDoubleVector errors, IDoubleVector derivs)
	{
		uint dim = c.GetRows();
		uint indexCount = init.GetLength();
		// errors is cleared on entry, but result and derivs keep their contents; the kernel output
		// is collected locally and appended afterwards, even when status is nonzero.
		UIntVector result2 = new UIntVector();
		IDoubleVector errors2 = new IDoubleVector();
		int status = 0;
		errors.Clear();
		if (dim != 2 && dim != 3)
		{
			return -1;
		}
		if (indexCount < 2)
		{
			return -2;
		}
		if (tol.GetLength() != indexCount)
		{
			return -3;
		}
		if (!MeshElementUtils.IsSorted(tol))
		{
			return -3;
		}
		if (prev.GetLength() < indexCount)
		{
			return -4;
		}
		if (!RangeChecker.AllValid(prev.Slice(0u, indexCount)))
		{
			return -4;
		}
		// maxIterations must lie between 1 and historySize.
		if (maxIterations > historySize)
		{
			return -6;
		}
		if (maxIterations == 0)
		{
			return -6;
		}
		// double.MinValue is the most negative double, so both extremes are replaced by 0.0; the
		// double.MaxValue that LinkPaths passes arrives at the kernel as 0.0.
		if (minTBoundary == double.MaxValue || minTBoundary == double.MinValue)
		{
			minTBoundary = 0.0;
		}
		// The two branches differ only in variable names; each builds work objects tagged with the
		// dimension.
		if (dim == 2)
		{
			IDoubleVector prevSlice = prev.Slice(0u, indexCount);
			DimensionTag p = new DimensionTag(dim);
			DimensionTag a = new DimensionTag(dim);
			BoundedWork initPrev = new BoundedWork(prevSlice, p);
			BoundedWork pErrors = new BoundedWork(a);
			status = SolverKernels.IterateAndFinalize(c, init, tol, initPrev, closed, maxIterations, historySize, minTBoundary, maxTBoundary, result2, errors2, pErrors);
			derivs.Append((IDoubleVector)pErrors, true);
		}
		else if (dim == 3)
		{
			IDoubleVector prevSlice2 = prev.Slice(0u, indexCount);
			DimensionTag p2 = new DimensionTag(dim);
			DimensionTag a2 = new DimensionTag(dim);
			BoundedWork initPrev2 = new BoundedWork(prevSlice2, p2);
			BoundedWork pErrors2 = new BoundedWork(a2);
			status = SolverKernels.IterateAndFinalize(c, init, tol, initPrev2, closed, maxIterations, historySize, minTBoundary, maxTBoundary, result2, errors2, pErrors2);
			derivs.Append((IDoubleVector)pErrors2, true);
		}
		result.Append(result2, true);
		errors.Append(errors2, true);
		return status;
	}

	public static int Resample(Geometry2 geometry, UIntVector sourceIndices, IDoubleVector sourceParameters, UIntVector targetIndices, IDoubleVector targetParameters)
	{
		uint dim = geometry.GetRows();
		uint count = targetIndices.GetLength();
		uint targetOffset = targetIndices.GetBaseOffset();
		uint sourceOffset = sourceParameters.GetStartIndex();
		uint parameterOffset = targetParameters.GetStartIndex();
		if (sourceParameters.GetLength() != sourceIndices.GetLength())
		{
			return -2;
		}
		if (!MeshElementUtils.IsSorted(sourceParameters))
		{
			return -3;
		}
		if (targetParameters.GetLength() != targetIndices.GetLength())
		{
			return -4;
		}
		if (!MeshElementUtils.IsSorted(targetParameters))
		{
			return -5;
		}
		// Targets are sorted, so sourceOffset only moves forward and each lookup resumes where the
		// last one ended.
		for (uint i = 0u; i < count; i++)
		{
			uint target = targetIndices.GetValueAt(targetOffset);
			targetOffset++;
			double t = targetParameters.GetAt(parameterOffset);
			parameterOffset++;
			sourceOffset = ArrayFiller.Locate(sourceOffset, sourceParameters.GetEnd(), sourceParameters, t);
			uint position = sourceOffset - sourceParameters.GetStartIndex();
			uint next = sourceIndices.GetValueAt(position);
			uint previous = next;
			double nextT = sourceParameters.GetAt(sourceOffset);
			double previousT = nextT;
			// At the first source entry both neighbours are the same point, so ratio stays 0.
			if (position > 0u)
			{
				previous = sourceIndices.GetValueAt(position - 1u);
				previousT = sourceParameters.GetAt(sourceOffset - 1u);
			}
			double ratio = 0.0;
			// Example: previousT 1.0, nextT 3.0 and t 1.5 give ratio 0.25; equal parameters leave
			// ratio at 0 instead of dividing by zero.
			if (nextT > previousT)
			{
				ratio = (t - previousT) / (nextT - previousT);
			}
			// Blends the previous and next columns by ratio and writes the result into the target
			// column.
			VectorKernels.LerpBlock(ratio, geometry.ToOffset(previous), geometry, geometry.ToOffset(next), geometry, geometry.ToOffset(target), geometry, dim);
		}
		return 0;
	}

	public static int LinkWithSteps(Geometry2 curve, uint startIndex, uint endIndex, uint steps, UIntVector qrange)
	{
		uint count = curve.GetColumns();
		if (steps == 0)
		{
			return 0;
		}
		if (startIndex >= count)
		{
			return -2;
		}
		if (endIndex >= count)
		{
			return -3;
		}
		// The start-to-end distance divided by steps becomes both tolerances; for example, a
		// distance of 10 with 4 steps gives 2.5.
		double nb = VectorKernels.DistanceAll(curve.GetCursorAt(startIndex), curve.GetCursorAt(endIndex)) / steps;
		return LinkWithWeights(curve, startIndex, endIndex, nb, nb, false, qrange);
	}

	public static int LinkWithWeights(Geometry2 curve, uint idxBeg, uint idxEnd, double minDist, double minAng, bool angular, UIntVector qrange)
	{
		uint count = curve.GetColumns();
		// Two-entry vectors turn a single start and end pair into the general LinkPaths form.
		UIntVector pars = new UIntVector(2u);
		IDoubleVector tolerance = new IDoubleVector(2u);
		if (idxBeg >= count)
		{
			return -2;
		}
		if (idxEnd >= count)
		{
			return -3;
		}
		if (minDist <= 0.0)
		{
			return -4;
		}
		if (minAng <= 0.0)
		{
			return -5;
		}
		pars.SetAt(0u, idxBeg);
		pars.SetAt(1u, idxEnd);
		tolerance.SetAt(0u, minDist);
		tolerance.SetAt(1u, minAng);
		return LinkPaths(curve, pars, tolerance, angular, qrange);
	}

	public static int LinkPaths(Geometry2 curve, UIntVector pars, IDoubleVector tolerance, bool angular, UIntVector qrange)
	{
		uint pointCount = curve.GetColumns();
		uint dim = curve.GetRows();
		uint count = pars.GetLength();
		uint previousLength = qrange.GetLength();
		IDoubleVector derivs = new IDoubleVector();
		IDoubleVector range = new IDoubleVector();
		IDoubleVector errors = new IDoubleVector();
		if (pars.IsEmpty())
		{
			return 0;
		}
		if (pars.GetLength() < 2)
		{
			return -2;
		}
		if (!MeshElementUtils.CheckIndices(pars, pointCount))
		{
			return -2;
		}
		if (tolerance.GetLength() < pars.GetLength())
		{
			return -3;
		}
		if (!RangeChecker.AllValid(tolerance.Slice(0u, count)))
		{
			return -3;
		}
		// The fixed range 0 to 1 serves as each segment's sorted two-entry tol.
		range.Add(0.0, 1.0);
		uint segment = 0u;
		int status;
		do
		{
			// Segment k uses indices k and k + 1 and tolerances k and k + 1; for example, pars a,
			// b, c give the segments (a, b) and (b, c).
			UIntVector pars2 = pars.Slice(segment, 2u);
			IDoubleVector tolerance2 = tolerance.Slice(segment, 2u);
			// Runs a single iteration. The tolerance slice goes in as prev and angular as the
			// closed flag, and the double.MaxValue boundary is turned into 0.0 inside
			// SolveBounded.
			status = SolveBounded(curve, pars2, range, tolerance2, angular, 1u, uint.MaxValue, double.MaxValue, 0.0, qrange, errors, derivs);
			// Drops the last appended entry so the next segment's first index is not duplicated;
			// the final index is appended once after the loop.
			qrange.RemoveLast();
			segment++;
		}
		while (segment < count - 1 && status == 0);
		qrange.Append(pars.Last());
		// On failure the curve and qrange are restored to the sizes they had on entry.
		if (status != 0)
		{
			curve.Reshape(dim, pointCount);
			qrange.Resize(previousLength);
		}
		return status;
	}

	public static int ComputeCurvatureWeights(Geometry2 c, UIntVector init, IDoubleVector prev)
	{
		uint pointCount = c.GetColumns();
		uint dim = c.GetRows();
		uint indexCount = init.GetLength();
		uint offset = init.GetBaseOffset();
		double[] previousDirection = new double[3];
		double[] direction = new double[3];
		// Cleared first, so the early returns before ResizeFill leave it empty.
		prev.Clear();
		if (indexCount == 0)
		{
			return 0;
		}
		if (dim != 2 && dim != 3)
		{
			return -1;
		}
		if (!MeshElementUtils.CheckIndices(init, pointCount))
		{
			return -2;
		}
		if (!prev.ResizeFill(indexCount, 0.0))
		{
			return -199;
		}
		// Fewer than three indices have no interior point, so every weight stays 0.
		if (indexCount < 3)
		{
			return 0;
		}
		uint index = init.GetValueAt(offset);
		uint next = init.GetValueAt(offset + 1u);
		VectorKernels.DiffBlock(c.ToOffset(next), c, c.ToOffset(index), c, 0u, direction, dim);
		// The value returned by Normalize is kept as the segment length.
		double length = VectorMath.Normalize(direction);
		for (uint i = 1u; i < indexCount - 1; i++)
		{
			index = next;
			// offset trails i by one, so offset + 2 reads the index that follows i.
			next = init.GetValueAt(offset + 2u);
			ArrayOps.CopyInto(previousDirection, direction);
			double previousLength = length;
			VectorKernels.DiffBlock(c.ToOffset(next), c, c.ToOffset(index), c, 0u, direction, dim);
			length = VectorMath.Normalize(direction);
			// The weight is twice the DistanceAll of the two unit directions over the summed
			// lengths; for example, a distance of 1.0 with lengths 2 and 3 gives 0.4. A
			// zero-length segment leaves the weight at 0.
			if (previousLength > 0.0 && length > 0.0)
			{
				prev.SetAt(i, 2.0 * (VectorKernels.DistanceAll(previousDirection, direction) / (previousLength + length)));
			}
			offset++;
		}
		// The end points copy their neighbour's weight.
		prev.SetAt(0u, prev.GetAt(1u));
		prev.SetAt(indexCount - 1, prev.GetAt(indexCount - 2));
		return 0;
	}
}
