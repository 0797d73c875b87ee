/*
 * Measures distances between points on a faceted boundary, either directly or by tracing a path
 * across neighbouring faces. Public queries locate a start face when none is given. TracePath then
 * walks face to face from v0 toward v1 through TraceAcrossFaces, and falls back to
 * TraceSampledPath, which samples the straight segment and locates each sample with
 * TryFindIntersection. Every trace rebuilds the same four parallel path stores through ClearPath
 * and AddPathPoint, and results are read from the running total in pathLengths, so a result holds
 * only until the next trace on the same instance. A distance cap lets a trace stop as soon as the
 * path is already as long as the caller needs.
 */
using System;

using devDept.Geometry;

using devDept.Graphics;
using System.Runtime.CompilerServices;

internal sealed class BoundarySearch : SolverBase
{
    private readonly NodalVector nodes;

    private readonly Context2 context;

    private readonly DenseMatrix matrix;

    private Boolean useDirectDistance;

    /// <summary>
    /// Second search, asked only when this instance's own search finds nothing; null turns the
    /// retry off.
    /// </summary>
    private BoundarySearch fallback;

    private Integrator integrator;

    /// <summary>
    /// Scratch buffer sized to the template's boundary count. It is passed to every fob face
    /// search, and TraceAcrossFaces reads its acbf value as the edge just before the first one it
    /// tests.
    /// </summary>
    private BoundaryBuffer boundaryBuffer = new BoundaryBuffer(new UnsignedValue(1u), Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES));

    /// <summary>
    /// pathPoints, pathCells, pathFaces and pathLengths are parallel per-point stores for the
    /// current path. pathLengths holds the cumulative length up to each point, so its last entry is
    /// the total that zvf reads.
    /// </summary>
    private Context2 pathPoints = new Context2();

    private NodalVector pathCells = new NodalVector();

    private IndexedSequence pathFaces = new IndexedSequence();

    private Bounds2 pathLengths = new Bounds2();

    public BoundarySearch(NodalVector _nodes, SolverContext _context, Boolean _flag, qg.ConfigHandle _config, BoundarySearch _fallback = null) : base(_nodes, _context, _config)
    {
        this.nodes = _nodes;
        this.context = _context.__nf85a112f21dd8bfe5ed079a1();
        this.matrix = _context.fnn();
        this.useDirectDistance = _flag;
        this.fallback = _fallback;
        this.integrator = new Integrator(_nodes.DefaultMode);
    }

    public Boolean TryFindIntersection(Double[] a, ref UInt32 b, ScalarBox e)
    {
        Boolean found = this.yuj(a, ref b, e);
        if (!found && this.fallback != null)
        {
            // b is reset before the fallback so it searches without this instance's face hint. It
            // is reset again afterwards so a face index from the fallback's own search is not
            // handed back to the caller.
            b = UInt32.MaxValue;
            found = this.fallback.TryFindIntersection(a, ref b, e);
            b = UInt32.MaxValue;
        }
        if (!found)
        {
            e = new ScalarBox(0.0);
        }
        return found;
    }

    /// <summary>
    /// Overload for callers with no face hint; the located face index is thrown away.
    /// </summary>
    public Boolean TryFindIntersection(double[] v, ScalarBox place)
    {
        uint not_usef = uint.MaxValue;
        return this.TryFindIntersection(v, ref not_usef, place);
    }

    public Boolean TrySearchBoundary(Double[] point, ref UInt32 b)
    {
        // Success is judged from b alone, with UInt32.MaxValue meaning no face was found at
        // tolerance 1e-12.
        this.yum().fob(point, ref b, 1e-12, false, boundaryBuffer);
        return !(b == UInt32.MaxValue);
    }

    public Double ComputeDistance(Double[] v0, Double[] v1)
    {
        // A path that can't be computed gives 0.0 rather than an error.
        if (!TryComputePath(v0, v1, Double.MaxValue))
        {
            return 0.0;
        }
        return pathLengths.zvf();
    }

    public Boolean TryEvaluateDistance(Double[] v0, UInt32 face0, ScalarBox cell0, Double[] v1, UInt32 face1, ScalarBox cell1, ref Double distance)
    {
        Boolean success = true;
        distance = 0.0;
        // Direct mode measures through nodes.ComputeDistance and never touches the path stores, so
        // pathLengths keeps whatever the previous trace left there.
        if (this.useDirectDistance)
        {
            distance = this.nodes.ComputeDistance(v0, v1, (Double)cell0, (Double)cell1, false);
        }
        else
        {
            // UInt32.MaxValue marks an unknown start face, which is located first. If that fails,
            // the sampled trace runs with no face hint.
            if (face0 == UInt32.MaxValue)
            {
                success = this.TrySearchBoundary(v0, ref face0);
            }
            if (success)
            {
                // The cap is Double.MaxValue, so the full path length is measured.
                success = this.TracePath(v0, face0, cell0, v1, face1, cell1, Double.MaxValue);
            }
            else
            {
                success = this.TraceSampledPath(v0, v1, face0, cell0, cell1, Double.MaxValue);
            }
            if (success)
            {
                // Distance is the cumulative length at the last path point; it stays 0.0 when
                // tracing fails.
                distance = this.pathLengths.zvf();
            }
        }
        return success;
    }

    public Boolean IsDistanceAbove(Double[] a, UInt32 b, ScalarBox c, Double[] d, UInt32 e, ScalarBox f, Double g)
    {
        // Starts at Double.MaxValue so that a failed trace reports the distance as above g for any
        // finite g.
        Double distance = Double.MaxValue;
        Boolean success = true;
        if (this.useDirectDistance)
        {
            // Direct mode here uses the static Integrator.IntegrateWithError, not
            // nodes.ComputeDistance as TryEvaluateDistance does.
            distance = Integrator.IntegrateWithError(a, d, (Double)c, (Double)f, false);
        }
        else
        {
            if (b == UInt32.MaxValue)
            {
                success = this.TrySearchBoundary(a, ref b);
            }
            if (success)
            {
                // g is passed as the cap, so tracing stops once the path reaches g; the partial
                // length is enough to decide the comparison.
                success = this.TracePath(a, b, c, d, e, f, g);
            }
            else
            {
                success = this.TraceSampledPath(a, d, b, c, f, g);
            }
            if (success)
            {
                distance = this.pathLengths.zvf();
            }
        }
        return distance > g;
    }

    private Boolean IsOnFace(Double[] v, UInt32 faceIndex)
    {
        return this.yum().fod(v, faceIndex, 1E-12);
    }

    private Boolean TryComputePath(Double[] a, Double[] b, Double c)
    {
        uint face0 = UInt32.MaxValue;
        uint face1 = UInt32.MaxValue;
        ScalarBox cell0 = new ScalarBox();
        ScalarBox cell1 = new ScalarBox();
        return this.TryComputePath(a, ref face0, cell0, b, ref face1, cell1, c);
    }

    private Boolean TryComputePath(Double[] v0, ref UInt32 face0, ScalarBox cell0, Double[] v1, ref UInt32 face1, ScalarBox cell1, Double dist)
    {
        return false;
    }

    private Boolean TracePath(Double[] v0, UInt32 face0, ScalarBox cell0, Double[] v1, UInt32 face1, ScalarBox cell1, Double dist)
    {
        this.ClearPath();
        // When start and end share a face, the path is the two-point segment and no face walk
        // runs.
        if (face0 == face1)
        {
            this.AddPathPoint(v0, cell0);
            this.AddPathPoint(v1, cell1);
            return true;
        }
        this.AddPathPoint(v0, cell0);
        Boolean success = this.TraceAcrossFaces(v0, v1, face0, dist);
        // v1 is appended only if the walk stayed within the cap. Otherwise the path ends at the
        // last crossing, whose cumulative length already reaches dist.
        if (success && this.pathLengths.zvf() <= dist)
        {
            this.AddPathPoint(v1, cell1);
        }
        if (!success)
        {
            // A failed walk is replaced by the sampled trace, which clears the path and rebuilds
            // it from scratch.
            success = this.TraceSampledPath(v0, v1, face0, cell0, cell1, dist);
            face0 = face1 = UInt32.MaxValue;
        }
        return success;
    }

    private Boolean TraceSampledPath(Double[] v0, Double[] v1, UInt32 face0, ScalarBox cell0, ScalarBox cell1, Double dist)
    {
        Boolean success;
        Double maximumPathLength;
        ScalarBox tempCell;
        UInt32 i;
        Double[] tempPoint = new Double[3];
        tempCell = new ScalarBox();
        UInt32 dimension, numberOfSubIntervals;
        Double step;
        UInt32 currentFace = face0;
        success = true;
        dimension = Convert.ToUInt32(Axes.Count);
        this.ClearPath();
        // v0 and v1 are added first only to measure the straight length L, which sets the sample
        // count to 2 * max(1, floor(L)). For example, L = 3.7 gives 6 intervals, step 1/6, and
        // samples at 1/6 through 5/6.
        this.AddPathPoint(v0, cell0);
        this.AddPathPoint(v1, cell1);
        maximumPathLength = pathLengths.zvf();
        numberOfSubIntervals = 2u * Math.Max(1u, (UInt32)maximumPathLength);
        // The calls given 1 bring the stores back to a single entry, v0, so samples are appended
        // after it. maximumPathLength is then reused as the running length of the sampled path.
        pathPoints.aenv(dimension, 1u);
        pathFaces.Resize(1u);
        pathLengths.zvj(1u);
        pathCells.ClearEntry(1u);
        maximumPathLength = 0.0;
        step = 1.0 / numberOfSubIntervals;
        // tempPoint is built from v0, v1 and the fraction i*step. currentFace carries the last
        // face found as the hint for the next search. The loop stops at the first sample that
        // can't be located, or once the length passes dist.
        for (i = 1u; success && (i < numberOfSubIntervals && maximumPathLength <= dist); i++)
        {
            ContourOps.lli(i * step, 0u, v0, 0u, v1, 0u, tempPoint, dimension);
            success = this.TryFindIntersection(tempPoint, ref currentFace, tempCell);
            if (success)
            {
                this.AddPathPoint(tempPoint, tempCell);
                maximumPathLength = pathLengths.zvf();
            }
        }
        // v1 is located again rather than reusing cell1, so the final point carries the cell found
        // by this search.
        if (success && maximumPathLength <= dist)
        {
            success = this.TryFindIntersection(v1, ref currentFace, tempCell);
            if (success)
            {
                this.AddPathPoint(v1, tempCell);
            }
        }
        // On any failure the path is reset to the plain two-point segment with the caller's cells,
        // so pathLengths still holds the straight length even though false is returned.
        if (!success)
        {
            this.ClearPath();
            this.AddPathPoint(v0, cell0);
            this.AddPathPoint(v1, cell1);
        }
        return success;
    }

    private void ClearPath()
    {
        this.pathPoints.__n37d0938979f89838906b1c54();
        this.pathFaces.Clear();
        this.pathLengths.__n37d0938979f89838906b1c54();
        this.pathCells.__n37d0938979f89838906b1c54();
    }

    private void AddPathPoint(Double[] v, ScalarBox cell)
    {
        // The new point's index is the size of pathFaces read before appending; the first point
        // gets cumulative length 0.
        UInt32 currentSize = this.pathFaces.Length();
        Double totalDistance = 0.0;
        Integrator2.mxx(v, this.pathPoints);
        this.pathCells.IsEqualTo((Double)cell);
        this.pathFaces.Append(currentSize);
        if (currentSize > 0u)
        {
            // The point must already be in pathPoints, because the segment is measured between
            // entries currentSize - 1 and currentSize; the previous total is then added.
            totalDistance = this.pathCells.ComputeDistance(this.pathPoints, currentSize - 1u, currentSize, false);
            totalDistance += this.pathLengths.zvf();
        }
        this.pathLengths.__n5fbcdbf1940b1b70d5bbd332(totalDistance);
    }

    /// <summary>
    /// Walks from v0 toward v1 face by face and appends each edge crossing to a path that already
    /// holds v0. It stops when v1's face is reached, when the length reaches dist, or when no face
    /// can be continued. It returns true when the target was reached or when the cap stopped the
    /// walk on a valid face.
    /// </summary>
    private Boolean TraceAcrossFaces(Double[] v0, Double[] v1, UInt32 face0, Double dist)
    {
        SolverContext solverContext = this.yum();
        DenseMatrix adjacency = solverContext.fno();
        qg.ConfigHandle faceFilter = this.yul().hyw();
        Double eps = 1e-12;
        Double[] dir = new Double[3];
        Double[] currentPoint = new Double[3];
        Double[] candidatePoint = new Double[3];
        CellKey boundary = new CellKey();
        // Starts at 1 because the caller has already added v0 as path point 0.
        UInt32 pointCount = 1u;
        // Nudge-and-relocate attempts left: 2 at the start, reset to 5 after every accepted
        // crossing.
        UInt32 retries = 2u;
        ScalarBox candidateCell = new ScalarBox();
        Double[] edgeParams = new Double[2];
        Double[] sentinelPoint = new Double[3];
        Double edgeParam = 0.0;
        Double bestProgress = 0.0;
        Double progress = 0.0;
        Double height = 0.0;
        Double sumpath = 0.0;
        Boolean isInside = false;
        Boolean isSnapped = false;
        Boolean isDegenerate = false;
        Boolean reachedTarget = false;
        Boolean accepted = false;
        UInt32 entryEdge;
        UInt32 boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

        ContourOps.llt(v1, v0, dir);
        if (ArrayCopier.aavs(dir) == 0.0)
        {
            return true;                                                    // v0 and v1 are considered the same point.
        }
        ContourOps.lln(v0, currentPoint);
        entryEdge = UInt32.MaxValue;
        // A start face rejected by the filter ends the walk before it begins, so the result is
        // false.
        if (!faceFilter.__nf2e2fd2736ff53ce6fc5474f(face0))
        {
            face0 = UInt32.MaxValue;
        }

        while (face0 != UInt32.MaxValue)
        {
            UInt32 faceCell = this.matrix.hpf(face0);
            Boolean canAdvance = false;
            UInt32 firstEdge = this.boundaryBuffer.acbf();
            UInt32 edgeIndex = firstEdge;
            // Edges are tried in a cycle that starts after acbf's edge and wraps modulo
            // boundaryCount, so each edge is visited once. With 3 boundaries and firstEdge 1, the
            // order is 2, 0, 1. The edge the walk entered through is skipped.
            do
            {
                edgeIndex = (edgeIndex + 1u) % boundaryCount;
                if (edgeIndex != entryEdge)
                {
                    CellTemplate.abxe(edgeIndex, faceCell, (IndexedSequence)this.matrix, 0u, boundary.wme());
                    CellKey.vst(this.context, 0u, boundary.wme(), currentPoint, v1, ref edgeParams, ref edgeParam, ref candidatePoint, eps, true, ref height, ref isInside, ref isSnapped, ref isDegenerate);
                    // Target test: the crossing parameter is above 1 - eps, meaning the segment
                    // end, and abyh accepts v1 for this face's cell.
                    if (edgeParam < Double.MaxValue && edgeParam > 1.0 - eps && CellTemplate.abyh(this.context, faceCell, this.matrix, v1, sentinelPoint, eps, true))
                    {
                        reachedTarget = true;
                    }
                    else if (isInside & isSnapped)
                    {
                        progress = ContourOps.lnb(candidatePoint, v0, dir);
                        // An edge is taken only if it moves forward: a parameter above eps, and a
                        // progress value along dir beyond the best so far. This keeps the walk
                        // from going back over earlier faces.
                        canAdvance = edgeParam > eps && progress > bestProgress;
                    }
                    if (canAdvance | reachedTarget)
                    {
                        break;
                    }
                }
            } while (edgeIndex != firstEdge);

            if (canAdvance)
            {
                // jfs decides whether the crossing is accepted and fills candidateCell for the new
                // point.
                accepted = CollectionUtils.jfs(edgeParams, boundary, candidateCell, this.nodes);
            }

            if (canAdvance & accepted)
            {
                // The following steps do AddPathPoint's work inline, using pointCount as the
                // index. After the increment, the segment runs between entries pointCount - 2 and
                // pointCount - 1.
                bestProgress = progress;
                ContourOps.lln(candidatePoint, currentPoint);
                Integrator2.mxx(currentPoint, this.pathPoints);                // save it into the path
                this.pathCells.IsEqualTo((Double)candidateCell);
                this.pathFaces.Append(pointCount);
                pointCount++;
                Double segment = this.pathCells.ComputeDistance(this.pathPoints, pointCount - 2u, pointCount - 1u, false);
                sumpath += segment;
                this.pathLengths.__n5fbcdbf1940b1b70d5bbd332(sumpath);
                // Stopping here leaves face0 valid, so the walk counts as a success even though v1
                // was not reached.
                if (sumpath >= dist)
                {
                    break;
                }
                // The neighbour across the crossed edge becomes the next face, and its edge
                // leading back to face0 becomes entryEdge so the walk does not cross straight
                // back. If no edge matches, entryEdge ends at boundaryCount, which equals no edge
                // index and so skips nothing.
                UInt32 nextFace = adjacency.hpg(edgeIndex, face0);
                if (nextFace != UInt32.MaxValue)
                {
                    for (entryEdge = 0u; entryEdge < boundaryCount; entryEdge++)
                    {
                        if (adjacency.hpg(entryEdge, nextFace) == face0)
                        {
                            break;
                        }
                    }
                }
                face0 = nextFace;
                if (!faceFilter.__nf2e2fd2736ff53ce6fc5474f(face0))
                {
                    face0 = UInt32.MaxValue;
                }
                retries = 5u;
            }
            else
            {
                // At a dead end, the point is moved 100 * eps along dir and its face is searched
                // again. entryEdge is cleared and bestProgress is reset to the nudged point's
                // value, so the new face starts fresh.
                if (!reachedTarget && retries-- > 0u)
                {
                    ContourOps.lma(100.0 * eps, 0u, dir, 0u, currentPoint);
                    accepted = solverContext.fob(currentPoint, ref face0, eps, false, this.boundaryBuffer);
                    if (!accepted)
                    {
                        face0 = UInt32.MaxValue;
                    }
                    entryEdge = UInt32.MaxValue;
                    bestProgress = ContourOps.lnb(currentPoint, v0, dir);
                    continue;
                }
                face0 = UInt32.MaxValue;
            }
        }

        return !(face0 == UInt32.MaxValue) | reachedTarget;
    }

    #region    [      Public nested classes and enumerations      ]

    /// <summary>
    /// Count gives the 3 coordinates of every point and is used as the dimension in
    /// TraceSampledPath.
    /// </summary>
    public enum Axes : int
    {
        Count = 3,
    }

    #endregion

}
