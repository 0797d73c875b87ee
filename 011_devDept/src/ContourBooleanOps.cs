/*
 * Computes Boolean union, intersection and difference of closed planar contours, and clips open
 * contours against closed regions, by snapping every vertex to a shared integer grid and walking
 * doubly linked vertex lists. Input curves are rotated to the XY plane and tessellated into
 * Contour objects. Each ContourVertex carries grid coordinates, a 3D position and the curves of
 * its edges. The pipeline nudges vertices off the other contour's segments, caches inside/outside
 * per vertex, inserts twin intersection nodes linked across both lists, then traces result loops
 * by jumping between twins and marking vertices visited. Vertex flags are shared mutable state, so
 * RunBoolean clears them and rebuilds the input lists afterwards.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Point = System.Drawing.Point;

/// <summary>2D Boolean via integer-grid scanning.</summary>
internal sealed partial class ContourBooleanOps
{
    public ContourBooleanOps() { }

    private static int SearchLimit = 10;

    /// <summary>
    /// Plain Euclidean distance between (a, b) and (c, d). TryIntersectSegments uses it to turn a
    /// grid hit point into a fraction along each segment.
    /// </summary>
    private static double Distance(double a, double b, double c, double d)
    {
        return Math.Sqrt((a - c) * (a - c) + (b - d) * (b - d));
    }

    /// <summary>
    /// Intersects segment a-b with segment c-d in grid space using the parametric cross-product
    /// form. i is the cross product of the two directions; zero means parallel or collinear, which
    /// is reported as no hit. Example: a=(0,0), b=(4,0), c=(2,-2), d=(2,2) gives i=16,
    /// h=(2*4-(-2)*0)/16=0.5, l=(0*2-4*(-2))/16=0.5, a hit at (2,0), e=f=0.5, and g at grid (2,0).
    /// </summary>
    private static bool TryIntersectSegments(ContourVertex a, ContourVertex b, ContourVertex c, ContourVertex d, ref double e, ref double f, ref ContourVertex g)
    {
        double h;
        double i = (double)(b.GridX - a.GridX) * (double)(d.GridY - c.GridY) - (double)(b.GridY - a.GridY) * (double)(d.GridX - c.GridX);
        if (i == 0d)
        {
            return false;
        }

        h = ((double)(c.GridX - a.GridX) * (double)(d.GridY - c.GridY) - (double)(c.GridY - a.GridY) * (double)(d.GridX - c.GridX)) / i;
        double l = ((double)(b.GridY - a.GridY) * (double)(c.GridX - a.GridX) - (double)(b.GridX - a.GridX) * (double)(c.GridY - a.GridY)) / i;

        // Both parameters must lie in [0,1], so touching at an endpoint counts as a hit. This
        // matters for the ray casts that call this method with a vertex as the ray's end.
        if (h < 0d || h > 1d || l < 0d || l > 1d)
        {
            return false;
        }

        double j = a.GridX + (h * (b.GridX - a.GridX));
        double k = a.GridY + (h * (b.GridY - a.GridY));
        // e and f are the hit's distance from each segment's start as a fraction of that segment's
        // length. Callers store them as ordering parameters for inserted nodes.
        e = Distance(a.GridX, a.GridY, j, k) / Distance(a.GridX, a.GridY, b.GridX, b.GridY);
        f = Distance(c.GridX, c.GridY, j, k) / Distance(c.GridX, c.GridY, d.GridX, d.GridY);
        if (e > 1d || f > 1d)
        {
            return false;
        }

        // The exact hit is rounded to the nearest grid cell, so two crossings less than half a
        // cell apart produce vertices at the same grid point.
        g = new ContourVertex((int)Math.Round(j), (int)Math.Round(k));
        return true;
    }

    /// <summary>
    /// Casts a horizontal segment from grid x a to vertex b, at b's height, and counts crossings
    /// with each consecutive pair of c's vertices. An odd count means inside. Only pairs in list
    /// order are tested, so a closing edge is counted only when the list repeats its first point at
    /// the end.
    /// </summary>
    private static bool IsInsideByRayCast(int a, ContourVertex b, LinkedList<ContourVertex> c)
    {
        LinkedListNode<ContourVertex> d;

        LinkedListNode<ContourVertex> e = new LinkedListNode<ContourVertex>(new ContourVertex());
        int f = 0;
        LinkedListNode<ContourVertex> g = Contour.CreateNode(a, b.GridY, null, false, false, false, 0d);
        ContourVertex h = new ContourVertex();

        for (d = c.First; d.Next != null; d = d.Next)
        {
            if (TryIntersectSegments(g.Value, b, d.Value, d.Next.Value, ref e.Value.Parameter, ref e.Value.Parameter, ref h))
            {
                f++;
            }
        }

        return f % 2 != 0;
    }

    /// <summary>
    /// Orients both inputs counter-clockwise, snapshots their vertex arrays and runs the
    /// two-contour Boolean. It then clears the flags of every result vertex and refreshes each
    /// result's grid box. The Boolean inserts intersection nodes into the inputs' lists and sets
    /// links on their vertices. Rebuilding each input from its saved array therefore leaves only
    /// the original vertex objects, with their intersection, visit, link and parameter fields
    /// cleared.
    /// </summary>
    private static IList<Contour> RunBoolean(Contour a, Contour b, IntegerGrid c, BooleanOperation2 d, double e, out ResultKind f)
    {
        a.EnsureCounterClockwise();
        b.EnsureCounterClockwise();
        IList<Contour> g;

        // The arrays must be taken before the Boolean runs, because they define which nodes
        // survive when the inputs are rebuilt.
        ContourVertex[] h = a.ToArray();
        ContourVertex[] i = b.ToArray();
        g = BooleanTwoContours(a, b, d, c, e, out f);
        g = ResetFlags(g);

        foreach (Contour j in g)
        {
            j.UpdateBoundsBox();
        }

        int k;
        int l;

        for (k = 0; k < h.Length; k++)
        {
            h[k].ResetFlags();
        }

        for (l = 0; l < i.Length; l++)
        {
            i[l].ResetFlags();
        }

        a.SetVertices(new LinkedList<ContourVertex>(h));
        b.SetVertices(new LinkedList<ContourVertex>(i));
        return g;
    }

    /// <summary>
    /// Clears the flags of every vertex in every contour and returns the same list, so it can be
    /// chained on a result.
    /// </summary>
    private static IList<Contour> ResetFlags(IList<Contour> a)
    {
        foreach (Contour i in a)
        {
            ResetFlags(i);
        }

        return a;
    }

    private static void ResetFlags(Contour a)
    {
        for (LinkedListNode<ContourVertex> b = a.GetVertices().First; b != null; b = b.Next)
        {
            b.Value.ResetFlags();
        }
    }

    /// <summary>
    /// Returns false for a null node; otherwise compares only the grid coordinates of b and c,
    /// ignoring any saved origin.
    /// </summary>
    private static bool IsSameGridNode(Contour a, LinkedListNode<ContourVertex> b, ref LinkedListNode<ContourVertex> c)
    {
        if (b == null)
        {
            return false;
        }

        return b.Value.GridX == c.Value.GridX && b.Value.GridY == c.Value.GridY;
    }

    // The Boolean below takes Union and Intersection the other way round: its Intersection branches
    // keep what lies outside the other contour (the union's outline, both inputs when they are
    // apart), its Union branches what lies inside both.
    internal static IList<Contour> ComputeUnion(Contour a, Contour b, IntegerGrid c, double d, out ResultKind e)
    {
        return RunBoolean(a, b, c, BooleanOperation2.Intersection, d, out e);
    }

    internal static IList<Contour> ComputeIntersection(Contour a, Contour b, IntegerGrid c, double d, out ResultKind e)
    {
        return RunBoolean(a, b, c, BooleanOperation2.Union, d, out e);
    }

    /// <summary>
    /// Difference does not report a ResultKind to its caller; the value from RunBoolean is
    /// discarded.
    /// </summary>
    internal static IList<Contour> ComputeDifference(Contour a, Contour b, IntegerGrid c, double d)
    {
        ResultKind e;
        return RunBoolean(a, b, c, BooleanOperation2.Difference, d, out e);
    }

    /// <summary>
    /// Clips or combines the closed curves a with the optional curves c on plane b, then turns each
    /// resulting contour back into a curve through Region.adqx, using the combined-bounds diagonal
    /// h as tolerance. Null conversions are skipped. Each curve in c whose contour ended with
    /// HasOverlap has its EntityData set to a resource string. ComputeMultiple sets HasOverlap when
    /// any vertex of that contour was visited during tracing.
    /// </summary>
    internal static IList<ICurve> ClipCurvesToRegions(IList<ICurve> a, Plane b, IList<ICurve> c, BooleanOperation2 d, out bool e, out ResultState f)
    {
        IList<Contour> g = BuildContours(a, b, c, d, out e, out double h, out List<Contour> i, out f);
        List<ICurve> j = new List<ICurve>();

        for (int l = 0; l < g.Count; l++)
        {
            ICurve k = Region.adqx(b, g[l], h);
            if (k != null)
            {
                j.Add(k);
            }
        }

        for (int m = 0; m < c.Count; m++)
        {
            if (i[m].HasOverlap)
            {
                ((Entity)c[m]).EntityData = StringResources.GetString(923227830);
            }
        }

        return j;
    }

    /// <summary>
    /// Tessellates every curve into sub-curves, 3D point lists and 2D point lists via Region.adqs,
    /// collecting 2D bounds per curve. One IntegerGrid is then built over all bounds, so every
    /// contour from a and c shares the same integer coordinates and grid comparisons between them
    /// are meaningful. f, the diagonal of the combined bounds, becomes the tolerance passed
    /// downstream.
    /// </summary>
    internal static IList<Contour> BuildContours(IList<ICurve> a, Plane b, IList<ICurve> c, BooleanOperation2 d, out bool e, out double f, out List<Contour> g, out ResultState h)
    {
        List<Contour> l = new List<Contour>();
        Transformation n = new Identity();

        List<IList<ICurve>> q = new List<IList<ICurve>>();
        List<IList<IList<Point3D>>> r = new List<IList<IList<Point3D>>>();
        List<Bounds2D> o = new List<Bounds2D>();

        foreach (ICurve s in a)
        {
            double x = Utility.altl((Entity)s);
            // The rotation from plane b to XY is set inside the first loop. The curves of c reuse
            // whatever transformation that loop left in n.
            n.Rotation(b, Plane.XY);
            Region.adqs(n, s, x, out IList<ICurve> y, out IList<IList<Point3D>> z, out IList<IList<Point2D>> al);
            r.Add(z);
            o.Add(new Bounds2D(al));
            q.Add(y);
        }

        List<IList<ICurve>> t = new List<IList<ICurve>>();
        List<IList<IList<Point3D>>> u = new List<IList<IList<Point3D>>>();
        List<Bounds2D> w = new List<Bounds2D>();

        if (c != null)
        {
            foreach (ICurve s in c)
            {
                double ar = Utility.altl((Entity)s);
                Region.adqs(n, s, ar, out IList<ICurve> y, out IList<IList<Point3D>> z, out IList<IList<Point2D>> al);
                t.Add(y);
                u.Add(z);
                w.Add(new Bounds2D(al));
            }
        }

        List<Bounds2D> w2 = new List<Bounds2D>(o);
        w2.AddRange(w);

        // The grid is sized from the union of the bounds of both curve sets.
        IntegerGrid m = Contour.CreateGridForBounds(Region.adpr, w2, out Point2D @as, out Point2D br);
        for (int j = 0; j < a.Count; j++)
        {
            l.Add(new Contour(b, r[j], o[j], q[j], m));
        }
        g = null;
        if (c != null)
        {
            g = new List<Contour>();
            for (int k = 0; k < c.Count; k++)
            {
                g.Add(new Contour(b, u[k], w[k], t[k], m));
            }
        }

        // Defaults for the two-contour path. ComputeMultiple overwrites e and h when cutters are
        // present.
        e = true;
        f = new Size2D(@as, br).Diagonal;
        h = ResultState.Union;

        if (g != null)
        {
            // With cutters present, the multi-contour path runs and its ResultKind is discarded.
            return ComputeMultiple(l, g, m, f, out _, out e, out h);
        }

        // Without cutters, only the first two contours built from a take part, so a must then hold
        // at least two curves.
        return BooleanTwoContours(l[0], l[1], d, m, f, out _);
    }

    /// <summary>
    /// Returns a thousandth of the bounding-box diagonal of a, never less than 1e-06. Example: a
    /// diagonal of 50 gives 0.05, while a diagonal of 0.0005 gives 5e-07, which is raised to 1e-06.
    /// </summary>
    internal static double ComputeTolerance(Entity a)
    {
        Point3D[] b = a.EstimateBoundingBox(null, null);
        // c and d start at opposite extremes so UpdateMinMax can fill them from the box corners.
        Point3D c = Point3D.MaxValue;
        Point3D d = Point3D.MinValue;
        Utility.UpdateMinMax(null, b, b.Length, c, d);

        Size3D f = new Size3D(c, d);
        double e = f.Diagonal * 0.001;
        if (e < 1e-06)
        {
            e = 1e-06;
        }

        return e;
    }

    /// <summary>
    /// Two-contour Boolean on a shared grid. If the inputs are identical it returns at once.
    /// Otherwise it nudges vertices off the other contour's segments, caches each vertex's side,
    /// inserts twin intersection nodes, and handles cases without crossings. Then it repeatedly
    /// picks an unvisited start vertex in a and walks, switching lists at every intersection
    /// through LinkNode, until it reaches a visited node. Each closed walk with more than two
    /// vertices becomes one output contour.
    /// </summary>
    private static IList<Contour> BooleanTwoContours(Contour a, Contour b, BooleanOperation2 c, IntegerGrid d, double e, out ResultKind f)
    {
        List<Contour> i = new List<Contour>();
        if (TryHandleIdentical(c, a, b, i, out f))
        {
            return i;
        }

        // s is given a GridMin one cell lower in both axes than d's, so ray starts taken from it
        // begin left of and below the grid minimum.
        IntegerGrid s = d;
        Point p = d.GridMin;
        p.X -= 1;
        p.Y -= 1;
        s.GridMin = p;

        // These flags are passed to MoveOutOfSegment as its side rule. True accepts a nudged spot
        // only outside the other contour; false accepts only inside. m is false just for
        // Intersection, and p2 is true just for Union.
        bool m = c != BooleanOperation2.Intersection;
        bool p2 = c != BooleanOperation2.Difference && c != BooleanOperation2.Intersection;

        // Nudging runs b, a, then b again. Moving a's vertices changes a's segments, which can
        // newly pass through b's vertices. Each pass may push vertices below GridMin, so the
        // minimum is expanded after each one.
        b.SplitByContour(a, d.GridMin, true, m);
        ExpandGridMin(d, b);

        a.SplitByContour(b, d.GridMin, true, p2);
        ExpandGridMin(d, a);

        b.SplitByContour(a, d.GridMin, true, m);
        ExpandGridMin(d, b);

        // Side caches are computed for ordinary vertices only, after all nudging, so no vertex
        // lies exactly on the other contour's segments. They must exist before
        // TryHandleContainment reads them.
        a.ComputeVertexSides(b, d.GridMin);
        b.ComputeVertexSides(a, d.GridMin);

        InsertIntersections(d, a, b, e);

        if (TryHandleContainment(c, a, b, i, out f))
        {
            return i;
        }

        // AssignFlags seeds its parity from the first node, so each list is first rotated to start
        // on an ordinary vertex where possible.
        a.RotateDeletedToEnd();
        b.RotateDeletedToEnd();
        a.AssignFlags();
        b.AssignFlags();

        // q is the walking direction shared by all trace calls: true means forward. n marks the
        // first candidate search, which for Intersection also skips intersection nodes.
        bool q = true;
        bool n = true;

        while (true)
        {
            bool j = true;
            // For Union, r is true when the chosen start is a leaving intersection; the traced
            // loop is then reversed before it is stored.
            LinkedListNode<ContourVertex> g = Contour.FindNextCandidate(a.GetVertices().First, c, n, out bool r);
            n = false;
            // The outer loop ends when the search yields nothing or an already visited node, so
            // each crossing loop is traced at most once.
            if (g == null || g.Value.IsVisited)
            {
                break;
            }

            if (c == BooleanOperation2.Difference && g.Value.IsIntersection)
            {
                g = AdvanceDifferenceStart(a, b, d, g);
                if (g.Value.IsVisited)
                {
                    break;
                }
            }

            // In Difference, a start vertex cached as inside b ends all tracing.
            if (g.Value.GetCachedInside() && c == BooleanOperation2.Difference)
            {
                break;
            }

            Contour h = new Contour(a.WorkingPlane);
            bool k = true;
            // Each trace call walks one list up to the next intersection, which MarkAndAdvance
            // marks visited. g then jumps to the twin in the other list, which is still unvisited,
            // so the next call continues there. The walk ends at a node without a twin or at a
            // visited twin.
            while (!g.Value.IsVisited)
            {
                switch (c)
                {
                    case BooleanOperation2.Union: TraceUnion(h, j, k, ref g, ref q); break;
                    case BooleanOperation2.Intersection: TraceIntersection(h, j, k, ref g, ref q); break;
                    case BooleanOperation2.Difference: TraceDifference(h, j, k, ref g, ref q); break;
                    default: break;
                }

                k = false;
                g = g.Value.LinkNode;
                j = !j;
                if (g == null)
                {
                    break;
                }
            }

            LinkedList<ContourVertex> l = h.GetVertices();
            if (l.Count > 0)
            {
                // Loops of one or two vertices are dropped. Larger loops are closed by repeating
                // the first vertex unless the last is already within tolerance of it, and
                // near-duplicate vertices are removed.
                if (l.Count > 2)
                {
                    CloseContour(c, h, l, e);
                    Contour.RemoveShortEdges(l, e);
                    if (r)
                    {
                        h.ReverseOrder();
                    }

                    if (c == BooleanOperation2.Difference)
                    {
                        // A Difference walk can pass twice through the same 3D point, so it is cut
                        // at such points into separate loops.
                        i.AddRange(SplitSelfTouching(h));
                    }
                    else
                    {
                        i.Add(h);
                    }
                }
            }
        }

        return i;
    }

    /// <summary>
    /// Builds a grid over the world bounds of both contours, computing a contour's bounds from its
    /// 2D positions first when none were set. Each contour is then rescaled into the new grid.
    /// ToGridSpace saves the previous grid coordinates so RestoreFromGrid can bring them back.
    /// </summary>
    private static IntegerGrid CreateGrid(Contour a, Contour b)
    {
        Point2D c = Point2D.MaxValue;
        Point2D d = Point2D.MinValue;

        if (a.GetMinPoint() == null)
        {
            a.UpdateBoundsFromGridPoints();
        }

        if (b.GetMinPoint() == null)
        {
            b.UpdateBoundsFromGridPoints();
        }

        Utility.UpdateMinMax(null, new[] { a.GetMinPoint(), a.GetMaxPoint(), b.GetMinPoint(), b.GetMaxPoint() }, 4, c, d);

        IntegerGrid e = new IntegerGrid(524288, c, d);
        a.ToGridSpace(e);
        b.ToGridSpace(e);

        return e;
    }

    /// <summary>
    /// Clips the open contours b against the closed regions a, all already on grid c. Open ends are
    /// first extended across nearby region curves. Vertices are nudged both ways, twin
    /// intersections are inserted for every pair, and paths are traced from qualifying
    /// intersections on the open contours. Regions that no path touched are then classified against
    /// the traced results. f reports whether a traced path closed on itself or any cutter was
    /// visited.
    /// </summary>
    private static IList<Contour> ComputeMultiple(IList<Contour> a, IList<Contour> b, IntegerGrid c, double d, out ResultKind e, out bool f, out ResultState g)
    {
        ExtendOpenEnds(a, b, c, d);

        int l, m, n;
        for (l = 0; l < b.Count; l++)
        {
            for (m = 0; m < a.Count; m++)
            {
                Contour s = a[m];
                // Vertices of each cutter are nudged with a side check. Against the first region
                // they must land outside it; against later regions, inside. Region vertices are
                // nudged with no side check.
                b[l].SplitByContour(s, c.GridMin, true, m == 0);
                ExpandGridMin(c, b[l]);
                s.SplitByContour(b[l], c.GridMin, false, false);
                ExpandGridMin(c, s);
            }
        }

        // Intersections are inserted with the region as first contour. Nodes placed in the
        // cutter's list therefore have the region as Owner.
        for (int o = 0; o < b.Count; o++)
        {
            foreach (Contour ai in a)
            {
                InsertIntersections(c, ai, b[o], d);
            }
        }

        List<Contour> p = new List<Contour>();

        // bfo is the walking direction shared by all TraceOpenPath calls, starting forward. n
        // indexes the cutter being scanned for a start.
        bool bfo = true;
        f = false;
        n = 0;

        while (true)
        {
            bool u = true;
            LinkedListNode<ContourVertex> i = b[n].GetVertices().First;
            LinkedListNode<ContourVertex> j = i;
            // Scans the current cutter circularly for an unvisited intersection where the cutter
            // heads into the material of the region owning that node. For a counter-clockwise
            // region the next vertex must be inside it; for a clockwise region, outside. When the
            // next node is itself an intersection, the previous vertex decides instead, or a
            // visited previous intersection accepts at once.
            do
            {
                if (j.Value.IsIntersection && !j.Value.IsVisited)
                {
                    LinkedListNode<ContourVertex> t = Utility.CircularPrevious(j);
                    LinkedListNode<ContourVertex> v = Utility.CircularNext(j);
                    bool q = j.Value.Owner.IsClockwise();
                    if (v.Value.IsIntersection)
                    {
                        if (t.Value.IsIntersection && t.Value.IsVisited)
                        {
                            break;
                        }

                        bool w = j.Value.Owner.IsInsideContour(t.Value);
                        if ((q && w) || (!q && !w))
                        {
                            break;
                        }
                    }

                    bool x = j.Value.Owner.IsInsideContour(v.Value);
                    if ((q && !x) || (!q && x))
                    {
                        break;
                    }
                }

                j = Utility.CircularNext(j);
                // After a full circle without a start, scanning stops if any path was already
                // traced. Otherwise it moves to the next cutter's first node. Past the last
                // cutter, the returned node is not a usable start, which ends the outer loop.
                if (ReferenceEquals(j.Value, i.Value))
                {
                    if (p.Count != 0)
                    {
                        break;
                    }

                    n++;
                    if (n >= b.Count)
                    {
                        break;
                    }

                    j = i = b[n].GetVertices().First;
                }
            } while (j != null);

            i = j;
            if (i == null || i.Value.IsVisited || !i.Value.IsIntersection)
            {
                break;
            }

            Contour k = new Contour(a[0].WorkingPlane);
            // A path alternates between cutter and region through twins. It stops at a node
            // without a twin, or when it comes back to the grid point where it began after the
            // first vertex.
            while (!i.Value.IsVisited)
            {
                TraceOpenPath(k, ref i, ref bfo);

                i = i.Value.LinkNode;
                u = !u;
                if (i == null || (IsSameGridPoint(i.Value, k.GetVertices().First.Value) && k.GetVertices().Count > 1))
                {
                    break;
                }
            }

            LinkedList<ContourVertex> r = k.GetVertices();
            if (r.Count > 0)
            {
                if (r.Count > 2)
                {
                    // Returning to the start point means the path closed into a loop, which is
                    // reported through f.
                    if (i != null && IsSameGridPoint(i.Value, k.GetVertices().First.Value))
                    {
                        f = true;
                    }

                    CloseContour(BooleanOperation2.Intersection, k, r, d);
                    Contour.RemoveShortEdges(r, d);
                    p.Add(k);
                }
            }
        }

        // Any cutter with a visited vertex took part in a result and is flagged, which
        // ClipCurvesToRegions later turns into EntityData.
        foreach (Contour ai in b)
        {
            foreach (ContourVertex cp in ai.GetVertices())
            {
                if (cp.IsVisited)
                {
                    ai.HasOverlap = true;
                    f = true;
                    break;
                }
            }
        }

        // Regions with no visited vertex were not crossed by any path. ClassifyNesting may still
        // move them into the result when they lie inside a traced loop.
        List<Contour> z = new List<Contour>();
        foreach (Contour al in a)
        {
            bool ar = false;
            foreach (ContourVertex cl in al.GetVertices())
            {
                if (cl.IsVisited)
                {
                    ar = true;
                    break;
                }
            }

            if (!ar)
            {
                z.Add(al);
            }
        }

        g = ClassifyNesting(z, p);

        e = ResultKind.SimpleUnion;

        return p;
    }

    /// <summary>
    /// Extends the open contours in b so their ends reach region curves. For each region, the
    /// distinct AltEdge curves are collected in vertex order, skipping consecutive repeats and
    /// dropping the last when there are several. For each end of each open contour with at least
    /// two vertices, the nearest curve onto whose domain the end projects is chosen. TryExtendEnd
    /// then decides whether and where a new end vertex is added.
    /// </summary>
    private static void ExtendOpenEnds(IList<Contour> a, IList<Contour> b, IntegerGrid c, double d)
    {
        List<ICurve>[] cl = new List<ICurve>[a.Count];
        for (int o = 0; o < a.Count; o++)
        {
            List<ICurve> p = new List<ICurve>();
            ICurve t = null;
            foreach (ContourVertex u in a[o].GetVertices())
            {
                if (u.AltEdge != null && !ReferenceEquals(u.AltEdge, t))
                {
                    t = u.AltEdge;
                    p.Add(t);
                }
            }

            if (p.Count > 1)
            {
                p.RemoveAt(p.Count - 1);
            }

            cl[o] = p;
        }

        foreach (Contour h in b)
        {
            LinkedListNode<ContourVertex> e = h.GetVertices().First;
            LinkedListNode<ContourVertex> g = h.GetVertices().Last;
            if (e.Next != null)
            {
                for (int j = 0; j < a.Count; j++)
                {
                    double cp = 0d;
                    double cs = 0d;
                    Point3D ct = null;
                    Point3D cu = null;

                    double k = double.MaxValue;
                    double l = double.MaxValue;
                    ICurve r = null;
                    ICurve s = null;

                    bool cx = false;
                    bool cy = false;

                    foreach (ICurve f in cl[j])
                    {
                        f.GetTightBBox(out Point3D v, out Point3D w);
                        Point3D x = new Point3D(0, 0, 0);
                        Point3D y = new Point3D(0, 0, 0);
                        // The curve's tight box is grown by the best distance found so far. That
                        // distance starts at double.MaxValue, so the first curve's box accepts any
                        // point; later boxes shrink as closer matches appear.
                        x.X = v.X - k;
                        x.Y = v.Y - k;
                        y.X = w.X + k;
                        y.Y = w.Y + k;

                        if (!cx && Utility.IsPointInsideOrOntoBBox2D(e.Value.Position3D, x, y) && f.Project(e.Value.Position3D, out double z) && (z >= f.Domain.Low && z <= f.Domain.High))
                        {
                            Point3D do2 = f.PointAt(z);
                            double ar = Point3D.Distance(e.Value.Position3D, do2);
                            if (ar < k)
                            {
                                // Once a match is within Utility.also relative to d, the search
                                // for this end stops and later curves are not tried.
                                if (ar / d < Utility.also)
                                {
                                    cx = true;
                                }

                                k = ar;
                                cp = z;
                                ct = do2;
                                r = f;
                            }
                        }

                        Point3D as2 = new Point3D(0, 0, 0);
                        Point3D br = new Point3D(0, 0, 0);
                        as2.X = v.X - l;
                        as2.Y = v.Y - l;
                        br.X = w.X + l;
                        br.Y = w.Y + l;

                        if (!cy && Utility.IsPointInsideOrOntoBBox2D(g.Value.Position3D, as2, br) && f.Project(g.Value.Position3D, out double bw) && (bw >= f.Domain.Low && bw <= f.Domain.High))
                        {
                            Point3D dv = f.PointAt(bw);
                            double by = Point3D.Distance(g.Value.Position3D, dv);
                            if (by < l)
                            {
                                if (by / d < Utility.also)
                                {
                                    cy = true;
                                }

                                l = by;
                                cs = bw;
                                cu = dv;
                                s = f;
                            }
                        }
                    }

                    // On success, a straight edge from the new vertex to the old first vertex is
                    // prepended. The old vertex keeps its previous edge as AltEdge and takes the
                    // new line as Edge. The line becomes a trim curve when the matched region
                    // curve is one.
                    if (r != null && TryExtendEnd(a[j], c, r, e, e.Next, h, d, false, out ContourVertex i2, cp, ct))
                    {
                        ICurve m = new Line(i2.Position3D, e.Value.Position3D);
                        m.EdgeIndex = e.Value.Edge.EdgeIndex;
                        m.FromBooleanIntersection = e.Value.Edge.FromBooleanIntersection;
                        if (r is TrimCurve)
                        {
                            m = m.GetNurbsForm().CreateTrimCurve(m);
                        }

                        i2.Edge = m;
                        e.Value.AltEdge = e.Value.Edge;
                        e.Value.Edge = i2.Edge;
                        h.GetVertices().AddFirst(i2);
                        e = h.GetVertices().First;
                    }

                    // The tail is handled symmetrically. The new line runs from the old last
                    // vertex to the new one and is stored as the old last vertex's AltEdge.
                    if (s != null && TryExtendEnd(a[j], c, s, g, g.Previous, h, d, true, out ContourVertex i2b, cs, cu))
                    {
                        ICurve n = new Line(g.Value.Position3D, i2b.Position3D);
                        n.EdgeIndex = g.Value.Edge.EdgeIndex;
                        n.FromBooleanIntersection = g.Value.Edge.FromBooleanIntersection;
                        if (s is TrimCurve)
                        {
                            n = n.GetNurbsForm().CreateTrimCurve(n);
                        }

                        i2b.Edge = n;
                        g.Value.AltEdge = i2b.Edge;
                        h.GetVertices().AddLast(i2b);
                        g = h.GetVertices().Last;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides whether the open end d, whose neighbour is e, should be pushed across region curve
    /// c, and computes the new end vertex. If d is farther than g from its projection k on c, the
    /// end's own edge span between d and e must intersect c; otherwise nothing is added. The
    /// segment d-e must also not already cross c's grid segments in region a. The new vertex lies
    /// past the nearest crossing of a long ray from d with those segments.
    /// </summary>
    private static bool TryExtendEnd(Contour a, IntegerGrid b, ICurve c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, Contour f, double g, bool h, out ContourVertex i, double j, Point3D k)
    {
        i = null;

        if (!Point3D.AreEqual(d.Value.Position3D, k, g))
        {
            ICurve t = d.Value.Edge;
            ICurve v;
            if (h)
            {
                // h selects the tail case, where the span runs from the neighbour to the end; at
                // the head it runs from the end to the neighbour.
                t.SubCurve(e.Value.Position3D, d.Value.Position3D, out v);
            }
            else
            {
                t.SubCurve(d.Value.Position3D, e.Value.Position3D, out v);
            }

            if (v != null)
            {
                Point3D[] q = c.IntersectWith(v, 0, true);
                if (q == null || q.Length == 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        Vector3D r = c.TangentAt(j);
        d.Value.Edge.Project(d.Value.Position3D, out double ar);
        Vector3D w = d.Value.Edge.TangentAt(ar);

        Segment2D x = new Segment2D(d.Value.GridX, d.Value.GridY, e.Value.GridX, e.Value.GridY);
        List<Point2D> m = new List<Point2D>();

        if (CrossesCurveSegments(a, c, x))
        {
            return false;
        }

        // The ray length is the sum of the two components returned by b.alpd().
        Point p = b.alpd();
        double o = p.X + p.Y;

        Vector2D l;
        Segment2D n;

        // If the end's edge runs nearly parallel to c, the ray follows a normal of c's tangent,
        // trying the opposite normal when the first finds no crossing. Otherwise it continues the
        // direction from e to d.
        if (Vector3D.AreParallel(r, w, 0.1))
        {
            l = new Vector2D(r.Y, -r.X);
            l.Normalize();
            l.X *= o;
            l.Y *= o;
            n = new Segment2D(d.Value.GridX, d.Value.GridY, d.Value.GridX + l.X, d.Value.GridY + l.Y);

            CollectSegmentIntersections(a, c, m, n);
            if (m.Count == 0)
            {
                l.Negate();
                n = new Segment2D(d.Value.GridX, d.Value.GridY, d.Value.GridX + l.X, d.Value.GridY + l.Y);
                CollectSegmentIntersections(a, c, m, n);
            }
        }
        else
        {
            l = new Vector2D(d.Value.GridX - e.Value.GridX, d.Value.GridY - e.Value.GridY);
            l.Normalize();
            l.X *= o;
            l.Y *= o;
            n = new Segment2D(d.Value.GridX, d.Value.GridY, d.Value.GridX + l.X, d.Value.GridY + l.Y);

            CollectSegmentIntersections(a, c, m, n);
        }

        if (m.Count == 0)
        {
            return false;
        }

        List<double> s = new List<double>(m.Count);
        for (int q = 0; q < m.Count; q++)
        {
            s.Add(n.ClosestPointTo(m[q]));
        }

        // The smallest parameter along the ray is the crossing nearest to d.
        s.Sort();
        double z = s[0];

        Point2D u = n.PointAt(z);
        l = new Vector2D(u.X - d.Value.GridX, u.Y - d.Value.GridY);

        double al = l.Length;
        l.Normalize();
        // The vector to the crossing is lengthened by 4 grid units and rounded away from zero.
        // Example: d=(100,50), e=(90,50), crossing at (130,50): length 30 becomes 34, so the new
        // vertex is at (134,50).
        l *= al + 4d;

        i = (ContourVertex)d.Value.Clone();
        i.Position3D = k;
        i.GridX += RoundAwayFromZero(l.X);
        i.GridY += RoundAwayFromZero(l.Y);

        b.ScaleToWorld(i.GridX, i.GridY, out double @as, out double br);

        // The 3D position of the new vertex is derived from its final grid point through the
        // working plane.
        i.Position3D = f.WorkingPlane.PointAt(@as, br);

        return true;
    }

    /// <summary>
    /// Tests segment c against every grid segment of a whose end vertex has b as its Edge, matched
    /// by reference. The intersection tolerance is the shorter of the two segment lengths, with
    /// 1e-09 as the second tolerance.
    /// </summary>
    private static bool CrossesCurveSegments(Contour a, ICurve b, Segment2D c)
    {
        LinkedListNode<ContourVertex> d = a.GetVertices().First;
        LinkedListNode<ContourVertex> e = d.Next;

        for (; d != null; d = e)
        {
            e = d.Next;

            if (e == null)
            {
                break;
            }

            if (ReferenceEquals(e.Value.Edge, b))
            {
                Segment2D f = new Segment2D(d.Value.GridX, d.Value.GridY, e.Value.GridX, e.Value.GridY);

                double g = Math.Min(c.Length, f.Length);
                if (Segment2D.Intersection(c, f, out _, out _, g, 1e-09) != IntersectionStatus.None)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan as CrossesCurveSegments, but it collects every hit point. An overlapping pair can
    /// add two points.
    /// </summary>
    private static void CollectSegmentIntersections(Contour a, ICurve b, List<Point2D> c, Segment2D d)
    {
        LinkedListNode<ContourVertex> e = a.GetVertices().First;
        LinkedListNode<ContourVertex> f = e.Next;

        for (; e != null; e = f)
        {
            f = e.Next;

            if (f == null)
            {
                break;
            }

            if (ReferenceEquals(f.Value.Edge, b))
            {
                Segment2D g = new Segment2D(e.Value.GridX, e.Value.GridY, f.Value.GridX, f.Value.GridY);

                double h = Math.Min(d.Length, g.Length);
                if (Segment2D.Intersection(d, g, out Point2D i, out Point2D j, h, 1e-09) != IntersectionStatus.None)
                {
                    if (i != null) { c.Add(i); }

                    if (j != null) { c.Add(j); }
                }
            }
        }
    }

    /// <summary>
    /// Rounds to the next integer farther from zero: 2.1 gives 3, -2.1 gives -3, and 0 stays 0.
    /// Offsets computed in TryExtendEnd are therefore never shortened.
    /// </summary>
    private static int RoundAwayFromZero(double a)
    {
        if (a > 0) return (int)Math.Ceiling(a);
        if (a < 0) return (int)Math.Floor(a);
        return (int)a;
    }

    /// <summary>
    /// Decides whether regions a that no path crossed belong to the traced results b, by
    /// point-in-polygon tests on grid polygons. A region whose first vertex lies inside a
    /// counter-clockwise result is moved into b; inside a clockwise result, the next result is
    /// tried instead. A region containing the first point of a clockwise result is moved too, and
    /// the state becomes DifferenceMaterial. A second pass moves any remaining region whose first
    /// vertex lies inside a region already moved.
    /// </summary>
    private static ResultState ClassifyNesting(List<Contour> a, List<Contour> b)
    {
        ResultState k = ResultState.SimpleUnion;
        // l is fixed at the initial result count, so regions appended to b during this loop are
        // not themselves tested as containers.
        int l = b.Count;
        Point2D[][] g = new Point2D[l][];
        Point2D[][] f = new Point2D[a.Count][];
        List<Point2D[]> h = new List<Point2D[]>();

        for (int c = 0; c < a.Count; c++)
        {
            Contour i = a[c];
            f[c] = ToGridPolygon(i);

            for (int d = 0; d < l; d++)
            {
                if (g[d] == null)
                {
                    g[d] = ToGridPolygon(b[d]);
                }

                ContourVertex m = i.GetVertices().First.Value;
                bool n = b[d].IsClockwise();

                if (Utility.PointInPolygon(new Point2D(m.GridX, m.GridY), g[d]))
                {
                    if (n)
                    {
                        continue;
                    }

                    b.Add(i);
                    a.RemoveAt(c);
                    h.Add(f[c]);
                    f[c] = null;
                    // After RemoveAt, c is stepped back so the region that shifted into this index
                    // is processed next. Its polygon then overwrites f at that index.
                    c--;
                    break;
                }

                if (Utility.PointInPolygon(g[d][0], f[c]))
                {
                    if (n)
                    {
                        b.Add(i);
                        a.RemoveAt(c);
                        h.Add(f[c]);
                        f[c] = null;
                        c--;
                        k = ResultState.DifferenceMaterial;
                        break;
                    }
                }
            }
        }

        for (int e = 0; e < a.Count; e++)
        {
            for (int j = 0; j < h.Count; j++)
            {
                ContourVertex o = a[e].GetVertices().First.Value;
                if (Utility.PointInPolygon(new Point2D(o.GridX, o.GridY), h[j]))
                {
                    b.Add(a[e]);
                    a.RemoveAt(e);
                    e--;
                    break;
                }
            }
        }

        return k;
    }

    /// <summary>
    /// Grid coordinates of every vertex in list order, ignoring saved origins.
    /// </summary>
    private static Point2D[] ToGridPolygon(Contour a)
    {
        int b = 0;
        Point2D[] c = new Point2D[a.GetVertices().Count];
        foreach (ContourVertex d in a.GetVertices())
        {
            c[b++] = new Point2D(d.GridX, d.GridY);
        }

        return c;
    }

    /// <summary>
    /// Compares the pre-nudge coordinates when a vertex has saved them, so a moved vertex still
    /// matches its original point. Example: a at grid (12,6) with origin (10,10) matches b at
    /// (10,10) that has no origin.
    /// </summary>
    internal static bool IsSameGridPoint(ContourVertex a, ContourVertex b)
    {
        int c, d;
        if (a.HasOrigin)
        {
            c = a.OriginX;
            d = a.OriginY;
        }
        else
        {
            c = a.GridX;
            d = a.GridY;
        }

        int e, f;
        if (b.HasOrigin)
        {
            e = b.OriginX;
            f = b.OriginY;
        }
        else
        {
            e = b.GridX;
            f = b.GridY;
        }

        return c == e && d == f;
    }

    /// <summary>
    /// For every span of b between ordinary vertices, tests every span of c. SkipNonCrossing
    /// stretches a span's end past intersection nodes already inserted, so a span is always tested
    /// between its original vertices. i is the active curve of b's span; it is passed by reference
    /// because refinement can replace it with a line for the remaining tests.
    /// </summary>
    private static void InsertIntersections(IntegerGrid a, Contour b, Contour c, double d)
    {
        for (LinkedListNode<ContourVertex> e = b.GetVertices().First; e.Next != null; e = e.Next)
        {
            if (!e.Value.IsIntersection)
            {
                ICurve i = GetActiveCurve(e);
                LinkedListNode<ContourVertex> g = Contour.SkipNonCrossing(e.Next);
                for (LinkedListNode<ContourVertex> f = c.GetVertices().First; f.Next != null; f = f.Next)
                {
                    if (!f.Value.IsIntersection)
                    {
                        LinkedListNode<ContourVertex> h = Contour.SkipNonCrossing(f.Next);
                        TryInsertIntersection(a, b, c, e, g, f, h, d, ref i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The integer grid test runs first, and only a grid hit triggers the precise curve
    /// intersection and node insertion.
    /// </summary>
    private static bool TryInsertIntersection(IntegerGrid a, Contour b, Contour c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, LinkedListNode<ContourVertex> f, LinkedListNode<ContourVertex> g, double h, ref ICurve i)
    {
        double j = 0;
        double k = 0;
        ContourVertex l = null;

        return TryIntersectSegments(d.Value, e.Value, f.Value, g.Value, ref j, ref k, ref l) && InsertIntersectionPoint(a, b, c, d, e, f, g, h, ref i, l, j, k, false);
    }

    /// <summary>
    /// Finds the 3D point for a grid crossing between span d-e and span f-g. It tries the exact
    /// curve intersection first. If that fails and d lies on the other span's curve, d's point and
    /// grid data are used, or likewise f's point on the first span. Otherwise both spans are
    /// replaced by straight lines and intersected. No node is inserted when either span lacks an
    /// Edge.
    /// </summary>
    private static bool InsertIntersectionPoint(IntegerGrid a, Contour b, Contour c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, LinkedListNode<ContourVertex> f, LinkedListNode<ContourVertex> g, double h, ref ICurve i, ContourVertex j, double k, double l, bool m)
    {
        bool n = false;
        Point3D o = null;

        ICurve p = GetActiveCurve(f);

        if (d.Value.Edge != null && f.Value.Edge != null)
        {
            o = IntersectCurves(b.WorkingPlane, d.Value, e.Value, f.Value, g.Value, i, p, h, out _);
            if (o == null)
            {
                o = d.Value.Position3D;

                if (IsOnCurveSpan(ref o, p, f.Value, g.Value, h))
                {
                    j.GridX = d.Value.GridX;
                    j.GridY = d.Value.GridY;
                    j.OriginY = d.Value.OriginY;
                    j.OriginX = d.Value.OriginX;
                    j.HasOrigin = d.Value.HasOrigin;
                }
                else
                {
                    o = f.Value.Position3D;

                    if (IsOnCurveSpan(ref o, i, d.Value, e.Value, h))
                    {
                        j.GridX = f.Value.GridX;
                        j.GridY = f.Value.GridY;
                        j.OriginY = f.Value.OriginY;
                        j.OriginX = f.Value.OriginX;
                        j.HasOrigin = f.Value.HasOrigin;
                    }
                    else
                    {
                        RefineWithLines(a, b, c, d, e, f, g, j, ref o, ref i, ref p);
                    }
                }
            }
        }

        if (o == null)
        {
            return n;
        }

        j.Position3D = o;

        LinkIntersectionNodes(j, b, c, d, e, f, g, i, p, k, l);

        return n;
    }

    /// <summary>
    /// Last-resort refinement: h gets a 2D position from its grid cell, and both span curves are
    /// replaced by straight lines through their end vertices. Their in-plane intersection becomes
    /// the point, falling back to the grid point mapped onto the working plane when the lines do
    /// not meet. Spans that were trim curves are rebuilt as trim curves.
    /// </summary>
    private static void RefineWithLines(IntegerGrid a, Contour b, Contour c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, LinkedListNode<ContourVertex> f, LinkedListNode<ContourVertex> g, ContourVertex h, ref Point3D i, ref ICurve j, ref ICurve k)
    {
        a.ScaleToWorld(h.GridX, h.GridY, out double l, out double m);
        h.Position2D = new Point2D(l, m);

        bool o = j is TrimCurve;
        bool n = k is TrimCurve;

        j = ReplaceWithLine(d, e, j);
        k = ReplaceWithLine(f, g, k);

        if (!Utility.IntersectionLineLine(j, k, b.WorkingPlane, out i))
        {
            i = b.WorkingPlane.PointAt(l, m);
        }

        if (o)
        {
            j = ((TrimCurve)j).GetNurbsForm().CreateTrimCurve(((TrimCurve)j).Edge);
        }

        if (n)
        {
            k = ((TrimCurve)k).GetNurbsForm().CreateTrimCurve(((TrimCurve)k).Edge);
        }

        h.Position3D = i;
    }

    /// <summary>
    /// Builds a line over the span a-b, running in the span curve's own direction as given by
    /// IsForward. It is converted to a trim curve with the same edge index and flag when the
    /// original was one. The line becomes a's AltEdge and b's Edge, keeping b's former Edge as its
    /// AltEdge if none was set. Intersection nodes inside the span are moved onto the line.
    /// </summary>
    private static ICurve ReplaceWithLine(LinkedListNode<ContourVertex> a, LinkedListNode<ContourVertex> b, ICurve c)
    {
        ICurve d;
        if (a.Value.IsForward)
        {
            d = new Line(a.Value.Position3D, b.Value.Position3D);
        }
        else
        {
            d = new Line(b.Value.Position3D, a.Value.Position3D);
        }

        if (c is TrimCurve)
        {
            d = d.GetNurbsForm().CreateTrimCurve(((TrimCurve)c).Edge);
            d.EdgeIndex = c.EdgeIndex;
            d.FromBooleanIntersection = c.FromBooleanIntersection;
        }

        a.Value.AltEdge = d;

        if (b.Value.AltEdge == null)
        {
            b.Value.AltEdge = b.Value.Edge;
        }

        b.Value.Edge = d;

        ProjectOntoCurve(a, b, d);

        return d;
    }

    /// <summary>
    /// Snaps every node strictly between a and b onto curve c and retargets both the node and its
    /// twin to c. Every node in that range is expected to have a LinkNode.
    /// </summary>
    private static void ProjectOntoCurve(LinkedListNode<ContourVertex> a, LinkedListNode<ContourVertex> b, ICurve c)
    {
        for (LinkedListNode<ContourVertex> d = a.Next; !ReferenceEquals(d, b); d = d.Next)
        {
            c.ClosestPointTo(d.Value.Position3D, out double e);
            d.Value.Position3D = c.PointAt(e);
            d.Value.AltEdge = c;
            d.Value.LinkNode.Value.Edge = c;
        }
    }

    /// <summary>
    /// Clones a as a new ordinary vertex with Edge e, AltEdge f and parameter 0. Neighbour c takes
    /// e as AltEdge, and d keeps its old Edge as AltEdge before taking f.
    /// </summary>
    private static ContourVertex CreateSplitVertex(ContourVertex a, Contour b, LinkedListNode<ContourVertex> c, LinkedListNode<ContourVertex> d, Line e, Line f)
    {
        ContourVertex g = (ContourVertex)a.Clone();
        g.IsIntersection = false;
        g.Edge = e;
        g.AltEdge = f;
        g.Parameter = 0;
        g.IsNew = true;

        c.Value.AltEdge = e;
        d.Value.AltEdge = d.Value.Edge;
        d.Value.Edge = f;

        return g;
    }

    /// <summary>
    /// Creates twin intersection nodes at the same grid point and 3D position. One goes into b's
    /// list between d and e, ordered by parameter j; the other into c's list between f and g,
    /// ordered by k. Each node's Owner is the opposite contour and its Edge the opposite contour's
    /// curve, so a trace continuing from a twin follows the other contour's geometry. Directions
    /// are copied from the span starts.
    /// </summary>
    private static void LinkIntersectionNodes(ContourVertex a, Contour b, Contour c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, LinkedListNode<ContourVertex> f, LinkedListNode<ContourVertex> g, ICurve h, ICurve i, double j, double k)
    {
        LinkedListNode<ContourVertex> l = Contour.CreateNode(a.GridX, a.GridY, a.Position3D, true, false, false, j);
        LinkedListNode<ContourVertex> m = Contour.CreateNode(a.GridX, a.GridY, a.Position3D, true, false, false, k);

        l.Value.CopyOriginFrom(a);
        m.Value.CopyOriginFrom(a);

        l.Value.Edge = i;
        l.Value.AltEdge = h;

        m.Value.Edge = h;
        m.Value.AltEdge = i;

        l.Value.LinkNode = m;
        l.Value.Owner = c;

        m.Value.LinkNode = l;
        m.Value.Owner = b;

        l.Value.IsForward = d.Value.IsForward;
        m.Value.IsForward = f.Value.IsForward;

        b.InsertVertexOrdered(l, d, e);
        c.InsertVertexOrdered(m, f, g);
    }

    /// <summary>
    /// Curve-first variant: inserts a twin pair only when the precise intersection lies on both
    /// spans. The grid point comes from mapping the point's parameter along the 3D chord c-d onto
    /// the grid segment, then truncating to integers.
    /// </summary>
    private static bool TryInsertCurveIntersection(Contour a, Contour b, LinkedListNode<ContourVertex> c, LinkedListNode<ContourVertex> d, LinkedListNode<ContourVertex> e, LinkedListNode<ContourVertex> f, double g)
    {
        if (c == null || d == null || e == null || f == null)
        {
            return false;
        }

        ICurve i = GetActiveCurve(c);
        ICurve j = GetActiveCurve(e);
        Point3D h = IntersectCurves(a.WorkingPlane, c.Value, d.Value, e.Value, f.Value, i, j, g, out _);

        if (h == null || !IsOnCurveSpan(ref h, i, c.Value, d.Value, g) || !IsOnCurveSpan(ref h, j, e.Value, f.Value, g))
        {
            return false;
        }

        Segment3D m = new Segment3D(c.Value.Position3D, d.Value.Position3D);
        Segment3D p = new Segment3D(e.Value.Position3D, f.Value.Position3D);

        double k = m.Project(h);
        double n = p.Project(h);

        Segment2D r = new Segment2D(c.Value.GridX, c.Value.GridY, d.Value.GridX, d.Value.GridY);
        Point2D l = r.PointAt(k);

        ContourVertex q = new ContourVertex((int)l.X, (int)l.Y);
        q.Position3D = h;

        LinkIntersectionNodes(q, a, b, c, d, e, f, i, j, k, n);

        return true;
    }

    /// <summary>
    /// Moves a forward past intersection nodes, ending on an ordinary node or null.
    /// </summary>
    private static void SkipIntersectionsForward(ref LinkedListNode<ContourVertex> a)
    {
        while (a != null && a.Value.IsIntersection)
        {
            a = a.Next;
        }
    }

    /// <summary>
    /// Moves a backward past intersection nodes, ending on an ordinary node or null.
    /// </summary>
    private static void SkipIntersectionsBackward(ref LinkedListNode<ContourVertex> a)
    {
        while (a != null && a.Value.IsIntersection)
        {
            a = a.Previous;
        }
    }

    /// <summary>
    /// Replaces the curve of span b-c with a line, or with the trim curve from e's NURBS form when
    /// e is a trim curve. Each intersection node inside the span gets a new parameter: its grid
    /// distance from b over the span's grid length, so a node 4 units along a 10-unit span gets
    /// 0.4. Its position, shared with its twin, is recomputed by IntersectCurves and can become
    /// null.
    /// </summary>
    private static ICurve ReplaceSpanCurve(Plane a, LinkedListNode<ContourVertex> b, LinkedListNode<ContourVertex> c, Line d, ICurve e, double f)
    {
        ICurve h = new Line(b.Value.Position3D, c.Value.Position3D);
        if (e is TrimCurve)
        {
            h = ((TrimCurve)e).GetNurbsForm().GetTrimCurve();
        }

        Segment2D s = new Segment2D(b.Value.GridX, b.Value.GridY, c.Value.GridX, c.Value.GridY);
        double j = s.Length;

        b.Value.AltEdge = h;

        if (c.Value.AltEdge == null)
        {
            c.Value.AltEdge = c.Value.Edge;
        }

        c.Value.Edge = h;

        for (LinkedListNode<ContourVertex> g = b.Next; !ReferenceEquals(g, c); g = g.Next)
        {
            Segment2D k = new Segment2D(b.Value.GridX, b.Value.GridY, g.Value.GridX, g.Value.GridY);
            g.Value.Parameter = k.Length / j;
            g.Value.AltEdge = h;
            g.Value.LinkNode.Value.Edge = h;
            LinkedListNode<ContourVertex> i = g.Value.LinkNode;
            FindNonIntersectionNeighbors(i, out LinkedListNode<ContourVertex> m, out LinkedListNode<ContourVertex> n);
            ContourVertex p = g.Value;
            bool o;
            Point3D l;
            i.Value.Position3D = l = IntersectCurves(a, b.Value, c.Value, m.Value, n.Value, d, g.Value.Edge, f, out o);
            p.Position3D = l;
        }

        return h;
    }

    /// <summary>
    /// Walks backward and forward from a to the nearest ordinary vertices; a itself is returned for
    /// both when it is ordinary. The list must hold an ordinary vertex on each side of a.
    /// </summary>
    private static void FindNonIntersectionNeighbors(LinkedListNode<ContourVertex> a, out LinkedListNode<ContourVertex> b, out LinkedListNode<ContourVertex> c)
    {
        LinkedListNode<ContourVertex> d = a;
        for (; d.Value.IsIntersection; d = d.Previous) { }
        b = d;

        d = a;
        for (; d.Value.IsIntersection; d = d.Next) { }
        c = d;
    }

    /// <summary>
    /// Lowers GridMin when a vertex of b lies left of or below it. Example: GridMin (0,0) and a
    /// single vertex at (-3,5) gives (-4,0). This keeps ray starts based on GridMin outside the
    /// contour after nudges.
    /// </summary>
    private static void ExpandGridMin(IntegerGrid a, Contour b)
    {
        Point p = a.GridMin;
        int c = p.X;
        p = a.GridMin;
        int f = p.Y;

        foreach (ContourVertex d in b.GetVertices())
        {
            p = a.GridMin;
            if (d.GridX < p.X)
            {
                c = d.GridX - 1;
            }

            p = a.GridMin;
            if (d.GridY < p.Y)
            {
                f = d.GridY - 1;
            }
        }

        a.GridMin = new Point(c, f);
    }

    /// <summary>
    /// True when a projects onto curve b at a parameter inside the span between c and d and lies
    /// within the loosened tolerance of the projected point. The reference parameter is never
    /// reassigned here.
    /// </summary>
    private static bool IsOnCurveSpan(ref Point3D a, ICurve b, ContourVertex c, ContourVertex d, double e)
    {
        GetSpanParameters(c, d, b, out double f, out double g);

        b.Project(a, out double h);
        if (!IsParameterInRange(h, f, g, b.Domain, b.IsClosed))
        {
            return false;
        }

        Point3D i = b.PointAt(h);
        return ArePointsClose(a, i, e);
    }

    /// <summary>
    /// The tolerance is multiplied by 1000 before comparing, so c=1e-06 accepts points up to 1e-03
    /// apart.
    /// </summary>
    private static bool ArePointsClose(Point3D a, Point3D b, double c)
    {
        return Point3D.AreEqual(a, b, c * 1000);
    }

    /// <summary>
    /// Cuts a loop at points it passes through twice, comparing exact 3D positions. When a repeat's
    /// earlier copy is not the current run's first vertex, the stretch from that copy to the end is
    /// removed and emitted, closed with the repeat. When the copy is the first vertex, the whole
    /// run is closed and emitted, and a new run begins. Either way the repeat vertex continues the
    /// run. Pieces of three vertices or fewer are dropped.
    /// </summary>
    private static IEnumerable<Contour> SplitSelfTouching(Contour a)
    {
        List<Contour> c = new List<Contour>();

        Contour b = new Contour(a.WorkingPlane);
        LinkedListNode<ContourVertex> f = a.GetVertices().First;
        for (; f != null; f = f.Next)
        {
            ContourVertex d = f.Value;
            if (b.FindVertexAt3D(d.Position3D, out LinkedListNode<ContourVertex> h) && !ReferenceEquals(h, b.GetVertices().Last))
            {
                if (!ReferenceEquals(h.Value, b.GetVertices().First.Value))
                {
                    Contour g = new Contour(a.WorkingPlane);
                    LinkedListNode<ContourVertex> e = h;
                    while (e != null)
                    {
                        g.GetVertices().AddLast(e.Value);
                        LinkedListNode<ContourVertex> i = e;
                        e = e.Next;
                        b.GetVertices().Remove(i);
                    }

                    g.GetVertices().AddLast(d);

                    if (g.GetVertices().Count > 3)
                    {
                        c.Add(g);
                    }
                }
                else
                {
                    b.GetVertices().AddLast(d);

                    if (b.GetVertices().Count > 3)
                    {
                        c.Add(b);
                    }

                    b = new Contour(a.WorkingPlane);
                }

                b.GetVertices().AddLast(d);
            }
            else
            {
                b.GetVertices().AddLast(d);
            }
        }

        // The last run is kept when it has more than three vertices, unless it is already the last
        // emitted piece.
        if (b.GetVertices().Count > 3)
        {
            if (c.Count > 0)
            {
                if (!ReferenceEquals(c[^1], b))
                {
                    c.Add(b);
                }
            }
            else
            {
                c.Add(b);
            }
        }

        return c;
    }

    /// <summary>
    /// Moves a Difference start forward along a while it stays an unvisited intersection. The scan
    /// stops when the next node is an ordinary vertex outside b. It also stops when the midpoint
    /// between the current node and the next one, taken on the current node's AltEdge, tests
    /// outside b. The node reached is returned.
    /// </summary>
    private static LinkedListNode<ContourVertex> AdvanceDifferenceStart(Contour a, Contour b, IntegerGrid c, LinkedListNode<ContourVertex> d)
    {
        for (LinkedListNode<ContourVertex> e = Utility.CircularNext(d), f = d; !ReferenceEquals(e, f); e = Utility.CircularNext(e))
        {
            if (!d.Value.IsVisited && d.Value.IsIntersection)
            {
                if (!e.Value.IsIntersection && !e.Value.GetCachedInside())
                {
                    break;
                }

                ICurve l = d.Value.AltEdge;

                l.Project(d.Value.Position3D, out double i);
                l.Project(e.Value.Position3D, out double j);
                double g = (i + j) / 2;
                Point3D h = l.PointAt(g);

                if (!a.CreateNodeAtPoint(c, h).Value.IsInsideContourAt(c.GridMin, b, true, out bool k))
                {
                    break;
                }
            }

            d = e;
        }

        return d;
    }

    /// <summary>
    /// Appends a copy of the first vertex when the last is not within the loosened tolerance of it,
    /// so every output loop ends where it starts.
    /// </summary>
    private static void CloseContour(BooleanOperation2 a, Contour b, LinkedList<ContourVertex> c, double d)
    {
        ContourVertex e = c.First.Value;
        ContourVertex f = c.Last.Value;
        if (!ArePointsClose(e.Position3D, f.Position3D, d))
        {
            b.AppendVertexCopy(e, true);
        }
    }

    /// <summary>
    /// Returns the intersection of curves f and g that lies on both spans, or null. Each
    /// candidate's parameters must fall inside the span ranges. When both candidates qualify, the
    /// one whose points on the two curves are closer together wins. The chosen point must also pass
    /// IsOnCurveSpan on both curves. i reports whether the raw intersection produced any candidate
    /// at all.
    /// </summary>
    private static Point3D IntersectCurves(Plane a, ContourVertex b, ContourVertex c, ContourVertex d, ContourVertex e, ICurve f, ICurve g, double h, out bool i)
    {
        i = false;

        if (!ComputeCurveIntersections(a, f, g, out Point3D j, out Point3D k))
        {
            return null;
        }

        Point3D l = null;
        i = j != null || k != null;

        if (j != null)
        {
            GetSpanParameters(b, c, f, out double m, out double n);
            GetSpanParameters(d, e, g, out double o, out double p);

            f.ClosestPointTo(j, out double q);
            g.ClosestPointTo(j, out double r);

            if (!IsParameterInRange(q, m, n, f.Domain, f.IsClosed) || !IsParameterInRange(r, o, p, g.Domain, g.IsClosed))
            {
                j = null;
            }

            l = j;

            if (k != null)
            {
                f.ClosestPointTo(k, out double s);
                g.ClosestPointTo(k, out double t);

                if (IsParameterInRange(s, m, n, f.Domain, f.IsClosed) && IsParameterInRange(t, o, p, g.Domain, g.IsClosed))
                {
                    if (j == null)
                    {
                        l = k;
                    }
                    else
                    {
                        f.ClosestPointTo(j, out q);
                        g.ClosestPointTo(j, out r);
                        Point3D u = f.PointAt(q);
                        Point3D v = g.PointAt(r);
                        Point3D aj = f.PointAt(s);
                        Point3D al = g.PointAt(t);

                        double ar = Vector3D.Subtract(aj, al).LengthSquared;
                        double x = Vector3D.Subtract(u, v).LengthSquared;

                        if (ar < x)
                        {
                            l = k;
                        }
                    }
                }
            }

            if (l != null)
            {
                if (!IsOnCurveSpan(ref l, f, b, c, h) || !IsOnCurveSpan(ref l, g, d, e, h))
                {
                    return null;
                }
            }
        }

        return l;
    }

    /// <summary>
    /// Chooses an intersection routine by curve type: analytic for lines and circles, a line when a
    /// NURBS form reports IsLine, otherwise the general Utility.Intersection keeping its first two
    /// points. It returns false only when b and c are the same instance; true does not imply any
    /// point was found.
    /// </summary>
    private static bool ComputeCurveIntersections(Plane a, ICurve b, ICurve c, out Point3D d, out Point3D e)
    {
        d = null;
        e = null;

        if (ReferenceEquals(b, c))
        {
            return false;
        }

        if (b is Line)
        {
            Line j = (Line)b;
            if (c is Circle)
            {
                Circle m = (Circle)c;
                Utility.IntersectionLineCircle(j, m, a, out d, out e);
            }
            else if (c is Line)
            {
                Line n = (Line)c;
                Utility.IntersectionLineLine(j, n, a, out d);
            }
            else
            {
                Curve f = c.GetNurbsForm();
                if (f.IsLine)
                {
                    Utility.IntersectionLineLine(j, new Line(f.StartPoint, f.EndPoint), a, out d);
                }
                else
                {
                    var o = Utility.Intersection(b, f, 0);
                    AssignIntersectionPoints(ref d, ref e, o);
                }
            }
        }
        else if (b is Circle)
        {
            Circle k = (Circle)b;
            if (c is Circle)
            {
                Circle p = (Circle)c;
                Utility.IntersectionCircleCircle(k, p, a, out d, out e);
            }
            else if (c is Line)
            {
                Utility.IntersectionLineCircle((Line)c, k, a, out d, out e);
            }
            else
            {
                Curve g = c.GetNurbsForm();
                if (g.IsLine)
                {
                    Utility.IntersectionLineCircle(new Line(g.StartPoint, g.EndPoint), k, a, out d, out e);
                }
                else
                {
                    var q = Utility.Intersection(b, g, 0);
                    AssignIntersectionPoints(ref d, ref e, q);
                }
            }
        }
        else
        {
            Curve h = b.GetNurbsForm();
            if (h.IsLine)
            {
                Line l = new Line(h.StartPoint, h.EndPoint);
                if (c is Circle)
                {
                    Circle r = (Circle)c;
                    Utility.IntersectionLineCircle(l, r, a, out d, out e);
                }
                else if (c is Line)
                {
                    Line s = (Line)c;
                    Utility.IntersectionLineLine(l, s, a, out d);
                }
                else
                {
                    Curve i = c.GetNurbsForm();
                    if (i.IsLine)
                    {
                        Line t = new Line(i.StartPoint, i.EndPoint);
                        Utility.IntersectionLineLine(l, t, a, out d);
                    }
                    else
                    {
                        var u = Utility.Intersection(h, i, 0);
                        AssignIntersectionPoints(ref d, ref e, u);
                    }
                }
            }
            else
            {
                var v = Utility.Intersection(b, c, 0);
                AssignIntersectionPoints(ref d, ref e, v);
            }
        }

        return true;
    }

    /// <summary>
    /// Copies the first and second points of c into a and b, leaving each untouched when c is null
    /// or too short.
    /// </summary>
    private static void AssignIntersectionPoints(ref Point3D a, ref Point3D b, Point3D[] c)
    {
        if (c != null)
        {
            if (c.Length > 0)
            {
                a = c[0];
            }

            if (c.Length > 1)
            {
                b = c[1];
            }
        }
    }

    /// <summary>
    /// Tests parameter a against span b..c with Utility.also slack. On a closed curve, a span
    /// touching one end of the domain also accepts a parameter at the other end, since both are the
    /// same seam point. When b exceeds c the span wraps: on domain [0,1] with span 0.8..0.2, 0.9
    /// and 0.1 pass and 0.5 fails.
    /// </summary>
    private static bool IsParameterInRange(double a, double b, double c, Interval d, bool e)
    {
        if (b <= c)
        {
            if (e)
            {
                if (Math.Abs(d.Max - c) < Utility.also)
                {
                    return (a >= b - Utility.also && a <= c + Utility.also) || Math.Abs(d.Min - a) < Utility.also;
                }
                else if (Math.Abs(d.Min - b) < Utility.also)
                {
                    return (a >= b - Utility.also && a <= c + Utility.also) || Math.Abs(d.Max - a) < Utility.also;
                }
            }

            return a >= b - Utility.also && a <= c + Utility.also;
        }
        else
        {
            return (a >= b - Utility.also && a <= d.Max + Utility.also) || (a >= d.Min - Utility.also && a <= c + Utility.also);
        }
    }

    /// <summary>
    /// Span parameters always come out as d &lt;= e, or, on a closed curve, e past Domain.High. For
    /// example d = 0.8 and e = 0.2 on a closed curve with domain max 1 gives e = 1.2. A start
    /// sitting on the domain end is moved back to the start of the domain.
    /// </summary>
    private static void GetSpanParameters(ContourVertex a, ContourVertex b, ICurve c, out double d, out double e)
    {
        if (a.IsForward)
        {
            c.Project(a.Position3D, out d);
            c.Project(b.Position3D, out e);
        }
        else
        {
            c.Project(b.Position3D, out d);
            c.Project(a.Position3D, out e);
        }

        if (d >= c.Domain.High - Utility.also)
        {
            d -= c.Domain.High;
        }

        if (c.IsClosed && e < d)
        {
            e += c.Domain.High;
        }
        else if (e < d)
        {
            double g = e;
            e = d;
            d = g;
        }
    }

    /// <summary>
    /// The AltEdge, when present, is the curve a vertex's span currently uses; otherwise its Edge.
    /// </summary>
    private static ICurve GetActiveCurve(LinkedListNode<ContourVertex> a)
    {
        return a.Value.AltEdge ?? a.Value.Edge;
    }

    private static ICurve GetActiveCurve(ContourVertex a)
    {
        return a.AltEdge ?? a.Edge;
    }

    /// <summary>
    /// Detects two identical closed loops that may start at different points. It finds the node of
    /// c matching b's first vertex, then compares both lists in step up to b's last node. On
    /// wrapping, c restarts at its second node because its first repeats its last. Example:
    /// b=P,Q,R,P and c=Q,R,P,Q match starting at c's P. Intersection and Union then return b, and
    /// Difference returns nothing.
    /// </summary>
    private static bool TryHandleIdentical(BooleanOperation2 a, Contour b, Contour c, List<Contour> d, out ResultKind e)
    {
        e = ResultKind.Disjoint;
        if (b.GetVertices().Count != c.GetVertices().Count)
        {
            return false;
        }

        LinkedListNode<ContourVertex> f = b.GetVertices().First;
        LinkedListNode<ContourVertex> g = c.GetVertices().First;
        bool h = false;
        for (; g != null; g = g.Next)
        {
            if (IsSameGridPoint(g.Value, f.Value))
            {
                h = true;
                break;
            }
        }

        bool i = false;
        if (h)
        {
            i = true;
            while (f != null)
            {
                f = f.Next;
                if (ReferenceEquals(f, b.GetVertices().Last))
                {
                    break;
                }

                g = g.Next;
                if (g == null)
                {
                    g = c.GetVertices().First.Next;
                }

                if (!IsSameGridPoint(f.Value, g.Value))
                {
                    i = false;
                    break;
                }
            }
        }

        if (i)
        {
            if (a == BooleanOperation2.Intersection || a == BooleanOperation2.Union)
            {
                d.Add(b);
                e = ResultKind.SimpleUnion;
                return true;
            }

            if (a == BooleanOperation2.Difference)
            {
                e = ResultKind.SimpleUnion;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resolves inputs without crossings from the cached sides: f means b lies wholly inside c, g
    /// that b has an intersection or an inside vertex. Union yields the inner contour, or nothing
    /// for apart inputs. Intersection yields the outer contour, or both for apart inputs.
    /// Difference yields nothing when b is inside c, and b when c is inside it. It returns true
    /// when the result was settled here.
    /// </summary>
    private static bool TryHandleContainment(BooleanOperation2 a, Contour b, Contour c, List<Contour> d, out ResultKind e)
    {
        bool f = b.IsAllOnSide();
        bool g = b.HasCrossing();
        e = ResultKind.SimpleUnion;

        switch (a)
        {
            case BooleanOperation2.Union:
                if (f)
                {
                    d.Add(b);
                }
                else if (c.IsAllOnSide())
                {
                    d.Add(c);
                    e = ResultKind.Contained;
                }
                else if (!g && !c.HasCrossing())
                {
                    // Apart inputs under Union return true with an empty list, so the caller gets
                    // no contour and Disjoint.
                    e = ResultKind.Disjoint;
                    return true;
                }

                break;

            case BooleanOperation2.Intersection:
                if (f)
                {
                    d.Add(c);
                }
                else if (c.IsAllOnSide())
                {
                    d.Add(b);
                    e = ResultKind.Contained;
                }
                else if (!g && !c.HasCrossing())
                {
                    d.Add(b);
                    d.Add(c);
                    e = ResultKind.Disjoint;
                }

                break;

            case BooleanOperation2.Difference:
                if (f)
                {
                    return true;
                }

                if (c.IsAllOnSide())
                {
                    e = ResultKind.Contained;
                    d.Add(b);
                }

                break;
        }

        return d.Count > 0;
    }

    /// <summary>
    /// Copies vertices in direction c until a visited vertex or an intersection is reached; open
    /// paths keep every vertex they pass.
    /// </summary>
    private static void TraceOpenPath(Contour a, ref LinkedListNode<ContourVertex> b, ref bool c)
    {
        do
        {
            ContourVertex d = b.Value;
            if (d.IsVisited)
            {
                break;
            }

            a.AppendVertexCopy(d, c);
        }
        while (MarkAndAdvance(ref b, c));
    }

    /// <summary>
    /// At each intersection the direction becomes the opposite of IsEntering. Intersections and
    /// vertices not cached inside the other contour are copied; inside vertices are passed but
    /// dropped.
    /// </summary>
    private static void TraceIntersection(Contour a, bool b, bool c, ref LinkedListNode<ContourVertex> d, ref bool e)
    {
        do
        {
            ContourVertex f = d.Value;
            if (f.IsIntersection)
            {
                e = !f.IsEntering;
            }

            if (f.IsVisited)
            {
                break;
            }

            if (f.IsIntersection || !f.GetCachedInside())
            {
                a.AppendVertexCopy(f, e);
            }
        }
        while (MarkAndAdvance(ref d, e));
    }

    /// <summary>
    /// The first vertex of a new loop forces forward travel, and each later intersection reverses
    /// the direction. Every vertex passed is copied.
    /// </summary>
    private static void TraceDifference(Contour a, bool b, bool c, ref LinkedListNode<ContourVertex> d, ref bool e)
    {
        do
        {
            ContourVertex f = d.Value;
            if (a.GetVertices().First == null)
            {
                e = true;
            }
            else if (f.IsIntersection)
            {
                e = !e;
            }

            if (f.IsVisited)
            {
                break;
            }

            a.AppendVertexCopy(f, e);
        }
        while (MarkAndAdvance(ref d, e));
    }

    /// <summary>
    /// At each intersection the direction becomes IsEntering. Only intersections and vertices
    /// cached inside the other contour are copied.
    /// </summary>
    private static void TraceUnion(Contour a, bool b, bool c, ref LinkedListNode<ContourVertex> d, ref bool e)
    {
        do
        {
            ContourVertex f = d.Value;
            if (f.IsIntersection)
            {
                e = f.IsEntering;
            }

            if (f.IsVisited)
            {
                break;
            }

            if (f.IsIntersection || f.GetCachedInside())
            {
                a.AppendVertexCopy(f, e);
            }
        }
        while (MarkAndAdvance(ref d, e));
    }

    /// <summary>
    /// Marks the current node visited and steps circularly in direction b. Reaching an intersection
    /// marks it visited and returns false. That intersection is not copied by this walk; the caller
    /// jumps to its twin, which starts the next walk.
    /// </summary>
    private static bool MarkAndAdvance(ref LinkedListNode<ContourVertex> a, bool b)
    {
        a.Value.IsVisited = true;
        a = b ? Utility.CircularNext(a) : Utility.CircularPrevious(a);
        if (a.Value.IsIntersection)
        {
            a.Value.IsVisited = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// A loop or open path of vertices in one shared grid. It keeps world bounds from its Bounds2D
    /// (_boundsMin, _boundsMax) and a grid box (MinCorner, MaxCorner) that SetVertices recomputes.
    /// The grid box gates the ray-cast tests.
    /// </summary>
    internal sealed class Contour
    {
        public Plane WorkingPlane = Plane.XY;
        public bool HasOverlap = false;
        public bool IsMarked = false;
        private Point2D _boundsMin;
        private Point2D _boundsMax;
        internal Point2D MinCorner;
        internal Point2D MaxCorner;
        public ICurve BoundaryCurve;
        private LinkedList<ContourVertex> _vertices;

        private Contour(Plane a, Bounds2D b)
        {
            if (b != null)
            {
                _boundsMin = b.weu();
                _boundsMax = b.wev();
            }

            WorkingPlane = a;
        }

        public Contour(Plane a) : this(a, null)
        {
            SetVertices(new LinkedList<ContourVertex>());
        }

        public Contour(Plane a, IList<IList<Point3D>> b, Bounds2D c, IList<ICurve> d, IntegerGrid e) : this(a, c)
        {
            SetVertices(BuildVertexList(b, c.wes(), d, e));
        }

        /// <summary>
        /// With f true, c may be null because the call uses c?.wes(); with f false, c must be
        /// non-null.
        /// </summary>
        public Contour(Plane a, IList<IList<Point3D>> b, Bounds2D c, IList<ICurve> d, IntegerGrid e, bool f) : this(a, c)
        {
            if (!f)
            {
                SetVertices(BuildVertexList(b, c.wes(), d, e));
            }
            else
            {
                SetVertices(BuildVertexList(b, c?.wes(), d, e));
            }
        }

        public Contour(IList<Point2D> a, IntegerGrid b) : this(Plane.XY, new Bounds2D(new[] { a }))
        {
            SetVertices(BuildVertexList(a, b));
        }

        public Contour(IList<Point2D> a, IntegerGrid b, bool c) : this(Plane.XY, new Bounds2D(new[] { a }))
        {
            if (c)
            {
                SetVertices(BuildVertexList(a, b));
            }
            else
            {
                SetVertices(BuildVertexList(a, b));
            }
        }

        public Point2D GetMinPoint()
        {
            return _boundsMin;
        }

        public Point2D GetMaxPoint()
        {
            return _boundsMax;
        }

        /// <summary>
        /// Saves each vertex's current grid coordinates and origin in its snapshot fields, projects
        /// the 3D position onto the plane when no 2D position exists, and rescales it into grid a.
        /// RestoreFromGrid reverses this.
        /// </summary>
        public void ToGridSpace(IntegerGrid a)
        {
            foreach (ContourVertex c in GetVertices())
            {
                c.SnapshotX = c.GridX;
                c.SnapshotY = c.GridY;
                c.SnapshotOriginX = c.OriginX;
                c.SnapshotOriginY = c.OriginY;

                if (c.Position2D == null)
                {
                    Point2D d = WorkingPlane.Project(c.Position3D);
                    c.Position2D = d;
                }

                a.ScaleToGrid(c.Position2D.X, c.Position2D.Y, out c.GridX, out c.GridY);
            }
        }

        /// <summary>
        /// Vertices without a 2D position are projected and scaled into a; all others take back
        /// their snapshot coordinates and origin from ToGridSpace.
        /// </summary>
        public void RestoreFromGrid(IntegerGrid a)
        {
            foreach (ContourVertex c in GetVertices())
            {
                if (c.Position2D == null)
                {
                    Point2D d = WorkingPlane.Project(c.Position3D);
                    c.Position2D = d;
                    a.ScaleToGrid(d.X, d.Y, out c.GridX, out c.GridY);
                }
                else
                {
                    c.OriginX = c.SnapshotOriginX;
                    c.OriginY = c.SnapshotOriginY;
                    c.GridX = c.SnapshotX;
                    c.GridY = c.SnapshotY;
                }
            }
        }

        /// <summary>
        /// Appends a clone of a. When walking backward (b false) the copy's direction is flipped,
        /// and an ordinary vertex also swaps Edge and AltEdge, as ReverseOrder does for reversed
        /// lists.
        /// </summary>
        public void AppendVertexCopy(ContourVertex a, bool b)
        {
            ContourVertex c = (ContourVertex)a.Clone();
            c.IsForward = b ? c.IsForward : !c.IsForward;

            if (!c.IsIntersection && !b)
            {
                c.SwapEdges();
            }

            GetVertices().AddLast(c);
        }

        private static void UpdatePolygonBounds(Polygon2D a, Point2D b, Point2D c)
        {
            Utility.UpdateMinMax(null, a.Points, a.VertexCount, b, c);
        }

        /// <summary>
        /// Builds a grid over the union of all bounds; c and d receive the overall minimum and
        /// maximum. The first constructor argument is 524288 times a.
        /// </summary>
        public static IntegerGrid CreateGridForBounds(int a, IList<Bounds2D> b, out Point2D c, out Point2D d)
        {
            c = Point2D.MaxValue;
            d = Point2D.MinValue;

            List<Point2D> e = new List<Point2D>();
            foreach (Bounds2D g in b)
            {
                e.Add(g.weu());
                e.Add(g.wev());
            }

            Utility.UpdateMinMax(null, e, e.Count, c, d);
            return new IntegerGrid(524288 * a, c, d);
        }

        /// <summary>
        /// Same union of bounds as CreateGridForBounds, without creating a grid.
        /// </summary>
        public static void GetBoundsOf(IList<Bounds2D> a, out Point2D b, out Point2D c)
        {
            b = Point2D.MaxValue;
            c = Point2D.MinValue;

            List<Point2D> d = new List<Point2D>();
            foreach (Bounds2D f in a)
            {
                d.Add(f.weu());
                d.Add(f.wev());
            }

            Utility.UpdateMinMax(null, d, d.Count, b, c);
        }

        public LinkedList<ContourVertex> GetVertices()
        {
            return _vertices;
        }

        public void SetVertices(LinkedList<ContourVertex> a)
        {
            _vertices = a;
            UpdateBoundsBox();
        }

        /// <summary>
        /// Creates one vertex per tessellated point, with its grid cell, 3D point and piece curve.
        /// A piece's first point is skipped after the first piece, as it repeats the previous
        /// piece's end; that end vertex records the new curve as AltEdge instead. Example: pieces
        /// P0,P1,P2 on curve A and P2,P3,P0 on curve B give P0,P1,P2(alt B),P3,P0. Being closed,
        /// the first P0 gets Edge B and AltEdge A, and the last P0 gets AltEdge A.
        /// </summary>
        private static LinkedList<ContourVertex> BuildVertexList(IList<IList<Point3D>> a, IList<IList<Point2D>> b, IList<ICurve> c, IntegerGrid d)
        {
            LinkedList<ContourVertex> f = new LinkedList<ContourVertex>();

            int[] h = new int[2];
            for (int e = 0, k = b.Count; e < k; e++)
            {
                for (int g = 0, l = b[e].Count; g < l; g++)
                {
                    if (g == 0 && e > 0)
                    {
                        f.Last.Value.AltEdge = c[e];
                    }
                    else
                    {
                        d.ScaleToGrid(b[e][g].X, b[e][g].Y, h);
                        Point3D m = a != null ? a[e][g] : null;
                        f.AddLast(new ContourVertex(h[0], h[1], m, b[e][g], c != null ? c[e] : null));
                    }
                }
            }

            ContourVertex i = f.First.Value;
            ContourVertex j = f.Last.Value;

            if (c != null && i.GridX == j.GridX && i.GridY == j.GridY)
            {
                f.Last.Value.AltEdge = c[0];
                f.First.Value.AltEdge = c[0];
                f.First.Value.Edge = c[c.Count - 1];
            }

            return f;
        }

        /// <summary>
        /// Grid-only vertices without 3D positions or curves.
        /// </summary>
        private static LinkedList<ContourVertex> BuildVertexList(IList<Point2D> a, IntegerGrid b)
        {
            LinkedList<ContourVertex> c = new LinkedList<ContourVertex>();
            int[] d = new int[2];

            for (int e = 0; e < a.Count; e++)
            {
                b.ScaleToGrid(a[e].X, a[e].Y, d);
                c.AddLast(new ContourVertex(d[0], d[1]));
            }

            return c;
        }

        /// <summary>
        /// True when any vertex is an intersection or cached inside, which means the contour
        /// touches the other one or lies at least partly inside it.
        /// </summary>
        public bool HasCrossing()
        {
            foreach (ContourVertex b in GetVertices())
            {
                if (b.IsIntersection || b.GetCachedInside())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when every vertex is ordinary and cached inside; an empty list also gives
        /// true.
        /// </summary>
        public bool IsAllOnSide()
        {
            foreach (ContourVertex b in GetVertices())
            {
                if (b.IsIntersection || !b.GetCachedInside())
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsClosedLoop()
        {
            ContourVertex a = GetVertices().First.Value;
            ContourVertex b = GetVertices().Last.Value;

            return a.GridX == b.GridX && a.GridY == b.GridY;
        }

        /// <summary>
        /// While the list starts on an intersection, its last node is moved to the front. It stops
        /// early if the original first vertex comes round again. Example: X1,A,B,C with X1 an
        /// intersection becomes C,X1,A,B.
        /// </summary>
        public void RotateDeletedToEnd()
        {
            if (GetVertices().First.Value.IsIntersection)
            {
                ContourVertex a = GetVertices().First.Value;
                do
                {
                    LinkedListNode<ContourVertex> b = GetVertices().Last;
                    GetVertices().Remove(b);
                    GetVertices().AddFirst(b);
                }
                while (GetVertices().First.Value.IsIntersection && !ReferenceEquals(GetVertices().First.Value, a));
            }
        }

        /// <summary>
        /// Assigns flags by parity from the first node: b is true when the walk starts outside.
        /// Each intersection gets IsEntering=b and flips b; each ordinary vertex gets cached inside
        /// = !b. Example starting outside: X1 entering, next vertex inside, X2 leaving, next vertex
        /// outside. These values replace the ray-cast caches.
        /// </summary>
        public void AssignFlags()
        {
            LinkedListNode<ContourVertex> a = GetVertices().First;
            bool b = a.Value.IsIntersection || !a.Value.GetCachedInside();

            for (LinkedListNode<ContourVertex> c = Utility.CircularNext(a); !ReferenceEquals(c, a); c = Utility.CircularNext(c))
            {
                if (c.Value.IsIntersection)
                {
                    c.Value.IsEntering = b;
                    b = !b;
                }
                else
                {
                    c.Value.SetCachedInside(!b);
                }
            }
        }

        public void ComputeVertexSides(Contour a, Point b)
        {
            LinkedListNode<ContourVertex> c = GetVertices().First;
            c = GetVertices().First;

            for (; c != null; c = c.Next)
            {
                if (!c.Value.IsIntersection)
                {
                    c.Value.UpdateInsideCache(b, a, false);
                }
            }
        }

        /// <summary>
        /// Nudges every vertex that has a vertex of a at the same grid height and not to its right,
        /// restarting from the head after each nudge. When the nudged vertex is the first or last,
        /// the duplicate at the other end takes the same GridY after saving its origin, so the loop
        /// stays closed.
        /// </summary>
        internal void ShiftVerticesAlong(Contour a, Point b, bool c)
        {
            LinkedListNode<ContourVertex> d = GetVertices().First;
            while (d != null)
            {
                ContourVertex e = d.Value;
                if (e.IsOnRayLeft(a))
                {
                    e.NudgeVertex(a, b, c);

                    if (ReferenceEquals(e, GetVertices().First.Value))
                    {
                        GetVertices().Last.Value.SaveOrigin();
                        GetVertices().Last.Value.GridY = e.GridY;
                    }
                    else if (ReferenceEquals(e, GetVertices().Last.Value))
                    {
                        GetVertices().First.Value.SaveOrigin();
                        GetVertices().First.Value.GridY = e.GridY;
                    }

                    d = GetVertices().First;
                }
                else
                {
                    d = d.Next;
                }
            }
        }

        /// <summary>
        /// Walks from b while existing parameters do not exceed the new one, stopping at c, and
        /// inserts before the node reached. Example: nodes with 0.3 and 0.6 between b and c receive
        /// 0.5 between them.
        /// </summary>
        public void InsertVertexOrdered(LinkedListNode<ContourVertex> a, LinkedListNode<ContourVertex> b, LinkedListNode<ContourVertex> c)
        {
            LinkedListNode<ContourVertex> d = b;
            for (; !ReferenceEquals(d, c) && d.Value.Parameter <= a.Value.Parameter; d = d.Next) { }

            GetVertices().AddBefore(d, a);
        }

        /// <summary>
        /// Builds a detached ordinary node at point b, projected onto the working plane and scaled
        /// into grid a.
        /// </summary>
        public LinkedListNode<ContourVertex> CreateNodeAtPoint(IntegerGrid a, Point3D b)
        {
            Point2D c = WorkingPlane.Project(b);
            a.ScaleToGrid(c.X, c.Y, out int d, out int e);

            return new LinkedListNode<ContourVertex>(new ContourVertex(d, e, b, false, false, false, 0));
        }

        public static LinkedListNode<ContourVertex> CreateNode(int a, int b, Point3D c, bool d, bool e, bool f, double g)
        {
            return new LinkedListNode<ContourVertex>(new ContourVertex(a, b, c, d, e, f, g));
        }

        /// <summary>
        /// Returns the first node that is not an unlocked intersection, or null. IsLocked
        /// intersections therefore count as span ends.
        /// </summary>
        public static LinkedListNode<ContourVertex> SkipNonCrossing(LinkedListNode<ContourVertex> a)
        {
            LinkedListNode<ContourVertex> b = a;
            for (; b != null && (b.Value.IsIntersection && !b.Value.IsLocked); b = b.Next) { }

            return b;
        }

        /// <summary>
        /// Finds a start for the next trace, wrapping once around the list. Intersection's first
        /// search wants an unvisited ordinary vertex outside; later searches also accept
        /// intersections. Union wants an unvisited intersection and sets d when it is leaving.
        /// Difference wants an unvisited vertex outside. After a full circle the node holding a's
        /// value is returned.
        /// </summary>
        public static LinkedListNode<ContourVertex> FindNextCandidate(LinkedListNode<ContourVertex> a, BooleanOperation2 b, bool c, out bool d)
        {
            LinkedListNode<ContourVertex> e = a;
            d = false;

            switch (b)
            {
                case BooleanOperation2.Intersection:
                    if (c)
                    {
                        while (e != null && (e.Value.GetCachedInside() || e.Value.IsIntersection || e.Value.IsVisited))
                        {
                            e = Utility.CircularNext(e);
                            if (ReferenceEquals(e.Value, a.Value)) { break; }
                        }
                    }
                    else
                    {
                        while (e != null && (e.Value.GetCachedInside() || e.Value.IsVisited))
                        {
                            e = Utility.CircularNext(e);
                            if (ReferenceEquals(e.Value, a.Value)) { break; }
                        }
                    }

                    break;

                case BooleanOperation2.Union:
                    while (e != null && (!e.Value.IsIntersection || e.Value.IsVisited))
                    {
                        e = Utility.CircularNext(e);
                        if (ReferenceEquals(e.Value, a.Value)) { break; }
                    }

                    d = !e.Value.IsEntering;
                    break;

                case BooleanOperation2.Difference:
                    while (e != null && (e.Value.GetCachedInside() || e.Value.IsVisited))
                    {
                        e = Utility.CircularNext(e);
                        if (ReferenceEquals(e.Value, a.Value)) { break; }
                    }

                    break;
            }

            return e;
        }

        /// <summary>
        /// The last node is replaced by the first vertex object itself, so both ends share one
        /// instance.
        /// </summary>
        private static void CloseWithFirst(LinkedList<ContourVertex> a)
        {
            a.RemoveLast();
            a.AddLast(a.First.Value);
        }

        /// <summary>
        /// World points for each vertex, using the pre-nudge origin when one was saved.
        /// </summary>
        private IList<Point2D> GetGridPointList(IntegerGrid a)
        {
            List<Point2D> b = new List<Point2D>();
            foreach (ContourVertex d in GetVertices())
            {
                b.Add(d.ToPoint2D(a));
            }

            return b;
        }

        internal IList<Point2D> GetGridPointArray(IntegerGrid a)
        {
            Point2D[] b = new Point2D[GetVertices().Count];
            int c = 0;

            foreach (ContourVertex e in GetVertices())
            {
                b[c++] = e.ToPoint2D(a);
            }

            return b;
        }

        /// <summary>
        /// Rebuilds the list in reverse with the same vertex objects. Each vertex swaps Edge and
        /// AltEdge and flips IsForward, since its incoming and outgoing curves trade places, and
        /// the grid box is refreshed.
        /// </summary>
        internal void ReverseOrder()
        {
            LinkedList<ContourVertex> a = new LinkedList<ContourVertex>();

            for (LinkedListNode<ContourVertex> b = GetVertices().Last; b != null; b = b.Previous)
            {
                a.AddLast(new LinkedListNode<ContourVertex>(b.Value));
                b.Value.SwapEdges();
                b.Value.IsForward = !b.Value.IsForward;
            }

            SetVertices(a);
        }

        /// <summary>
        /// Classifies vertex a against this contour. Onto takes precedence: each non-degenerate
        /// grid segment is passed to Utility.amad with the square of b times Utility.alsn.
        /// Otherwise the crossing parity of a rightward ray decides Inside or Outside.
        /// </summary>
        internal pointStatusType GetPointStatus(ContourVertex a, double b)
        {
            LinkedListNode<ContourVertex> c = GetVertices().First;

            LinkedListNode<ContourVertex> d;
            while (c != null)
            {
                d = c.Next;
                if (d == null) { break; }

                if (c.Value.GridX == d.Value.GridX && c.Value.GridY == d.Value.GridY)
                {
                    c = d;
                    continue;
                }

                double e = b * Utility.alsn;

                if (Utility.amad(new axx(a.GridX, a.GridY), new axx(c.Value.GridX, c.Value.GridY), new axx(d.Value.GridX, d.Value.GridY), e * e))
                {
                    return pointStatusType.Onto;
                }

                c = d;
            }

            int f = 0;

            c = GetVertices().First;
            for (; c != null; c = d)
            {
                d = c.Next;
                if (d == null) { break; }
                CountRayCrossing(a, c, d, ref f);
            }

            if ((f & 1) != 0) { return pointStatusType.Inside; }
            return pointStatusType.Outside;
        }

        /// <summary>
        /// Counts a crossing when the edge spans the point's height with a half-open rule, so a
        /// vertex on the ray belongs to one edge only, and the edge lies to the point's right.
        /// Example: edge (0,0)-(10,10) and point (3,5): the edge's x at height 5 is 5, and 3&lt;5
        /// counts.
        /// </summary>
        private static void CountRayCrossing(ContourVertex a, LinkedListNode<ContourVertex> b, LinkedListNode<ContourVertex> c, ref int d)
        {
            if ((b.Value.GridY <= a.GridY && a.GridY < c.Value.GridY) || (c.Value.GridY <= a.GridY && a.GridY < b.Value.GridY))
            {
                if (a.GridX < (double)(c.Value.GridX - b.Value.GridX) * (a.GridY - b.Value.GridY) / (c.Value.GridY - b.Value.GridY) + b.Value.GridX)
                {
                    d++;
                }
            }
        }

        /// <summary>
        /// After a grid-box check, returns true when every vertex of a is inside this contour, or
        /// when any vertex of this contour is not inside a. Only when all of this contour's
        /// vertices lie inside a are the segments compared. A shared grid endpoint or any segment
        /// intersection then returns true.
        /// </summary>
        internal bool OverlapsContour(Contour a)
        {
            if (!Utility.DoOverlapOrTouch(MinCorner, MaxCorner, a.MinCorner, a.MaxCorner)) { return false; }
            LinkedListNode<ContourVertex> e = a.GetVertices().First;

            bool f = true;
            foreach (ContourVertex j in a.GetVertices())
            {
                if (!IsInsideContour(j))
                {
                    f = false;
                    break;
                }
            }

            if (f) { return true; }

            f = true;

            foreach (ContourVertex k in GetVertices())
            {
                if (!a.IsInsideContour(k))
                {
                    f = false;
                    break;
                }
            }

            if (!f) { return true; }

            while (e != null)
            {
                LinkedListNode<ContourVertex> g = e.Next;
                if (g == null) { break; }

                Segment2D b = new Segment2D(new Point2D(e.Value.GridX, e.Value.GridY), new Point2D(g.Value.GridX, g.Value.GridY));

                LinkedListNode<ContourVertex> c, d;
                for (c = GetVertices().First; c != null; c = d)
                {
                    d = c.Next;
                    if (d == null) { break; }

                    if ((c.Value.GridX == b.P0.X && c.Value.GridY == b.P0.Y) || (c.Value.GridX == b.P1.X && c.Value.GridY == b.P1.Y) || (d.Value.GridX == b.P0.X && d.Value.GridY == b.P0.Y) || d.Value.GridX == b.P1.X && d.Value.GridY == b.P1.Y)
                    {
                        return true;
                    }

                    Segment2D h = new Segment2D(new Point2D(c.Value.GridX, c.Value.GridY), new Point2D(d.Value.GridX, d.Value.GridY));

                    if (Segment2D.Intersection(b, h, out _, out _, Math.Min(b.Length, h.Length), 1e-09) != IntersectionStatus.None)
                    {
                        return true;
                    }
                }

                e = g;
            }

            return false;
        }

        /// <summary>
        /// True only when every vertex of a is strictly Inside at tolerance b; a vertex that is
        /// Onto the boundary fails.
        /// </summary>
        internal bool IsEntirelyInside(Contour a, double b)
        {
            foreach (ContourVertex d in a.GetVertices())
            {
                if (GetPointStatus(d, b) != pointStatusType.Inside)
                {
                    return false;
                }
            }

            return true;
        }

        internal ContourVertex[] ToArray()
        {
            ContourVertex[] a = new ContourVertex[GetVertices().Count];
            GetVertices().CopyTo(a, 0);

            return a;
        }

        /// <summary>
        /// Each vertex takes its curves from its successor, swapped when the successor has an
        /// AltEdge. The last vertex takes the first vertex's original curves. This shifts edge
        /// ownership one vertex back along the list.
        /// </summary>
        internal void RotateCurves()
        {
            ICurve a = GetVertices().First.Value.Edge;
            ICurve b = GetVertices().First.Value.AltEdge;

            for (LinkedListNode<ContourVertex> c = GetVertices().First; c != null; c = c.Next)
            {
                LinkedListNode<ContourVertex> d = c.Next;
                if (d == null) { continue; }

                if (d.Value.AltEdge != null)
                {
                    c.Value.Edge = d.Value.AltEdge;
                    c.Value.AltEdge = d.Value.Edge;
                }
                else
                {
                    c.Value.Edge = d.Value.Edge;
                }
            }

            if (b != null)
            {
                GetVertices().Last.Value.Edge = b;
                GetVertices().Last.Value.AltEdge = a;
            }
            else
            {
                GetVertices().Last.Value.Edge = a;
            }
        }

        /// <summary>
        /// The Conditional attribute compiles calls to this method only in builds that define
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugDump()
        {
            foreach (ContourVertex b in GetVertices())
            {
            }
        }

        /// <summary>
        /// Orientation is judged from grid coordinates, not from 3D positions.
        /// </summary>
        internal bool IsClockwise()
        {
            Point2D[] a = new Point2D[GetVertices().Count];

            int b = 0;
            foreach (ContourVertex d in GetVertices())
            {
                a[b++] = new Point2D(d.GridX, d.GridY);
            }

            return Utility.IsOrientedClockwise(a);
        }

        internal void EnsureCounterClockwise()
        {
            Point2D[] a = new Point2D[GetVertices().Count];

            int b = 0;
            foreach (ContourVertex d in GetVertices())
            {
                a[b++] = new Point2D(d.GridX, d.GridY);
            }

            if (Utility.IsOrientedClockwise(a))
            {
                ReverseOrder();
            }
        }

        /// <summary>
        /// In runs of vertices at the same grid point the intersection node is kept and the
        /// ordinary one removed. When the ordinary vertex follows the intersection, its AltEdge
        /// moves onto the kept node.
        /// </summary>
        internal void RemoveDuplicateVertices(BooleanOperation2 a)
        {
            for (LinkedListNode<ContourVertex> b = GetVertices().First; b != null; b = b.Next)
            {
                for (LinkedListNode<ContourVertex> c = b.Next; c != null && b.Value.GridX == c.Value.GridX && b.Value.GridY == c.Value.GridY; c = c.Next)
                {
                    if (b.Value.IsIntersection && !c.Value.IsIntersection)
                    {
                        GetVertices().Remove(c);
                        b.Value.AltEdge = c.Value.AltEdge;
                    }
                    else if (!b.Value.IsIntersection && c.Value.IsIntersection)
                    {
                        GetVertices().Remove(b);
                        b = c;
                    }
                }
            }
        }

        /// <summary>
        /// Exact coordinate equality of 3D positions, with no tolerance; SplitSelfTouching relies
        /// on repeated points being the same values.
        /// </summary>
        internal bool FindVertexAt3D(Point3D a, out LinkedListNode<ContourVertex> b)
        {
            for (LinkedListNode<ContourVertex> c = GetVertices().First; c != null; c = c.Next)
            {
                Point3D d = c.Value.Position3D;
                if (d.X == a.X && d.Y == a.Y && d.Z == a.Z)
                {
                    b = c;
                    return true;
                }
            }

            b = null;
            return false;
        }

        internal bool FindVertexAtGrid(ContourVertex a, out LinkedListNode<ContourVertex> b)
        {
            for (LinkedListNode<ContourVertex> c = GetVertices().First; c != null; c = c.Next)
            {
                if (c.Value.GridX == a.GridX && c.Value.GridY == a.GridY)
                {
                    b = c;
                    return true;
                }
            }

            b = null;
            return false;
        }

        public void RemoveShortEdges(double a)
        {
            RemoveShortEdges(GetVertices(), a);
        }

        /// <summary>
        /// For each consecutive pair at the same grid point or within the loosened tolerance, one
        /// vertex is dropped. The first goes unless it is an intersection followed by an ordinary
        /// vertex, in which case the second goes and passes on its direction. A vertex with an
        /// AltEdge is a curve junction and is never removed. After removing the second, the same
        /// first vertex is compared with its new successor.
        /// </summary>
        internal static void RemoveShortEdges(LinkedList<ContourVertex> a, double b)
        {
            LinkedListNode<ContourVertex> c = a.First;

            while (c != null)
            {
                LinkedListNode<ContourVertex> d = c.Next;
                if (d == null) { break; }

                ContourVertex e = c.Value;
                ContourVertex f = d.Value;

                if (IsSameGridPoint(e, f) || ArePointsClose(e.Position3D, f.Position3D, b))
                {
                    if (!e.IsIntersection || f.IsIntersection)
                    {
                        if (c.Value.AltEdge == null)
                        {
                            a.Remove(c);
                            c = d;
                            continue;
                        }
                    }
                    else
                    {
                        if (d.Value.AltEdge == null)
                        {
                            c.Value.IsForward = d.Value.IsForward;
                            a.Remove(d);
                            continue;
                        }
                    }
                }

                c = c.Next;
            }
        }

        /// <summary>
        /// Tests each vertex against every grid segment of a in turn and moves it off any segment
        /// it lies on. A move made for one segment can place it on a later one, which then moves it
        /// again.
        /// </summary>
        internal void SplitByContour(Contour a, Point b, bool c, bool d)
        {
            for (LinkedListNode<ContourVertex> e = GetVertices().First; e != null; e = e.Next)
            {
                for (LinkedListNode<ContourVertex> f = a.GetVertices().First; f != null; f = f.Next)
                {
                    LinkedListNode<ContourVertex> g = f.Next;
                    if (g != null)
                    {
                        Segment2D h = new Segment2D(f.Value.GridX, f.Value.GridY, g.Value.GridX, g.Value.GridY);
                        if (e.Value.IsOnSegment(h))
                        {
                            e.Value.MoveOutOfSegment(h, a, b, c, d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grid box from the vertices; an empty or missing list leaves the previous box.
        /// </summary>
        internal void UpdateBoundsBox()
        {
            if (GetVertices() != null && GetVertices().Count > 0)
            {
                MinCorner = new Point2D(GetVertices().First.Value.GridX, GetVertices().First.Value.GridY);
                MaxCorner = (Point2D)MinCorner.Clone();

                foreach (ContourVertex b in GetVertices())
                {
                    Utility.UpdateMinMaxQuick(b.GridX, b.GridY, MinCorner, MaxCorner);
                }
            }
        }

        /// <summary>
        /// World bounds from the vertices that have 2D positions; vertices without one are ignored.
        /// </summary>
        internal void UpdateBoundsFromGridPoints()
        {
            List<Point2D> a = new List<Point2D>();
            foreach (ContourVertex c in GetVertices())
            {
                if (c.Position2D != null)
                {
                    a.Add(c.Position2D);
                }
            }

            _boundsMin = Point2D.MaxValue;
            _boundsMax = Point2D.MinValue;

            Utility.UpdateMinMax(null, a, a.Count, _boundsMin, _boundsMax);
        }

        /// <summary>
        /// Points on the box's edges count as outside, which also makes IsInsideContour reject
        /// boundary points.
        /// </summary>
        public bool IsStrictlyInsideBox(ContourVertex a)
        {
            if (a.GridX > MinCorner.X && a.GridX < MaxCorner.X && a.GridY > MinCorner.Y && a.GridY < MaxCorner.Y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Crossing parity test in grid space using the same half-open rule as CountRayCrossing,
        /// over consecutive vertex pairs only.
        /// </summary>
        internal bool IsInsideContour(ContourVertex a)
        {
            if (!IsStrictlyInsideBox(a)) { return false; }

            LinkedListNode<ContourVertex> b = GetVertices().First;
            LinkedListNode<ContourVertex> f = b.Next;

            int e = 0;

            while (f != null)
            {
                ContourVertex c = b.Value;
                ContourVertex d = f.Value;

                if ((c.GridY <= a.GridY && a.GridY < d.GridY) || (d.GridY <= a.GridY && a.GridY < c.GridY))
                {
                    if (a.GridX < (double)(d.GridX - c.GridX) * (a.GridY - c.GridY) / (d.GridY - c.GridY) + c.GridX)
                    {
                        e++;
                    }
                }

                b = b.Next;
                if (b == null) { break; }
                f = b.Next;
            }

            return (e & 1) == 1;
        }
    }

    /// <summary>
    /// One vertex of a contour. Equality compares grid coordinates only; clones share curves, twin
    /// links and owner with their source.
    /// </summary>
    internal sealed class ContourVertex : System.ICloneable, System.IEquatable<ContourVertex>
    {
        /// <summary>
        /// IsLocked makes SkipNonCrossing stop at an intersection node, so that node acts as a span
        /// end during InsertIntersections.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsLocked;
        /// <summary>
        /// The snapshot fields hold grid coordinates and origin saved by ToGridSpace for
        /// RestoreFromGrid.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int SnapshotX;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int SnapshotY;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int SnapshotOriginX;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int SnapshotOriginY;
        /// <summary>
        /// GridX and GridY are the current integer coordinates, which nudging may move away from
        /// the tessellated point.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int GridX;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int GridY;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsNew;
        /// <summary>
        /// Edge is the curve of the piece the vertex came from. AltEdge, when set, is the second
        /// curve at a junction or a replacement line, and GetActiveCurve prefers it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ICurve Edge;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ICurve AltEdge;
        /// <summary>
        /// OriginX and OriginY hold the coordinates before the first nudge; they are valid only
        /// while HasOrigin is true.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int OriginX;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int OriginY;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool HasOrigin;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsDirty;
        /// <summary>
        /// LinkNode is the twin node in the other contour's list; tracing jumps through it at
        /// intersections.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public LinkedListNode<ContourVertex> LinkNode;
        /// <summary>
        /// Owner is set on intersection nodes to the opposite contour, not to the list that holds
        /// the node.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Contour Owner;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsIntersection;
        /// <summary>
        /// IsEntering is set by AssignFlags and chooses the walking direction in TraceUnion and
        /// TraceIntersection.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsEntering;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsVisited;
        /// <summary>
        /// Parameter orders intersection nodes within a span for InsertVertexOrdered; ordinary
        /// vertices keep 0.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public double Parameter;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public double Weight;
        /// <summary>
        /// IsForward tells whether the edge curve's parameter runs with list order;
        /// GetSpanParameters and ReplaceWithLine read it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsForward = true;
        /// <summary>
        /// Cached inside/outside result, written by UpdateInsideCache and AssignFlags and read
        /// during tracing.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isInside;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Point3D Position3D;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Point2D Position2D;

        public ContourVertex()
        {
        }

        public ContourVertex(int a, int b)
        {
            GridX = a;
            GridY = b;
        }

        public ContourVertex(int a, int b, Point3D c, Point2D d, ICurve e) : this(a, b)
        {
            Edge = e;
            Position3D = c;
            Position2D = d;
        }

        public ContourVertex(int a, int b, Point3D c, bool d, bool e, bool f, double g) : this(a, b)
        {
            Position3D = c;
            IsIntersection = d;
            IsEntering = e;
            IsVisited = f;
            Parameter = g;
            Position3D = c;
        }

        /// <summary>
        /// Copies every field except IsNew, Weight, IsDirty and IsLocked, which keep their defaults
        /// in the copy.
        /// </summary>
        protected ContourVertex(ContourVertex a)
        {
            GridX = a.GridX;
            GridY = a.GridY;
            IsIntersection = a.IsIntersection;
            IsEntering = a.IsEntering;
            _isInside = a.GetCachedInside();
            IsVisited = a.IsVisited;
            Parameter = a.Parameter;
            OriginX = a.OriginX;
            OriginY = a.OriginY;
            HasOrigin = a.HasOrigin;
            Edge = a.Edge;
            AltEdge = a.AltEdge;
            LinkNode = a.LinkNode;
            Owner = a.Owner;
            Position3D = a.Position3D;
            Position2D = a.Position2D;
            SnapshotOriginX = a.SnapshotOriginX;
            SnapshotOriginY = a.SnapshotOriginY;
            SnapshotX = a.SnapshotX;
            SnapshotY = a.SnapshotY;
            IsForward = a.IsForward;
        }

        /// <summary>
        /// Read in pairs as X and Y offsets, eight pairs in all, each multiplied by the step count
        /// in MoveOutOfSegment.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static int[] NudgeOffsets = new[]
        {
            2, -4, -2, -4, -2, 4, 2, 4, 0, 4, 0, -4, 2, 0, -2, 0
        };

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static bool DebugTrace = false;

        public bool GetCachedInside()
        {
            return _isInside;
        }

        public void SetCachedInside(bool a)
        {
            _isInside = a;
        }

        /// <summary>
        /// Records the origin only on the first call, so repeated nudges always measure from the
        /// original point.
        /// </summary>
        public void SaveOrigin()
        {
            if (!HasOrigin)
            {
                OriginX = GridX;
                OriginY = GridY;
            }

            HasOrigin = true;
        }

        /// <summary>
        /// Moves back to the saved origin if one exists, clears it, and reports whether it did.
        /// </summary>
        public bool RestoreOrigin()
        {
            bool a = HasOrigin;

            if (HasOrigin)
            {
                GridX = OriginX;
                GridY = OriginY;
            }

            HasOrigin = false;
            return a;
        }

        public Point2D ToPoint2D(IntegerGrid a)
        {
            if (HasOrigin)
            {
                return ToWorldPoint2D((double)OriginX, (double)OriginY, a);
            }

            return ToWorldPoint2D((double)GridX, (double)GridY, a);
        }

        /// <summary>
        /// The coordinates are truncated to integers before scaling to world space.
        /// </summary>
        public static Point2D ToWorldPoint2D(double a, double b, IntegerGrid c)
        {
            c.ScaleToWorld((int)a, (int)b, out double d, out double e);
            return new Point2D(d, e);
        }

        public bool Equals(ContourVertex a)
        {
            return a.GridX == GridX && a.GridY == GridY;
        }

        public override string ToString()
        {
            return string.Format(StringResources.GetString(923226867), GridX, GridY);
        }

        public object Clone()
        {
            return new ContourVertex(this);
        }

        /// <summary>
        /// Pushes the vertex vertically away from its origin, one unit further on each call. The
        /// first step goes toward y=0: origin Y 5 gives 4, the next call 3. If the new spot's
        /// inside state matches c, the offset is mirrored across the origin, so 3 becomes 7.
        /// </summary>
        internal void NudgeVertex(Contour a, Point b, bool c)
        {
            SaveOrigin();
            int d = GridY - OriginY;

            if (d == 0)
            {
                if (GridY < 0) { GridY++; }
                else { GridY--; }
            }
            else
            {
                d += System.Math.Sign(d);
                GridY = OriginY + d;
            }

            bool e;
            bool f = IsInsideContourAt(b, a, false, out e);

            if ((f && c) || (!f && !c))
            {
                int g = GridY - OriginY;
                GridY = OriginY - g;
            }
        }

        internal void CopyOriginFrom(ContourVertex a)
        {
            OriginX = a.OriginX;
            OriginY = a.OriginY;
            HasOrigin = a.HasOrigin;
        }

        /// <summary>
        /// Does nothing without an AltEdge, so single-curve vertices keep their Edge.
        /// </summary>
        internal void SwapEdges()
        {
            if (AltEdge != null)
            {
                ICurve a = Edge;
                Edge = AltEdge;
                AltEdge = a;
            }
        }

        /// <summary>
        /// Clears intersection, visit, link, owner and parameter data; grid coordinates, origin,
        /// curves and the inside cache stay.
        /// </summary>
        internal void ResetFlags()
        {
            IsIntersection = false;
            IsEntering = false;
            IsVisited = false;
            LinkNode = null;
            Owner = null;
            Parameter = 0;
        }

        /// <summary>
        /// Ray-cast inside test of this vertex against b, from a start left of it at the same
        /// height. It returns false at once when the vertex lies on a horizontal or vertical
        /// segment of b. Spans skip intersection nodes. Spans whose end lies on the ray count once,
        /// and only when the heights before and after the on-ray run are on opposite sides. d is
        /// set when the whole contour lies on the ray's height.
        /// </summary>
        internal bool IsInsideContourAt(Point a, Contour b, bool c, out bool d)
        {
            int i = 0;
            d = false;

            // A start left of the vertex is guaranteed by moving it 5 cells left of the vertex
            // when GridMin lies to its right.
            if (GridX < a.X)
            {
                a.X = GridX - 5;
            }

            LinkedListNode<ContourVertex> l = Contour.CreateNode(a.X, GridY, null, false, false, false, 0d);
            List<ContourVertex> j = new List<ContourVertex>();
            List<ContourVertex> m = new List<ContourVertex>();

            ContourVertex q = new ContourVertex();
            double r = 0, s = 0;

            i = 0;

            for (LinkedListNode<ContourVertex> f = b.GetVertices().First; f.Next != null; f = f.Next)
            {
                if (!f.Value.IsIntersection)
                {
                    LinkedListNode<ContourVertex> e = f.Next;
                    if ((f.Value.GridY == GridY && e.Value.GridY == GridY && ((f.Value.GridX <= GridX && e.Value.GridX >= GridX) || (e.Value.GridX <= GridX && f.Value.GridX >= GridX)))
                        || (f.Value.GridX == GridX && e.Value.GridX == GridX && ((f.Value.GridY <= GridY && e.Value.GridY >= GridY) || (e.Value.GridY <= GridY && f.Value.GridY >= GridY))))
                    {
                        return false;
                    }

                    while (e != null && e.Value.IsIntersection) { e = e.Next; }

                    var g = f.Value;
                    var h = e.Value;

                    // Example: on a ray at height 5, a vertex at (1,5) with neighbours at heights
                    // 3 and 8 counts one crossing; with both neighbours at height 3 the ray only
                    // touches, and nothing is counted.
                    if (g.GridX <= GridX && g.GridY == GridY || h.GridX <= GridX && h.GridY == GridY)
                    {
                        if (g.GridY == GridY)
                        {
                            // List j records on-ray vertices already handled, so a vertex shared
                            // by two spans is counted once.
                            if (j.Contains(g))
                            {
                                if (h.GridY == GridY && !j.Contains(h)) { j.Add(h); }
                                continue;
                            }

                            j.Add(g);
                        }

                        if (h.GridY == GridY)
                        {
                            if (j.Contains(h))
                            {
                                if (g.GridY == GridY && !j.Contains(g)) { j.Add(g); }
                                continue;
                            }

                            j.Add(h);
                        }

                        LinkedListNode<ContourVertex> k = f;
                        while (k.Value.GridY == GridY)
                        {
                            k = Utility.CircularPrevious(k);
                            if (ReferenceEquals(k, f))
                            {
                                d = true;
                                return false;
                            }
                        }

                        // List m records the vertex before each on-ray run, so the run is
                        // evaluated only once.
                        if (!m.Contains(k.Value))
                        {
                            m.Add(k.Value);

                            LinkedListNode<ContourVertex> n = e;
                            while (e.Value.GridY == GridY)
                            {
                                e = Utility.CircularNext(e);
                                if (ReferenceEquals(e, n))
                                {
                                    d = true;
                                    return false;
                                }
                            }

                            if (System.Math.Sign(GridY - k.Value.GridY) != System.Math.Sign(GridY - e.Value.GridY))
                            {
                                i++;
                            }
                        }
                    }
                    else if (ContourBooleanOps.TryIntersectSegments(l.Value, this, g, h, ref r, ref s, ref q))
                    {
                        i++;
                    }
                }
            }

            // When c is true, the segment joining the last vertex back to the first is also
            // tested, for lists that do not repeat their first point.
            if (c)
            {
                var o = b.GetVertices().First.Value;
                var p = b.GetVertices().Last.Value;

                if (ContourBooleanOps.TryIntersectSegments(l.Value, this, o, p, ref r, ref s, ref q))
                {
                    i++;
                }
            }

            return i % 2 == 1;
        }

        internal void UpdateInsideCache(Point a, Contour b, bool c)
        {
            _isInside = IsInsideContourAt(a, b, c, out bool d);
        }

        /// <summary>
        /// True when some vertex of a sits at this vertex's height and not to its right, on its
        /// leftward ray.
        /// </summary>
        public bool IsOnRayLeft(Contour a)
        {
            foreach (ContourVertex c in a.GetVertices())
            {
                if (c.GridX <= GridX && c.GridY == GridY) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Moves the vertex off segment a by trying offsets around its current cell at step sizes 1
        /// to 4. The first spot off the segment is taken, subject to the side rule when d is set.
        /// Spots where the ray test ran along the contour are skipped; e true needs a spot outside
        /// b, false one inside. A second round drops the side rule. The origin is saved first.
        /// </summary>
        public void MoveOutOfSegment(Segment2D a, Contour b, Point c, bool d, bool e)
        {
            bool f;
            int k = GridX;
            int l = GridY;
            SaveOrigin();
            f = false;

            for (int i = 0; i < 2; i++)
            {
                for (int g = 1; g < 5 && !f; g++)
                {
                    int h = 0;
                    while (h < NudgeOffsets.Length)
                    {
                        int m = k + (NudgeOffsets[h++] * g);
                        int n = l + (NudgeOffsets[h++] * g);

                        GridX = m;
                        GridY = n;

                        if (!IsOnSegment(a))
                        {
                            if (d)
                            {
                                bool o;
                                bool j = IsInsideContourAt(c, b, false, out o);
                                if (o) { continue; }

                                if (e)
                                {
                                    if (j) { continue; }
                                    f = true;
                                    break;
                                }

                                if (!j) { continue; }

                                f = true;
                                break;
                            }

                            f = true;
                            break;
                        }
                    }
                }

                if (f) { break; }

                // Only the second round runs without the side rule, accepting any spot that leaves
                // the segment.
                d = false;
            }

            HasOrigin = true;
        }

        /// <summary>
        /// True when the vertex projects inside the segment and is within one grid cell of the
        /// projected point on both axes. Example: segment (0,0)-(10,5) and vertex (4,3) project to
        /// (4.4,2.2); 4 and 3 are within floor and ceiling, so the vertex counts as on it.
        /// </summary>
        internal bool IsOnSegment(Segment2D a)
        {
            double b = a.Project(new Point2D(GridX, GridY));

            if (b >= 0 && b <= 1)
            {
                Point2D c = a.PointAt(b);

                if (GridX == (int)System.Math.Floor(c.X) || GridX == (int)System.Math.Ceiling(c.X))
                {
                    if (GridY == (int)System.Math.Floor(c.Y) || GridY == (int)System.Math.Ceiling(c.Y))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
