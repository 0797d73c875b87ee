/*
 * Splits a screen-space region into a quadtree of cells and decides, piece by piece, which
 * projected lines are visible and which are hidden behind triangles. CountHiddenGroups must run
 * first, on a root whose CellLines is set. It subdivides recursively, leaves lines only in leaf
 * cells, and records each leaf's path of child indices. ProcessHiddenLinesInParallel then gives
 * each recorded path to one Parallel.For iteration. That iteration splits the leaf's lines at
 * their mutual intersections, tests the midpoint of every piece against the triangles overlapping
 * the cell, and sorts the pieces into its own ScreenLineBuckets, which are merged into the shared
 * settings lists only after the loop ends.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class HiddenLinesCell : yx
{
    /// <summary>
    /// Line segments that fall in this cell. The list is set to null once the cell splits, so after
    /// subdivision only leaf cells hold lines.
    /// </summary>
    internal IList<ScreenLineSegment> CellLines;
    /// <summary>
    /// Cell bounds in screen coordinates; children halve them at the midpoints.
    /// </summary>
    internal double MinX;
    internal double MaxX;
    internal double MinY;
    internal double MaxY;

    #region Constructors
    public HiddenLinesCell(double x0, double x1, double y0, double y1)
        : this(x0, x1, y0, y1, null)
    {
    }

    public HiddenLinesCell(double x0, double x1, double y0, double y1, List<ScreenLineSegment> lines)
    {
        this.CellLines = lines;

        this.MinX = x0;
        this.MaxX = x1;
        this.MinY = y0;
        this.MaxY = y1;

        // The inherited gst field holds the four children, and TrySplit replaces it with null when
        // the cell becomes a leaf.
        gst = new HiddenLinesCell[4];
    }
    #endregion

    #region Methods
    #region Public
    public HiddenLinesCell[] GetChildren()
    {
        return (HiddenLinesCell[])gst;
    }

    /// <summary>
    /// Returns the number of leaf cells and appends one path per leaf to listOfSegments. Example: a
    /// root with 100 lines that splits once into four leaves of at most 25 lines each yields paths
    /// [0], [1], [2], [3] and returns 4, while a root with 25 lines or fewer yields one empty path
    /// and returns 1. CellLines must be set beforehand, because TrySplit reads its Count.
    /// </summary>
    public int CountHiddenGroups(HiddenLinesViewSettings settings, double minLenght, double tolerance, List<List<int>> listOfSegments)
    {
        int depth = 0;
        LinkedList<int> tmp = new LinkedList<int>();

        this.Subdivide(settings, minLenght, tolerance, tmp, listOfSegments, ref depth);

        return depth;
    }
    #endregion

    #endregion

    #region Private
    /// <summary>
    /// Returns the values of the given path as a list.
    /// </summary>
    private List<int> ToIndexList(LinkedList<int> path)
    {
        List<int> tutto = new List<int>();

        for (LinkedListNode<int> node = path.First; node != null; node = node.Next)
        {
            tutto.Add(node.Value);
        }

        return tutto;
    }

    /// <summary>
    /// Walks the tree depth first. path holds the child indices from the root to this cell, pushed
    /// before and popped after each child, so it always matches the current position. At a leaf, a
    /// copy of the path is stored in groups before the leaf's lines are passed to
    /// HiddenLinesView.msd.
    /// </summary>
    private void Subdivide(HiddenLinesViewSettings settings, double minLength, double tolerance, LinkedList<int> path, List<List<int>> groups, ref int count)
    {
        if (!this.TrySplit(settings, minLength, tolerance, ref count))
        {
            groups.Add(ToIndexList(path));
            HiddenLinesView.msd(settings, this.CellLines);
            return;
        }

        for (int i = 0; i < 4; i++)
        {
            path.AddLast(i);
            this.GetChildren()[i].Subdivide(settings, minLength, tolerance, path, groups, ref count);
            path.RemoveLast();
        }
    }

    /// <summary>
    /// Makes this cell a leaf, with no children and count incremented, when it holds 25 lines or
    /// fewer or when it is too small to halve again.
    /// </summary>
    private bool TrySplit(HiddenLinesViewSettings settings, double minLength, double tolerance, ref int count)
    {
        if (this.CellLines.Count <= 25)
        {
            this.gst = null;
            count++;
            return false;
        }

        double midX = (this.MinX + this.MaxX) / 2.0;
        double midY = (this.MinY + this.MaxY) / 2.0;

        // Compares half-extents with tolerance, so a cell narrower than twice the tolerance in
        // either direction stops splitting, which bounds the recursion in dense regions.
        if (midX - this.MinX < tolerance || midY - this.MinY < tolerance)
        {
            this.gst = null;
            count++;
            return false;
        }

        // Child layout: 0 and 1 take the smaller half of the y range and 2 and 3 the larger half,
        // while 0 and 2 take the smaller half of the x range and 1 and 3 the larger half.
        this.gst[0] = new HiddenLinesCell(this.MinX, midX, this.MinY, midY);
        this.gst[1] = new HiddenLinesCell(midX, this.MaxX, this.MinY, midY);
        this.gst[2] = new HiddenLinesCell(this.MinX, midX, midY, this.MaxY);
        this.gst[3] = new HiddenLinesCell(midX, this.MaxX, midY, this.MaxY);

        // Lines are split first at midX, then each side at midY. Element 0 of each result goes to
        // the children on the smaller-coordinate side of the split value and element 1 to the
        // larger side, matching the bounds set above.
        var n = HiddenLinesView.msk(this.CellLines, 0, midX, settings, minLength);
        var n2 = HiddenLinesView.msk(n[0], 1, midY, settings, minLength);
        var n3 = HiddenLinesView.msk(n[1], 1, midY, settings, minLength);

        GetChildren()[0].CellLines = n2[0];
        GetChildren()[1].CellLines = n3[0];
        GetChildren()[2].CellLines = n2[1];
        GetChildren()[3].CellLines = n3[1];
        // The parent's list is released, so after a split the lines live only in the children.
        this.CellLines = null;

        return true;
    }

    /// <summary>
    /// Flattens every candidate triangle into an entry holding its index in its polygon, the
    /// position of its SilhouetteInfo in triangleData, and its precomputed screen area, then sorts
    /// the entries by area in ascending order. IsHidden walks the result from the end, so larger
    /// triangles are tested first.
    /// </summary>
    private List<ScreenAreaEntry> BuildScreenAreas(List<SilhouetteInfo> triangleData)
    {
        List<ScreenAreaEntry> listScreenAreas = new List<ScreenAreaEntry>();

        for (int tri = 0; tri < triangleData.Count; tri++)
        {
            SilhouetteInfo info = triangleData[tri];

            foreach (int ix in info.Indices)
            {
                listScreenAreas.Add(new ScreenAreaEntry(ix, tri, info.Polygon.TriangleData.ScreenAreas[ix]));
            }
        }

        listScreenAreas.Sort(ScreenAreaEntry.CompareByArea);

        return listScreenAreas;
    }

    /// <summary>
    /// listOfSegments must come from CountHiddenGroups on this same root. threadCount serves as
    /// both the loop bound and the size of Results, and each iteration index selects one path
    /// group, so it must not exceed the group count, and groups beyond it are not processed. Each
    /// iteration writes only its own Results slot, and the shared lists in settings are touched
    /// only after Parallel.For returns.
    /// </summary>
    internal void ProcessHiddenLinesInParallel(HiddenLinesView hdlView, double tolerance, BackgroundWorker worker, DoWorkEventArgs workerArgs, List<List<int>> listOfSegments, int threadCount, bool keepHidden, string labelText)
    {
        ParallelWorkItem workItem = new ParallelWorkItem();
        workItem.PathGroups = listOfSegments;
        workItem.Owner = this;
        workItem.View = hdlView;
        workItem.Tolerance = tolerance;
        workItem.KeepHiddenSegments = keepHidden;
        workItem.ResultCount = threadCount;
        workItem.ProgressMessage = labelText;
        workItem.Worker = worker;
        workItem.WorkerArgs = workerArgs;

        workItem.Results = new ScreenLineBuckets[workItem.ResultCount];

        HiddenLinesViewSettings settings = workItem.View.HdlViewSettings;
        workItem.View.ResetProgressParallel();

        // och is called on every polygon before any iteration starts.
        foreach (SilhoWireData swd in workItem.View.HdlViewSettings.mwc)
        {
            if (swd is SilhoPolygonData)
            {
                ((SilhoPolygonData)swd).och();
            }
        }

        Parallel.For(0, workItem.ResultCount, workItem.ProcessGroup);

        // A false return ends the method without merging, leaving the settings lists unchanged.
        if (!workItem.View.UpdateProgressAndCheckCancelledParallel(workItem.ResultCount, labelText, worker, workerArgs))
        {
            return;
        }

        List<ScreenLine> silhouettes2D = settings.silhouettes2D;
        List<ScreenLine> edges2D = settings.edges2D;
        List<ScreenLine> wires2D = settings.wires2D;

        List<ScreenLine> hiddenSilhouettes2D = settings.hiddenSilhouettes2D;
        List<ScreenLine> hiddenEdges2D = settings.hiddenEdges2D;
        List<ScreenLine> hiddenWires2D = settings.hiddenWires2D;

        // Merging in Results index order gives the same output order however the threads were
        // scheduled.
        foreach (ScreenLineBuckets collections in workItem.Results)
        {
            silhouettes2D.AddRange(collections.fnx);
            edges2D.AddRange(collections.fny);
            wires2D.AddRange(collections.fnz);
        }

        // KeepHiddenSegments true code
        if (settings.KeepHiddenSegments)
        {
            // Hidden buckets map to the hidden lists in the same order: foa to silhouettes, fob to
            // edges, foc to wires.
            foreach (ScreenLineBuckets collections in workItem.Results)
            {
                hiddenSilhouettes2D.AddRange(collections.foa);
                hiddenEdges2D.AddRange(collections.fob);
                hiddenWires2D.AddRange(collections.foc);
            }
        }
    }

    /// <summary>
    /// For each polygon, msj receives the cell bounds, the polygon's triangles, its screen vertices
    /// and its valid indices, and produces two index lists. Only the first list is kept, and
    /// polygons where it is empty are left out. A SilhouetteInfo's position in the returned list is
    /// the CandidateIndex later stored in ScreenAreaEntry.
    /// </summary>
    private List<SilhouetteInfo> CollectTriangles(
        HiddenLinesCell cell,
        IList<SilhoWireData> wires)
    {
        List<SilhouetteInfo> list = new List<SilhouetteInfo>();

        foreach (SilhoWireData itm in wires)
        {
            if (itm is SilhoPolygonData)
            {
                SilhoPolygonData polyData = (SilhoPolygonData)itm;
                List<int> validTriangleIndices;
                List<int> invalidTriangleIndices;

                HiddenLinesView.msj(
                    cell.MinX,
                    cell.MaxX,
                    cell.MinY,
                    cell.MaxY,
                    polyData.TriangleData.Triangles,
                    polyData.ScreenVertices,
                    polyData.ValidTriangleIndices,
                    out validTriangleIndices,
                    out invalidTriangleIndices);

                if (validTriangleIndices.Count > 0)
                {
                    SilhouetteInfo info;

                    info = new SilhouetteInfo();

                    info.Indices = validTriangleIndices;
                    info.Polygon = polyData;

                    list.Add(info);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Style picks the visible and hidden bucket pair: fnx and foa for silhouettes, fny and fob for
    /// edges, fnz and foc for wires; any other style is ignored. Coordinates must already be sorted
    /// along the line, so each consecutive pair is one piece between split points, and each piece
    /// is classified by its midpoint alone. Example: coordinates A, X, B give pieces A–X and X–B,
    /// each tested at its midpoint. The output lines are flattened to z = 0.
    /// </summary>
    internal void ClassifyEdgeSegments(
        ScreenLineSegment lineData,
        ScreenLineBuckets collections,
        List<SilhouetteInfo> triangleData,
        List<ScreenAreaEntry> screenAreas,
        bool silhouettesEdgesHidden)
    {
        IList<ScreenLine> edges;
        IList<ScreenLine> hiddenEdges;
        switch (lineData.Style)
        {
        case ScreenLineSegment.LineAppearance.CAT_SILHOUETTE:
        {
            edges = collections.fnx;
            hiddenEdges = collections.foa;
            break;
        }
        case ScreenLineSegment.LineAppearance.CAT_EDGE:
        {
            edges = collections.fny;
            hiddenEdges = collections.fob;
            break;
        }
        case ScreenLineSegment.LineAppearance.CAT_WIRE:
        {
            edges = collections.fnz;
            hiddenEdges = collections.foc;
            break;
        }
        default:
            return;
        }

        // Reused for every piece, since IsHidden only reads it.
        double[] muli = new double[3];

        for (int j = 1; j < lineData.Coordinates.Count; j++)
        {
            double[] q = lineData.Coordinates[j - 1];
            double[] q2 = lineData.Coordinates[j];

            muli[0] = (q[0] + q2[0]) / 2.0;
            muli[1] = (q[1] + q2[1]) / 2.0;
            muli[2] = (q[2] + q2[2]) / 2.0;

            if (IsHidden(triangleData, screenAreas, lineData, muli))
            {
                // Hidden pieces are dropped unless the caller asks to keep them.
                if (silhouettesEdgesHidden)
                {
                    hiddenEdges.Add(new ScreenLine(
                        new[] { q[0], q[1], 0.0, q2[0], q2[1], 0.0 },
                        lineData.Attributes,
                        lineData.LineId,
                        lineData.ParentEntity,
                        lineData.Parents,
                        false));
                }
            }
            else
            {
                edges.Add(new ScreenLine(
                    new[] { q[0], q[1], 0.0, q2[0], q2[1], 0.0 },
                    lineData.Attributes,
                    lineData.LineId,
                    lineData.ParentEntity,
                    lineData.Parents,
                    false));
            }
        }
    }

    /// <summary>
    /// Projects the line at index and every later line onto 2D, using x and y at positions 0, 1 and
    /// 3, 4 of vertices. Each intersection point, with depth interpolated from each line's own
    /// endpoints, is added to both lines' Coordinates. Wire–wire pairs are skipped, as are pairs
    /// where either segment's endpoints coincide within tolerance, which also keeps
    /// InterpolateVertex from dividing by a zero length. Because later lines receive points here,
    /// processing indices in ascending order gives each line all its intersections before it is
    /// classified. Finally the line's own points are sorted lexicographically, which along a
    /// straight segment is the order along it, and near-duplicates are thinned.
    /// </summary>
    internal static void SplitEdgeAtIntersections(int index, IList<ScreenLineSegment> lines, double tolerance)
    {
        ScreenLineSegment e = lines[index];
        int k;
        double[] array = e.vertices;
        double[] u;
        Segment2D s = new Segment2D(array[0], array[1], array[3], array[4]);
        Segment2D s2;
        double[] p;
        ScreenLineSegment.LineAppearance category = e.Style;
        for (k = index + 1; k < lines.Count; k++)
        {
            if (category == ScreenLineSegment.LineAppearance.CAT_WIRE && lines[k].Style == ScreenLineSegment.LineAppearance.CAT_WIRE)
                continue;
            u = lines[k].vertices;
            s2 = new Segment2D(u[0], u[1], u[3], u[4]);
            double[] q = new double[3];
            double[] w = new double[3];
            p = null;
            double[] l = null;
            if (Point2D.AreEqual(s.P0, s.P1, tolerance) || Point2D.AreEqual(s2.P0, s2.P1, tolerance)
                || !IntersectSegments(index, k, lines, s, s2, ref q, ref w, ref p, ref l, tolerance))
                continue;
            e.Coordinates.Add(q);
            lines[k].Coordinates.Add(w);
            // A second point exists only when the intersection routine returned one, and then both
            // lines receive it as well.
            if (p == null) continue;
            e.Coordinates.Add(p);
            lines[k].Coordinates.Add(l);
        }
        e.Coordinates.Sort(ComparePoints);
        if (e.Coordinates.Count > 2)
            e.Coordinates = RemoveDuplicatePoints(e.Coordinates, tolerance);
    }
    /// <summary>
    /// This code removes duplicate points in a 2D point list.
    /// </summary>
    /// <param name="points">An array of points to operate on</param>
    /// <param name="tolerance">Tolerance for 2 points to be considered identical</param>
    /// <returns>Array of sorted points with duplicates removed</returns>
    private static List<double[]> RemoveDuplicatePoints(List<double[]> points, double tolerance)
    {
        // Compares each kept point with the points that follow it. When a later point differs by
        // more than the tolerance in 2D, the run of matching points before it is skipped by
        // setting i, so the loop resumes at the differing point. Example: A, A', B, with A' within
        // tolerance of A, gives A, B. The input must be sorted so that matching points are
        // adjacent.
        List<double[]> result = new List<double[]>(points.Count);
        int i;
        int length = points.Count;
        int j;
        double[] current;
        double[] next;
        for (i = 0; i < length; i++)
        {
            current = points[i];
            for (j = i + 1; j < length; j++)
            {
                next = points[j];
                if (devDept.Geometry.Utility.AreEqual2D(current, next, tolerance)) continue;
                i = j - 1;
                break;
            }
            result.Add(current);
        }
        return result;
    }

    /// <summary>
    /// Returns false without computing anything when the two segments share both endpoints, in
    /// either direction. Otherwise, for an equal, intersecting or overlapping result, the point t
    /// is turned into a 3D point on each line through InterpolateVertex. When
    /// Segment2D.Intersection also supplies t2, the extra arrays are allocated here and filled the
    /// same way. The caller must allocate firstPoint and secondPoint.
    /// </summary>
    private static bool IntersectSegments(int firstIndex, int secondIndex, IList<ScreenLineSegment> lines, Segment2D first, Segment2D second, ref double[] firstPoint, ref double[] secondPoint, ref double[] firstExtra, ref double[] secondExtra, double tolerance)
    {
        if ((Point2D.AreEqual(first.P0, second.P0, tolerance) || Point2D.AreEqual(first.P0, second.P1, tolerance)) &&
            (Point2D.AreEqual(first.P1, second.P0, tolerance) || Point2D.AreEqual(first.P1, second.P1, tolerance)))
        {
            return false;
        }

        Point2D t;
        Point2D t2;

        segmentIntersectionType t3 = Segment2D.Intersection(first, second, out t, out t2, tolerance);

        if (t3 == segmentIntersectionType.ST_EQUALS
            || t3 == segmentIntersectionType.ST_INTERSECT
            || t3 == segmentIntersectionType.ST_OVERLAPS)
        {
            InterpolateVertex(first, t, lines[firstIndex].vertices, ref firstPoint);
            InterpolateVertex(second, t, lines[secondIndex].vertices, ref secondPoint);

            if (t2 != null)
            {
                firstExtra = new double[3];
                secondExtra = new double[3];

                InterpolateVertex(first, t2, lines[firstIndex].vertices, ref firstExtra);
                InterpolateVertex(second, t2, lines[secondIndex].vertices, ref secondExtra);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Orders by x, then by y, then by z; points equal in all three compare as 0.
    /// </summary>
    private static int ComparePoints(double[] first, double[] second)
    {
        //  x
        if (first[0] > second[0])
            return 1;
        if (first[0] < second[0])
            return -1;

        //  y
        if (first[1] > second[1])
            return 1;
        if (first[1] < second[1])
            return -1;

        //  z
        if (first[2] > second[2])
            return 1;
        if (first[2] < second[2])
            return -1;

        return 0;
    }

    /// <summary>
    /// Takes the 2D distance from P0 to point as a fraction of the segment length and applies that
    /// fraction to the 3D endpoints in vertices, so depth is interpolated linearly. Example: P0 (0,
    /// 0), P1 (10, 0) and point (4, 0) give 0.4, and with endpoint z values 1 and 2 the result z is
    /// 1.4. The segment must have nonzero length, and its P0 must correspond to the first vertex in
    /// vertices.
    /// </summary>
    internal static void InterpolateVertex(Segment2D segment, Point2D point, double[] vertices, ref double[] result)
    {
        double num2 = segment.P0.X - point.X;
        double num = segment.P0.Y - point.Y;
        double num3 = System.Math.Sqrt((num2 * num2) + (num * num)) / segment.Length;

        result[0] = vertices[0] + (num3 * (vertices[3] - vertices[0]));
        result[1] = vertices[1] + (num3 * (vertices[4] - vertices[1]));
        result[2] = vertices[2] + (num3 * (vertices[5] - vertices[2]));
    }

    /// <summary>
    /// Returns true as soon as any candidate triangle covers the point at a smaller depth, with
    /// larger triangles checked first. Triangles whose index matches the line's FirstIndex or
    /// SecondIndex and whose Attributes are the same reference as the line's are skipped, so a line
    /// is not hidden by the faces it borders.
    /// </summary>
    private static bool IsHidden(
        List<SilhouetteInfo> triangleData,
        List<ScreenAreaEntry> screenAreas,
        ScreenLineSegment line,
        double[] point)
    {
        double depth = point[2];
        {
            int vertexIndex1;
            int vertexIndex2;
            int vertexIndex3;
            int index;
            SilhoPolygonData e;
            int j = screenAreas.Count - 1;
            while (j >= 0)
            {
                ScreenAreaEntry area = screenAreas[j];

                SilhouetteInfo n = triangleData[area.CandidateIndex];

                index = area.TriangleIndex;

                e = n.Polygon;

                if (index != line.FirstIndex && index != line.SecondIndex || !ReferenceEquals(e.Attributes, line.Attributes))
                {
                    vertexIndex1 = e.TriangleData.Triangles[index].V1;
                    vertexIndex2 = e.TriangleData.Triangles[index].V2;
                    vertexIndex3 = e.TriangleData.Triangles[index].V3;

                    // Quick rejection: when the point's depth is below all three vertex depths,
                    // the triangle cannot lie in front of it, so the barycentric test is skipped.
                    if (!(depth < e.ScreenVertices[vertexIndex1, 2]) || !(depth < e.ScreenVertices[vertexIndex2, 2]) ||
                        !(depth < e.ScreenVertices[vertexIndex3, 2]))
                    {
                        double vertexIndex3MinusVertexIndex1;
                        double vertexIndex2MinusVertexIndex1;
                        double screenVertex;
                        double u;
                        double v;
                        if (IsPointInTriangle(point[0], point[1], e.ScreenVertices[vertexIndex1, 0], e.ScreenVertices[vertexIndex1, 1], e.ScreenVertices[vertexIndex2, 0], e.ScreenVertices[vertexIndex2, 1], e.ScreenVertices[vertexIndex3, 0], e.ScreenVertices[vertexIndex3, 1], out u, out v))
                        {
                            vertexIndex3MinusVertexIndex1 = e.ScreenVertices[vertexIndex3, 2] - e.ScreenVertices[vertexIndex1, 2];
                            vertexIndex2MinusVertexIndex1 = e.ScreenVertices[vertexIndex2, 2] - e.ScreenVertices[vertexIndex1, 2];
                            // Interpolates the triangle's depth at the point with the barycentric
                            // weights, where u scales the edge toward the third vertex and v the
                            // edge toward the second, matching IsPointInTriangle.
                            screenVertex = e.ScreenVertices[vertexIndex1, 2] + ((u * vertexIndex3MinusVertexIndex1) + (v * vertexIndex2MinusVertexIndex1));

                            // A relative tolerance of one millionth of the depth keeps a point
                            // lying on the triangle from hiding itself. Example: depth 10 against
                            // a triangle depth of 5 gives a threshold of 0.00001 and a difference
                            // of 5, so the point is hidden.
                            double threshold = (depth) * (1 / 1000000.0);

                            if (System.Math.Abs(depth - screenVertex) > threshold && depth > screenVertex)
                            {
                                return true;
                            }
                        }
                    }
                }
                --j;
            }
        }
        return false;
    }

    /// <summary>
    /// Solves for barycentric coordinates from dot products of the edges leaving vertex 1: u along
    /// vertex 3 minus vertex 1, and v along vertex 2 minus vertex 1. The point is inside when u
    /// &gt;= 0, v &gt;= 0 and u + v &lt;= 1, each with 0.000001 slack, so points on an edge count
    /// as inside. Example: triangle (0,0), (1,0), (0,1) and point (0.25, 0.5) give u = 0.5 and v =
    /// 0.25, whose sum of 0.75 places the point inside.
    /// </summary>
    internal static bool IsPointInTriangle(
        double x,
        double y,
        double screenVertex1x,
        double screenVertex1y,
        double screenVertex2x,
        double screenVertex2y,
        double screenVertex3x,
        double screenVertex3y,
        out double u,
        out double v)
    {
        double[] element1 = new double[] {screenVertex3x - screenVertex1x, screenVertex3y - screenVertex1y};
        double[] element2 = new double[] {screenVertex2x - screenVertex1x, screenVertex2y - screenVertex1y};
        double[] element3 = new double[] {x - screenVertex1x, y - screenVertex1y};

        double num6;
        var num = element1[0] * element1[0] + element1[1] * element1[1];
        var num2 = element2[0] * element2[0] + element2[1] * element2[1];
        num6 = element1[0] * element2[0] + element1[1] * element2[1];

        var num7 = element1[0] * element3[0] + element1[1] * element3[1];
        var num8 = element2[0] * element3[0] + element2[1] * element3[1];

        var num10 = num*num2 - num6*num6;

        var num9 = 1.0/num10;

        u = (num2*num7 - num6*num8)*num9;
        v = (num*num8 - num6*num7)*num9;

        if ((System.Math.Abs(u) < 0.000001 || u > 0.0) &&
            (System.Math.Abs(v) < 0.000001 || v > 0.0) &&
            (System.Math.Abs(u + v - 1.0) < 0.000001 || (u + v) < 1.0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Per-run state shared by all Parallel.For iterations; every field except Results is only read
    /// inside ProcessGroup.
    /// </summary>
    private sealed class ParallelWorkItem
    {
        public List<List<int>> PathGroups;
        public HiddenLinesCell Owner;
        public HiddenLinesView View;
        public ScreenLineBuckets[] Results;
        public double Tolerance;
        public bool KeepHiddenSegments;
        public int ResultCount;
        public string ProgressMessage;
        public BackgroundWorker Worker;
        public DoWorkEventArgs WorkerArgs;

        public ParallelWorkItem()
        {
        }

        /// <summary>
        /// index selects a path group, that path is passed to gsu, and the result is used as the
        /// cell. Every line's Coordinates is first rebuilt from its two endpoints, discarding
        /// points from earlier runs. Triangles and areas are then gathered once per cell, and not
        /// at all when the cell has no lines, before each line is split and classified in index
        /// order. A false progress check stops further iterations.
        /// </summary>
        internal void ProcessGroup(int index, ParallelLoopState loopState)
        {
            ScreenLineSegment line;
            IList<ScreenLineSegment> lines;
            int lineIndex;
            List<SilhouetteInfo> triangleData;
            HiddenLinesCell cell;
            List<ScreenAreaEntry> screenAreas;
            List<int> list = this.PathGroups[index];
            cell = (HiddenLinesCell)this.Owner.gsu(list);
            lines = cell.CellLines;
            int k = 0;
            while (k < lines.Count)
            {
                line = lines[k];
                line.Coordinates = new List<double[]>();
                line.Coordinates.Add(new double[]
                                     {
                                        line.vertices[0], line.vertices[1], line.vertices[2]
                                     });
                line.Coordinates.Add(new double[]
                                     {
                                        line.vertices[3], line.vertices[4], line.vertices[5]
                                     });
                k++;
            }
            triangleData = null;
            screenAreas = null;
            if (lines.Count > 0)
            {
                triangleData = this.Owner.CollectTriangles(cell, this.View.HdlViewSettings.mwc);
                screenAreas = this.Owner.BuildScreenAreas(triangleData);
            }

            Results[index] = new ScreenLineBuckets();
            for (lineIndex = 0; lineIndex < lines.Count; lineIndex++)
            {
                HiddenLinesCell.SplitEdgeAtIntersections(lineIndex, lines, Tolerance);
                this.Owner.ClassifyEdgeSegments(lines[lineIndex], Results[index], triangleData, screenAreas, KeepHiddenSegments);
            }

            if (!View.UpdateProgressAndCheckCancelledParallel(ResultCount, ProgressMessage, Worker, WorkerArgs))
            {
                loopState.Stop();
            }
        }
    }

    /// <summary>
    /// One candidate triangle: TriangleIndex indexes the polygon's triangle list, and
    /// CandidateIndex indexes the SilhouetteInfo list built by CollectTriangles.
    /// </summary>
    internal sealed class ScreenAreaEntry
    {
        public ScreenAreaEntry(int triangleIndex, int candidateIndex, double screenArea)
        {
            TriangleIndex = triangleIndex;
            CandidateIndex = candidateIndex;
            ScreenArea = screenArea;
        }

        /// <summary>
        /// Orders by screen area in ascending order; equal areas compare as 0.
        /// </summary>
        public static int CompareByArea(ScreenAreaEntry first, ScreenAreaEntry second)
        {
            if (first.ScreenArea < second.ScreenArea)
            {
                return -1;
            }
            if (first.ScreenArea > second.ScreenArea)
            {
                return 1;
            }
            return 0;
        }

        #region Fields

        public int TriangleIndex;
        public int CandidateIndex;
        public double ScreenArea;

        #endregion
    }
    #endregion
}
