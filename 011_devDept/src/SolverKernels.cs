/*
 * Builds point sequences in a geometry and drives an iterative solver over them.
 * ExtendCoefficients adds points along a straight direction, and ExtendVectorRow adds points
 * rotated about an axis through center. Both grow the geometry by steps columns, append start and
 * the new column numbers to indices, and return 0 or a negative code. IterateSolver copies the
 * chosen points into a working geometry, can set weight ranges through ApplyBoundWeights, and
 * repeats Integrate until the point count stops shrinking or maxCount is reached. It then writes
 * the result back.
 */
using System;

internal static class SolverKernels
{

    public static int ExtendCoefficients(Geometry2 geometry, uint start, double[] direction, double firstStep, double ratio, uint steps, bool evenCount, UIntVector indices)
    {
        double length;
        uint step;
        uint count = geometry.GetColumns();
        uint next;
        double[] origin, point;
        double t;
        // evenCount makes a computed step count a multiple of 2.
        uint multiple = (uint)(evenCount ? 2 : 1);
        length = VectorMath.Length(direction);
        next = count;
        if (geometry.GetRows() != direction.Length)
        {
            return -1;
        }

        if (start >= count)
        {
            return -2;
        }

        // Codes -3 to -5 apply only when steps is 0, since a step count cannot then be derived
        // from a zero length or from a non-positive firstStep or ratio.
        if (steps == 0U && length == 0.0d)
        {
            return -3;
        }

        if (steps == 0U && firstStep <= 0.0d)
        {
            return -4;
        }

        if (steps == 0U && ratio <= 0.0d)
        {
            return -5;
        }

        if (steps == 0U)
        {
            // With steps 0, the count comes from the length via NormalizeByArc, rounded up to the
            // multiple, and is at least 1.
            length = InterpolationMath.NormalizeByArc(length, firstStep, ratio, false);
            steps = Convert.ToUInt32(InterpolationMath.RoundUpToMultiple(length, multiple));
            steps = Math.Max(steps, 1U);
        }

        // -199 marks a failed resize or reservation; indices reserves steps + 1 slots, one for
        // start plus one per step.
        if (!geometry.TryReshapeFast(geometry.GetRows(), count + steps, 1U))
        {
            return -199;
        }

        if (!indices.Reserve(indices.GetLength() + steps + 1U, 1U))
        {
            return -199;
        }

        origin = new double[Convert.ToInt32(geometry.GetCursorAt(start).GetRowCount())];
        point = new double[origin.Length];
        VectorKernels.CopyVectorAll(geometry.GetCursorAt(start), origin);
        indices.Append(start);
        // Each step restarts from origin, so points do not accumulate error. t runs as step/steps,
        // for example 1/3, 2/3 and 1 for three steps, and GrowthFactor reshapes it when firstStep
        // and ratio are both positive. With 10 columns and 3 steps, indices gets start, 10, 11,
        // 12.
        double inverse = 1.0d / steps;
        step = 1U;
        while (step <= steps)
        {
            VectorKernels.CopyVectorAll(origin, point);
            t = step * inverse;
            if (firstStep > 0.0d && ratio > 0.0d)
            {
                t = InterpolationMath.GrowthFactor(t, firstStep, ratio);
            }

            VectorKernels.ScaleAddAll(t, 0U, direction, 0U, point);
            ArrayMath.TrySetVector(point, geometry);
            indices.Append(next);
            step++;
            next++;
        }

        return 0;
    }

    public static int ExtendVectorRow(Geometry2 geometry, uint start, double[] center, double[] axis, double firstStep, double ratio, uint steps, bool evenCount, UIntVector indices)
    {
        double[] point;
        double angle;
        uint step;
        uint count = geometry.GetColumns();
        double[] radius;
        uint next;
        double t;
        Frame frame;
        double[] rotation, origin;
        uint multiple = evenCount ? Convert.ToUInt32(2) : Convert.ToUInt32(1);
        frame = new Frame();
        rotation = new double[3];
        radius = new double[3];
        origin = new double[3];
        point = new double[3];
        next = count;
        // Only 3-row geometry is handled; the codes skip -4 and use -5 and -6 for firstStep and
        // ratio.
        if (geometry.GetRows() != 3U)
        {
            return -1;
        }

        if (start >= count)
        {
            return -2;
        }

        // radius is the start point relative to center. The value named angle is AbsCross of
        // radius and axis, and it drives the step count when steps is 0.
        VectorKernels.DiffTriple(geometry.ToOffset(start), geometry, 0U, center, 0U, radius);
        angle = VectorKernels.AbsCross(0U, radius, 0U, axis);
        if (steps == 0U && angle == 0.0d)
        {
            return -3;
        }

        if (steps == 0U && firstStep <= 0.0d)
        {
            return -5;
        }

        if (steps == 0U && ratio <= 0.0d)
        {
            return -6;
        }

        if (steps == 0U)
        {
            angle = InterpolationMath.NormalizeByArc(angle, firstStep, ratio, false);
            steps = Convert.ToUInt32(InterpolationMath.RoundUpToMultiple(angle, multiple));
            steps = Math.Max(steps, 1U);
        }

        if (!geometry.TryReshapeFast(geometry.GetRows(), count + steps, 1U) || !indices.Reserve(indices.GetLength() + steps + 1U, 1U))
        {
            return -199;
        }

        VectorKernels.CopyVectorAll(geometry.GetCursorAt(start), origin);
        indices.Append(start);
        double inverse = 1.0d / steps;
        step = 1U;
        while (step <= steps)
        {
            VectorKernels.CopyVectorAll(origin, point);
            t = step * inverse;
            if (firstStep > 0.0d && ratio > 0.0d)
            {
                t = InterpolationMath.GrowthFactor(t, firstStep, ratio);
            }

            // Each step rotates by t times axis: the frame is set from that vector, and the point
            // is rebuilt from center and radius through RotationPlusIdentity. Every point
            // therefore comes from the start point, not from the previous one.
            VectorKernels.ScaleAll(t, axis, rotation);
            frame.SetFromAngleVector(rotation);
            VectorKernels.CopyVectorAll(center, point);
            ArrayMath.AccumulateUnitProduct(frame.RotationPlusIdentity, radius, point, 1);
            ArrayMath.TrySetVector(point, geometry);
            uint index = next;
            indices.Append(index);
            step++;
            next++;
        }

        return 0;
    }

    public static int ApplyBoundWeights(Geometry2 geometry, UIntVector indices, BoundedWork weights, double bound, double minimum)
    {
        uint position;
        double limit;
        Sample sample;
        IDoubleVector curvatures;
        uint index;
        double curvature;
        uint count = indices.GetLength();
        curvatures = new IDoubleVector();
        sample = new Sample();
        int status = MatrixAlgorithms.ComputeCurvatureWeights(geometry, indices, curvatures);
        // bound must be zero or negative and becomes sqrt(8 * -bound). A point's limit is
        // bound/curvature for positive curvature, else double.MaxValue, and never below minimum.
        // For example, bound -0.02 gives 0.4, and curvature 2 gives 0.2, raised to 0.5 when
        // minimum is 0.5. The curvature status is returned, but the ranges are set whatever it is.
        bound = Math.Sqrt(8.0d * -bound);
        for (position = 0U; position < count; position++)
        {
            index = indices[position];
            curvature = curvatures.GetAt(position);
            limit = double.MaxValue;
            if (curvature > 0.0d)
            {
                limit = bound / curvature;
            }

            limit = Math.Max(limit, minimum);
            weights.CopyValueTo(index, sample);
            // Each weight's range becomes 0 to limit; the sample is read, changed and written back
            // at the same index.
            sample.SetRange(0.0d, limit);
            weights.SetValue(index, (double)sample);
        }

        return status;
    }

    public static int IterateSolver(Geometry2 geometry, UIntVector indices, IDoubleVector values, BoundedWork weights, bool closed, uint maxCount, uint iterations, double tolerance, double minimum, UIntVector resultIndices, IDoubleVector resultValues, BoundedWork resultWeights)
    {
        UIntVector mapping;
        Geometry2 working;
        BoundedWork workWeights;
        IDoubleVector workValues;
        uint count;
        Geometry2 result;
        UIntVector identity;
        uint dimension = weights.Mode;
        uint iteration;
        BoundedWork solvedWeights;
        double zero;
        IDoubleVector solvedValues;
        uint previousCount;
        uint originalCount = geometry.GetColumns();
        count = indices.GetLength();
        working = new Geometry2();
        result = new Geometry2();
        DimensionTag workTag = new DimensionTag(dimension);
        DimensionTag solvedTag = new DimensionTag(dimension);
        workWeights = new BoundedWork(workTag);
        solvedWeights = new BoundedWork(solvedTag);
        zero = 0.0d;
        workValues = new IDoubleVector();
        solvedValues = new IDoubleVector();
        identity = new UIntVector();
        mapping = new UIntVector();
        previousCount = uint.MaxValue;
        iteration = 0U;
        int status = 0;
        resultIndices.Clear();
        resultValues.Clear();
        resultWeights.Clear();
        // working is filled from geometry and indices, and identity is filled sequentially from 0
        // for resampling in later passes. A negative tolerance sets the weight ranges before the
        // loop.
        MatrixKernels.MultiplyIndexed(geometry, indices, working);
        identity.Resize(count);
        ArrayFiller.FillSequential(identity, 0U, identity.GetEndOffset());
        mapping.TryCopyFrom(identity);
        workValues.CopyFrom(values);
        workWeights.CopyFrom(weights);
        if (tolerance < 0.0d)
        {
            ApplyBoundWeights(working, mapping, workWeights, tolerance, minimum);
        }

        workWeights.Fill(zero);
        while (true)
        {
            // Each pass integrates the current points into result, solvedWeights and solvedValues,
            // and the next pass starts from result.
            resultWeights.Solver.Integrate(working, mapping, workValues, workWeights, 0.0d, closed, maxCount, iterations, result, solvedWeights, solvedValues);
            working.Reshape(dimension, count);
            working.CopyFrom(result);
            mapping.Clear();
            // mapping gets two more entries than result has columns, its first set to 0 and its
            // last to count-1, with the sequential fill between. Values and weights are rebuilt
            // the same way: the first entry is kept, the solved ones are appended, and the last
            // input value or zero ends the list.
            mapping.Resize(result.GetColumns() + 2U);
            ArrayFiller.FillSequential(mapping, count - 1U, mapping.GetEndOffset());
            mapping.SetAt(0U, 0U);
            mapping.SetAt(mapping.GetEndOffset() - 1U, count - 1U);
            workValues.Resize(1U);
            workValues.Append(solvedValues, true);
            workValues.Add(values.Last());
            workWeights.Resize(1U);
            workWeights.Append(solvedWeights, true);
            workWeights.Add(zero);
            // With two input points the loop stops after one pass.
            if (count == 2U)
            {
                break;
            }

            if (iteration > 0U)
            {
                MatrixAlgorithms.Resample(working, identity, values, mapping, workValues);
            }

            // The loop ends once a pass no longer lowers the point count, or when result's columns
            // plus one reach maxCount.
            if (working.GetColumns() >= previousCount || result.GetColumns() + 1U == maxCount)
            {
                break;
            }

            previousCount = working.GetColumns();
            iteration++;
        }

        // The ends of mapping are replaced by the caller's first and last indices, so both ends of
        // the result refer back to the input numbering.
        geometry.CopyFrom(result);
        ArrayFiller.FillSequential(mapping, originalCount - 1U, mapping.GetEndOffset());
        mapping.SetAt(mapping.GetBaseOffset(), indices.First());
        mapping.SetAt(mapping.GetEndOffset() - 1U, indices.Last());

        resultIndices.Append(mapping, true);
        resultValues.Append(workValues, true);
        resultWeights.Append(workWeights, true);


        return status;
    }

    public static int IterateAndFinalize(Geometry2 geometry, UIntVector indices, IDoubleVector values, BoundedWork weights, bool closed, uint maxCount, uint iterations, double tolerance, double minimum, UIntVector resultIndices, IDoubleVector resultValues, BoundedWork resultWeights)
    {
        // The status of IterateSolver is returned unchanged.
        int status = IterateSolver(geometry, indices, values, weights, closed, maxCount, iterations, tolerance, minimum, resultIndices, resultValues, resultWeights);
        if (tolerance > 0.0d)
        {
            resultIndices.GetLength();
        }

        return status;
    }
}
