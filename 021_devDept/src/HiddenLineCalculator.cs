using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.HiddenLinesView;
using devDept.Geometry;

/// <summary>
/// Static entry points take ICurve regions and curves and return clipped chains or curves; the
/// nested types hold the per-vertex and per-chain state that the clipping steps pass to each other
/// through shared flags.
/// </summary>
internal sealed class HiddenLineCalculator
{
    /// <summary>
    /// One vertex on the integer grid, with its source curves, its 3D point and the flags that
    /// clipping sets. Equality compares only ScreenX and ScreenY, so List.Contains matches any
    /// vertex on the same pixel, while the == checks elsewhere compare references because the
    /// operator is not overloaded.
    /// </summary>
    internal sealed class HiddenLineVertex : System.ICloneable, System.IEquatable<HiddenLineVertex>
    {
        /// <summary>
        /// Only FindNextNonHidden reads this: a sentinel stops its scan even when IsOccluded is
        /// set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSentinel;
        /// <summary>
        /// SavedX, SavedY and the SavedPrev pair hold the pixel and OriginalX/OriginalY captured by
        /// ProjectToView; RestoreFromView writes them back.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SavedX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SavedY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SavedPrevX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SavedPrevY;
        /// <summary>
        /// Integer grid coordinates; every crossing search, nudge and inside test works on these
        /// rather than on WorldPoint.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ScreenX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ScreenY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSplitVertex;
        /// <summary>
        /// Source curve of the edge that ends at this vertex. At a junction between two source
        /// curves, or at a crossing, PreviousCurve holds the curve of the edge that leaves the
        /// vertex, which is why GetCurve prefers PreviousCurve.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ICurve CurrentCurve;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ICurve PreviousCurve;
        /// <summary>
        /// Pixel before the first nudge, meaningful only while IsDisplaced is true. SameLocation
        /// and ToViewPoint read these so nudges change neither identity tests nor output positions.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int OriginalX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int OriginalY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsDisplaced;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFlagged;
        /// <summary>
        /// On a crossing node, the twin node inserted into the other chain at the same pixel;
        /// traces jump through it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LinkedListNode<HiddenLineVertex> NextNode;
        /// <summary>
        /// On a crossing node, the chain that holds the twin, that is the other chain;
        /// ClipAgainstMany uses it for orientation and inside tests.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VertexChain Owner;
        /// <summary>
        /// Marks crossing nodes, which LinkIntersection creates with this set. Edge scans skip such
        /// nodes as edge ends, and Advance stops a trace on them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOccluded;
        /// <summary>
        /// Entry/exit parity assigned by AlternateVisibility; TraceUnion and TraceDifference turn
        /// it into a walking direction, and FindNextVisibleVertex into its reverse flag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFlipped;
        /// <summary>
        /// Set by Advance as a trace passes a node, so no node is emitted twice and both traces and
        /// start searches stop on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVisited;
        /// <summary>
        /// Fraction along the edge where a crossing lies, from IntersectSegments; InsertSortedBy
        /// orders several crossings on one edge by it. Plain vertices keep 0, so they sort before
        /// any crossing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double SortKey;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double Weight;
        /// <summary>
        /// Whether the vertex lies inside the other chain, filled by UpdateInsideCache and later
        /// overwritten by AlternateVisibility.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool insideCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Point3D WorldPoint;
        /// <summary>
        /// Coordinates in ViewPlane; when null, ProjectToView and RestoreFromView derive them from
        /// WorldPoint.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Point2D ViewPoint;
        /// <summary>
        /// Whether this vertex's curve runs in chain order. GetSpan and ReplaceWithLine orient
        /// parameter spans and lines by it, and reversing a chain or appending backwards toggles
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsForward = true;

        /// <summary>
        /// Read by ProbeNeighbors as eight (dx, dy) pairs, each multiplied by a step of 1 to 4 to
        /// give candidate positions around a vertex.
        /// </summary>
        private static int[] ProbeOffsets = new int[] { 2, -4, -2, -4, -2, 4, 2, 4, 0, 4, 0, -4, 2, 0, -2, 0 };

        public HiddenLineVertex()
        {
        }

        public HiddenLineVertex(int x, int y)
        {
            ScreenX = x;
            ScreenY = y;
        }

        /// <summary>
        /// Used by BuildVertices for vertices sampled from a source curve.
        /// </summary>
        public HiddenLineVertex(int x, int y, Point3D worldPoint, Point2D viewPoint, ICurve curve) : this(x, y)
        {
            CurrentCurve = curve;
            WorldPoint = worldPoint;
            ViewPoint = viewPoint;
        }

        /// <summary>
        /// Used by CreateNode for crossing and probe nodes; all flags come straight from the
        /// caller.
        /// </summary>
        public HiddenLineVertex(int x, int y, Point3D worldPoint, bool isOccluded, bool isFlipped, bool isVisited, double sortKey) : this(x, y)
        {
            WorldPoint = worldPoint;
            IsOccluded = isOccluded;
            IsFlipped = isFlipped;
            IsVisited = isVisited;
            SortKey = sortKey;
        }

        /// <summary>
        /// Backs Clone. NextNode, Owner and the curves are copied as references, so a clone still
        /// points at the same partner node and chain; IsSentinel, IsSplitVertex, IsFlagged and
        /// Weight are left at their defaults.
        /// </summary>
        protected HiddenLineVertex(HiddenLineVertex other)
        {
            ScreenX = other.ScreenX;
            ScreenY = other.ScreenY;
            IsOccluded = other.IsOccluded;
            IsFlipped = other.IsFlipped;
            insideCache = other.GetInsideCache();
            IsVisited = other.IsVisited;
            SortKey = other.SortKey;
            OriginalX = other.OriginalX;
            OriginalY = other.OriginalY;
            IsDisplaced = other.IsDisplaced;
            CurrentCurve = other.CurrentCurve;
            PreviousCurve = other.PreviousCurve;
            NextNode = other.NextNode;
            Owner = other.Owner;
            WorldPoint = other.WorldPoint;
            ViewPoint = other.ViewPoint;
            SavedPrevX = other.SavedPrevX;
            SavedPrevY = other.SavedPrevY;
            SavedX = other.SavedX;
            SavedY = other.SavedY;
            IsForward = other.IsForward;
        }

        public bool GetInsideCache()
        {
            return insideCache;
        }

        public void SetInsideCache(bool value)
        {
            insideCache = value;
        }

        /// <summary>
        /// Records the pixel only on the first displacement, so after several nudges
        /// OriginalX/OriginalY still hold the starting pixel. Example: at (10,10), nudged to (10,9)
        /// and then to (10,12), the original stays (10,10).
        /// </summary>
        public void SaveOriginal()
        {
            if (!IsDisplaced)
            {
                OriginalX = ScreenX;
                OriginalY = ScreenY;
            }
            IsDisplaced = true;
        }

        /// <summary>
        /// Returns whether a restore happened; IsDisplaced is cleared in both cases.
        /// </summary>
        public bool RestoreOriginal()
        {
            bool wasDisplaced = IsDisplaced;
            if (IsDisplaced)
            {
                ScreenX = OriginalX;
                ScreenY = OriginalY;
            }
            IsDisplaced = false;
            return wasDisplaced;
        }

        /// <summary>
        /// Converts the pre-nudge pixel when displaced, so the nudges made for the inside tests do
        /// not show up in output coordinates.
        /// </summary>
        public Point2D ToViewPoint(bcn view)
        {
            if (IsDisplaced)
                return ToViewPoint(OriginalX, OriginalY, view);
            return ToViewPoint(ScreenX, ScreenY, view);
        }

        /// <summary>
        /// The inputs are truncated to int before view.rqq turns them into view-plane doubles.
        /// </summary>
        public static Point2D ToViewPoint(double x, double y, bcn view)
        {
            double viewX, viewY;
            view.rqq((int)x, (int)y, out viewX, out viewY);
            return new Point2D(viewX, viewY);
        }

        /// <summary>
        /// Pixel-only equality that ignores world points, flags and curves; other must not be null,
        /// since its fields are read directly.
        /// </summary>
        public bool Equals(HiddenLineVertex other)
        {
            return other.ScreenX == ScreenX && other.ScreenY == ScreenY;
        }

        public override string ToString()
        {
            return string.Format(StringResolver.Lookup(965886902), ScreenX, ScreenY);
        }

        /// <summary>
        /// Shallow copy through the protected constructor; AppendVertex relies on it so that output
        /// chains get their own vertex objects.
        /// </summary>
        public object Clone()
        {
            return new HiddenLineVertex(this);
        }

        /// <summary>
        /// Moves the vertex vertically one pixel further from its original row than it already is,
        /// then keeps or mirrors that move depending on which side of chain it lands on.
        /// </summary>
        internal void NudgeOffPixel(VertexChain chain, System.Drawing.Point origin, bool inside)
        {
            SaveOriginal();
            // Trace: at row 10 and not yet moved, offset is 0, so the row becomes 9 (a negative
            // row moves up instead, -5 to -4). A later call sees offset -1, widens it to -2 and
            // sets row 8, so each call steps one pixel further out.
            int offset = ScreenY - OriginalY;
            if (offset == 0)
            {
                if (ScreenY < 0)
                    ScreenY++;
                else
                    ScreenY--;
            }
            else
            {
                offset += Math.Sign(offset);
                ScreenY = OriginalY + offset;
            }
            bool degenerate;
            // When the tested side equals inside, the offset is mirrored across the original row,
            // e.g. row 9 from original 10 becomes 11; the mirrored position is not tested again.
            bool isInside = IsInsideChain(origin, chain, false, out degenerate);
            if (isInside & inside || !isInside && !inside)
            {
                offset = ScreenY - OriginalY;
                ScreenY = OriginalY - offset;
            }
        }

        /// <summary>
        /// Copies only the displacement record, so a new crossing node matches in SameLocation the
        /// pixel that the source vertex started from.
        /// </summary>
        internal void CopyOriginal(HiddenLineVertex other)
        {
            OriginalX = other.OriginalX;
            OriginalY = other.OriginalY;
            IsDisplaced = other.IsDisplaced;
        }

        /// <summary>
        /// Only vertices with a PreviousCurve (junctions and crossings) change; swapping makes the
        /// incoming and outgoing curves fit when the chain is walked the other way.
        /// </summary>
        internal void SwapCurves()
        {
            if (PreviousCurve != null)
            {
                ICurve current = CurrentCurve;
                CurrentCurve = PreviousCurve;
                PreviousCurve = current;
            }
        }

        /// <summary>
        /// Clears the clipping flags and partner links but keeps pixels, displacement, curves and
        /// the inside cache, so input chains can be clipped again.
        /// </summary>
        internal void ResetState()
        {
            IsOccluded = false;
            IsFlipped = false;
            IsVisited = false;
            NextNode = null;
            Owner = null;
            SortKey = 0d;
        }

        /// <summary>
        /// Even-odd test: counts how often the horizontal segment from a probe point at origin.X on
        /// this row to this vertex crosses chain edges. A vertex on a horizontal or vertical edge
        /// counts as outside, and degenerate reports a chain whose vertices all lie on the row.
        /// </summary>
        internal bool IsInsideChain(System.Drawing.Point origin, VertexChain chain, bool closeChain, out bool degenerate)
        {
            LinkedListNode<HiddenLineVertex> next, current;
            HiddenLineVertex start, end;
            int crossings = 0;
            degenerate = false;
            List<HiddenLineVertex> onRow;
            LinkedListNode<HiddenLineVertex> before, probe;
            List<HiddenLineVertex> counted;
            LinkedListNode<HiddenLineVertex> firstAfter;
            HiddenLineVertex chainFirst, chainLast;
            HiddenLineVertex hit = new HiddenLineVertex();
            double firstRatio = 0d;
            double secondRatio = 0d;
            // origin is a struct copy, so moving it five pixels left of the vertex keeps the probe
            // on the left without changing the caller's point.
            if (ScreenX < origin.X)
                origin.X = ScreenX - 5;
            probe = VertexChain.CreateNode(origin.X, ScreenY, null, false, false, false, 0d);
            onRow = new List<HiddenLineVertex>();
            counted = new List<HiddenLineVertex>();
            // The loop stops before the last node, so the edge from last back to first is counted
            // only when closeChain is set or the chain repeats its first vertex at the end.
            for (current = chain.GetVertices().First; current.Next != null; current = current.Next)
            {
                // Crossing nodes never start an edge, and below the end also skips forward over
                // them, so each edge spans two plain vertices.
                if (current.Value.IsOccluded)
                    continue;
                next = current.Next;
                bool onHorizontal = current.Value.ScreenY == ScreenY && next.Value.ScreenY == ScreenY &&
                    (current.Value.ScreenX <= ScreenX && next.Value.ScreenX >= ScreenX || next.Value.ScreenX <= ScreenX && current.Value.ScreenX >= ScreenX);
                bool onVertical = current.Value.ScreenX == ScreenX && next.Value.ScreenX == ScreenX &&
                    (current.Value.ScreenY <= ScreenY && next.Value.ScreenY >= ScreenY || next.Value.ScreenY <= ScreenY && current.Value.ScreenY >= ScreenY);
                // A vertex on an axis-parallel edge is treated as outside. This check uses the
                // immediate neighbour, before crossings are skipped.
                if (onHorizontal || onVertical)
                    return false;
                while (next != null && next.Value.IsOccluded)
                    next = next.Next;
                start = current.Value;
                end = next.Value;
                // An edge with an endpoint on the ray row at or left of the vertex would be met
                // exactly at that endpoint, which IntersectSegments could count on both adjacent
                // edges, so such edges go through the run-based rule below.
                if (start.ScreenX <= ScreenX && start.ScreenY == ScreenY || end.ScreenX <= ScreenX && end.ScreenY == ScreenY)
                {
                    if (start.ScreenY == ScreenY)
                    {
                        // onRow remembers row pixels already handled, by pixel equality, so a
                        // vertex shared by two consecutive edges is processed once.
                        if (onRow.Contains(start))
                        {
                            if (end.ScreenY != ScreenY || onRow.Contains(end))
                                continue;
                            onRow.Add(end);
                            continue;
                        }
                        onRow.Add(start);
                    }
                    if (end.ScreenY == ScreenY)
                    {
                        if (onRow.Contains(end))
                        {
                            if (start.ScreenY != ScreenY || onRow.Contains(start))
                                continue;
                            onRow.Add(start);
                            continue;
                        }
                        onRow.Add(end);
                    }
                    // Walks back over the run of vertices on the row to the last vertex off it; if
                    // the walk comes all the way round, every vertex is on the row and the result
                    // is degenerate.
                    before = current;
                    while (before.Value.ScreenY == ScreenY)
                    {
                        before = Utility.CircularPrevious(before);
                        if (before == current)
                        {
                            degenerate = true;
                            return false;
                        }
                    }
                    // counted keys each run by the vertex before it, so one run is counted once
                    // even when several of its edges reach this point.
                    if (!counted.Contains(before.Value))
                    {
                        counted.Add(before.Value);
                        firstAfter = next;
                        while (next.Value.ScreenY == ScreenY)
                        {
                            next = Utility.CircularNext(next);
                            if (next == firstAfter)
                            {
                                degenerate = true;
                                return false;
                            }
                        }
                        // A crossing counts only when the vertices before and after the run lie on
                        // opposite sides of the row. Example on row 5: before at y 3 and after at
                        // y 7 give signs +1 and -1, one crossing; after at y 2 gives the same
                        // sign, a touch with no crossing.
                        if (Math.Sign(ScreenY - before.Value.ScreenY) != Math.Sign(ScreenY - next.Value.ScreenY))
                            crossings++;
                    }
                }
                else if (IntersectSegments(probe.Value, this, start, end, ref firstRatio, ref secondRatio, ref hit))
                {
                    // Any other edge counts when it meets the probe-to-vertex segment, endpoints
                    // included.
                    crossings++;
                }
            }
            // Adds the closing edge from the first to the last vertex for chains whose last vertex
            // does not repeat the first.
            if (closeChain)
            {
                chainFirst = chain.GetVertices().First.Value;
                chainLast = chain.GetVertices().Last.Value;
                if (IntersectSegments(probe.Value, this, chainFirst, chainLast, ref firstRatio, ref secondRatio, ref hit))
                    crossings++;
            }
            // An odd count means inside: three crossings on the way in is inside, two is outside.
            return crossings % 2 == 1;
        }

        /// <summary>
        /// Stores the inside test for AlternateVisibility, the start searches and the trace
        /// functions; the degenerate flag is dropped here.
        /// </summary>
        internal void UpdateInsideCache(System.Drawing.Point origin, VertexChain chain, bool closeChain)
        {
            bool degenerate;
            insideCache = IsInsideChain(origin, chain, closeChain, out degenerate);
        }

        /// <summary>
        /// True when chain has a vertex on this row at or left of this vertex, the case in which
        /// IsInsideChain's probe would run through that vertex.
        /// </summary>
        public bool HasLeftPointOnRow(VertexChain chain)
        {
            foreach (HiddenLineVertex vertex in chain.GetVertices())
            {
                if (vertex.ScreenX <= ScreenX && vertex.ScreenY == ScreenY)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves a vertex off segment by trying the ProbeOffsets pattern at growing steps. With
        /// checkInside, a candidate must give a non-degenerate inside test against chain and lie
        /// outside it when keepOutside is set, inside otherwise; when no candidate fits, a second
        /// pass drops the side test and takes the first candidate off the segment.
        /// </summary>
        public void ProbeNeighbors(Segment2D segment, VertexChain chain, System.Drawing.Point origin, bool checkInside, bool keepOutside)
        {
            bool found;
            int step, index, pass;
            bool inside;
            int startX = ScreenX;
            int startY = ScreenY;
            // Saves the start pixel before moving, so SameLocation and output conversion still see
            // the original.
            SaveOriginal();
            found = false;
            for (pass = 0; pass < 2; pass++)
            {
                for (step = 1; step < 5 && !found; step++)
                {
                    index = 0;
                    while (index < ProbeOffsets.Length)
                    {
                        // Example: start (100,50), step 1 and the first pair (2,-4) give (102,46);
                        // step 2 of the same pair gives (104,42).
                        int x = startX + ProbeOffsets[index++] * step;
                        int y = startY + ProbeOffsets[index++] * step;
                        ScreenX = x;
                        ScreenY = y;
                        // A candidate still within a pixel of the segment is rejected outright.
                        if (IsOnSegment(segment))
                            continue;
                        if (checkInside)
                        {
                            bool degenerate;
                            inside = IsInsideChain(origin, chain, false, out degenerate);
                            if (degenerate)
                                continue;
                            if (keepOutside)
                            {
                                if (inside)
                                    continue;
                                found = true;
                                break;
                            }
                            if (!inside)
                                continue;
                            found = true;
                            break;
                        }
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
                checkInside = false;
            }
            // Whatever the passes found, the vertex ends up marked as displaced; if nothing was
            // accepted it stays at the last candidate tried.
            IsDisplaced = true;
        }

        /// <summary>
        /// True when the pixel is within one pixel of the segment: the foot of the perpendicular
        /// must lie between the ends, and each coordinate must equal its floor or ceiling. Example:
        /// segment (0,0)-(10,5) and pixel (4,3) give the foot (4.4,2.2); X 4 is the floor and Y 3
        /// the ceiling, so it counts.
        /// </summary>
        internal bool IsOnSegment(Segment2D segment)
        {
            double t = segment.Project(new Point2D(ScreenX, ScreenY));
            if (t >= 0d && t <= 1d)
            {
                Point2D point = segment.PointAt(t);
                if (ScreenX == (int)Math.Floor(point.X) || ScreenX == (int)Math.Ceiling(point.X))
                {
                    if (ScreenY == (int)Math.Floor(point.Y) || ScreenY == (int)Math.Ceiling(point.Y))
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// An ordered list of grid vertices for one boundary or curve, with two boxes:
    /// minBound/maxBound in view coordinates and BoundsMin/BoundsMax in pixels. Clipping inserts
    /// crossing nodes into the list and sets flags on its vertices, so a chain is changed while it
    /// is clipped.
    /// </summary>
    internal sealed class VertexChain
    {
        /// <summary>
        /// Set by ClipAgainstMany when a trace visited any vertex of this curve chain; ClipCurves
        /// then tags the entity.
        /// </summary>
        public bool HasHiddenEdges;
        public bool NeedsRebuild;
        /// <summary>
        /// View-coordinate box from the PointBounds passed in, or from ComputeBoundsFromViewPoints;
        /// stays null when no bounds were given.
        /// </summary>
        private Point2D minBound;
        private Point2D maxBound;
        /// <summary>
        /// Pixel box, recomputed by SetVertices through UpdateBounds; insertions and nudges made in
        /// place do not refresh it.
        /// </summary>
        internal Point2D BoundsMin;
        internal Point2D BoundsMax;
        public ICurve SourceCurve;
        private LinkedList<HiddenLineVertex> vertices;
        /// <summary>
        /// Plane used to turn WorldPoint into ViewPoint and back.
        /// </summary>
        public Plane ViewPlane = Plane.XY;

        private VertexChain(Plane plane, PointBounds bounds)
        {
            if (bounds != null)
            {
                minBound = bounds.GetMinPoint();
                maxBound = bounds.GetMaxPoint();
            }
            ViewPlane = plane;
        }

        public VertexChain(Plane plane) : this(plane, (PointBounds)null)
        {
            SetVertices(new LinkedList<HiddenLineVertex>());
        }

        /// <summary>
        /// Builds one chain from the flattened segments of a region or curve; bounds also supplies
        /// the view-plane points that are mapped to pixels, so it must not be null.
        /// </summary>
        public VertexChain(Plane plane, IList<IList<Point3D>> worldPoints, PointBounds bounds, IList<ICurve> curves, bcn view) : this(plane, bounds)
        {
            SetVertices(BuildVertices(worldPoints, bounds.GetPolygons(), curves, view));
        }

        public VertexChain(Plane plane, IList<IList<Point3D>> worldPoints, PointBounds bounds, IList<ICurve> curves, bcn view, bool reversed) : this(plane, bounds)
        {
            if (!reversed)
            {
                SetVertices(BuildVertices(worldPoints, bounds.GetPolygons(), curves, view));
                return;
            }
            SetVertices(BuildVertices(worldPoints, bounds.GetPolygons(), curves, view));
        }

        /// <summary>
        /// Builds a chain of plain vertices, without curves or world points, from 2D points.
        /// </summary>
        public VertexChain(IList<Point2D> points, bcn view) : this(Plane.XY, new PointBounds(new IList<Point2D>[] { points }))
        {
            SetVertices(BuildVertices(points, view));
        }

        public VertexChain(IList<Point2D> points, bcn view, bool reversed) : this(Plane.XY, new PointBounds(new IList<Point2D>[] { points }))
        {
            if (reversed)
            {
                SetVertices(BuildVertices(points, view));
                return;
            }
            SetVertices(BuildVertices(points, view));
        }

        public Point2D GetMinBound()
        {
            return minBound;
        }

        public Point2D GetMaxBound()
        {
            return maxBound;
        }

        /// <summary>
        /// Recomputes every pixel from its ViewPoint through view.rqo, first saving the current
        /// pixel and original in the Saved fields so RestoreFromView can undo it.
        /// </summary>
        public void ProjectToView(bcn view)
        {
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                vertex.SavedX = vertex.ScreenX;
                vertex.SavedY = vertex.ScreenY;
                vertex.SavedPrevX = vertex.OriginalX;
                vertex.SavedPrevY = vertex.OriginalY;
                if (vertex.ViewPoint == null)
                {
                    Point2D projected = ViewPlane.Project(vertex.WorldPoint);
                    vertex.ViewPoint = projected;
                }
                view.rqo(vertex.ViewPoint.X, vertex.ViewPoint.Y, out vertex.ScreenX, out vertex.ScreenY);
            }
        }

        /// <summary>
        /// Puts back the pixels saved by ProjectToView. Vertices still lacking a ViewPoint are
        /// projected instead; after ProjectToView every vertex has one, so that pairing restores
        /// all pixels.
        /// </summary>
        public void RestoreFromView(bcn view)
        {
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                if (vertex.ViewPoint == null)
                {
                    Point2D projected = ViewPlane.Project(vertex.WorldPoint);
                    vertex.ViewPoint = projected;
                    view.rqo(projected.X, projected.Y, out vertex.ScreenX, out vertex.ScreenY);
                }
                else
                {
                    vertex.OriginalX = vertex.SavedPrevX;
                    vertex.OriginalY = vertex.SavedPrevY;
                    vertex.ScreenX = vertex.SavedX;
                    vertex.ScreenY = vertex.SavedY;
                }
            }
        }

        /// <summary>
        /// Adds a clone so output chains do not share vertex objects with the inputs. Walking
        /// backwards flips IsForward and, for non-crossing vertices, swaps the curves so the copy's
        /// curve fields describe the output direction; crossing nodes keep theirs.
        /// </summary>
        public void AppendVertex(HiddenLineVertex vertex, bool forward)
        {
            HiddenLineVertex copy = (HiddenLineVertex)vertex.Clone();
            copy.IsForward = forward ? copy.IsForward : !copy.IsForward;
            if (!copy.IsOccluded && !forward)
                copy.SwapCurves();
            GetVertices().AddLast(copy);
        }

        /// <summary>
        /// Builds one grid covering the union of all bounds, so every chain in one clipping run
        /// shares pixel space.
        /// </summary>
        public static bcn CreateClipView(int resolution, IList<PointBounds> boundsList, out Point2D min, out Point2D max)
        {
            ComputeBounds(boundsList, out min, out max);
            return new bcn(524288 * resolution, min, max);
        }

        /// <summary>
        /// min and max start at the extreme values so the first corner sets both; only the min and
        /// max corners of each PointBounds are fed in.
        /// </summary>
        public static void ComputeBounds(IList<PointBounds> boundsList, out Point2D min, out Point2D max)
        {
            min = Point2D.MaxValue;
            max = Point2D.MinValue;
            List<Point2D> corners = new List<Point2D>();
            foreach (PointBounds bounds in boundsList)
            {
                corners.Add(bounds.GetMinPoint());
                corners.Add(bounds.GetMaxPoint());
            }
            Utility.UpdateMinMax<Point2D>((Transformation)null, corners, corners.Count, min, max);
        }

        public LinkedList<HiddenLineVertex> GetVertices()
        {
            return vertices;
        }

        /// <summary>
        /// Every replacement of the list goes through here, so the pixel bounds match the new
        /// vertices.
        /// </summary>
        public void SetVertices(LinkedList<HiddenLineVertex> list)
        {
            vertices = list;
            UpdateBounds();
        }

        /// <summary>
        /// Flattens several curve segments into one list. The first point of each later segment is
        /// skipped as it repeats the previous segment's last point; that shared vertex keeps the
        /// earlier curve in CurrentCurve and gets the next one in PreviousCurve. Example: segments
        /// [A,B,C] and [C,D] give A,B,C,D, with C carrying curves[0] and curves[1]. viewPoints and
        /// worldPoints must have the same shape and at least one point.
        /// </summary>
        private static LinkedList<HiddenLineVertex> BuildVertices(IList<IList<Point3D>> worldPoints, IList<IList<Point2D>> viewPoints, IList<ICurve> curves, bcn view)
        {
            int i;
            LinkedList<HiddenLineVertex> list = new LinkedList<HiddenLineVertex>();
            int j;
            int[] screen = new int[2];
            HiddenLineVertex first, last;
            int count = viewPoints.Count;
            for (i = 0; i < count; i++)
            {
                int pointCount = viewPoints[i].Count;
                for (j = 0; j < pointCount; j++)
                {
                    if (j == 0 && i > 0)
                    {
                        list.Last.Value.PreviousCurve = curves[i];
                    }
                    else
                    {
                        // view.rqo writes the pixel into screen; the view point and the 3D point
                        // are kept alongside it.
                        view.rqo(viewPoints[i][j].X, viewPoints[i][j].Y, screen);
                        Point3D worldPoint = worldPoints[i][j];
                        list.AddLast(new HiddenLineVertex(screen[0], screen[1], worldPoint, viewPoints[i][j], curves[i]));
                    }
                }
            }
            first = list.First.Value;
            last = list.Last.Value;
            // A closed boundary ends on its first pixel; both ends then become junctions, with the
            // head receiving the last curve as incoming and curves[0] as outgoing, and the closing
            // vertex leading on to curves[0].
            if (first.ScreenX == last.ScreenX && first.ScreenY == last.ScreenY)
            {
                list.Last.Value.PreviousCurve = curves[0];
                list.First.Value.PreviousCurve = curves[0];
                list.First.Value.CurrentCurve = curves[curves.Count - 1];
            }
            return list;
        }

        /// <summary>
        /// Vertices built here carry no curves, and InsertIntersection only links crossings when
        /// both edges have a CurrentCurve.
        /// </summary>
        private static LinkedList<HiddenLineVertex> BuildVertices(IList<Point2D> points, bcn view)
        {
            LinkedList<HiddenLineVertex> list = new LinkedList<HiddenLineVertex>();
            int[] screen = new int[2];
            for (int i = 0; i < points.Count; i++)
            {
                view.rqo(points[i].X, points[i].Y, screen);
                list.AddLast(new HiddenLineVertex(screen[0], screen[1]));
            }
            return list;
        }

        /// <summary>
        /// True when any vertex is a crossing node or lies inside the other chain.
        /// </summary>
        public bool ContainsHiddenVertex()
        {
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                if (vertex.IsOccluded || vertex.GetInsideCache())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when no vertex is a crossing node and every vertex lies inside the other
        /// chain; an empty chain also gives true.
        /// </summary>
        public bool AllVerticesVisible()
        {
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                if (vertex.IsOccluded || !vertex.GetInsideCache())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the pixels of the two ends, not their world points.
        /// </summary>
        public bool IsClosed()
        {
            HiddenLineVertex first = GetVertices().First.Value;
            HiddenLineVertex last = GetVertices().Last.Value;
            return first.ScreenX == last.ScreenX && first.ScreenY == last.ScreenY;
        }

        /// <summary>
        /// While the head is a crossing node, moves the tail node to the front, stopping once a
        /// plain vertex leads or the head is the original one again. Example: [X1,a,b,X2] becomes
        /// [X2,X1,a,b] and then [b,X2,X1,a]. AlternateVisibility then seeds its parity from a plain
        /// head.
        /// </summary>
        public void RotateHiddenToFront()
        {
            if (GetVertices().First.Value.IsOccluded)
            {
                HiddenLineVertex start = GetVertices().First.Value;
                do
                {
                    LinkedListNode<HiddenLineVertex> last = GetVertices().Last;
                    GetVertices().Remove(last);
                    GetVertices().AddFirst(last);
                } while (GetVertices().First.Value.IsOccluded && GetVertices().First.Value != start);
            }
        }

        /// <summary>
        /// Walks once round the chain from the head, giving crossings alternating IsFlipped values
        /// and resetting the inside cache of plain vertices to match, so the flags agree with
        /// crossing parity even where the probe tests disagreed. Example: a head outside sets
        /// entering; the next crossing gets IsFlipped true, vertices after it become inside, and
        /// the crossing after that gets false.
        /// </summary>
        public void AlternateVisibility()
        {
            LinkedListNode<HiddenLineVertex> first = GetVertices().First;
            bool entering;
            if (first.Value.IsOccluded)
                entering = true;
            else
                entering = !first.Value.GetInsideCache();
            // The loop ends only when CircularNext wraps back to the head.
            for (LinkedListNode<HiddenLineVertex> node = Utility.CircularNext(first); node != first; node = Utility.CircularNext(node))
            {
                if (node.Value.IsOccluded)
                {
                    node.Value.IsFlipped = entering;
                    entering = !entering;
                }
                else
                {
                    node.Value.SetInsideCache(!entering);
                }
            }
        }

        /// <summary>
        /// Fills the inside cache of every plain vertex with an even-odd test against other;
        /// crossing nodes are skipped.
        /// </summary>
        public void ProbeVisibilityAgainst(VertexChain other, System.Drawing.Point origin)
        {
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                if (!node.Value.IsOccluded)
                    node.Value.UpdateInsideCache(origin, other, false);
            }
        }

        /// <summary>
        /// Nudges every vertex that shares a row with a vertex of other at or left of it,
        /// restarting from the head after each move because a move can create new row coincidences.
        /// When the moved vertex is an end, the other end follows to the same row so a closed chain
        /// stays closed.
        /// </summary>
        internal void CutAgainstChain(VertexChain other, System.Drawing.Point origin, bool inside)
        {
            LinkedListNode<HiddenLineVertex> node = GetVertices().First;
            while (node != null)
            {
                HiddenLineVertex vertex = node.Value;
                if (vertex.HasLeftPointOnRow(other))
                {
                    vertex.NudgeOffPixel(other, origin, inside);
                    if (vertex == GetVertices().First.Value)
                    {
                        GetVertices().Last.Value.SaveOriginal();
                        GetVertices().Last.Value.ScreenY = vertex.ScreenY;
                    }
                    else if (vertex == GetVertices().Last.Value)
                    {
                        GetVertices().First.Value.SaveOriginal();
                        GetVertices().First.Value.ScreenY = vertex.ScreenY;
                    }
                    node = GetVertices().First;
                }
                else
                {
                    node = node.Next;
                }
            }
        }

        /// <summary>
        /// Inserts node before the first node in [start, end) whose SortKey exceeds it, or before
        /// end. Example: edge a0..a1 already holding a crossing at 0.3; a new one at 0.6 passes a0
        /// (key 0) and the 0.3 crossing and goes before a1.
        /// </summary>
        public void InsertSortedBy(LinkedListNode<HiddenLineVertex> node, LinkedListNode<HiddenLineVertex> start, LinkedListNode<HiddenLineVertex> end)
        {
            LinkedListNode<HiddenLineVertex> current = start;
            while (current != end && current.Value.SortKey <= node.Value.SortKey)
                current = current.Next;
            GetVertices().AddBefore(current, node);
        }

        /// <summary>
        /// Maps a 3D point through ViewPlane and view.rqo to an unlinked node that can be used for
        /// inside tests.
        /// </summary>
        public LinkedListNode<HiddenLineVertex> CreateProbeNode(bcn view, Point3D point)
        {
            Point2D projected = ViewPlane.Project(point);
            int x, y;
            view.rqo(projected.X, projected.Y, out x, out y);
            return new LinkedListNode<HiddenLineVertex>(new HiddenLineVertex(x, y, point, false, false, false, 0d));
        }

        public static LinkedListNode<HiddenLineVertex> CreateNode(int x, int y, Point3D point, bool isOccluded, bool isFlipped, bool isVisited, double sortKey)
        {
            return new LinkedListNode<HiddenLineVertex>(new HiddenLineVertex(x, y, point, isOccluded, isFlipped, isVisited, sortKey));
        }

        /// <summary>
        /// Scans forward, not circularly, over crossing nodes and returns null when the list ends
        /// first.
        /// </summary>
        public static LinkedListNode<HiddenLineVertex> FindNextNonHidden(LinkedListNode<HiddenLineVertex> start)
        {
            LinkedListNode<HiddenLineVertex> node = start;
            while (node != null && (node.Value.IsOccluded && !node.Value.IsSentinel))
                node = node.Next;
            return node;
        }

        /// <summary>
        /// Finds where a trace starts, searching circularly from start and stopping after one lap.
        /// Union skips inside and visited vertices (and crossings on the first search),
        /// Intersection skips inside and visited ones, and Difference skips all but unvisited
        /// crossings and sets reverse when that crossing's IsFlipped is false. After a lap with no
        /// match, the node returned holds start's vertex.
        /// </summary>
        public static LinkedListNode<HiddenLineVertex> FindNextVisibleVertex(LinkedListNode<HiddenLineVertex> start, ClipMode mode, bool skipOccluded, out bool reverse)
        {
            LinkedListNode<HiddenLineVertex> node = start;
            reverse = false;
            switch (mode)
            {
                case ClipMode.Union:
                    if (skipOccluded)
                    {
                        while (node != null && (node.Value.GetInsideCache() || node.Value.IsOccluded || node.Value.IsVisited))
                        {
                            node = Utility.CircularNext(node);
                            // == compares references, so the lap ends on the very vertex the
                            // search began with.
                            if (node.Value == start.Value)
                                break;
                        }
                    }
                    else
                    {
                        while (node != null && (node.Value.GetInsideCache() || node.Value.IsVisited))
                        {
                            node = Utility.CircularNext(node);
                            if (node.Value == start.Value)
                                break;
                        }
                    }
                    break;
                case ClipMode.Difference:
                    while (node != null && (!node.Value.IsOccluded || node.Value.IsVisited))
                    {
                        node = Utility.CircularNext(node);
                        if (node.Value == start.Value)
                            break;
                    }
                    reverse = !node.Value.IsFlipped;
                    break;
                case ClipMode.Intersection:
                    while (node != null && (node.Value.GetInsideCache() || node.Value.IsVisited))
                    {
                        node = Utility.CircularNext(node);
                        if (node.Value == start.Value)
                            break;
                    }
                    break;
            }
            return node;
        }

        /// <summary>
        /// Uses the pre-nudge pixels of displaced vertices.
        /// </summary>
        internal IList<Point2D> ToViewPointArray(bcn view)
        {
            Point2D[] points = new Point2D[GetVertices().Count];
            int index = 0;
            foreach (HiddenLineVertex vertex in GetVertices())
                points[index++] = vertex.ToViewPoint(view);
            return points;
        }

        /// <summary>
        /// Rebuilds the list in reverse with new nodes around the same vertex objects; each vertex
        /// swaps its curves and flips IsForward so the curve conventions still hold in the new
        /// order.
        /// </summary>
        internal void ReverseChain()
        {
            LinkedList<HiddenLineVertex> reversed = new LinkedList<HiddenLineVertex>();
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().Last; node != null; node = node.Previous)
            {
                reversed.AddLast(new LinkedListNode<HiddenLineVertex>(node.Value));
                node.Value.SwapCurves();
                node.Value.IsForward = !node.Value.IsForward;
            }
            SetVertices(reversed);
        }

        /// <summary>
        /// First checks whether the vertex lies within tolerance of any non-degenerate edge and
        /// returns (pointStatusType)2 if so; otherwise counts crossings of a ray towards +X and
        /// returns (pointStatusType)1 for an odd count and the default value for an even one. Only
        /// consecutive pairs are edges, so the closing edge counts only when the chain repeats its
        /// first vertex.
        /// </summary>
        internal pointStatusType GetPointStatus(HiddenLineVertex vertex, double tolerance)
        {
            LinkedListNode<HiddenLineVertex> node = GetVertices().First;
            LinkedListNode<HiddenLineVertex> next;
            while (node != null)
            {
                next = node.Next;
                if (next == null)
                    break;
                if (node.Value.ScreenX != next.Value.ScreenX || node.Value.ScreenY != next.Value.ScreenY)
                {
                    if (Utility.IsPointOnSegment(new Point2D(vertex.ScreenX, vertex.ScreenY), new Point2D(node.Value.ScreenX, node.Value.ScreenY), new Point2D(next.Value.ScreenX, next.Value.ScreenY), tolerance))
                        return (pointStatusType)2;
                }
                node = next;
            }
            int crossings = 0;
            for (node = GetVertices().First; node != null; node = next)
            {
                next = node.Next;
                if (next == null)
                    break;
                CountCrossing(vertex, node, next, ref crossings);
            }
            if ((crossings & 1) != 0)
                return (pointStatusType)1;
            return default(pointStatusType);
        }

        /// <summary>
        /// Half-open row rule: an edge counts when start.Y &lt;= y &lt; end.Y or the reverse, so a
        /// vertex on a shared endpoint counts for only one of its two edges, and horizontal edges
        /// never pass, which keeps the divisor below non-zero.
        /// </summary>
        private static void CountCrossing(HiddenLineVertex vertex, LinkedListNode<HiddenLineVertex> start, LinkedListNode<HiddenLineVertex> end, ref int crossings)
        {
            if (start.Value.ScreenY <= vertex.ScreenY && vertex.ScreenY < end.Value.ScreenY || end.Value.ScreenY <= vertex.ScreenY && vertex.ScreenY < start.Value.ScreenY)
            {
                // X of the edge on the point's row; the crossing counts when it lies right of the
                // point. Example: edge (0,0)-(10,10) and point (3,5): the edge is at x 5 on that
                // row and 3 < 5, one crossing.
                if (vertex.ScreenX < (double)(end.Value.ScreenX - start.Value.ScreenX) * (vertex.ScreenY - start.Value.ScreenY) / (end.Value.ScreenY - start.Value.ScreenY) + start.Value.ScreenX)
                    crossings = crossings + 1;
            }
        }

        /// <summary>
        /// Decides whether two chains touch: a quick pixel box rejection, then full containment
        /// either way, then any shared endpoint or edge intersection.
        /// </summary>
        internal bool ChainsOverlap(VertexChain other)
        {
            Segment2D segment;
            LinkedListNode<HiddenLineVertex> node, next;
            LinkedListNode<HiddenLineVertex> otherNode = other.GetVertices().First;
            if (!Utility.DoOverlapOrTouch2D(BoundsMin, BoundsMax, other.BoundsMin, other.BoundsMax))
                return false;
            bool allInside = true;
            LinkedListNode<HiddenLineVertex> otherNext;
            Segment2D edge;
            foreach (HiddenLineVertex vertex in other.GetVertices())
            {
                if (!IsPointInside(vertex))
                {
                    allInside = false;
                    break;
                }
            }
            // IsPointInside requires a vertex to be strictly within this chain's box and to pass
            // the even-odd test, so boundary vertices break containment.
            if (allInside)
                return true;
            allInside = true;
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                if (!other.IsPointInside(vertex))
                {
                    allInside = false;
                    break;
                }
            }
            if (allInside)
                return true;
            while (otherNode != null)
            {
                otherNext = otherNode.Next;
                if (otherNext == null)
                    break;
                segment = new Segment2D(new Point2D(otherNode.Value.ScreenX, otherNode.Value.ScreenY), new Point2D(otherNext.Value.ScreenX, otherNext.Value.ScreenY));
                for (node = GetVertices().First; node != null; node = next)
                {
                    next = node.Next;
                    if (next == null)
                        break;
                    // Endpoints are compared exactly in pixels; a shared vertex counts as overlap
                    // without an intersection test.
                    if (node.Value.ScreenX == segment.P0.X && node.Value.ScreenY == segment.P0.Y || (node.Value.ScreenX == segment.P1.X && node.Value.ScreenY == segment.P1.Y || (next.Value.ScreenX == segment.P0.X && next.Value.ScreenY == segment.P0.Y || next.Value.ScreenX == segment.P1.X && next.Value.ScreenY == segment.P1.Y)))
                        return true;
                    edge = new Segment2D(new Point2D(node.Value.ScreenX, node.Value.ScreenY), new Point2D(next.Value.ScreenX, next.Value.ScreenY));
                    Point2D firstHit, secondHit;
                    // Any intersection type other than the default counts; the tolerance passed is
                    // the shorter of the two edge lengths.
                    if (Segment2D.Intersection(segment, edge, out firstHit, out secondHit, Math.Min(segment.Length, edge.Length)) != default(segmentIntersectionType))
                        return true;
                }
                otherNode = otherNext;
            }
            return false;
        }

        /// <summary>
        /// True only when every vertex of other gets (pointStatusType)1 from GetPointStatus; a
        /// vertex on an edge fails.
        /// </summary>
        internal bool AllPointsInside(VertexChain other, double tolerance)
        {
            foreach (HiddenLineVertex vertex in other.GetVertices())
            {
                if (GetPointStatus(vertex, tolerance) != (pointStatusType)1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Snapshot of the vertex objects rather than the nodes, which ClipChains uses to rebuild
        /// lists without the inserted crossings.
        /// </summary>
        internal HiddenLineVertex[] ToArray()
        {
            HiddenLineVertex[] array = new HiddenLineVertex[GetVertices().Count];
            GetVertices().CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Shifts curve assignments one vertex toward the head: each vertex takes the curves of its
        /// successor, with the two fields exchanged at a junction, and the last vertex takes the
        /// first's saved pair, so the labels wrap round.
        /// </summary>
        internal void ShiftCurvesForward()
        {
            ICurve firstCurrent = GetVertices().First.Value.CurrentCurve;
            ICurve firstPrevious = GetVertices().First.Value.PreviousCurve;
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                LinkedListNode<HiddenLineVertex> next = node.Next;
                if (next != null)
                {
                    if (next.Value.PreviousCurve != null)
                    {
                        node.Value.CurrentCurve = next.Value.PreviousCurve;
                        node.Value.PreviousCurve = next.Value.CurrentCurve;
                    }
                    else
                    {
                        node.Value.CurrentCurve = next.Value.CurrentCurve;
                    }
                }
            }
            if (firstPrevious != null)
            {
                GetVertices().Last.Value.CurrentCurve = firstPrevious;
                GetVertices().Last.Value.PreviousCurve = firstCurrent;
                return;
            }
            GetVertices().Last.Value.CurrentCurve = firstCurrent;
        }

        [Conditional("DEBUG")]
        public void DumpVertices()
        {
            foreach (HiddenLineVertex vertex in GetVertices())
            {
            }
        }

        /// <summary>
        /// Orientation of the pixel polygon as Utility.IsOrientedClockwise reports it.
        /// </summary>
        internal bool IsClockwise()
        {
            Point2D[] points = new Point2D[GetVertices().Count];
            int index = 0;
            foreach (HiddenLineVertex vertex in GetVertices())
                points[index++] = new Point2D(vertex.ScreenX, vertex.ScreenY);
            return Utility.IsOrientedClockwise<Point2D>(points);
        }

        /// <summary>
        /// Both inputs of ClipChains pass through here, so their vertices run in the same direction
        /// before clipping.
        /// </summary>
        internal void EnsureCounterClockwise()
        {
            Point2D[] points = new Point2D[GetVertices().Count];
            int index = 0;
            foreach (HiddenLineVertex vertex in GetVertices())
                points[index++] = new Point2D(vertex.ScreenX, vertex.ScreenY);
            if (Utility.IsOrientedClockwise<Point2D>(points))
                ReverseChain();
        }

        /// <summary>
        /// Merges consecutive vertices on one pixel when exactly one is a crossing node: the plain
        /// one is removed, and when it was the follower its PreviousCurve moves to the crossing
        /// node so a junction curve survives. Two plain or two crossing vertices on one pixel are
        /// both kept.
        /// </summary>
        internal void RemoveDuplicateVertices(ClipMode mode)
        {
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                LinkedListNode<HiddenLineVertex> next = node.Next;
                while (next != null && node.Value.ScreenX == next.Value.ScreenX && node.Value.ScreenY == next.Value.ScreenY)
                {
                    if (node.Value.IsOccluded && !next.Value.IsOccluded)
                    {
                        GetVertices().Remove(next);
                        node.Value.PreviousCurve = next.Value.PreviousCurve;
                    }
                    else if (!node.Value.IsOccluded && next.Value.IsOccluded)
                    {
                        GetVertices().Remove(node);
                        node = next;
                    }
                    next = next.Next;
                }
            }
        }

        /// <summary>
        /// Exact coordinate match with no tolerance; SplitSelfTouching relies on repeated vertices
        /// carrying identical world points.
        /// </summary>
        internal bool FindVertexByPoint3D(Point3D point, out LinkedListNode<HiddenLineVertex> found)
        {
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                Point3D worldPoint = node.Value.WorldPoint;
                if (worldPoint.X == point.X && worldPoint.Y == point.Y && worldPoint.Z == point.Z)
                {
                    found = node;
                    return true;
                }
            }
            found = null;
            return false;
        }

        /// <summary>
        /// Pixel match on ScreenX and ScreenY only.
        /// </summary>
        internal bool FindVertexByScreen(HiddenLineVertex vertex, out LinkedListNode<HiddenLineVertex> found)
        {
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                if (node.Value.ScreenX == vertex.ScreenX && node.Value.ScreenY == vertex.ScreenY)
                {
                    found = node;
                    return true;
                }
            }
            found = null;
            return false;
        }

        /// <summary>
        /// Instance form of the static merge below, run on this chain's own list.
        /// </summary>
        public void RemoveNearDuplicates(double tolerance)
        {
            RemoveNearDuplicates(GetVertices(), tolerance);
        }

        /// <summary>
        /// Two neighbours merge when they share an original pixel, or their world points lie within
        /// ArePointsClose (tolerance / 1000). A node carrying a PreviousCurve is a curve junction
        /// and is never removed.
        /// </summary>
        internal static void RemoveNearDuplicates(LinkedList<HiddenLineVertex> list, double tolerance)
        {
            LinkedListNode<HiddenLineVertex> node = list.First;
            while (node != null)
            {
                LinkedListNode<HiddenLineVertex> next = node.Next;
                if (next == null)
                    break;
                HiddenLineVertex current = node.Value;
                HiddenLineVertex following = next.Value;
                if (SameLocation(current, following) || ArePointsClose(current.WorldPoint, following.WorldPoint, tolerance))
                {
                    // Removes current when it is plain or both are crossings, keeping the
                    // follower; when a crossing is followed by a plain vertex, the plain one goes
                    // instead and passes its IsForward on. Example: plain A then plain B on one
                    // pixel drops A and goes on comparing B with its next.
                    if (!current.IsOccluded || following.IsOccluded)
                    {
                        if (node.Value.PreviousCurve == null)
                        {
                            list.Remove(node);
                            node = next;
                            continue;
                        }
                    }
                    else if (next.Value.PreviousCurve == null)
                    {
                        node.Value.IsForward = next.Value.IsForward;
                        list.Remove(next);
                        // node stays put, so it is compared next with the vertex that followed the
                        // removed one.
                        continue;
                    }
                }
                // Reached when the pair is apart or the vertex to be removed is a junction; the
                // pair then stays.
                node = node.Next;
            }
        }

        /// <summary>
        /// Moves every vertex lying within a pixel of one of other's edges off that edge through
        /// ProbeNeighbors, so later crossing searches and inside tests do not meet vertices on the
        /// other boundary. The inner loop carries on from the moved position, so later edges are
        /// tested against the new pixel.
        /// </summary>
        internal void SubdivideAgainst(VertexChain other, System.Drawing.Point origin, bool checkInside, bool keepOutside)
        {
            for (LinkedListNode<HiddenLineVertex> node = GetVertices().First; node != null; node = node.Next)
            {
                for (LinkedListNode<HiddenLineVertex> otherNode = other.GetVertices().First; otherNode != null; otherNode = otherNode.Next)
                {
                    LinkedListNode<HiddenLineVertex> otherNext = otherNode.Next;
                    if (otherNext != null)
                    {
                        Segment2D segment = new Segment2D(otherNode.Value.ScreenX, otherNode.Value.ScreenY, otherNext.Value.ScreenX, otherNext.Value.ScreenY);
                        if (node.Value.IsOnSegment(segment))
                            node.Value.ProbeNeighbors(segment, other, origin, checkInside, keepOutside);
                    }
                }
            }
        }

        /// <summary>
        /// An empty or missing list leaves the previous bounds. BoundsMax is a clone so that
        /// widening one corner object does not move the other.
        /// </summary>
        internal void UpdateBounds()
        {
            if (GetVertices() != null && GetVertices().Count > 0)
            {
                BoundsMin = new Point2D(GetVertices().First.Value.ScreenX, GetVertices().First.Value.ScreenY);
                BoundsMax = (Point2D)BoundsMin.Clone();
                foreach (HiddenLineVertex vertex in GetVertices())
                    Utility.UpdateMinMaxQuick(vertex.ScreenX, vertex.ScreenY, BoundsMin, BoundsMax);
            }
        }

        /// <summary>
        /// Vertices without a ViewPoint are left out.
        /// </summary>
        internal void ComputeBoundsFromViewPoints()
        {
            List<Point2D> points = new List<Point2D>();
            foreach (HiddenLineVertex vertex in GetVertices())
            {
                if (vertex.ViewPoint != null)
                    points.Add(vertex.ViewPoint);
            }
            minBound = Point2D.MaxValue;
            maxBound = Point2D.MinValue;
            Utility.UpdateMinMax<Point2D>((Transformation)null, points, points.Count, minBound, maxBound);
        }

        /// <summary>
        /// Strict comparisons: a vertex on the box edge counts as outside, which lets IsPointInside
        /// reject such vertices before the crossing count.
        /// </summary>
        public bool IsInsideBounds(HiddenLineVertex vertex)
        {
            if (vertex.ScreenX > BoundsMin.X && vertex.ScreenX < BoundsMax.X && vertex.ScreenY > BoundsMin.Y && vertex.ScreenY < BoundsMax.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Even-odd test by the same half-open rule as CountCrossing, on consecutive pairs only, so
        /// the closing edge counts only if the chain repeats its first vertex at the end. The chain
        /// must hold at least one vertex.
        /// </summary>
        internal bool IsPointInside(HiddenLineVertex vertex)
        {
            if (!IsInsideBounds(vertex))
                return false;
            LinkedListNode<HiddenLineVertex> node;
            HiddenLineVertex start, end;
            int crossings = 0;
            node = GetVertices().First;
            LinkedListNode<HiddenLineVertex> next = node.Next;
            while (next != null)
            {
                start = node.Value;
                end = next.Value;
                if (start.ScreenY <= vertex.ScreenY && vertex.ScreenY < end.ScreenY || end.ScreenY <= vertex.ScreenY && vertex.ScreenY < start.ScreenY)
                {
                    if (vertex.ScreenX < (double)(end.ScreenX - start.ScreenX) * (vertex.ScreenY - start.ScreenY) / (end.ScreenY - start.ScreenY) + start.ScreenX)
                        crossings++;
                }
                node = node.Next;
                if (node == null)
                    break;
                next = node.Next;
            }
            return (crossings & 1) == 1;
        }
    }

    /// <summary>
    /// Outcome reported by the clip functions: HandleIdentical and HandleNoCrossing choose among
    /// the three values, and ClipAgainstMany reports Overlapping.
    /// </summary>
    internal enum ClipResult
    {
        Disjoint = 0,
        Overlapping = 1,
        Contained = 2,
    }

    /// <summary>
    /// ClassifyNesting returns Simple, or Nested when an untouched region encloses a clockwise
    /// traced loop; BuildRegionChains starts from None.
    /// </summary>
    internal enum OverlapKind
    {
        None = 0,
        Simple = 1,
        Nested = 2,
    }

    /// <summary>
    /// Selects the start search, the trace rule, the nudge sides and the shortcut handling in
    /// ClipPair.
    /// </summary>
    internal enum ClipMode
    {
        Union = 0,
        Difference = 1,
        Intersection = 2,
    }

    private static double Distance(double x0, double y0, double x1, double y1)
    {
        return Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1));
    }

    /// <summary>
    /// Intersects segments a0-a1 and b0-b1 on pixels. s is the fraction along a and t along b; both
    /// must lie in [0,1], endpoints included. Parallel, collinear or zero-length pairs give a zero
    /// denominator and no hit. Example: a (0,0)-(10,0) and b (5,-5)-(5,5) give denominator 100, s
    /// and t 0.5, and the hit (5,0) with both ratios 0.5.
    /// </summary>
    private static bool IntersectSegments(HiddenLineVertex a0, HiddenLineVertex a1, HiddenLineVertex b0, HiddenLineVertex b1, ref double firstRatio, ref double secondRatio, ref HiddenLineVertex intersection)
    {
        double s;
        double denominator = (double)(a1.ScreenX - a0.ScreenX) * (b1.ScreenY - b0.ScreenY) - (double)(a1.ScreenY - a0.ScreenY) * (b1.ScreenX - b0.ScreenX);
        if (denominator == 0d)
            return false;
        s = ((double)(b0.ScreenX - a0.ScreenX) * (b1.ScreenY - b0.ScreenY) - (double)(b0.ScreenY - a0.ScreenY) * (b1.ScreenX - b0.ScreenX)) / denominator;
        double x, y;
        double t = ((double)(a1.ScreenY - a0.ScreenY) * (b0.ScreenX - a0.ScreenX) - (double)(a1.ScreenX - a0.ScreenX) * (b0.ScreenY - a0.ScreenY)) / denominator;
        if (s < 0d || s > 1d || t < 0d || t > 1d)
            return false;
        x = a0.ScreenX + s * (a1.ScreenX - a0.ScreenX);
        y = a0.ScreenY + s * (a1.ScreenY - a0.ScreenY);
        // firstRatio, the fraction along a recomputed from distances, becomes the SortKey that
        // orders crossings on one edge of the first chain; secondRatio does the same for the
        // second.
        firstRatio = Distance(a0.ScreenX, a0.ScreenY, x, y) / Distance(a0.ScreenX, a0.ScreenY, a1.ScreenX, a1.ScreenY);
        secondRatio = Distance(b0.ScreenX, b0.ScreenY, x, y) / Distance(b0.ScreenX, b0.ScreenY, b1.ScreenX, b1.ScreenY);
        if (firstRatio > 1d || secondRatio > 1d)
            return false;
        // The hit is rounded to the nearest pixel.
        intersection = new HiddenLineVertex((int)Math.Round(x), (int)Math.Round(y));
        return true;
    }

    /// <summary>
    /// Orients both inputs, snapshots their vertices, clips, and then clears all traversal state.
    /// Rebuilding the inputs from the snapshots drops the crossing nodes ClipPair inserted; when a
    /// shortcut returned an input chain itself, that same object receives the rebuilt list.
    /// </summary>
    private static IList<VertexChain> ClipChains(VertexChain first, VertexChain second, bcn view, ClipMode mode, double tolerance, out ClipResult result)
    {
        first.EnsureCounterClockwise();
        second.EnsureCounterClockwise();
        IList<VertexChain> chains;
        int i, j;
        HiddenLineVertex[] firstVertices = first.ToArray();
        HiddenLineVertex[] secondVertices = second.ToArray();
        chains = ClipPair(first, second, mode, view, tolerance, out result);
        // Clears the flags and partner links that the output vertices carry from the traversal.
        chains = ResetChains(chains);
        foreach (VertexChain chain in chains)
            chain.UpdateBounds();
        for (i = 0; i < firstVertices.Length; i++)
            firstVertices[i].ResetState();
        for (j = 0; j < secondVertices.Length; j++)
            secondVertices[j].ResetState();
        first.SetVertices(new LinkedList<HiddenLineVertex>(firstVertices));
        second.SetVertices(new LinkedList<HiddenLineVertex>(secondVertices));
        return chains;
    }

    private static IList<VertexChain> ResetChains(IList<VertexChain> chains)
    {
        foreach (VertexChain chain in chains)
            ResetChain(chain);
        return chains;
    }

    private static void ResetChain(VertexChain chain)
    {
        for (LinkedListNode<HiddenLineVertex> node = chain.GetVertices().First; node != null; node = node.Next)
            node.Value.ResetState();
    }

    internal static IList<VertexChain> ClipIntersection(VertexChain first, VertexChain second, bcn view, double tolerance, out ClipResult result)
    {
        return ClipChains(first, second, view, ClipMode.Intersection, tolerance, out result);
    }

    internal static IList<VertexChain> ClipUnion(VertexChain first, VertexChain second, bcn view, double tolerance, out ClipResult result)
    {
        return ClipChains(first, second, view, ClipMode.Union, tolerance, out result);
    }

    /// <summary>
    /// Same as the other wrappers but discards the ClipResult.
    /// </summary>
    internal static IList<VertexChain> ClipDifference(VertexChain first, VertexChain second, bcn view, double tolerance)
    {
        ClipResult result;
        return ClipChains(first, second, view, ClipMode.Difference, tolerance, out result);
    }

    /// <summary>
    /// Clips, then converts each result chain back to a curve with Region.pbz, passing the diagonal
    /// of the shared grid bounds; a null curve is skipped. Curves whose chain a trace visited get
    /// EntityData set to a looked-up string. Expects curves to be non-null, as the tagging loop
    /// reads curves.Count.
    /// </summary>
    internal static IList<ICurve> ClipCurves(IList<ICurve> regions, Plane plane, IList<ICurve> curves, ClipMode mode, out bool touched, out OverlapKind overlap)
    {
        int g, h;
        IList<VertexChain> chains;
        List<ICurve> result;
        ICurve curve;
        double diagonal;
        List<VertexChain> curveChains;
        chains = BuildRegionChains(regions, plane, curves, mode, out touched, out diagonal, out curveChains, out overlap);
        result = new List<ICurve>();
        for (h = 0; h < chains.Count; h++)
        {
            curve = Region.pbz(plane, chains[h], diagonal);
            if (curve != null)
                result.Add(curve);
        }
        for (g = 0; g < curves.Count; g++)
        {
            if (curveChains[g].HasHiddenEdges)
                ((Entity)curves[g]).EntityData = StringResolver.Lookup(965879043);
        }
        return result;
    }

    /// <summary>
    /// Regenerates each entity at a tolerance from its own size, flattens it with Region.pax after
    /// rotating plane onto XY, and builds all chains on one grid sized to every boundary. With
    /// curves it clips curves against all regions; without, it clips the first two regions by mode,
    /// so at least two are then needed.
    /// </summary>
    internal static IList<VertexChain> BuildRegionChains(IList<ICurve> regions, Plane plane, IList<ICurve> curves, ClipMode mode, out bool touched, out double diagonal, out List<VertexChain> curveChains, out OverlapKind overlap)
    {
        int j, k;
        List<VertexChain> regionChains;
        bcn view;
        Transformation transformation = new Identity();
        regionChains = new List<VertexChain>();
        List<PointBounds> regionBounds, curveBounds;
        List<IList<ICurve>> regionSegments = new List<IList<ICurve>>();
        List<IList<IList<Point3D>>> regionPoints = new List<IList<IList<Point3D>>>();
        regionBounds = new List<PointBounds>();
        List<IList<ICurve>> curveSegments;
        List<IList<IList<Point3D>>> curvePoints;
        List<PointBounds> allBounds;
        double tolerance;
        IList<ICurve> segments;
        IList<IList<Point3D>> points;
        IList<IList<Point2D>> viewPoints;
        foreach (ICurve region in regions)
        {
            Entity entity = (Entity)region;
            tolerance = ComputeTolerance(entity);
            entity.Regen(tolerance);
            // The curve loop below reuses this transformation as left by the last region.
            transformation.Rotation(plane, Plane.XY);
            Region.pax(transformation, region, out segments, out points, out viewPoints);
            regionPoints.Add(points);
            regionBounds.Add(new PointBounds(viewPoints));
            regionSegments.Add(segments);
        }
        curveSegments = new List<IList<ICurve>>();
        curvePoints = new List<IList<IList<Point3D>>>();
        curveBounds = new List<PointBounds>();
        if (curves != null)
        {
            foreach (ICurve curve in curves)
            {
                Entity entity = (Entity)curve;
                double curveTolerance = ComputeTolerance(entity);
                entity.Regen(curveTolerance);
                Region.pax(transformation, curve, out segments, out points, out viewPoints);
                curveSegments.Add(segments);
                curvePoints.Add(points);
                curveBounds.Add(new PointBounds(viewPoints));
            }
        }
        allBounds = new List<PointBounds>(regionBounds);
        allBounds.AddRange(curveBounds);
        Point2D min, max;
        // All bounds, of regions and curves together, size the grid so every chain maps onto the
        // same pixels.
        view = VertexChain.CreateClipView(Region.pae, allBounds, out min, out max);
        for (j = 0; j < regions.Count; j++)
            regionChains.Add(new VertexChain(plane, regionPoints[j], regionBounds[j], regionSegments[j], view));
        curveChains = null;
        if (curves != null)
        {
            curveChains = new List<VertexChain>();
            for (k = 0; k < curves.Count; k++)
                curveChains.Add(new VertexChain(plane, curvePoints[k], curveBounds[k], curveSegments[k], view));
        }
        touched = true;
        // Diagonal of the combined view bounds; it is passed on as the tolerance for curve
        // matching and chain closing.
        diagonal = new Size2D(min, max).Diagonal;
        overlap = OverlapKind.None;
        ClipResult result;
        if (curveChains != null)
            return ClipAgainstMany(regionChains, curveChains, view, diagonal, out result, out touched, out overlap);
        return ClipPair(regionChains[0], regionChains[1], mode, view, diagonal, out result);
    }

    /// <summary>
    /// Returns 0.1% of the entity's bounding-box diagonal, at least 1e-6. Example: a box from
    /// (0,0,0) to (30,40,0) has diagonal 50, giving 0.05; a diagonal of 0.0005 gives 5e-7, raised
    /// to 1e-6.
    /// </summary>
    internal static double ComputeTolerance(Entity entity)
    {
        Point3D[] box = entity.EstimateBoundingBox(null, null);
        Point3D min = Point3D.MaxValue;
        Point3D max = Point3D.MinValue;
        Utility.UpdateMinMax((Transformation)null, box, box.Length, min, max);
        Size3D size = new Size3D(min, max);
        double tolerance = size.Diagonal * 0.001;
        if (tolerance < 1e-06)
            tolerance = 1e-06;
        return tolerance;
    }

    /// <summary>
    /// Clips two closed chains in the given mode. Order matters: identical chains are handled
    /// first, vertices are nudged off the other chain's edges, inside flags are computed, crossings
    /// are inserted, no-crossing cases return early, parity is assigned, and then loops are traced
    /// by walking one chain and jumping to the other at each crossing until a visited node is
    /// reached.
    /// </summary>
    private static IList<VertexChain> ClipPair(VertexChain first, VertexChain second, ClipMode mode, bcn view, double tolerance, out ClipResult result)
    {
        LinkedListNode<HiddenLineVertex> node;
        VertexChain chain;
        List<VertexChain> chains = new List<VertexChain>();
        if (HandleIdentical(mode, first, second, chains, out result))
            return chains;
        bool alternate, isFirst;
        LinkedList<HiddenLineVertex> vertices;
        bool firstSearch;
        // The point from view.rqk, decreased by one on both axes and stored back with view.rql, is
        // the anchor for every inside test; UpdateOrigin lowers it further after each nudge pass.
        System.Drawing.Point origin = view.rqk();
        view.rql(new System.Drawing.Point(origin.X - 1, origin.Y - 1));
        // keepOutside picks the side a nudged vertex must land on: Union pushes both chains'
        // vertices inside the other, Intersection pushes the second chain's outside and the
        // first's inside, and Difference pushes both outside.
        bool secondKeepOutside = mode != ClipMode.Union;
        bool firstKeepOutside = mode != ClipMode.Intersection && mode != ClipMode.Union;
        second.SubdivideAgainst(first, view.rqk(), true, secondKeepOutside);
        UpdateOrigin(view, second);
        first.SubdivideAgainst(second, view.rqk(), true, firstKeepOutside);
        UpdateOrigin(view, first);
        // A second pass over the second chain, since moving the first chain's vertices can put its
        // new edges under the second chain's vertices.
        second.SubdivideAgainst(first, view.rqk(), true, secondKeepOutside);
        UpdateOrigin(view, second);
        first.ProbeVisibilityAgainst(second, view.rqk());
        second.ProbeVisibilityAgainst(first, view.rqk());
        // Crossings are inserted only after all nudging, so their pixels come from the final
        // vertex positions.
        InsertIntersections(view, first, second, tolerance);
        if (HandleNoCrossing(mode, first, second, chains, out result))
            return chains;
        // Both heads must be plain vertices before AlternateVisibility seeds its parity.
        first.RotateHiddenToFront();
        second.RotateHiddenToFront();
        first.AlternateVisibility();
        second.AlternateVisibility();
        bool forward = true;
        firstSearch = true;
        while (true)
        {
            alternate = true;
            bool reverse;
            // Only the first search skips crossings, which matters for Union alone.
            node = VertexChain.FindNextVisibleVertex(first.GetVertices().First, mode, firstSearch, out reverse);
            firstSearch = false;
            if (node == null || node.Value.IsVisited)
                break;
            // An Intersection loop does not start at just any crossing; SkipHiddenStart walks on
            // to the crossing from which the chain leaves the second chain.
            if (mode == ClipMode.Intersection && node.Value.IsOccluded)
            {
                node = SkipHiddenStart(first, second, view, node);
                if (node.Value.IsVisited)
                    break;
            }
            // Reaching an inside vertex as the start for Intersection ends the search.
            if (node.Value.GetInsideCache() && mode == ClipMode.Intersection)
                break;
            chain = new VertexChain(first.ViewPlane);
            isFirst = true;
            // Each trace step appends until it lands on a crossing; the loop then jumps to the
            // twin on the other chain, alternating chains, until it meets a visited node.
            while (!node.Value.IsVisited)
            {
                switch (mode)
                {
                    case ClipMode.Difference:
                        TraceDifference(chain, alternate, isFirst, ref node, ref forward);
                        break;
                    case ClipMode.Union:
                        TraceUnion(chain, alternate, isFirst, ref node, ref forward);
                        break;
                    case ClipMode.Intersection:
                        TraceIntersection(chain, alternate, isFirst, ref node, ref forward);
                        break;
                }
                isFirst = false;
                node = node.Value.NextNode;
                alternate = !alternate;
                if (node == null)
                    break;
            }
            vertices = chain.GetVertices();
            // Loops of one or two vertices are dropped; others are closed, merged and, when the
            // start crossing asked for it, reversed. Intersection results are also split where the
            // loop touches itself.
            if (vertices.Count > 2)
            {
                CloseChain(mode, chain, vertices, tolerance);
                VertexChain.RemoveNearDuplicates(vertices, tolerance);
                if (reverse)
                    chain.ReverseChain();
                if (mode == ClipMode.Intersection)
                    chains.AddRange(SplitSelfTouching(chain));
                else
                    chains.Add(chain);
            }
        }
        return chains;
    }

    /// <summary>
    /// Clips open curve chains against region chains: extends loose curve ends onto the regions,
    /// nudges vertices, inserts crossings, and traces loops that start at suitable crossings on the
    /// curves. Regions no loop touched are then classified against the loops for nesting, and the
    /// result is reported as Overlapping.
    /// </summary>
    private static IList<VertexChain> ClipAgainstMany(IList<VertexChain> regions, IList<VertexChain> curves, bcn view, double tolerance, out ClipResult result, out bool touched, out OverlapKind overlap)
    {
        ExtendOpenChainEnds(regions, curves, view, tolerance);
        LinkedListNode<HiddenLineVertex> start, node;
        VertexChain chain;
        int i, j, index;
        List<VertexChain> output;
        bool clockwise;
        LinkedList<HiddenLineVertex> vertices;
        for (i = 0; i < curves.Count; i++)
        {
            for (j = 0; j < regions.Count; j++)
            {
                VertexChain region = regions[j];
                // Curve vertices are pushed outside the first region and inside every later one;
                // region vertices are moved with no side test.
                curves[i].SubdivideAgainst(region, view.rqk(), true, j == 0);
                UpdateOrigin(view, curves[i]);
                region.SubdivideAgainst(curves[i], view.rqk(), false, false);
                UpdateOrigin(view, region);
            }
        }
        for (i = 0; i < curves.Count; i++)
        {
            foreach (VertexChain region in regions)
                InsertIntersections(view, region, curves[i], tolerance);
        }
        output = new List<VertexChain>();
        bool forward = true;
        touched = false;
        index = 0;
        while (true)
        {
            start = curves[index].GetVertices().First;
            node = start;
            do
            {
                // A crossing starts a loop when its successor lies on the side of the Owner chain
                // that disagrees with its orientation (inside when counterclockwise, outside when
                // clockwise). When the successor is another crossing, the predecessor may decide
                // first: a visited crossing before it, or a predecessor whose inside status equals
                // the clockwise flag, also starts a loop.
                if (node.Value.IsOccluded && !node.Value.IsVisited)
                {
                    LinkedListNode<HiddenLineVertex> previous = Utility.CircularPrevious(node);
                    LinkedListNode<HiddenLineVertex> next = Utility.CircularNext(node);
                    clockwise = node.Value.Owner.IsClockwise();
                    if (next.Value.IsOccluded)
                    {
                        if (previous.Value.IsOccluded && previous.Value.IsVisited)
                            break;
                        bool previousInside = node.Value.Owner.IsPointInside(previous.Value);
                        if (clockwise & previousInside || !clockwise && !previousInside)
                            break;
                    }
                    bool nextInside = node.Value.Owner.IsPointInside(next.Value);
                    if (clockwise && !nextInside || !clockwise & nextInside)
                        break;
                }
                node = Utility.CircularNext(node);
                // After a full lap the scan stops if any loop has been produced; otherwise it
                // moves to the next curve and stops after the last one.
                if (node.Value == start.Value)
                {
                    if (output.Count != 0)
                        break;
                    index++;
                    if (index >= curves.Count)
                        break;
                    node = start = curves[index].GetVertices().First;
                }
            } while (node != null);
            start = node;
            // Ending on a node that is not an unvisited crossing stops the search for loops.
            if (start == null || start.Value.IsVisited || !start.Value.IsOccluded)
                break;
            chain = new VertexChain(regions[0].ViewPlane);
            while (!start.Value.IsVisited)
            {
                TraceOuter(chain, ref start, ref forward);
                start = start.Value.NextNode;
                // The trace closes when it comes back to the pixel, original pixel included, of
                // the loop's first vertex.
                if (start == null || SameLocation(start.Value, chain.GetVertices().First.Value) && chain.GetVertices().Count > 1)
                    break;
            }
            vertices = chain.GetVertices();
            if (vertices.Count > 2)
            {
                // touched records that at least one loop closed on its own start pixel.
                if (start != null && SameLocation(start.Value, chain.GetVertices().First.Value))
                    touched = true;
                CloseChain(ClipMode.Union, chain, vertices, tolerance);
                VertexChain.RemoveNearDuplicates(vertices, tolerance);
                output.Add(chain);
            }
        }
        // A curve with any visited vertex took part in a loop and is marked, which also sets
        // touched.
        foreach (VertexChain curve in curves)
        {
            foreach (HiddenLineVertex vertex in curve.GetVertices())
            {
                if (vertex.IsVisited)
                {
                    curve.HasHiddenEdges = true;
                    touched = true;
                    break;
                }
            }
        }
        // Regions that no trace visited are passed to ClassifyNesting, which may add them to the
        // output.
        List<VertexChain> untouched = new List<VertexChain>();
        foreach (VertexChain region in regions)
        {
            bool visited = false;
            foreach (HiddenLineVertex vertex in region.GetVertices())
            {
                if (vertex.IsVisited)
                {
                    visited = true;
                    break;
                }
            }
            if (!visited)
                untouched.Add(region);
        }
        overlap = ClassifyNesting(untouched, output);
        result = ClipResult.Overlapping;
        return output;
    }

    /// <summary>
    /// For each open curve chain and each region, finds the region curve nearest to the chain's
    /// first and last world points and, through TryExtendEnd, adds a new end vertex just past the
    /// region boundary, joined by a Line, so the extended curve reaches across that boundary.
    /// </summary>
    private static void ExtendOpenChainEnds(IList<VertexChain> regions, IList<VertexChain> curves, bcn view, double tolerance)
    {
        LinkedListNode<HiddenLineVertex> first;
        VertexChain chain;
        LinkedListNode<HiddenLineVertex> last;
        HiddenLineVertex extended;
        int j;
        double firstDistance, lastDistance;
        int m;
        List<ICurve> regionCurves;
        int o;
        ICurve previous, firstCurve, lastCurve;
        Point3D boxMin, boxMax, firstMin, firstMax;
        double firstParam;
        Interval domain;
        double distance;
        Point3D lastMin, lastMax;
        double lastParam, lastGap;
        List<ICurve>[] curvesPerRegion = new List<ICurve>[regions.Count];
        for (m = 0; m < regions.Count; m++)
        {
            regionCurves = new List<ICurve>();
            previous = null;
            // Collects the distinct junction curves of the region in chain order. For a closed
            // boundary the closing vertex carries curves[0] again, as set in BuildVertices, so the
            // trailing repeat is dropped.
            foreach (HiddenLineVertex vertex in regions[m].GetVertices())
            {
                if (vertex.PreviousCurve != null && vertex.PreviousCurve != previous)
                {
                    previous = vertex.PreviousCurve;
                    regionCurves.Add(previous);
                }
            }
            if (regionCurves.Count > 1)
                regionCurves.RemoveAt(regionCurves.Count - 1);
            curvesPerRegion[m] = regionCurves;
        }
        Point3D firstProjected, lastProjected;
        ICurve firstLine, lastLine;
        double firstBest, lastBest;
        Point3D firstTarget, lastTarget;
        bool firstExact, lastExact;
        for (o = 0; o < curves.Count; o++)
        {
            chain = curves[o];
            first = chain.GetVertices().First;
            last = chain.GetVertices().Last;
            // A single-vertex chain has no end segment to extend.
            if (first.Next == null)
                continue;
            for (j = 0; j < regions.Count; j++)
            {
                firstBest = 0d;
                lastBest = 0d;
                firstTarget = null;
                lastTarget = null;
                firstDistance = double.MaxValue;
                lastDistance = double.MaxValue;
                firstCurve = null;
                lastCurve = null;
                firstExact = false;
                lastExact = false;
                foreach (ICurve curve in curvesPerRegion[j])
                {
                    ((IBoundedCurve)curve).GetBb(out boxMin, out boxMax);
                    firstMin = new Point3D(0d, 0d, 0d);
                    firstMax = new Point3D(0d, 0d, 0d);
                    // The curve's box is widened by the best distance found so far; a point
                    // outside that widened box is farther than the best along some axis, so the
                    // curve cannot be nearer and is skipped. The first curve always passes since
                    // the distance starts at double.MaxValue. Only X and Y are widened.
                    firstMin.X = boxMin.X - firstDistance;
                    firstMin.Y = boxMin.Y - firstDistance;
                    firstMax.X = boxMax.X + firstDistance;
                    firstMax.Y = boxMax.Y + firstDistance;
                    if (!firstExact && Utility.IsPointInsideOrOntoBBox2D(first.Value.WorldPoint, firstMin, firstMax) && curve.Project(first.Value.WorldPoint, out firstParam))
                    {
                        domain = curve.Domain;
                        // Projections outside the curve's domain are ignored.
                        if (firstParam >= domain.Low && firstParam <= domain.High)
                        {
                            firstProjected = curve.PointAt(firstParam);
                            distance = Point3D.Distance(first.Value.WorldPoint, firstProjected);
                            if (distance < firstDistance)
                            {
                                // A distance below 1e-9 of tolerance counts as lying on the curve,
                                // and the search for that end stops there.
                                if (distance / tolerance < 1e-09)
                                    firstExact = true;
                                firstDistance = distance;
                                firstBest = firstParam;
                                firstTarget = firstProjected;
                                firstCurve = curve;
                            }
                        }
                    }
                    lastMin = new Point3D(0d, 0d, 0d);
                    lastMax = new Point3D(0d, 0d, 0d);
                    lastMin.X = boxMin.X - lastDistance;
                    lastMin.Y = boxMin.Y - lastDistance;
                    lastMax.X = boxMax.X + lastDistance;
                    lastMax.Y = boxMax.Y + lastDistance;
                    if (!lastExact && Utility.IsPointInsideOrOntoBBox2D(last.Value.WorldPoint, lastMin, lastMax) && curve.Project(last.Value.WorldPoint, out lastParam))
                    {
                        domain = curve.Domain;
                        if (lastParam >= domain.Low && lastParam <= domain.High)
                        {
                            lastProjected = curve.PointAt(lastParam);
                            lastGap = Point3D.Distance(last.Value.WorldPoint, lastProjected);
                            if (lastGap < lastDistance)
                            {
                                if (lastGap / tolerance < 1e-09)
                                    lastExact = true;
                                lastDistance = lastGap;
                                lastBest = lastParam;
                                lastTarget = lastProjected;
                                lastCurve = curve;
                            }
                        }
                    }
                }
                if (firstCurve != null && TryExtendEnd(regions[j], view, firstCurve, first, first.Next, chain, tolerance, false, out extended, firstBest, firstTarget))
                {
                    // The old first vertex becomes a junction: its original curve moves to
                    // PreviousCurve for the edge leaving it, and the new Line becomes its incoming
                    // curve.
                    firstLine = new Line(extended.WorldPoint, first.Value.WorldPoint);
                    extended.CurrentCurve = firstLine;
                    first.Value.PreviousCurve = first.Value.CurrentCurve;
                    first.Value.CurrentCurve = extended.CurrentCurve;
                    chain.GetVertices().AddFirst(extended);
                    first = chain.GetVertices().First;
                }
                if (lastCurve != null && TryExtendEnd(regions[j], view, lastCurve, last, last.Previous, chain, tolerance, true, out extended, lastBest, lastTarget))
                {
                    // The old last vertex gets the Line as the curve of its outgoing edge, and the
                    // new end gets it as its incoming curve.
                    lastLine = new Line(last.Value.WorldPoint, extended.WorldPoint);
                    extended.CurrentCurve = lastLine;
                    last.Value.PreviousCurve = extended.CurrentCurve;
                    chain.GetVertices().AddLast(extended);
                    last = chain.GetVertices().Last;
                }
            }
        }
    }

    /// <summary>
    /// Computes a new end vertex a few pixels past the region curve. An end not already on target
    /// must have its own curve, between end and neighbor, intersect the region curve, and an end
    /// segment that already crosses the region curve gets no extension. The probe runs
    /// perpendicular to the region curve when the two tangents are near parallel, trying both
    /// sides, and straight on from the end segment otherwise.
    /// </summary>
    private static bool TryExtendEnd(VertexChain region, bcn view, ICurve regionCurve, LinkedListNode<HiddenLineVertex> end, LinkedListNode<HiddenLineVertex> neighbor, VertexChain chain, double tolerance, bool atLast, out HiddenLineVertex extended, double parameter, Point3D target)
    {
        extended = null;
        Vector2D direction;
        List<Point2D> hits;
        Segment2D probe;
        double probeLength;
        int k;
        Point3D[] intersections = null;
        Vector3D regionTangent;
        List<double> parameters;
        ICurve endCurve;
        Point2D closest;
        ICurve subCurve;
        if (!Point3D.AreEqual(end.Value.WorldPoint, target, tolerance))
        {
            endCurve = end.Value.CurrentCurve;
            if (atLast)
                endCurve.SubCurve(neighbor.Value.WorldPoint, end.Value.WorldPoint, out subCurve);
            else
                endCurve.SubCurve(end.Value.WorldPoint, neighbor.Value.WorldPoint, out subCurve);
            if (subCurve == null)
                return false;
            intersections = regionCurve.IntersectWith(subCurve);
            if (intersections == null || intersections.Length == 0)
                return false;
        }
        regionTangent = regionCurve.TangentAt(parameter);
        Vector3D endTangent;
        Segment2D endSegment;
        System.Drawing.Point size;
        double distance, length, endParameter;
        end.Value.CurrentCurve.Project(end.Value.WorldPoint, out endParameter);
        endTangent = end.Value.CurrentCurve.TangentAt(endParameter);
        endSegment = new Segment2D(end.Value.ScreenX, end.Value.ScreenY, neighbor.Value.ScreenX, neighbor.Value.ScreenY);
        hits = new List<Point2D>();
        if (CrossesCurveSegments(region, regionCurve, endSegment))
            return false;
        // Probe length is the sum of the two components of view.rqj().
        size = view.rqj();
        probeLength = size.X + size.Y;
        // 0.1 is the tolerance handed to Vector3D.AreParallel.
        if (Vector3D.AreParallel(regionTangent, endTangent, 0.1))
        {
            direction = new Vector2D(regionTangent.Y, -regionTangent.X);
            direction.Normalize();
            direction.X *= probeLength;
            direction.Y *= probeLength;
            probe = new Segment2D(end.Value.ScreenX, end.Value.ScreenY, end.Value.ScreenX + direction.X, end.Value.ScreenY + direction.Y);
            CollectCurveIntersections(region, regionCurve, hits, probe);
            if (hits.Count == 0)
            {
                direction.Reverse();
                probe = new Segment2D(end.Value.ScreenX, end.Value.ScreenY, end.Value.ScreenX + direction.X, end.Value.ScreenY + direction.Y);
                CollectCurveIntersections(region, regionCurve, hits, probe);
            }
        }
        else
        {
            direction = new Vector2D(end.Value.ScreenX - neighbor.Value.ScreenX, end.Value.ScreenY - neighbor.Value.ScreenY);
            direction.Normalize();
            direction.X *= probeLength;
            direction.Y *= probeLength;
            probe = new Segment2D(end.Value.ScreenX, end.Value.ScreenY, end.Value.ScreenX + direction.X, end.Value.ScreenY + direction.Y);
            CollectCurveIntersections(region, regionCurve, hits, probe);
        }
        if (hits.Count == 0)
            return false;
        parameters = new List<double>(hits.Count);
        for (k = 0; k < hits.Count; k++)
            parameters.Add(probe.ClosestPointTo(hits[k]));
        parameters.Sort();
        // Parameters along the probe are sorted, so the smallest belongs to the hit nearest the
        // end.
        distance = parameters[0];
        closest = probe.PointAt(distance);
        direction = new Vector2D(closest.X - end.Value.ScreenX, closest.Y - end.Value.ScreenY);
        length = direction.Length;
        direction.Normalize();
        // The offset is stretched 4 pixels past the hit. Example: end (100,100), neighbor (90,100)
        // and a hit at (130,100): length 30 becomes 34 and the new vertex lands at (134,100).
        direction *= length + 4d;
        extended = (HiddenLineVertex)end.Value.Clone();
        extended.WorldPoint = target;
        // Rounding away from zero turns each fractional component outward, e.g. 33.2 becomes 34,
        // so the vertex ends no nearer than the computed offset.
        extended.ScreenX += RoundAwayFromZero(direction.X);
        extended.ScreenY += RoundAwayFromZero(direction.Y);
        double viewX, viewY;
        // The world point finally comes from the extended pixel, mapped back through view.rqq and
        // ViewPlane.PointAt.
        view.rqq(extended.ScreenX, extended.ScreenY, out viewX, out viewY);
        extended.WorldPoint = chain.ViewPlane.PointAt(viewX, viewY);
        return true;
    }

    /// <summary>
    /// True when segment meets any edge of chain whose end vertex's CurrentCurve is curve, that is
    /// any flattened edge of that source curve.
    /// </summary>
    private static bool CrossesCurveSegments(VertexChain chain, ICurve curve, Segment2D segment)
    {
        LinkedListNode<HiddenLineVertex> node = chain.GetVertices().First;
        LinkedListNode<HiddenLineVertex> next = node.Next;
        for (; node != null; node = next)
        {
            next = node.Next;
            if (next == null)
                break;
            if (next.Value.CurrentCurve == curve)
            {
                Segment2D edge = new Segment2D(node.Value.ScreenX, node.Value.ScreenY, next.Value.ScreenX, next.Value.ScreenY);
                double limit = Math.Min(segment.Length, edge.Length);
                Point2D firstHit, secondHit;
                if (Segment2D.Intersection(segment, edge, out firstHit, out secondHit, limit) != default(segmentIntersectionType))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same edge selection as CrossesCurveSegments, but collects the intersection points reported
    /// for each meeting edge.
    /// </summary>
    private static void CollectCurveIntersections(VertexChain chain, ICurve curve, List<Point2D> hits, Segment2D segment)
    {
        LinkedListNode<HiddenLineVertex> node = chain.GetVertices().First;
        LinkedListNode<HiddenLineVertex> next = node.Next;
        for (; node != null; node = next)
        {
            next = node.Next;
            if (next == null)
                break;
            if (next.Value.CurrentCurve == curve)
            {
                Segment2D edge = new Segment2D(node.Value.ScreenX, node.Value.ScreenY, next.Value.ScreenX, next.Value.ScreenY);
                double limit = Math.Min(segment.Length, edge.Length);
                Point2D firstHit, secondHit;
                if (Segment2D.Intersection(segment, edge, out firstHit, out secondHit, limit) != default(segmentIntersectionType))
                {
                    if (firstHit != null)
                        hits.Add(firstHit);
                    if (secondHit != null)
                        hits.Add(secondHit);
                }
            }
        }
    }

    /// <summary>
    /// Examples: 2.1 gives 3, -2.1 gives -3, and 0 gives 0.
    /// </summary>
    private static int RoundAwayFromZero(double value)
    {
        if (value > 0d)
            return (int)Math.Ceiling(value);
        if (value < 0d)
            return (int)Math.Floor(value);
        return (int)value;
    }

    /// <summary>
    /// Moves untouched regions into the output when they nest with a traced loop. A region whose
    /// first vertex lies inside a counterclockwise loop joins the output; a region containing a
    /// clockwise loop's first point joins too and makes the result Nested. Remaining regions lying
    /// inside any absorbed region then join as well.
    /// </summary>
    private static OverlapKind ClassifyNesting(List<VertexChain> regions, List<VertexChain> output)
    {
        int i, j, e;
        Point2D[][] regionPolygons, outputPolygons;
        List<Point2D[]> absorbed;
        VertexChain region;
        int h;
        OverlapKind kind = OverlapKind.Simple;
        // count is fixed before regions are appended, so added regions are never tested as loops.
        int count = output.Count;
        outputPolygons = new Point2D[count][];
        regionPolygons = new Point2D[regions.Count][];
        absorbed = new List<Point2D[]>();
        for (i = 0; i < regions.Count; i++)
        {
            region = regions[i];
            regionPolygons[i] = ToScreenPolygon(region);
            for (j = 0; j < count; j++)
            {
                // Loop polygons are built once, on first use.
                if (outputPolygons[j] == null)
                    outputPolygons[j] = ToScreenPolygon(output[j]);
                HiddenLineVertex start = region.GetVertices().First.Value;
                bool clockwise = output[j].IsClockwise();
                if (Utility.PointInPolygon(new Point2D(start.ScreenX, start.ScreenY), outputPolygons[j]))
                {
                    // A region inside a clockwise loop is left for the next loop.
                    if (clockwise)
                        continue;
                    output.Add(region);
                    regions.RemoveAt(i);
                    absorbed.Add(regionPolygons[i]);
                    regionPolygons[i] = null;
                    // Stepping i back re-examines the index that the next region moved into after
                    // RemoveAt.
                    i--;
                    break;
                }
                if (Utility.PointInPolygon(outputPolygons[j][0], regionPolygons[i]))
                {
                    if (clockwise)
                    {
                        output.Add(region);
                        regions.RemoveAt(i);
                        absorbed.Add(regionPolygons[i]);
                        regionPolygons[i] = null;
                        i--;
                        kind = OverlapKind.Nested;
                        break;
                    }
                }
            }
        }
        for (e = 0; e < regions.Count; e++)
        {
            for (h = 0; h < absorbed.Count; h++)
            {
                HiddenLineVertex start = regions[e].GetVertices().First.Value;
                if (Utility.PointInPolygon(new Point2D(start.ScreenX, start.ScreenY), absorbed[h]))
                {
                    output.Add(regions[e]);
                    regions.RemoveAt(e);
                    e--;
                    break;
                }
            }
        }
        return kind;
    }

    private static Point2D[] ToScreenPolygon(VertexChain chain)
    {
        int index = 0;
        Point2D[] points = new Point2D[chain.GetVertices().Count];
        foreach (HiddenLineVertex vertex in chain.GetVertices())
            points[index++] = new Point2D(vertex.ScreenX, vertex.ScreenY);
        return points;
    }

    /// <summary>
    /// Compares pre-nudge pixels where a vertex was displaced, so nudged vertices and their copies
    /// still match the pixel they started from.
    /// </summary>
    internal static bool SameLocation(HiddenLineVertex first, HiddenLineVertex second)
    {
        int x0, y0;
        if (first.IsDisplaced)
        {
            x0 = first.OriginalX;
            y0 = first.OriginalY;
        }
        else
        {
            x0 = first.ScreenX;
            y0 = first.ScreenY;
        }
        int x1, y1;
        if (second.IsDisplaced)
        {
            x1 = second.OriginalX;
            y1 = second.OriginalY;
        }
        else
        {
            x1 = second.ScreenX;
            y1 = second.ScreenY;
        }
        return x0 == x1 && y0 == y1;
    }

    /// <summary>
    /// Tests every edge of first against every edge of second, where an edge runs from a plain
    /// vertex to the next plain vertex, so crossings already inserted do not split it and a later
    /// crossing on the same edge is ordered into place by SortKey. curve is passed by ref because a
    /// Line may replace it, and later pairs on this edge then use the Line.
    /// </summary>
    private static void InsertIntersections(bcn view, VertexChain first, VertexChain second, double tolerance)
    {
        for (LinkedListNode<HiddenLineVertex> node = first.GetVertices().First; node.Next != null; node = node.Next)
        {
            if (!node.Value.IsOccluded)
            {
                LinkedListNode<HiddenLineVertex> other, nodeEnd, otherEnd;
                ICurve curve = GetCurve(node);
                nodeEnd = VertexChain.FindNextNonHidden(node.Next);
                for (other = second.GetVertices().First; other.Next != null; other = other.Next)
                {
                    if (!other.Value.IsOccluded)
                    {
                        otherEnd = VertexChain.FindNextNonHidden(other.Next);
                        TryInsertIntersection(view, first, second, node, nodeEnd, other, otherEnd, tolerance, ref curve);
                    }
                }
            }
        }
    }

    private static bool TryInsertIntersection(bcn view, VertexChain first, VertexChain second, LinkedListNode<HiddenLineVertex> a0, LinkedListNode<HiddenLineVertex> a1, LinkedListNode<HiddenLineVertex> b0, LinkedListNode<HiddenLineVertex> b1, double tolerance, ref ICurve firstCurve)
    {
        double firstRatio = 0d;
        double secondRatio = 0d;
        HiddenLineVertex intersection = null;
        return IntersectSegments(a0.Value, a1.Value, b0.Value, b1.Value, ref firstRatio, ref secondRatio, ref intersection) && InsertIntersection(view, first, second, a0, a1, b0, b1, tolerance, ref firstCurve, intersection, firstRatio, secondRatio, false);
    }

    /// <summary>
    /// Finds the 3D point of a pixel crossing and links twin nodes there. It tries the analytic
    /// intersection of the two source curves within their spans, then a0's world point lying on the
    /// second span (reusing a0's pixel), then b0's on the first span, and last replaces both edges
    /// with straight lines. When either edge start lacks a CurrentCurve, point stays null and
    /// nothing is linked.
    /// </summary>
    private static bool InsertIntersection(bcn view, VertexChain first, VertexChain second, LinkedListNode<HiddenLineVertex> a0, LinkedListNode<HiddenLineVertex> a1, LinkedListNode<HiddenLineVertex> b0, LinkedListNode<HiddenLineVertex> b1, double tolerance, ref ICurve firstCurve, HiddenLineVertex intersection, double firstRatio, double secondRatio, bool force)
    {
        bool inserted = false;
        Point3D point = null;
        ICurve secondCurve = GetCurve(b0);
        if (a0.Value.CurrentCurve != null && b0.Value.CurrentCurve != null)
        {
            bool found;
            point = IntersectCurves(first.ViewPlane, a0.Value, a1.Value, b0.Value, b1.Value, firstCurve, secondCurve, tolerance, out found);
            if (point == null)
            {
                point = a0.Value.WorldPoint;
                if (IsOnCurveSpan(ref point, secondCurve, b0.Value, b1.Value, tolerance))
                {
                    intersection.ScreenX = a0.Value.ScreenX;
                    intersection.ScreenY = a0.Value.ScreenY;
                    intersection.OriginalY = a0.Value.OriginalY;
                    intersection.OriginalX = a0.Value.OriginalX;
                    intersection.IsDisplaced = a0.Value.IsDisplaced;
                }
                else
                {
                    point = b0.Value.WorldPoint;
                    if (IsOnCurveSpan(ref point, firstCurve, a0.Value, a1.Value, tolerance))
                    {
                        intersection.ScreenX = b0.Value.ScreenX;
                        intersection.ScreenY = b0.Value.ScreenY;
                        intersection.OriginalY = b0.Value.OriginalY;
                        intersection.OriginalX = b0.Value.OriginalX;
                        intersection.IsDisplaced = b0.Value.IsDisplaced;
                    }
                    else
                    {
                        ResolveWithLines(view, first, second, a0, a1, b0, b1, intersection, ref point, ref firstCurve, ref secondCurve);
                    }
                }
            }
        }
        if (point == null)
            return inserted;
        intersection.WorldPoint = point;
        LinkIntersection(intersection, first, second, a0, a1, b0, b1, firstCurve, secondCurve, firstRatio, secondRatio);
        return inserted;
    }

    /// <summary>
    /// Gives the crossing a ViewPoint from its pixel, replaces both edge curves with Lines between
    /// the edge end points and intersects those; if the lines do not meet, the plane point at the
    /// pixel's view coordinates is used.
    /// </summary>
    private static void ResolveWithLines(bcn view, VertexChain first, VertexChain second, LinkedListNode<HiddenLineVertex> a0, LinkedListNode<HiddenLineVertex> a1, LinkedListNode<HiddenLineVertex> b0, LinkedListNode<HiddenLineVertex> b1, HiddenLineVertex vertex, ref Point3D point, ref ICurve firstCurve, ref ICurve secondCurve)
    {
        double x, y;
        view.rqq(vertex.ScreenX, vertex.ScreenY, out x, out y);
        vertex.ViewPoint = new Point2D(x, y);
        firstCurve = ReplaceWithLine(a0, a1, firstCurve);
        secondCurve = ReplaceWithLine(b0, b1, secondCurve);
        if (!CompositeCurve.IntersectionLineLine(firstCurve, secondCurve, first.ViewPlane, out point))
            point = first.ViewPlane.PointAt(x, y);
        vertex.WorldPoint = point;
    }

    /// <summary>
    /// Creates a Line in curve direction (by IsForward) and makes it the outgoing curve of start
    /// and the incoming curve of end, keeping end's old curve as PreviousCurve if end was not
    /// already a junction so the curve after end is not lost. Crossings between the two are snapped
    /// onto the Line.
    /// </summary>
    private static ICurve ReplaceWithLine(LinkedListNode<HiddenLineVertex> start, LinkedListNode<HiddenLineVertex> end, ICurve curve)
    {
        ICurve line;
        if (start.Value.IsForward)
            line = new Line(start.Value.WorldPoint, end.Value.WorldPoint);
        else
            line = new Line(end.Value.WorldPoint, start.Value.WorldPoint);
        start.Value.PreviousCurve = line;
        if (end.Value.PreviousCurve == null)
            end.Value.PreviousCurve = end.Value.CurrentCurve;
        end.Value.CurrentCurve = line;
        SnapToCurve(start, end, line);
        return line;
    }

    /// <summary>
    /// The nodes between start and end are crossing nodes, since end came from FindNextNonHidden,
    /// so each has a twin; each is projected onto curve and takes it as outgoing curve, and its
    /// twin takes it as incoming curve.
    /// </summary>
    private static void SnapToCurve(LinkedListNode<HiddenLineVertex> start, LinkedListNode<HiddenLineVertex> end, ICurve curve)
    {
        for (LinkedListNode<HiddenLineVertex> node = start.Next; node != end; node = node.Next)
        {
            double t;
            curve.ClosestPointTo(node.Value.WorldPoint, out t);
            node.Value.WorldPoint = curve.PointAt(t);
            node.Value.PreviousCurve = curve;
            node.Value.NextNode.Value.CurrentCurve = curve;
        }
    }

    /// <summary>
    /// Creates twin crossing nodes on one pixel, one per chain, each pointing to the other through
    /// NextNode and to the other's chain through Owner. Each twin holds its own chain's curve in
    /// PreviousCurve and the other chain's curve in CurrentCurve, and is inserted between its edge
    /// ends in SortKey order.
    /// </summary>
    private static void LinkIntersection(HiddenLineVertex vertex, VertexChain first, VertexChain second, LinkedListNode<HiddenLineVertex> a0, LinkedListNode<HiddenLineVertex> a1, LinkedListNode<HiddenLineVertex> b0, LinkedListNode<HiddenLineVertex> b1, ICurve firstCurve, ICurve secondCurve, double firstRatio, double secondRatio)
    {
        LinkedListNode<HiddenLineVertex> onFirst = VertexChain.CreateNode(vertex.ScreenX, vertex.ScreenY, vertex.WorldPoint, true, false, false, firstRatio);
        LinkedListNode<HiddenLineVertex> onSecond = VertexChain.CreateNode(vertex.ScreenX, vertex.ScreenY, vertex.WorldPoint, true, false, false, secondRatio);
        onFirst.Value.CopyOriginal(vertex);
        onSecond.Value.CopyOriginal(vertex);
        onFirst.Value.CurrentCurve = secondCurve;
        onFirst.Value.PreviousCurve = firstCurve;
        onSecond.Value.CurrentCurve = firstCurve;
        onSecond.Value.PreviousCurve = secondCurve;
        onFirst.Value.NextNode = onSecond;
        onFirst.Value.Owner = second;
        onSecond.Value.NextNode = onFirst;
        onSecond.Value.Owner = first;
        onFirst.Value.IsForward = a0.Value.IsForward;
        onSecond.Value.IsForward = b0.Value.IsForward;
        first.InsertSortedBy(onFirst, a0, a1);
        second.InsertSortedBy(onSecond, b0, b1);
    }

    /// <summary>
    /// Lowers the stored origin to one pixel below any vertex that lies below it on either axis; it
    /// is never raised, and a vertex exactly on the origin's coordinate leaves it as it is.
    /// Example: origin (0,0) and a vertex at (-3,5) give (-4,0).
    /// </summary>
    private static void UpdateOrigin(bcn view, VertexChain chain)
    {
        System.Drawing.Point origin = view.rqk();
        int x = origin.X;
        int y = origin.Y;
        foreach (HiddenLineVertex vertex in chain.GetVertices())
        {
            if (vertex.ScreenX < view.rqk().X && vertex.ScreenX - 1 < x)
                x = vertex.ScreenX - 1;
            if (vertex.ScreenY < view.rqk().Y && vertex.ScreenY - 1 < y)
                y = vertex.ScreenY - 1;
        }
        view.rql(new System.Drawing.Point(x, y));
    }

    /// <summary>
    /// True when the point projects into the span between start and end on curve and ArePointsClose
    /// accepts it against the projected curve point.
    /// </summary>
    private static bool IsOnCurveSpan(ref Point3D point, ICurve curve, HiddenLineVertex start, HiddenLineVertex end, double tolerance)
    {
        double low, high;
        GetSpan(start, end, curve, out low, out high);
        double t;
        curve.Project(point, out t);
        if (!IsInSpan(t, low, high, curve.Domain, curve.IsClosed))
            return false;
        Point3D onCurve = curve.PointAt(t);
        return ArePointsClose(point, onCurve, tolerance);
    }

    /// <summary>
    /// The tolerance is scaled down by 1000. Example: 500 accepts gaps up to 0.5.
    /// </summary>
    private static bool ArePointsClose(Point3D first, Point3D second, double tolerance)
    {
        return Point3D.AreEqual(first, second, tolerance / 1000d);
    }

    /// <summary>
    /// Splits a traced loop wherever its world points repeat. When a vertex repeats one in the
    /// current piece, the run from the earlier copy on is cut off as its own loop, or, if that copy
    /// is the piece's first vertex, the piece is closed; pieces of three vertices or fewer are
    /// dropped. Example: A B C B D A gives B C B (dropped) and then A B D A.
    /// </summary>
    private static IEnumerable<VertexChain> SplitSelfTouching(VertexChain chain)
    {
        VertexChain current;
        List<VertexChain> result = new List<VertexChain>();
        HiddenLineVertex vertex;
        LinkedListNode<HiddenLineVertex> moving;
        LinkedListNode<HiddenLineVertex> node = chain.GetVertices().First;
        current = new VertexChain(chain.ViewPlane);
        for (; node != null; node = node.Next)
        {
            vertex = node.Value;
            VertexChain loop;
            LinkedListNode<HiddenLineVertex> match;
            // A match on the last vertex is a repeat of consecutive points, not a touch, and is
            // ignored.
            if (current.FindVertexByPoint3D(vertex.WorldPoint, out match) && match != current.GetVertices().Last)
            {
                if (match.Value != current.GetVertices().First.Value)
                {
                    loop = new VertexChain(chain.ViewPlane);
                    moving = match;
                    while (moving != null)
                    {
                        loop.GetVertices().AddLast(moving.Value);
                        LinkedListNode<HiddenLineVertex> removed = moving;
                        moving = moving.Next;
                        current.GetVertices().Remove(removed);
                    }
                    loop.GetVertices().AddLast(vertex);
                    if (loop.GetVertices().Count > 3)
                        result.Add(loop);
                }
                else
                {
                    current.GetVertices().AddLast(vertex);
                    if (current.GetVertices().Count > 3)
                        result.Add(current);
                    current = new VertexChain(chain.ViewPlane);
                }
                // The repeated vertex also begins or continues the current piece.
                current.GetVertices().AddLast(vertex);
            }
            else
            {
                current.GetVertices().AddLast(vertex);
            }
        }
        // The last piece is added unless it is already the last result.
        if (current.GetVertices().Count > 3)
        {
            if (result.Count > 0)
            {
                if (result[result.Count - 1] != current)
                    result.Add(current);
            }
            else
            {
                result.Add(current);
            }
        }
        return result;
    }

    /// <summary>
    /// Walks forward from a crossing and returns the first unvisited crossing after which the chain
    /// leaves second: either the next node is a plain vertex outside it, or the midpoint of the
    /// crossing's outgoing curve up to the next node tests outside second. Example: parameters 0.2
    /// and 0.6 probe the curve at 0.4. Other nodes are stepped over, and after a full lap the last
    /// node reached is returned.
    /// </summary>
    private static LinkedListNode<HiddenLineVertex> SkipHiddenStart(VertexChain first, VertexChain second, bcn view, LinkedListNode<HiddenLineVertex> node)
    {
        for (LinkedListNode<HiddenLineVertex> next = Utility.CircularNext(node), start = node; next != start; next = Utility.CircularNext(next))
        {
            if (!node.Value.IsVisited && node.Value.IsOccluded)
            {
                if (!next.Value.IsOccluded && !next.Value.GetInsideCache())
                    break;
                ICurve curve = node.Value.PreviousCurve;
                double middle;
                Point3D midPoint;
                double startParam;
                curve.Project(node.Value.WorldPoint, out startParam);
                double endParam;
                curve.Project(next.Value.WorldPoint, out endParam);
                middle = (startParam + endParam) / 2d;
                midPoint = curve.PointAt(middle);
                bool degenerate;
                if (!first.CreateProbeNode(view, midPoint).Value.IsInsideChain(view.rqk(), second, true, out degenerate))
                    break;
            }
            node = next;
        }
        return node;
    }

    /// <summary>
    /// Appends a copy of the first vertex when ArePointsClose does not match the world points of
    /// the two ends.
    /// </summary>
    private static void CloseChain(ClipMode mode, VertexChain chain, LinkedList<HiddenLineVertex> vertices, double tolerance)
    {
        HiddenLineVertex first = vertices.First.Value;
        HiddenLineVertex last = vertices.Last.Value;
        if (!ArePointsClose(first.WorldPoint, last.WorldPoint, tolerance))
            chain.AppendVertex(first, true);
    }

    /// <summary>
    /// Picks at most one crossing point of two source curves: a primitive intersection must have
    /// parameters within both edge spans, of two valid points the one where the curves agree better
    /// wins, and the winner is checked again against both spans with tolerance. found reports
    /// whether the primitives produced any point.
    /// </summary>
    private static Point3D IntersectCurves(Plane plane, HiddenLineVertex firstStart, HiddenLineVertex firstEnd, HiddenLineVertex secondStart, HiddenLineVertex secondEnd, ICurve firstCurve, ICurve secondCurve, double tolerance, out bool found)
    {
        found = false;
        Point3D p0, p1;
        if (!IntersectPrimitives(plane, firstCurve, secondCurve, out p0, out p1))
            return null;
        Point3D result = null;
        found = p0 != null || p1 != null;
        if (p0 != null)
        {
            double firstLow, firstHigh;
            GetSpan(firstStart, firstEnd, firstCurve, out firstLow, out firstHigh);
            double secondLow, secondHigh;
            GetSpan(secondStart, secondEnd, secondCurve, out secondLow, out secondHigh);
            double t0;
            firstCurve.ClosestPointTo(p0, out t0);
            double u0;
            secondCurve.ClosestPointTo(p0, out u0);
            if (!IsInSpan(t0, firstLow, firstHigh, firstCurve.Domain, firstCurve.IsClosed) || !IsInSpan(u0, secondLow, secondHigh, secondCurve.Domain, secondCurve.IsClosed))
                p0 = null;
            result = p0;
            if (p1 != null)
            {
                double t1;
                firstCurve.ClosestPointTo(p1, out t1);
                double u1;
                secondCurve.ClosestPointTo(p1, out u1);
                if (IsInSpan(t1, firstLow, firstHigh, firstCurve.Domain, firstCurve.IsClosed) && IsInSpan(u1, secondLow, secondHigh, secondCurve.Domain, secondCurve.IsClosed))
                {
                    if (p0 == null)
                    {
                        result = p1;
                    }
                    else
                    {
                        firstCurve.ClosestPointTo(p0, out t0);
                        secondCurve.ClosestPointTo(p0, out u0);
                        Point3D firstAt0 = firstCurve.PointAt(t0);
                        Point3D secondAt0 = secondCurve.PointAt(u0);
                        Point3D firstAt1 = firstCurve.PointAt(t1);
                        Point3D secondAt1 = secondCurve.PointAt(u1);
                        // Squared gaps between the two curves' points at each candidate's
                        // parameters; the smaller gap marks the better candidate.
                        double gap1 = Vector3D.Subtract(firstAt1, secondAt1).LengthSquared;
                        double gap0 = Vector3D.Subtract(firstAt0, secondAt0).LengthSquared;
                        if (gap1 < gap0)
                            result = p1;
                    }
                }
            }
            if (result != null)
            {
                if (!IsOnCurveSpan(ref result, firstCurve, firstStart, firstEnd, tolerance) || !IsOnCurveSpan(ref result, secondCurve, secondStart, secondEnd, tolerance))
                    return null;
            }
        }
        return result;
    }

    /// <summary>
    /// Dispatches Line/Line, Line/Circle and Circle/Circle pairs to CompositeCurve, and any other
    /// type throws NotImplementedException. The same curve object on both sides returns false with
    /// no points.
    /// </summary>
    private static bool IntersectPrimitives(Plane plane, ICurve first, ICurve second, out Point3D p0, out Point3D p1)
    {
        p0 = null;
        p1 = null;
        if (first == second)
            return false;
        if (first is Line)
        {
            Line line = (Line)first;
            if (second is Circle)
            {
                Circle circle = (Circle)second;
                CompositeCurve.IntersectionLineCircle(line, circle, plane, out p0, out p1);
            }
            else if (second is Line)
            {
                Line otherLine = (Line)second;
                CompositeCurve.IntersectionLineLine((ICurve)line, (ICurve)otherLine, plane, out p0);
            }
            else
            {
                throw new NotImplementedException(StringResolver.Lookup(965870240));
            }
        }
        else
        {
            if (first is Circle)
            {
                Circle circle = (Circle)first;
                if (second is Circle)
                {
                    Circle otherCircle = (Circle)second;
                    CompositeCurve.IntersectionCircleCircle(circle, otherCircle, plane, out p0, out p1);
                }
                else if (second is Line)
                {
                    CompositeCurve.IntersectionLineCircle((Line)second, circle, plane, out p0, out p1);
                }
                else
                {
                    throw new NotImplementedException(StringResolver.Lookup(965870240));
                }
            }
            else
            {
                throw new NotImplementedException(StringResolver.Lookup(965870240));
            }
        }
        return true;
    }

    /// <summary>
    /// Parameter test with 1e-9 slack. low &lt;= high is a plain span, except that on a closed
    /// curve a span ending at the domain end also accepts the domain start, and the reverse. low
    /// &gt; high is a span across the seam. Example: domain [0, 6.28] with low 5 and high 1 accepts
    /// 6 and 0.5 and rejects 3.
    /// </summary>
    private static bool IsInSpan(double t, double low, double high, Interval domain, bool closed)
    {
        if (low <= high)
        {
            if (closed)
            {
                if (Math.Abs(domain.High - high) < 1e-09)
                    return t >= low - 1e-09 && t <= high + 1e-09 || Math.Abs(domain.Low - t) < 1e-09;
                if (Math.Abs(domain.Low - low) < 1e-09)
                    return t >= low - 1e-09 && t <= high + 1e-09 || Math.Abs(domain.High - t) < 1e-09;
            }
            return t >= low - 1e-09 && t <= high + 1e-09;
        }
        return t >= low - 1e-09 && t <= domain.High + 1e-09 || t >= domain.Low - 1e-09 && t <= high + 1e-09;
    }

    /// <summary>
    /// Projects the two vertices in curve direction, so low belongs to the earlier end. A low at
    /// the domain end wraps to the start; on a closed curve a high below low gets one Domain.High
    /// added so the span runs past the seam, and on an open curve the two are swapped. Example: a
    /// circle over [0, 6.283] with low 6.0 and high 0.5 gives 6.0 to 6.783.
    /// </summary>
    private static void GetSpan(HiddenLineVertex start, HiddenLineVertex end, ICurve curve, out double low, out double high)
    {
        if (start.IsForward)
        {
            curve.Project(start.WorldPoint, out low);
            curve.Project(end.WorldPoint, out high);
        }
        else
        {
            curve.Project(end.WorldPoint, out low);
            curve.Project(start.WorldPoint, out high);
        }
        if (low >= curve.Domain.High - 1e-09)
            low = low - curve.Domain.High;
        if (curve.IsClosed && high < low)
        {
            high = high + curve.Domain.High;
            return;
        }
        if (high < low)
        {
            double swap = high;
            high = low;
            low = swap;
        }
    }

    /// <summary>
    /// The curve of the edge leaving node: PreviousCurve at junctions and crossings, CurrentCurve
    /// otherwise.
    /// </summary>
    private static ICurve GetCurve(LinkedListNode<HiddenLineVertex> node)
    {
        return node.Value.PreviousCurve ?? node.Value.CurrentCurve;
    }

    /// <summary>
    /// Recognises two chains with the same vertex count that visit the same original pixels from
    /// some starting offset. The scan of second wraps to its second node, skipping the closing
    /// repeat of its head. For identical chains the outcome is decided here per mode, with
    /// Overlapping.
    /// </summary>
    private static bool HandleIdentical(ClipMode mode, VertexChain first, VertexChain second, List<VertexChain> chains, out ClipResult result)
    {
        result = ClipResult.Disjoint;
        if (first.GetVertices().Count != second.GetVertices().Count)
            return false;
        LinkedListNode<HiddenLineVertex> firstNode = first.GetVertices().First;
        LinkedListNode<HiddenLineVertex> secondNode = second.GetVertices().First;
        bool found = false;
        for (; secondNode != null; secondNode = secondNode.Next)
        {
            if (SameLocation(secondNode.Value, firstNode.Value))
            {
                found = true;
                break;
            }
        }
        bool identical = false;
        if (found)
        {
            identical = true;
            while (firstNode != null)
            {
                firstNode = firstNode.Next;
                if (firstNode == first.GetVertices().Last)
                    break;
                secondNode = secondNode.Next;
                if (secondNode == null)
                    secondNode = second.GetVertices().First.Next;
                if (!SameLocation(firstNode.Value, secondNode.Value))
                {
                    identical = false;
                    break;
                }
            }
        }
        if (identical)
        {
            switch (mode)
            {
                case ClipMode.Union:
                case ClipMode.Difference:
                    chains.Add(first);
                    result = ClipResult.Overlapping;
                    return true;
                case ClipMode.Intersection:
                    result = ClipResult.Overlapping;
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Settles the cases decidable from the inside flags alone: one chain wholly inside the other,
    /// or no crossings and no inside vertices at all. Returns true when ClipPair should stop and
    /// return chains as filled here.
    /// </summary>
    private static bool HandleNoCrossing(ClipMode mode, VertexChain first, VertexChain second, List<VertexChain> chains, out ClipResult result)
    {
        // AllVerticesVisible is true for a chain wholly inside the other with no crossings;
        // ContainsHiddenVertex is true for any crossing or inside vertex.
        bool firstInside = first.AllVerticesVisible();
        bool firstHidden = first.ContainsHiddenVertex();
        result = ClipResult.Overlapping;
        switch (mode)
        {
            case ClipMode.Difference:
                if (firstInside)
                {
                    chains.Add(first);
                }
                else if (second.AllVerticesVisible())
                {
                    chains.Add(second);
                    result = ClipResult.Contained;
                }
                else if (!firstHidden && !second.ContainsHiddenVertex())
                {
                    result = ClipResult.Disjoint;
                    return true;
                }
                break;
            case ClipMode.Union:
                if (firstInside)
                {
                    chains.Add(second);
                }
                else if (second.AllVerticesVisible())
                {
                    chains.Add(first);
                    result = ClipResult.Contained;
                }
                else if (!firstHidden && !second.ContainsHiddenVertex())
                {
                    chains.Add(first);
                    chains.Add(second);
                    result = ClipResult.Disjoint;
                }
                break;
            case ClipMode.Intersection:
                if (firstInside)
                    return true;
                if (second.AllVerticesVisible())
                {
                    result = ClipResult.Contained;
                    chains.Add(first);
                }
                break;
        }
        return chains.Count > 0;
    }

    /// <summary>
    /// Appends vertices in the current direction until Advance lands on a crossing or a visited
    /// vertex is met.
    /// </summary>
    private static void TraceOuter(VertexChain chain, ref LinkedListNode<HiddenLineVertex> node, ref bool forward)
    {
        do
        {
            HiddenLineVertex vertex = node.Value;
            if (vertex.IsVisited)
                break;
            chain.AppendVertex(vertex, forward);
        } while (Advance(ref node, forward));
    }

    /// <summary>
    /// At a crossing the direction becomes the opposite of IsFlipped; crossings and vertices
    /// outside the other chain are kept.
    /// </summary>
    private static void TraceUnion(VertexChain chain, bool alternate, bool isFirst, ref LinkedListNode<HiddenLineVertex> node, ref bool forward)
    {
        do
        {
            HiddenLineVertex vertex = node.Value;
            if (vertex.IsOccluded)
                forward = !vertex.IsFlipped;
            if (vertex.IsVisited)
                break;
            if (vertex.IsOccluded || !vertex.GetInsideCache())
                chain.AppendVertex(vertex, forward);
        } while (Advance(ref node, forward));
    }

    /// <summary>
    /// The first vertex of a loop resets the direction to forward, and each later crossing reverses
    /// it; every vertex passed is kept.
    /// </summary>
    private static void TraceIntersection(VertexChain chain, bool alternate, bool isFirst, ref LinkedListNode<HiddenLineVertex> node, ref bool forward)
    {
        do
        {
            HiddenLineVertex vertex = node.Value;
            if (chain.GetVertices().First == null)
                forward = true;
            else if (vertex.IsOccluded)
                forward = !forward;
            if (vertex.IsVisited)
                break;
            chain.AppendVertex(vertex, forward);
        } while (Advance(ref node, forward));
    }

    /// <summary>
    /// At a crossing the direction follows IsFlipped; crossings and vertices inside the other chain
    /// are kept.
    /// </summary>
    private static void TraceDifference(VertexChain chain, bool alternate, bool isFirst, ref LinkedListNode<HiddenLineVertex> node, ref bool forward)
    {
        do
        {
            HiddenLineVertex vertex = node.Value;
            if (vertex.IsOccluded)
                forward = vertex.IsFlipped;
            if (vertex.IsVisited)
                break;
            if (vertex.IsOccluded || vertex.GetInsideCache())
                chain.AppendVertex(vertex, forward);
        } while (Advance(ref node, forward));
    }

    /// <summary>
    /// Marks the current node visited and steps circularly. Landing on a crossing marks it too and
    /// returns false, ending the trace step; the caller then moves to the twin through NextNode, so
    /// the crossing's pixel enters the output through the twin.
    /// </summary>
    private static bool Advance(ref LinkedListNode<HiddenLineVertex> node, bool forward)
    {
        node.Value.IsVisited = true;
        node = forward ? Utility.CircularNext(node) : Utility.CircularPrevious(node);
        if (node.Value.IsOccluded)
        {
            node.Value.IsVisited = true;
            return false;
        }
        return true;
    }
}
