using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class BoundedSearcher : SearchBase
{
    private readonly BoundedWork work;
    private readonly Geometry2 geometry;
    private readonly PixelGrid grid;
    private bool isLinear;
    private BoundedSearcher fallback;
    private DimensionTag dimensionTag;
    private Criteria criteria = new Criteria(new BoundedRandom(1u), Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES));
    private Geometry2 samples = new Geometry2();
    private BoundedWork weights = new BoundedWork();
    private UIntVector indices = new UIntVector();
    private IDoubleVector distances = new IDoubleVector();

    public BoundedSearcher(BoundedWork work, SelectionIndex index, bool isLinear, DomainGraph.TagView tags, BoundedSearcher fallback = null) : base(work, index, tags)
    {
        this.work = work;
        geometry = index.GetDatabase();
        grid = index.GetPrimaryStore();
        this.isLinear = isLinear;
        this.fallback = fallback;
        dimensionTag = new DimensionTag(work.Dimension);
    }

    /// <summary>
    /// Tries the local search first and then the fallback searcher, starting from no cell. cell
    /// comes back as uint.MaxValue whenever the fallback was used.
    /// </summary>
    public bool TrySearch(double[] point, ref uint cell, Sample sample)
    {
        bool blnValid = this.TrySolve(point, ref cell, sample);

        if (!blnValid && fallback != null)
        {
            cell = uint.MaxValue;
            blnValid = fallback.TrySearch(point, ref cell, sample);
            cell = uint.MaxValue;
        }

        // Only the local parameter is reassigned, so the caller's Sample is left unchanged.
        if (!blnValid)
            sample = new Sample(0);

        return blnValid;
    }

    public bool TrySearch(double[] point, Sample sample)
    {
        uint cell = uint.MaxValue;
        return TrySearch(point, ref cell, sample);
    }

    /// <summary>
    /// Returns whether the point lies in some cell, using a fixed 1e-12 tolerance.
    /// </summary>
    public bool TryLocate(double[] point, ref uint cell)
    {
        GetTree().TryPickDefault(point, ref cell, 1e-12, false, criteria);

        return !(cell == uint.MaxValue);
    }

    public double Measure(double[] first, double[] second)
    {
        if (TryPointsDistance(first, second, double.MaxValue))
            return distances.Last();
        else
            return 0;
    }

    /// <summary>
    /// Linear mode uses the direct weighted distance. Otherwise p is located, if needed, before the
    /// mesh walk is tried. Without a cell the straight-line sweep is used instead.
    /// </summary>
    public bool TryEvaluate(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, ref double distance)
    {
        bool blnValid = true;
        distance           = 0;

        if (isLinear)
        {
            distance = work.Distance(p, q, (double)pSample, (double)qSample, false);
        }
        else
        {
            if( pCell == uint.MaxValue )
                blnValid = TryLocate(p, ref pCell);

            if (blnValid)
                blnValid = CurveSurfaceDistance(p, pCell, pSample, q, qCell, qSample, double.MaxValue);
            else
                blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, double.MaxValue);

            if (blnValid)
                distance =  distances.Last();
        }

        return blnValid;
    }

    public bool ExceedsThreshold(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, double threshold)
    {
        double dDistance = double.MaxValue;

        bool blnValid = true;

        if (isLinear)
        {
            dDistance = DimensionTag.Distance(p, q, (double)pSample, (double)qSample, false);
        }
        else
        {
            if (pCell == uint.MaxValue)
                blnValid = TryLocate(p, ref pCell);

            if (blnValid)
                blnValid = CurveSurfaceDistance(p, pCell, pSample, q, qCell, qSample, threshold);
            else
                blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, threshold);

            if (blnValid)
                dDistance =  distances.Last();
        }

        // A failed evaluation leaves dDistance at double.MaxValue, so it counts as exceeding any
        // finite threshold.
        return (dDistance > threshold);
    }

    private bool CurveVertex(double[] point, uint cell)
    {
        return GetTree().HasIntersection(point, cell, 1e-12);
    }

    private bool TryPointsDistance(double[] p, double[] q, double threshold)
    {
        uint uTrim1 = uint.MaxValue;
        uint uTrim2 = uint.MaxValue;

        Sample p1 = new Sample();
        Sample p2 = new Sample();

        return TryPointsDistance(p, ref uTrim1, p1, q, ref uTrim2, p2, threshold);
    }

    private bool TryPointsDistance(double[] p, ref uint pCell, Sample pSample, double[] q, ref uint qCell, Sample qSample, double threshold)
    {
        return false;
    }

    private bool CurveSurfaceDistance(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, double gamma)
    {
        ResetBuffers();

        // Points in the same cell are joined directly, with no walk.
        if (pCell == qCell)
        {
            AppendSample( p, pSample );
            AppendSample( q, qSample );
            return true;
        }

        AppendSample(p, pSample);

        bool blnValid = IterSurfaceProjection(p, q, pCell, gamma);

        // q is appended only when the walk ended within the gamma budget. Otherwise the path ends
        // at the last crossing.
        if (blnValid && distances.Last() <= gamma)
        {
            AppendSample(q, qSample);
        }

        // When the walk fails, falls back to the straight-line sweep. The reset of pCell and qCell
        // only changes local copies.
        if (!blnValid)
        {
            blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, gamma);

            pCell = qCell = uint.MaxValue;
        }

        return blnValid;
    }

    private bool SurfaceSurfaceDistance(double[] dataP, double[] dataQ, uint uFieldIndex, Sample bp, Sample bq, double gamma )
    {
        bool blnValid = true;
        double[] point = new double[3];
        Sample sample = new Sample();

        uint nSteps = Convert.ToUInt32(DimensionKind.Dimension);

        ResetBuffers();
        AppendSample(dataP, bp);
        AppendSample(dataQ, bq);

        double dSqrDistance = distances.Last();
        // The number of sweep steps is twice the straight p-to-q distance, whole units only and at
        // least 1. A distance of 3.7 gives 6 steps of 1/6 each.
        uint swpdistmax = 2 * Math.Max(1, (uint)dSqrDistance);

        samples.Reshape(nSteps, 1);

        indices.Resize(1);
        distances.Reserve(1);
        weights.Reserve(1);

        // The buffers are kept from the direct p-q sample only to size the sweep, and are reset
        // before the loop runs.
        dSqrDistance = 0;

        double dStep = 1.0 / swpdistmax;

        uint p1trimid = uFieldIndex;

        // Samples points on the straight p-q segment and locates each one. p1trimid carries the
        // last cell found as the start for the next search. The sweep stops at the first failure
        // or once the running distance passes gamma.
        for (uint iStep = 1; blnValid && (iStep < (swpdistmax) && dSqrDistance <= gamma); iStep++)
        {
            VectorKernels.LerpBlock(iStep * dStep, 0, dataP, 0, dataQ, 0, point, nSteps);

            blnValid = TrySearch(point, ref p1trimid, sample);

            if (blnValid)
            {
                AppendSample(point, sample);
                dSqrDistance = distances.Last();
            }
        }

        if (blnValid && dSqrDistance <= gamma)
        {
            blnValid = TrySearch(dataQ, ref p1trimid, sample);

            if (blnValid)
            {
                AppendSample(dataQ, sample);
            }
        }

        // On failure the buffers return to the two endpoints alone, so distances.GetLast() then
        // holds the direct p-to-q distance.
        if (!blnValid)
        {
            ResetBuffers();
            AppendSample(dataP, bp);
            AppendSample(dataQ, bq);
        }

        return blnValid;
    }

    private void ResetBuffers()
    {
        samples.Clear();
        indices.Clear();
        distances.Clear();
        weights.Clear();
    }

    /// <summary>
    /// Appends one point with its sample weight. distances keeps the running path length, so its
    /// last entry is the total from the first point. The first point adds 0.
    /// </summary>
    private void AppendSample(double[] point, Sample bp)
    {
        uint nSize = indices.GetLength();

        double dDistance = 0;

        ArrayMath.TrySetVector(point, samples);

        weights.Add((double)bp);
        indices.Append(nSize);

        if (nSize > 0)
        {
            dDistance = weights.Distance( samples, nSize-1, nSize, false );

            dDistance += distances.Last();
        }

        distances.Add(dDistance);
    }

    private bool IterSurfaceProjection(double[] pInit, double[] qInit, uint cell, double gamma)
    {
        SelectionIndex index = GetTree();
        PixelGrid neighbors = index.GetSecondaryStore();
        DomainGraph.TagView tags = GetConstraints();

        double tolerance = 1e-12;
        double[] direction = new double[3];
        double[] current = new double[3];
        double[] closest = new double[3];
        double[] parameters = new double[2];
        double[] projected = new double[3];
        Triangle4 triangle = new Triangle4();
        Sample sample = new Sample();

        uint sampleCount = 1;
        uint retries = 2;
        uint boundaryCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint skipFace;

        double dSqrDistance = 0;
        double bestProgress = 0;
        double progress = 0;
        double maxDeviation = 0;
        double totalLength = 0;

        bool pValid = false;
        bool qValid = false;
        bool onEdge = false;
        bool blnSolution = false;
        bool blnTangent = false;

        VectorKernels.DiffAll(qInit, pInit, direction);

        // When p and q coincide the path is empty and counts as found.
        if (VectorMath.SquaredNorm(direction) == 0)
            return true;

        VectorKernels.CopyVectorAll(pInit, current);

        skipFace = uint.MaxValue;

        if (!tags.Accepts(cell))
            cell = uint.MaxValue;

        // Walks from tetrahedron to tetrahedron along the segment from current toward qInit. Each
        // accepted face crossing appends a sample and adds its length to the running distance,
        // until q's cell is reached, the distance reaches gamma, or the walk leaves the tagged
        // region.
        while (cell != uint.MaxValue)
        {
            uint row = grid.RowOffset(cell);
            bool blnInversion = false;
            uint startFace = criteria.GetStart();
            uint face = startFace;

            do
            {
                // Faces are tried in cyclic order, starting just after criteria's start face, so
                // every face is checked once before the do loop ends at startFace. skipFace is the
                // face shared with the cell just left, and skipping it stops the walk from turning
                // back.
                face = (face + 1) % boundaryCount;

                if (face != skipFace)
                {
                    TetraElement.GetFace(face, row, grid, 0, triangle.GetIndices());
                    Triangle4.ClipToSegment(geometry, 0, triangle.GetIndices(), current, qInit, ref parameters, ref dSqrDistance, ref closest, tolerance, true,
                        ref maxDeviation, ref pValid, ref qValid, ref onEdge);

                    // A value above 1 - tolerance means the clip reached the far end, taken with
                    // the test that the cell holds qInit as the endpoint being found here.
                    if (dSqrDistance < double.MaxValue && dSqrDistance > 1 - tolerance && TetraElement.ContainsPoint(geometry, row, grid, qInit, projected, tolerance, true))
                    {
                        blnSolution = true;
                    }
                    else if (pValid & qValid)
                    {
                        progress = VectorKernels.InterpolateAll(closest, pInit, direction);
                        // A face is crossed only when the clip point lies further along the
                        // direction than any point accepted so far. This keeps the walk going
                        // forward and stops it from looping between neighbouring cells.
                        blnInversion = dSqrDistance > tolerance && progress > bestProgress;
                    }

                    if (blnInversion | blnSolution)
                        break;
                }
            }
            while (face != startFace);

            if (blnInversion)
            {
                blnTangent = MeshUtilities.TryInterpolate(parameters, triangle, sample, work);
            }

            if (blnInversion & blnTangent)
            {
                bestProgress = progress;

                VectorKernels.CopyVectorAll(closest, current);
                ArrayMath.TrySetVector(current, samples);

                weights.Add((double)sample);
                indices.Append(sampleCount);
                sampleCount++;

                // sampleCount has just been incremented, so sampleCount - 2 and sampleCount - 1
                // are the previous sample and the one just added.
                totalLength += weights.Distance(samples, sampleCount - 2, sampleCount - 1, false);
                distances.Add(totalLength);

                if (totalLength >= gamma)
                    break;

                uint nextCell = neighbors.ElementIndex(face, cell);

                if (nextCell != uint.MaxValue)
                {
                    // Finds which face of the next cell points back to this one, so the next pass
                    // skips it. If none matches, skipFace ends at boundaryCount, which no face
                    // index ever equals.
                    for (skipFace = 0; skipFace < boundaryCount; skipFace++)
                    {
                        if (neighbors.ElementIndex(skipFace, nextCell) == cell)
                        {
                            break;
                        }
                    }
                }

                cell = nextCell;

                if (!tags.Accepts(cell))
                {
                    cell = uint.MaxValue;
                }

                // A successful crossing resets the retry budget to 5, while the first cell starts
                // with only 2.
                retries = 5;
            }
            else
            {
                if (!blnSolution)
                {
                    if (retries-- > 0)
                    {
                        // When stuck, nudges current by 100 × tolerance along the unnormalised
                        // direction, picks the cell again from that spot and resets bestProgress
                        // there. Each nudge uses one retry.
                        VectorKernels.ScaleAddAll(100 * tolerance, 0, direction, 0, current);
                        blnTangent = index.TryPickDefault(current, ref cell, tolerance, false, criteria);

                        if (!blnTangent)
                        {
                            cell = uint.MaxValue;
                        }

                        skipFace = uint.MaxValue;

                        bestProgress = VectorKernels.InterpolateAll(current, pInit, direction);

                        continue;
                    }
                }

                cell = uint.MaxValue;
            }
        }

        // True when the walk still stands in a cell or reached q. Leaving the tagged region
        // without a solution gives false.
        return (cell != uint.MaxValue) || blnSolution;
    }

    public enum DimensionKind
    {
        Dimension = 3,
    }
}
