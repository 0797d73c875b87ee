/*
 * Places a fourth node above a base triangle to form a tetrahedron. Optimize loads the triangle's
 * three points, their samples and search indices into a 3-by-4 matrix whose last column is the new
 * node. It then calls TryImprove up to six times, halving the step each time, until a placement is
 * accepted. TryImprove seeds the new point at the triangle's centroid, offset along the unit
 * gradient, and repeatedly moves it so each base-to-new edge ratio from the searcher nears 1,
 * keeping the best-scoring state. The fixed baseTriangle and tetra elements index the matrix
 * columns.
 */
using System;

internal sealed class Optimizer {
    /// <summary>
    /// Fixed connectivity over the matrix columns: the triangle uses columns 0, 1 and 2, and the
    /// tetra adds the new node in column 3.
    /// </summary>
    readonly Triangle4 baseTriangle;
    readonly TetraElement tetra;

    public Optimizer () {
        baseTriangle = new Triangle4 (0u, 1u, 2u);
        tetra = new TetraElement (0u, 1u, 2u, 3u);
    }

    public static System.UInt32 GetOrder() {
        return 1u;
    }

    /// <summary>
    /// Optimizes the position of the new node.
    /// </summary>     
    public System.Double Optimize (
        Triangle4 triangle,
        Context2 context,
        BoundedWork work,
        Matrix2 result,
        Sample[] samples,
        BoundedSearcher searcher,
        MeshSettings settings,
        System.Double blend
    ) {
        // The step goes 1, 0.5, 0.25, 0.125, 0.0625 and 0.03125 over the six attempts.
        System.UInt32 maxAttempts = 6u;
        System.UInt32 attempt = 0u;
        System.UInt32 nodeCount = (System.UInt32)Sizes.NBR_NODES;
        Matrix2 points = new Matrix2 ((System.UInt32)Sizes.Dimension, nodeCount);
        Sample[] nodeSamples = new Sample[(System.Int32)nodeCount];
        for (System.Int32 i = 0; i < nodeCount; i++)
            nodeSamples[i] = new Sample();
        System.Double[] point = new System.Double[3];
        System.UInt32[] indices = new System.UInt32[(System.Int32)nodeCount];
        // MaxValue marks an index that has not been located yet.
        ArrayHelpers.FillUintArray (indices, System.UInt32.MaxValue);
        System.UInt32 newNode = 3u;
        System.UInt32 index = System.UInt32.MaxValue;
        System.Double step = 1;
        System.Double quality = 0;
        System.Double volume = 0;
        System.UInt32 dimension = (System.UInt32)Sizes.Dimension;
        // For each base node, this copies its coordinates into its column and its sample from
        // work, and finds a search index. The searcher's cache is tried first; otherwise TryLocate
        // starts from indices[0], which for node 0 is still MaxValue.
        for (System.UInt32 node = 0u; node < dimension; node++) {
            System.UInt32 id = triangle.NodeAt (node);
            VectorKernels.CopyVectorAll (context.PointAt (id), point);
            VectorKernels.CopyThree (0u, point, points.ColumnOffset (node), points);
            work.CopyValueTo (id, nodeSamples[(System.Int32)node]);
            index = searcher.CachedIndex (id);
            if (index == System.UInt32.MaxValue) {
                index = indices[0];
                searcher.TryLocate (point, ref index);
            }
            indices[(System.Int32)node] = index;
        }
        // The new node's search starts from the index found for the last base node.
        indices[(System.Int32)newNode] = index;
        System.Boolean found;
        // Each failed attempt retries from the original base points with half the previous offset.
        do {
            found = TryImprove (points, nodeSamples, indices, searcher, step, settings, blend, ref quality);
            step *= 0.5;
            if (found)
                break;
            attempt++;
        } while (attempt < maxAttempts);
        // Only a found placement whose quality exceeds 1e-12 writes to result and samples.
        // Otherwise the returned volume stays 0, so a return of 0 means nothing was written.
        if (found && quality > 1E-12) {
            VectorKernels.CopyThree (points.ColumnOffset (newNode), points, result.ColumnOffset (0u), result);
            samples[0] = nodeSamples[(System.Int32)newNode];
            // Computed over the points TryImprove restored from its best snapshot, then negated.
            volume = -tetra.Volume (points);
        }
        return volume;
    }

    System.Boolean TryImprove(
        Matrix2 points,
        Sample[] samples,
        System.UInt32[] indices,
        BoundedSearcher searcher,
        System.Double step,
        MeshSettings settings,
        System.Double blend,
        ref System.Double quality
    ) {
        // Snapshot of the best points and samples seen, copied back into the caller's arrays only
        // when the final score check passes.
        Matrix2 bestPoints = new Matrix2 (0d, (System.UInt32)Sizes.Dimension, (System.UInt32)Sizes.NBR_NODES);
        Sample[] bestSamples = new Sample[4];
        ArrayHelper.FillArray (bestSamples, new Sample (0d));
        Sample baseSample = new Sample (0d);
        Sample newSample = new Sample (0d);
        System.Double[] ratios = new System.Double[3];
        System.Double[] centroid = new System.Double[3];
        System.Double[] difference = new System.Double[3];
        System.Double[] gradient = new System.Double[3];
        System.Double[] direction = new System.Double[3];
        System.Double[] basePoint = new System.Double[3];
        System.Double[] newPoint = new System.Double[3];
        System.Double[] displacement = new System.Double[3];
        System.Double radiusSum = 0;
        System.Double sizeSum = 0;
        System.Double bestShape = 0;
        // Because initialScore starts at 1 and bestScore at 0, the final check fails when no pass
        // ever reached scoring, for example when the seed search fails.
        System.Double initialScore = 1;
        System.Double score = 0;
        System.Double bestScore = 0;
        System.Double ratio = 0;
        System.UInt32 newNode = 3u;
        System.UInt32 dimension = (System.UInt32)Sizes.Dimension;
        System.Boolean found = true;
        quality = 0;
        baseTriangle.ComputeUnitGradient (points, ref gradient);
        baseTriangle.AverageValues (points, centroid);
        // Sums, over the base nodes, the sample radius times the distance to the centroid, and the
        // sample sizes.
        for (System.UInt32 node = 0u; node < dimension; node++) {
            baseSample = samples[(System.Int32)node];
            VectorKernels.DiffAll (points.Column (node), centroid, difference);
            System.Double distance = VectorMath.Normalize (difference);
            radiusSum += baseSample.GetRadius () * distance;
            sizeSum += baseSample.GetSize ();
        }
        radiusSum *= 1.7320508075688772;
        // blend moves between the summed sizes (blend 0) and the scaled radius sum (blend 1), and
        // dividing by 3 averages over the three base nodes. Sizes 1, 1, 1 with blend 0 and step 1
        // give an offset of UnitFactor().
        System.Double offset = (sizeSum + blend * (radiusSum - sizeSum)) * (TetraElement.UnitFactor () * 0.3333333333333333 * step);
        VectorKernels.CopyVectorAll (centroid, newPoint);
        VectorKernels.ScaleAddAll (offset, 0u, gradient, 0u, newPoint);
        VectorKernels.CopyThree (0u, newPoint, points.ColumnOffset (newNode), points);
        System.UInt32 index = indices[(System.Int32)newNode];
        // If no sample is found at the seed point, the loop below is skipped and the method
        // returns false.
        found = searcher.TrySearch (newPoint, ref index, newSample);
        indices[(System.Int32)newNode] = index;
        if (found)
            samples[(System.Int32)newNode] = newSample;
        // Runs up to 10 passes while every search and check in the previous pass succeeded.
        for (System.UInt32 iteration = 0u; iteration < 10u & found; iteration++) {
            ArrayOps.FillArray (displacement, 0d);
            System.Double maxChange = 0;
            for (System.UInt32 node = 0u; node < dimension & found; node++) {
                VectorKernels.CopyVectorAll (points.Column (node), basePoint);
                VectorKernels.CopyVectorAll (points.Column (newNode), newPoint);
                VectorKernels.DiffAll (newPoint, basePoint, direction);
                baseSample = samples[(System.Int32)node];
                newSample = samples[(System.Int32)newNode];
                // Gives the ratio for the edge from this base node to the new node; the method
                // fails if the searcher cannot evaluate it.
                found = searcher.TryEvaluate (basePoint, indices[(System.Int32)node], baseSample, newPoint, indices[(System.Int32)newNode], newSample, ref ratio);
                if (!found)
                    break;
                System.Double inverse = 1 / ratio;
                // The folded ratio min(r, 1/r) lies in (0, 1], so r = 0.5 and r = 2 count as
                // equally poor.
                ratios[(System.Int32)node] = ratio > 1 ? inverse : ratio;
                System.Double factor = inverse - 1;
                if (System.Math.Abs (factor) > maxChange)
                    maxChange = System.Math.Abs (factor);
                // This equals sqrt(1/r) - 1, a damped correction. r = 0.25 gives 1 and r = 4 gives
                // -0.5, which is then clamped to [-0.5, 1] and halved.
                factor = System.Math.Sqrt (1 + factor) - 1;
                factor = System.Math.Min (factor, 1);
                factor = System.Math.Max (factor, -0.5);
                //Move half-way in the direction from the base node towards the new node
                factor *= 0.5;
                // Contributions from all three edges add up. A ratio below 1 pushes the new node
                // away from that base node, and a ratio above 1 pulls it toward that node.
                VectorKernels.ScaleAddAll (factor, 0u, direction, 0u, displacement);
            }
            if (!found)
                break;
            // The smallest folded ratio is the worst matched edge.
            System.Double worstShape = VectorMath.Min (ratios);
            //checks element adequation
            System.Double elementQuality = -settings.Quality (points, samples, tetra);
            if (elementQuality < 1E-12) {
                found = false;
                break;
            }
            // On the first pass, or when the worst edge is below 1/sqrt(2) and better than any
            // seen, the reference scores reset to this pass's score. That pass is then accepted,
            // and later passes must at least match it.
            if (iteration == 0u || worstShape < 0.7071067811865476 && worstShape > bestShape) {
                bestShape = worstShape;
                System.Double firstScore = MetricMode.Score (worstShape, elementQuality, blend);
                initialScore = firstScore;
                score = firstScore;
                bestScore = firstScore;
            } else
                score = MetricMode.Score (worstShape, elementQuality, blend);
            // A pass scoring below the best ends the loop and leaves the earlier snapshot as the
            // result.
            found = score >= bestScore;
            //Save the best solution
            if (found) {
                bestScore = score;
                bestPoints.CopyFrom (points);
                for (System.UInt32 i = 0u; i < samples.Length; i++)
                    bestSamples[(System.Int32)i] = new Sample ((System.Double)samples[(System.Int32)i]);
                quality = elementQuality;
            }
            if (found && maxChange > 1E-12) {
                // newPoint still holds the new node's position from the loop above, and CopyWhole
                // adds the summed displacement to it.
                VectorKernels.CopyWhole (displacement, newPoint);
                VectorKernels.CopyThree (0u, newPoint, points.ColumnOffset (newNode), points);
                index = indices[(System.Int32)newNode];
                found = searcher.TrySearch (newPoint, ref index, newSample);
                indices[(System.Int32)newNode] = index;
                if (found)
                    samples[(System.Int32)newNode] = newSample;
            }
            // Stops once the largest |1/r - 1| is 0.02 or less, that is, when every edge ratio is
            // within about 2% of 1.
            found &= maxChange > 0.02;
        }
        // This replaces the loop's found value, so a pass that failed after an earlier saved pass
        // still returns true with the saved state.
        found = bestScore >= initialScore;
        if (found) {
            points.CopyFrom (bestPoints);
            for (System.UInt32 i = 0u; i < bestSamples.Length; i++)
                samples[(System.Int32)i] = new Sample ((System.Double)bestSamples[(System.Int32)i]);
        }
        return found;
    }

    /// <summary>
    /// Dimension also serves as the base node count in the loops, and NBR_NODES is the column count
    /// of the points matrix.
    /// </summary>
    public enum Sizes : System.Int32 {
        Dimension = 3,
        NBR_NODES = 4,
        NBR_BASE_NODES = 3,
        NBR_NEW_NODES = 1,
        NBR_NEW_EDGES = 3
    }
}
