using System.Collections.Generic;
using devDept.Eyeshot.v2025;

/// <summary>
/// A planar triangulation under construction: its vertices, cells and constrained edges (Contour2
/// records), plus the bookkeeping the triangulators, the segment inserter and the mesh readers
/// share. Outside the triangulation lies SuperTriangle, one cell with Id and level -1 whose links
/// point at itself; OuterContour plays the same part for constrained edges (hashValue -1).
/// </summary>
internal sealed class ContourData : IBodyModel
{
    internal Dictionary<int, TaggedPlanePoint> Vertices = new Dictionary<int, TaggedPlanePoint>();

    internal CellPool Cells;

    internal Dictionary<int, Contour2> Contours = new Dictionary<int, Contour2>();

    /// <summary>Hole seeds: cells that contain one are removed together with their neighbours.</summary>
    internal List<PlanePoint> AddedPoints = new List<PlanePoint>();

    internal List<WeightedPoint> WeightedPoints = new List<WeightedPoint>();

    internal BoundingBox2D Bounds = new BoundingBox2D();

    internal ValidationOptions Options = new ValidationOptions();

    internal VisibilityTracer Tracer;

    internal GraphNode2 SuperTriangle;

    internal Contour2 OuterContour;

    /// <summary>
    /// Corners of a bounding triangle that InsertVertex treats as infinitely far away; null when no
    /// such triangle is in use.
    /// </summary>
    internal TaggedPlanePoint InfVertex1;

    internal TaggedPlanePoint InfVertex2;

    internal TaggedPlanePoint InfVertex3;

    internal int UndeadCount;

    internal int HullSize;

    internal int SegmentCount;

    /// <summary>When true, constrained edges are kept through insertions and flips.</summary>
    internal bool HasConstraints;

    internal int NextPointId;

    internal int PendingCount = -1;

    private int nextContourId;

    private IPointGeometry geometry;

    private TriangulationRefiner refiner;

    public ContourData(ConstraintSet constraints)
    {
        Cells = constraints.GetBuilderFactory().Invoke();
        geometry = constraints.GetGeometryFactory().Invoke();

        SuperTriangle = new GraphNode2();
        SuperTriangle.Id = -1;
        SuperTriangle.level = -1;
        OuterContour = new Contour2();
        OuterContour.hashValue = -1;
        for (int i = 0; i < 3; i++)
        {
            SuperTriangle.links[i].Cell = SuperTriangle;
            SuperTriangle.children[i].Edge = OuterContour;
        }
        OuterContour.caps[0].Edge = OuterContour;
        OuterContour.caps[1].Edge = OuterContour;

        Tracer = new VisibilityTracer(this, geometry);
    }

    public void SetRefiner(TriangulationRefiner value)
    {
        refiner = value;
    }

    /// <summary>
    /// Takes the input points as the vertex set and grows Bounds around them. When the first two
    /// points carry different Ids the Ids are taken as given; otherwise every point is numbered in
    /// input order.
    /// </summary>
    public void LoadVertices(IList<TaggedPlanePoint> points)
    {
        bool givenIds = points.Count > 1 && points[0].Id != points[1].Id;
        foreach (TaggedPlanePoint point in points)
        {
            if (givenIds)
            {
                point.hashValue = point.Id;
                if (point.hashValue >= NextPointId)
                {
                    NextPointId = point.hashValue + 1;
                }
            }
            else
            {
                point.hashValue = point.Id = NextPointId++;
            }
            Vertices.Add(point.hashValue, point);
            Bounds.Extend(point);
        }
    }

    /// <summary>
    /// A new cell facing SuperTriangle across all three edges, with no constrained edge.
    /// </summary>
    public void MakeTriangle(ref Edge3 edge)
    {
        GraphNode2 cell = Cells.Get();
        for (int i = 0; i < 3; i++)
        {
            cell.links[i].Cell = SuperTriangle;
            cell.links[i].Edge = 0;
            cell.children[i].Edge = OuterContour;
            cell.children[i].Side = 0;
            cell.elements[i] = null;
        }
        edge.Cell = cell;
        edge.Edge = 0;
    }

    public void DeallocateTriangle(GraphNode2 cell)
    {
        Cells.Release(cell);
    }

    private void MakeContour(ref CursorState edge)
    {
        Contour2 contour = new Contour2();
        contour.hashValue = nextContourId++;
        contour.caps[0].Edge = OuterContour;
        contour.caps[1].Edge = OuterContour;
        contour.slots[0].Cell = SuperTriangle;
        contour.slots[1].Cell = SuperTriangle;
        edge.Edge = contour;
        edge.Side = 0;
        Contours.Add(contour.hashValue, contour);
    }

    public void RemoveContour(Contour2 contour)
    {
        CursorState.Detach(contour);
        Contours.Remove(contour.hashValue);
    }

    /// <summary>
    /// Makes the edge constrained with the given criterion, or gives an existing constrained edge
    /// that criterion when it had none. Endpoints with Group 0 take the criterion as their group.
    /// </summary>
    public void SetEdgeCriterion(ref Edge3 edge, int criterion)
    {
        TaggedPlanePoint origin = edge.GetNextVertex();
        TaggedPlanePoint destination = edge.GetPreviousVertex();
        if (origin.Group == 0)
        {
            origin.Group = criterion;
        }
        if (destination.Group == 0)
        {
            destination.Group = criterion;
        }

        CursorState contour = default(CursorState);
        edge.GetAttribute(ref contour);
        if (contour.Edge.hashValue == -1)
        {
            MakeContour(ref contour);
            contour.SetFaceVertex(destination);
            contour.SetOppositeFaceVertex(origin);
            contour.SetSecondVertex(destination);
            contour.SetOppositeSecondVertex(origin);
            edge.SetAttribute(ref contour);
            Edge3 opposite = default(Edge3);
            edge.MoveToTwin(ref opposite);
            contour.Flip();
            opposite.SetAttribute(ref contour);
            contour.Edge.recordCount = criterion;
        }
        else if (contour.Edge.recordCount == 0)
        {
            contour.Edge.recordCount = criterion;
        }
    }

    /// <summary>
    /// Turns the edge inside the quadrilateral of its two cells: afterwards the edge joins the two
    /// vertices that were opposite it, and constrained edges on the quadrilateral's sides stay with
    /// their sides. The edge must not lie on the hull.
    /// </summary>
    public void FlipEdge(ref Edge3 edge)
    {
        TaggedPlanePoint right = edge.GetNextVertex();
        TaggedPlanePoint left = edge.GetPreviousVertex();
        TaggedPlanePoint bottom = edge.GetVertex();
        Edge3 top = default(Edge3);
        edge.MoveToTwin(ref top);
        TaggedPlanePoint far = top.GetVertex();
        RotateQuadrilateral(ref edge, ref top);
        edge.SetNextVertex(far);
        edge.SetPreviousVertex(bottom);
        edge.SetVertex(right);
        top.SetNextVertex(bottom);
        top.SetPreviousVertex(far);
        top.SetVertex(left);
    }

    /// <summary>
    /// Rebonds the four outer sides of the quadrilateral around edge and top a quarter turn
    /// counterclockwise; the vertices are left for the caller to set.
    /// </summary>
    private void RotateQuadrilateral(ref Edge3 edge, ref Edge3 top)
    {
        Edge3 topLeft = default(Edge3), topRight = default(Edge3), bottomLeft = default(Edge3), bottomRight = default(Edge3);
        Edge3 topLeftCasing = default(Edge3), topRightCasing = default(Edge3), bottomLeftCasing = default(Edge3), bottomRightCasing = default(Edge3);
        top.RotatePrevious(ref topLeft);
        topLeft.MoveToTwin(ref topLeftCasing);
        top.RotateNext(ref topRight);
        topRight.MoveToTwin(ref topRightCasing);
        edge.RotateNext(ref bottomLeft);
        bottomLeft.MoveToTwin(ref bottomLeftCasing);
        edge.RotatePrevious(ref bottomRight);
        bottomRight.MoveToTwin(ref bottomRightCasing);

        topLeft.LinkTwin(ref bottomLeftCasing);
        bottomLeft.LinkTwin(ref bottomRightCasing);
        bottomRight.LinkTwin(ref topRightCasing);
        topRight.LinkTwin(ref topLeftCasing);

        if (HasConstraints)
        {
            CursorState topLeftContour = default(CursorState), bottomLeftContour = default(CursorState);
            CursorState bottomRightContour = default(CursorState), topRightContour = default(CursorState);
            topLeft.GetAttribute(ref topLeftContour);
            bottomLeft.GetAttribute(ref bottomLeftContour);
            bottomRight.GetAttribute(ref bottomRightContour);
            topRight.GetAttribute(ref topRightContour);
            MoveContour(ref topRight, ref topLeftContour);
            MoveContour(ref topLeft, ref bottomLeftContour);
            MoveContour(ref bottomLeft, ref bottomRightContour);
            MoveContour(ref bottomRight, ref topRightContour);
        }
    }

    private void MoveContour(ref Edge3 target, ref CursorState contour)
    {
        if (contour.Edge.hashValue == -1)
        {
            target.SetAttributeOwner(OuterContour);
        }
        else
        {
            target.SetAttribute(ref contour);
        }
    }

    private bool IsInfinite(TaggedPlanePoint vertex)
    {
        return vertex == InfVertex1 || vertex == InfVertex2 || vertex == InfVertex3;
    }

    /// <summary>
    /// Inserts the vertex and restores the Delaunay property around it by flips; constrained edges
    /// are never flipped. With no split edge given, the vertex is located from searchCell (from the
    /// hull when searchCell is SuperTriangle or unset); with one, it is placed on that edge, which
    /// is split in two. A vertex that falls on an existing one is not inserted, and searchCell then
    /// holds an edge starting at that vertex; otherwise searchCell holds an edge starting at the new
    /// vertex. A vertex that falls on a constrained edge without that edge being given is not
    /// inserted either. No caller asks for the encroachment or quality checks, and the two flags
    /// are not read.
    /// </summary>
    public InsertResult InsertVertex(TaggedPlanePoint vertex, ref Edge3 searchCell, ref CursorState splitEdge, bool checkEncroachment, bool checkQuality)
    {
        Edge3 horizon = default(Edge3);
        LocateResult location;
        if (splitEdge.Edge == null)
        {
            if (searchCell.Cell == null || searchCell.Cell.level == -1)
            {
                horizon.Cell = SuperTriangle;
                horizon.Edge = 0;
                horizon.MoveToTwin();
                location = Tracer.ComputeVisibility(vertex, ref horizon);
            }
            else
            {
                searchCell.CopyTo(ref horizon);
                location = Tracer.TraceSegment(vertex, ref horizon, true);
            }
        }
        else
        {
            searchCell.CopyTo(ref horizon);
            location = LocateResult.OnEdge;
        }

        if (location == LocateResult.OnVertex)
        {
            horizon.CopyTo(ref searchCell);
            Tracer.CopyTo(ref horizon);
            return InsertResult.Duplicate;
        }

        if (location == LocateResult.OnEdge || location == LocateResult.Outside)
        {
            if (HasConstraints && splitEdge.Edge == null)
            {
                // A vertex on a constrained edge is only inserted through that edge's record.
                CursorState crossed = default(CursorState);
                horizon.GetAttribute(ref crossed);
                if (crossed.Edge.hashValue != -1)
                {
                    Tracer.CopyTo(ref horizon);
                    return InsertResult.Violating;
                }
            }
            SplitEdge(vertex, ref horizon, ref splitEdge);
        }
        else
        {
            SplitCell(vertex, ref horizon);
        }

        // Walks once around the new vertex; each edge facing it is flipped until it is locally
        // Delaunay.
        TaggedPlanePoint first = horizon.GetNextVertex();
        TaggedPlanePoint right = first;
        TaggedPlanePoint left = horizon.GetPreviousVertex();
        while (true)
        {
            bool flip = true;
            Edge3 top = default(Edge3);
            if (HasConstraints)
            {
                CursorState contour = default(CursorState);
                horizon.GetAttribute(ref contour);
                if (contour.Edge.hashValue != -1)
                {
                    flip = false;
                }
            }
            if (flip)
            {
                horizon.MoveToTwin(ref top);
                if (top.Cell.level == -1)
                {
                    flip = false;
                }
                else
                {
                    TaggedPlanePoint far = top.GetVertex();
                    if (IsInfinite(left))
                    {
                        flip = geometry.TriangleArea(vertex, right, far) > 0.0;
                    }
                    else if (IsInfinite(right))
                    {
                        flip = geometry.TriangleArea(far, left, vertex) > 0.0;
                    }
                    else if (IsInfinite(far))
                    {
                        flip = false;
                    }
                    else
                    {
                        flip = geometry.InCircle(left, vertex, right, far) > 0.0;
                    }
                    if (flip)
                    {
                        RotateQuadrilateral(ref horizon, ref top);
                        horizon.SetNextVertex(far);
                        horizon.SetPreviousVertex(vertex);
                        horizon.SetVertex(right);
                        top.SetNextVertex(vertex);
                        top.SetPreviousVertex(far);
                        top.SetVertex(left);
                        // The two sides the flip exposed to the new vertex are tested next.
                        horizon.RotatePrevious();
                        left = far;
                    }
                }
            }
            if (!flip)
            {
                Edge3 next = default(Edge3);
                horizon.RotateNext();
                horizon.MoveToTwin(ref next);
                if (left == first || next.Cell.level == -1)
                {
                    horizon.RotateNext(ref searchCell);
                    Edge3 recent = default(Edge3);
                    horizon.RotateNext(ref recent);
                    Tracer.CopyTo(ref recent);
                    return InsertResult.Successful;
                }
                next.RotateNext(ref horizon);
                right = left;
                left = horizon.GetPreviousVertex();
            }
        }
    }

    /// <summary>
    /// Splits the cell of horizon into three around the vertex; horizon keeps the old cell.
    /// </summary>
    private void SplitCell(TaggedPlanePoint vertex, ref Edge3 horizon)
    {
        Edge3 bottomLeft = default(Edge3), bottomRight = default(Edge3);
        Edge3 bottomLeftCasing = default(Edge3), bottomRightCasing = default(Edge3);
        Edge3 newLeft = default(Edge3), newRight = default(Edge3);
        horizon.RotateNext(ref bottomLeft);
        horizon.RotatePrevious(ref bottomRight);
        bottomLeft.MoveToTwin(ref bottomLeftCasing);
        bottomRight.MoveToTwin(ref bottomRightCasing);
        MakeTriangle(ref newLeft);
        MakeTriangle(ref newRight);

        TaggedPlanePoint right = horizon.GetNextVertex();
        TaggedPlanePoint left = horizon.GetPreviousVertex();
        TaggedPlanePoint bottom = horizon.GetVertex();
        newLeft.SetNextVertex(left);
        newLeft.SetPreviousVertex(bottom);
        newLeft.SetVertex(vertex);
        newRight.SetNextVertex(bottom);
        newRight.SetPreviousVertex(right);
        newRight.SetVertex(vertex);
        horizon.SetVertex(vertex);
        newLeft.Cell.rank = horizon.Cell.rank;
        newRight.Cell.rank = horizon.Cell.rank;
        newLeft.Cell.weight = horizon.Cell.weight;
        newRight.Cell.weight = horizon.Cell.weight;

        if (HasConstraints)
        {
            CursorState contour = default(CursorState);
            bottomLeft.GetAttribute(ref contour);
            if (contour.Edge.hashValue != -1)
            {
                bottomLeft.SetAttributeOwner(OuterContour);
                newLeft.SetAttribute(ref contour);
            }
            bottomRight.GetAttribute(ref contour);
            if (contour.Edge.hashValue != -1)
            {
                bottomRight.SetAttributeOwner(OuterContour);
                newRight.SetAttribute(ref contour);
            }
        }

        newLeft.LinkTwin(ref bottomLeftCasing);
        newRight.LinkTwin(ref bottomRightCasing);
        newLeft.RotateNext();
        newRight.RotatePrevious();
        newLeft.LinkTwin(ref newRight);
        newLeft.RotateNext();
        bottomLeft.LinkTwin(ref newLeft);
        newRight.RotatePrevious();
        bottomRight.LinkTwin(ref newRight);
    }

    /// <summary>
    /// Puts the vertex on the edge of horizon, splitting its one or two cells; a given constrained
    /// edge is split into two records. Leaves horizon on the first edge to test for flipping.
    /// </summary>
    private void SplitEdge(TaggedPlanePoint vertex, ref Edge3 horizon, ref CursorState splitEdge)
    {
        Edge3 bottomRight = default(Edge3), bottomRightCasing = default(Edge3);
        Edge3 topRight = default(Edge3), topRightCasing = default(Edge3);
        Edge3 newBottomRight = default(Edge3), newTopRight = default(Edge3);
        horizon.RotatePrevious(ref bottomRight);
        bottomRight.MoveToTwin(ref bottomRightCasing);
        horizon.MoveToTwin(ref topRight);
        bool mirrored = topRight.Cell.level != -1;
        if (mirrored)
        {
            topRight.RotateNext();
            topRight.MoveToTwin(ref topRightCasing);
            MakeTriangle(ref newTopRight);
        }
        else
        {
            HullSize++;
        }
        MakeTriangle(ref newBottomRight);

        TaggedPlanePoint right = horizon.GetNextVertex();
        TaggedPlanePoint bottom = horizon.GetVertex();
        newBottomRight.SetNextVertex(bottom);
        newBottomRight.SetPreviousVertex(right);
        newBottomRight.SetVertex(vertex);
        horizon.SetNextVertex(vertex);
        newBottomRight.Cell.rank = bottomRight.Cell.rank;
        newBottomRight.Cell.weight = bottomRight.Cell.weight;
        if (mirrored)
        {
            TaggedPlanePoint top = topRight.GetPreviousVertex();
            newTopRight.SetNextVertex(right);
            newTopRight.SetPreviousVertex(top);
            newTopRight.SetVertex(vertex);
            topRight.SetNextVertex(vertex);
            newTopRight.Cell.rank = topRight.Cell.rank;
            newTopRight.Cell.weight = topRight.Cell.weight;
        }

        if (HasConstraints)
        {
            CursorState contour = default(CursorState);
            bottomRight.GetAttribute(ref contour);
            if (contour.Edge.hashValue != -1)
            {
                bottomRight.SetAttributeOwner(OuterContour);
                newBottomRight.SetAttribute(ref contour);
            }
            if (mirrored)
            {
                topRight.GetAttribute(ref contour);
                if (contour.Edge.hashValue != -1)
                {
                    topRight.SetAttributeOwner(OuterContour);
                    newTopRight.SetAttribute(ref contour);
                }
            }
        }

        newBottomRight.LinkTwin(ref bottomRightCasing);
        newBottomRight.RotatePrevious();
        newBottomRight.LinkTwin(ref bottomRight);
        newBottomRight.RotatePrevious();
        if (mirrored)
        {
            newTopRight.LinkTwin(ref topRightCasing);
            newTopRight.RotateNext();
            newTopRight.LinkTwin(ref topRight);
            newTopRight.RotateNext();
            newTopRight.LinkTwin(ref newBottomRight);
        }

        if (splitEdge.Edge != null)
        {
            // The given record keeps the half toward its origin; a new record takes the other
            // half and is chained between the two.
            CursorState rightContour = default(CursorState);
            CursorState newContour = default(CursorState);
            splitEdge.SetOppositeFaceVertex(vertex);
            TaggedPlanePoint segmentOrigin = splitEdge.GetSecondVertex();
            TaggedPlanePoint segmentDestination = splitEdge.GetOppositeSecondVertex();
            splitEdge.Flip();
            splitEdge.LoadNeighbor(ref rightContour);
            SetEdgeCriterion(ref newBottomRight, splitEdge.Edge.recordCount);
            newBottomRight.GetAttribute(ref newContour);
            newContour.SetSecondVertex(segmentOrigin);
            newContour.SetOppositeSecondVertex(segmentDestination);
            splitEdge.Link(ref newContour);
            newContour.Flip();
            newContour.Link(ref rightContour);
            splitEdge.Flip();
            if (vertex.Group == 0)
            {
                vertex.Group = splitEdge.Edge.recordCount;
            }
        }

        horizon.RotateNext();
    }

    /// <summary>
    /// Gives every vertex an edge that starts at it (its tag), for walks around a vertex.
    /// </summary>
    public void MapVertices()
    {
        Edge3 edge = default(Edge3);
        foreach (GraphNode2 cell in Cells)
        {
            edge.Cell = cell;
            for (edge.Edge = 0; edge.Edge < 3; edge.Edge++)
            {
                edge.GetNextVertex().tag = edge;
            }
        }
    }

    /// <summary>
    /// Numbers vertices (Id) and cells (level) from 0 in storage order.
    /// </summary>
    public void Renumber()
    {
        int id = 0;
        foreach (TaggedPlanePoint vertex in Vertices.Values)
        {
            vertex.Id = id++;
        }
        id = 0;
        foreach (GraphNode2 cell in Cells)
        {
            cell.level = id++;
        }
    }

    /// <summary>
    /// Hands this triangulation's vertices, cells, constrained edges, seeds and counters to target,
    /// which then shares them with this one.
    /// </summary>
    public void CopyTo(ContourData target)
    {
        target.Vertices = Vertices;
        target.Cells = Cells;
        target.Contours = Contours;
        target.AddedPoints = AddedPoints;
        target.WeightedPoints = WeightedPoints;
        target.NextPointId = NextPointId;
        target.nextContourId = nextContourId;
        target.HullSize = HullSize;
        target.UndeadCount = UndeadCount;
        target.SuperTriangle = SuperTriangle;
        target.OuterContour = OuterContour;
        target.Bounds = Bounds;
    }

    public ICollection<TaggedPlanePoint> GetElements()
    {
        return Vertices.Values;
    }

    /// <summary>
    /// Each edge once, from the cell with the smaller level or the hull side: its two vertex Ids and
    /// its criterion (0 for an unconstrained edge).
    /// </summary>
    public IEnumerable<IndexTriple2> GetEdges()
    {
        Edge3 edge = default(Edge3);
        Edge3 twin = default(Edge3);
        CursorState contour = default(CursorState);
        foreach (GraphNode2 cell in Cells)
        {
            edge.Cell = cell;
            for (edge.Edge = 0; edge.Edge < 3; edge.Edge++)
            {
                edge.MoveToTwin(ref twin);
                if (cell.level < twin.Cell.level || twin.Cell.level == -1)
                {
                    edge.GetAttribute(ref contour);
                    yield return new IndexTriple2(edge.GetNextVertex().Id, edge.GetPreviousVertex().Id, contour.Edge.recordCount);
                }
            }
        }
    }

    public ICollection<Contour2> GetViews()
    {
        return Contours.Values;
    }

    public ICollection<GraphNode2> GetShells()
    {
        return new List<GraphNode2>(Cells);
    }

    public IList<PlanePoint> GetPoints()
    {
        return AddedPoints;
    }

    public BoundingBox2D GetTolerance()
    {
        return Bounds;
    }

    public void Rebuild()
    {
        Renumber();
    }

    public void Rescan(ScanOptions options, bool force)
    {
        refiner.Refine(options, force);
    }
}
