/*
 * Builds one polygonal section per vertex of a planar triangulated contour, using points projected
 * from the triangles around that vertex and cut where contour edges pass between them. The
 * constructor runs Build once. Build renumbers the contour and projects each triangle to a point
 * stored at its level. It then marks the triangles each contour edge reaches, maps them to that
 * edge, and walks around each vertex to collect the section points. Points made at crossings get
 * ids after the triangle count and are appended to points at the end of Build. GetItems links each
 * section's points into index pairs.
 */
using System;
using System.Collections.Generic;

internal sealed class ContourMesher : IDrawableNode
{
    private ContourData contour;

    private PlanePoint[] points;
    private List<TreeNode> sections;
    /// <summary>
    /// Holds crossing and midpoint points only while Build runs; Build merges them into points and
    /// then sets this to null.
    /// </summary>
    private List<PlanePoint> extraPoints;
    /// <summary>
    /// Counts the extra points. Because baseCount equals the cell count, the n-th extra point gets
    /// id cellCount + n, which is also its index after the merge.
    /// </summary>
    private int extraCount;
    /// <summary>
    /// Maps a marked cell's Id to the contour edge whose flood reached it first. MarkNodes fills it
    /// and both section builders read it.
    /// </summary>
    private Dictionary<int, Contour2> contourByNode;

    public ContourMesher(ContourData contour) : this(contour, true) { }

    /// <summary>
    /// Field initializers run before the constructor body, so geometry is ready when Build is
    /// called.
    /// </summary>
    private IPointGeometry geometry = StrategyFactory.Create();
    private bool refineInner = true;
    /// <summary>
    /// All the work happens here. refineInner is set before Build because Build uses it to decide,
    /// per vertex, whether an inner section is made.
    /// </summary>
    public ContourMesher(ContourData contour, bool refineInner)
    {
        this.contour = contour;
        this.refineInner = refineInner;
        Build();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public PlanePoint[] GetPoints()
    {
        return this.points;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ICollection<TreeNode> GetSections()
    {
        return this.sections;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public IEnumerable<ICountedItem> GetItems()
    {
        return this.BuildEdges();
    }

    private void Build()
    {
        // Renumber and MapVertices run first. ProjectNodes indexes points by each cell's level, so
        // every level must lie below Cells.Count.
        this.contour.Renumber();
        this.contour.MapVertices();
        this.sections = new List<TreeNode>(this.contour.Vertices.Count);
        this.points = new PlanePoint[this.contour.Cells.Count];
        this.extraPoints = new List<PlanePoint>(this.contour.Contours.Count * 4);
        // Projection must come before marking, because IntersectsNode reads each cell's projected
        // point.
        this.ProjectNodes();
        this.MarkNodes();
        foreach (TaggedPlanePoint vertex in this.contour.Vertices.Values)
        {
            // Constrained vertices and vertices in Group 0 get a boundary section. Other vertices
            // get an inner section only when refineInner is true, and no section otherwise.
            if (vertex.kind == EdgeKind2.Constrained || vertex.Group == 0)
            {
                this.BuildBoundarySection(vertex);
            }
            else if (this.refineInner)
            {
                this.BuildInnerSection(vertex);
            }
        }

        // With 10 cells and 3 extra points, the array grows to 13, and the extras with ids 10, 11
        // and 12 land at indices 10 to 12.
        int count = this.points.Length;
        Array.Resize(ref this.points, count + this.extraPoints.Count);
        for (int index = 0; index < this.extraPoints.Count; index++)
        {
            this.points[count + index] = this.extraPoints[index];
        }
        this.extraPoints.Clear();
        this.extraPoints = null;
    }

    private void ProjectNodes()
    {
        PlanePoint projected;
        // first and second are passed by reference to every Project call, so they carry values
        // from one cell to the next.
        double first, second;
        Edge3 edge = default(Edge3);
        first = 0;
        second = 0;
        foreach (GraphNode2 node in this.contour.Cells)
        {
            edge.Cell = node;
            // Each cell's three vertices are projected to one plane point, which is tagged with
            // the cell's level as its id.
            projected = this.geometry.Project(edge.GetNextVertex(), edge.GetPreviousVertex(), edge.GetVertex(), ref first, ref second);
            projected.Id = node.level;
            this.points[node.level] = projected;
        }
    }

    /// <summary>
    /// Floods outward from the two cells on each contour edge. It marks each cell whose own
    /// segments the edge's line crosses and records that edge for the cell. The flood continues
    /// only into real neighbors (Id not -1) that are unmarked and whose shared edge's attribute has
    /// hashValue -1. It stops at cells the line does not reach. A cell keeps the first contour edge
    /// that marks it.
    /// </summary>
    private void MarkNodes()
    {
        Edge3 edge;
        Stack<GraphNode2> pending;
        this.contourByNode = new Dictionary<int, Contour2>();
        edge = default(Edge3);
        Edge3 neighbor = default(Edge3);
        CursorState cursor = default(CursorState);
        CursorState neighborCursor = default(CursorState);
        foreach (GraphNode2 node in this.contour.Cells)
        {
            // Marks from an earlier run are cleared, so every cell can be claimed again.
            node.isMarked = false;
        }
        foreach (Contour2 item in this.contour.Contours.Values)
        {
            pending = new Stack<GraphNode2>();
            cursor.Edge = item;
            cursor.Side = 0;
            // Side 0 and then the flipped side give the two cells that share the contour edge; a
            // cell with Id -1 is not pushed.
            cursor.LoadNeighborData(ref edge);
            if (edge.Cell.Id != -1 && !edge.Cell.isMarked)
            {
                pending.Push(edge.Cell);
            }
            cursor.Flip();
            cursor.LoadNeighborData(ref edge);
            if (edge.Cell.Id != -1 && !edge.Cell.isMarked)
            {
                pending.Push(edge.Cell);
            }
            while (pending.Count > 0)
            {
                edge.Cell = pending.Pop();
                edge.Edge = 0;
                // A cell the contour line misses is dropped here without being marked, so the
                // flood does not spread past it.
                if (!edge.Cell.isMarked && this.IntersectsNode(ref edge, ref cursor))
                {
                    edge.Cell.isMarked = true;
                    // Add throws on a duplicate key. A node can be pushed twice before its first
                    // pop, so the Visited check after the pop keeps it from being added twice.
                    this.contourByNode.Add(edge.Cell.Id, cursor.Edge);
                    edge.Edge = 0;
                    // Visits the neighbors across the cell's three edges.
                    while (edge.Edge < 3)
                    {
                        edge.MoveToTwin(ref neighbor);
                        neighbor.GetAttribute(ref neighborCursor);
                        if (neighbor.Cell.Id != -1 && !neighbor.Cell.isMarked && neighborCursor.Edge.hashValue == -1)
                        {
                            pending.Push(neighbor.Cell);
                        }
                        edge.Edge++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the contour edge's segment crosses any of the three segments from the cell's
    /// projected point to its vertices, stopping at the first hit.
    /// </summary>
    private bool IntersectsNode(ref Edge3 edge, ref CursorState cursor)
    {
        TaggedPlanePoint lineStart, lineEnd;
        PlanePoint center;
        TaggedPlanePoint origin = edge.GetNextVertex();
        TaggedPlanePoint destination = edge.GetPreviousVertex();
        TaggedPlanePoint apex = edge.GetVertex();
        lineStart = cursor.GetFaceVertex();
        lineEnd = cursor.GetOppositeFaceVertex();
        center = this.points[edge.Cell.level];
        PlanePoint intersection;
        if (this.TryIntersect(lineStart, lineEnd, center, origin, out intersection, true))
        {
            return true;
        }
        if (this.TryIntersect(lineStart, lineEnd, center, destination, out intersection, true))
        {
            return true;
        }
        if (this.TryIntersect(lineStart, lineEnd, center, apex, out intersection, true))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Numbers the point after all cells and all earlier extras. The point is recorded both for the
    /// final merge and in the current section.
    /// </summary>
    private void AddExtraPoint(PlanePoint point, int baseCount, List<PlanePoint> children)
    {
        point.Id = baseCount + this.extraCount++;
        this.extraPoints.Add(point);
        children.Add(point);
    }

    /// <summary>
    /// Walks the cells around vertex in order, starting from the edge stored in its tag, until the
    /// walk returns to that edge. Each unmarked cell adds its projected point. When a marked cell
    /// meets an unmarked one, or two cells are marked by different contour edges, the code adds the
    /// crossing of the contour segment with the line between their points. Two neighbors marked by
    /// the same edge add nothing. The tag edge must start at vertex, or an exception is thrown.
    /// </summary>
    private void BuildBoundarySection(TaggedPlanePoint vertex)
    {
        PlanePoint point;
        List<PlanePoint> children;
        PlanePoint current;
        PlanePoint following;
        int baseCount;
        TreeNode section = new TreeNode(vertex);
        this.sections.Add(section);
        Edge3 edge = default(Edge3);
        Edge3 start = default(Edge3);
        Edge3 next = default(Edge3);
        CursorState nextCursor = default(CursorState);
        CursorState edgeCursor = default(CursorState);
        // Extra ids start after the cell ids, which matches where Build places the extras in
        // points.
        baseCount = this.contour.Cells.Count;
        children = new List<PlanePoint>();
        vertex.tag.CopyTo(ref start);
        if ((PlanePoint)start.GetNextVertex() != (PlanePoint)vertex)
        {
            throw new Exception(StringResources.GetString(923196610));
        }
        start.CopyTo(ref edge);
        // next is always the cell after edge in the rotation, and both advance together at the end
        // of each step.
        start.RotatePreviousTwin(ref next);
        do
        {
            current = this.points[edge.Cell.level];
            following = this.points[next.Cell.level];
            if (!edge.Cell.isMarked)
            {
                children.Add(current);
                if (next.Cell.isMarked)
                {
                    nextCursor.Edge = this.contourByNode[next.Cell.Id];
                    if (this.TryIntersect(nextCursor.GetFaceVertex(), nextCursor.GetOppositeFaceVertex(), current, following, out point, true))
                    {
                        this.AddExtraPoint(point, baseCount, children);
                    }
                }
            }
            else
            {
                edgeCursor.Edge = this.contourByNode[edge.Cell.Id];
                if (!next.Cell.isMarked)
                {
                    if (this.TryIntersect(edgeCursor.GetFaceVertex(), edgeCursor.GetOppositeFaceVertex(), current, following, out point, true))
                    {
                        this.AddExtraPoint(point, baseCount, children);
                    }
                }
                else
                {
                    nextCursor.Edge = this.contourByNode[next.Cell.Id];
                    // Different contour edges mean two cut lines pass between these cells, so both
                    // crossings are tried, the one for edge's cell first.
                    if (!edgeCursor.IsSame(nextCursor))
                    {
                        if (this.TryIntersect(edgeCursor.GetFaceVertex(), edgeCursor.GetOppositeFaceVertex(), current, following, out point, true))
                        {
                            this.AddExtraPoint(point, baseCount, children);
                        }
                        if (this.TryIntersect(nextCursor.GetFaceVertex(), nextCursor.GetOppositeFaceVertex(), current, following, out point, true))
                        {
                            this.AddExtraPoint(point, baseCount, children);
                        }
                    }
                }
            }
            // next becomes the current edge and then rotates on, so the loop ends once edge is
            // back at start.
            next.CopyTo(ref edge);
            next.RotatePreviousTwin();
        }
        while (!edge.IsSameEdge(start));
        section.AddChildren(children);
    }

    /// <summary>
    /// Builds the section of a vertex that is neither constrained nor in Group 0. When the cell
    /// reached by TwinThenNext is real, the code keeps stepping with TwinThenNext until it meets a
    /// cell with Id -1 or returns to start, then restarts the walk from the last real edge it
    /// visited. When a -1 cell is met, the vertex itself is added first. On reaching a -1 cell, the
    /// walk adds the current cell's point if it is unmarked, adds the midpoint of origin and apex,
    /// and stops. Other steps follow the boundary rules, plus midpoint-based crossings for marked
    /// cells.
    /// </summary>
    private void BuildInnerSection(TaggedPlanePoint vertex)
    {
        PlanePoint point;
        List<PlanePoint> children;
        int baseCount;
        TaggedPlanePoint origin, destination;
        PlanePoint current;
        TaggedPlanePoint apex;
        PlanePoint following;
        TaggedPlanePoint lineStart, lineEnd;
        PlanePoint midpoint;
        TreeNode section = new TreeNode(vertex);
        this.sections.Add(section);
        Edge3 edge = default(Edge3);
        Edge3 start = default(Edge3);
        Edge3 next = default(Edge3);
        Edge3 around = default(Edge3);
        CursorState nextCursor = default(CursorState);
        CursorState edgeCursor = default(CursorState);
        baseCount = this.contour.Cells.Count;
        children = new List<PlanePoint>();
        vertex.tag.CopyTo(ref start);
        if ((PlanePoint)start.GetNextVertex() != (PlanePoint)vertex)
        {
            throw new Exception(StringResources.GetString(923196566));
        }
        start.CopyTo(ref edge);
        start.RotatePreviousTwin(ref next);
        start.TwinThenNext(ref around);
        if (around.Cell.Id != -1)
        {
            while (around.Cell.Id != -1 && !around.IsSameEdge(start))
            {
                around.CopyTo(ref edge);
                around.TwinThenNext();
            }
            edge.CopyTo(ref start);
            edge.RotatePreviousTwin(ref next);
        }
        if (around.Cell.Id == -1)
        {
            point = new PlanePoint(vertex.X, vertex.Y);
            this.AddExtraPoint(point, baseCount, children);
        }
        origin = edge.GetNextVertex();
        destination = edge.GetPreviousVertex();
        // The midpoint of the start edge's two ends is always added, whether or not the vertex was
        // added.
        point = new PlanePoint((origin.X + destination.X) / 2d, (origin.Y + destination.Y) / 2d);
        this.AddExtraPoint(point, baseCount, children);
        do
        {
            current = this.points[edge.Cell.level];
            // A -1 cell marks the open side of the fan, so the loop breaks here instead of waiting
            // to return to start.
            if (next.Cell.Id == -1)
            {
                if (!edge.Cell.isMarked)
                {
                    children.Add(current);
                }
                origin = edge.GetNextVertex();
                apex = edge.GetVertex();
                point = new PlanePoint((origin.X + apex.X) / 2d, (origin.Y + apex.Y) / 2d);
                this.AddExtraPoint(point, baseCount, children);
                break;
            }
            following = this.points[next.Cell.level];
            if (!edge.Cell.isMarked)
            {
                children.Add(current);
                if (next.Cell.isMarked)
                {
                    nextCursor.Edge = this.contourByNode[next.Cell.Id];
                    if (this.TryIntersect(nextCursor.GetFaceVertex(), nextCursor.GetOppositeFaceVertex(), current, following, out point, true))
                    {
                        this.AddExtraPoint(point, baseCount, children);
                    }
                }
            }
            else
            {
                edgeCursor.Edge = this.contourByNode[edge.Cell.Id];
                lineStart = edgeCursor.GetFaceVertex();
                lineEnd = edgeCursor.GetOppositeFaceVertex();
                if (!next.Cell.isMarked)
                {
                    destination = edge.GetPreviousVertex();
                    apex = edge.GetVertex();
                    midpoint = new PlanePoint((destination.X + apex.X) / 2d, (destination.Y + apex.Y) / 2d);
                    // With bounded false, the segment from midpoint to current is treated as a
                    // full line. It is rejected only when both ends lie below the contour line,
                    // and the crossing need only lie at or beyond lineStart.
                    if (this.TryIntersect(lineStart, lineEnd, midpoint, current, out point, false))
                    {
                        this.AddExtraPoint(point, baseCount, children);
                    }
                    if (this.TryIntersect(lineStart, lineEnd, current, following, out point, true))
                    {
                        this.AddExtraPoint(point, baseCount, children);
                    }
                }
                else
                {
                    nextCursor.Edge = this.contourByNode[next.Cell.Id];
                    if (!edgeCursor.IsSame(nextCursor))
                    {
                        if (this.TryIntersect(lineStart, lineEnd, current, following, out point, true))
                        {
                            this.AddExtraPoint(point, baseCount, children);
                        }
                        if (this.TryIntersect(nextCursor.GetFaceVertex(), nextCursor.GetOppositeFaceVertex(), current, following, out point, true))
                        {
                            this.AddExtraPoint(point, baseCount, children);
                        }
                    }
                    else
                    {
                        midpoint = new PlanePoint((origin.X + destination.X) / 2d, (origin.Y + destination.Y) / 2d);
                        if (this.TryIntersect(lineStart, lineEnd, midpoint, following, out point, false))
                        {
                            this.AddExtraPoint(point, baseCount, children);
                        }
                    }
                }
            }
            next.CopyTo(ref edge);
            next.RotatePreviousTwin();
        }
        while (!edge.IsSameEdge(start));
        section.AddChildren(children);
    }

    /// <summary>
    /// Finds where the segment meets the line through lineStart and lineEnd. It moves lineStart to
    /// the origin and rotates the direction onto +X, so a crossing is where the rotated y is zero.
    /// It fails when either input has zero length or when any segment end exactly matches a line
    /// end. For line (0,0) to (4,0) and segment (1,-1) to (3,1), position is 3 + (1-3)*1/2 = 2, so
    /// the intersection is (2,0).
    /// </summary>
    private bool TryIntersect(PlanePoint lineStart, PlanePoint lineEnd, PlanePoint segmentStart, PlanePoint segmentEnd, out PlanePoint intersection, bool bounded)
    {
        intersection = null;

        double originX = lineStart.X;
        double originY = lineStart.Y;
        double directionX = lineEnd.X;
        double directionY = lineEnd.Y;
        double firstX = segmentStart.X;
        double firstY = segmentStart.Y;
        double secondX = segmentEnd.X;
        double secondY = segmentEnd.Y;

        if ((originX == directionX && originY == directionY)
            || (firstX == secondX && firstY == secondY))
        {
            return false;
        }

        if ((originX == firstX && originY == firstY)
            || (directionX == firstX && directionY == firstY)
            || (originX == secondX && originY == secondY)
            || (directionX == secondX && directionY == secondY))
        {
            return false;
        }

        directionX -= originX;
        directionY -= originY;

        firstX -= originX;
        firstY -= originY;

        secondX -= originX;
        secondY -= originY;

        double length = Math.Sqrt(directionX * directionX + directionY * directionY);
        double cos = directionX / length;
        double sin = directionY / length;

        double rotatedFirst = firstX * cos + firstY * sin;
        firstY = firstY * cos - firstX * sin;
        firstX = rotatedFirst;

        double rotatedSecond = secondX * cos + secondY * sin;
        secondY = secondY * cos - secondX * sin;
        secondX = rotatedSecond;

        // Two ends below the line never cross. When bounded, two ends at or above also fail, so
        // one end must be below and the other at or above.
        if ((firstY < 0 && secondY < 0)
            || (firstY >= 0 && secondY >= 0 && bounded))
        {
            return false;
        }

        // Interpolates along the segment to the x at which the rotated y reaches zero.
        double position = secondX + ((firstX - secondX) * secondY) / (secondY - firstY);

        // The crossing must not lie behind lineStart. When bounded, it must also not pass lineEnd,
        // whose distance from lineStart is length.
        if ((position < 0)
            || (position > length && bounded))
        {
            return false;
        }
        intersection = new PlanePoint(originX + (position * cos), originY + (position * sin));

        return true;
    }

    /// <summary>
    /// Links consecutive children of each section by id, and adds a closing pair back to the first
    /// child when the section reports GetExpanded. Children with ids 3, 7 and 12 give (3,7) and
    /// (7,12), plus (12,3) when expanded. A single child yields no pair unless expanded, in which
    /// case it pairs with itself; an empty section yields nothing.
    /// </summary>
    private IEnumerable<ICountedItem> BuildEdges()
    {
        PlanePoint first, previous;
        List<ICountedItem> ret = new List<ICountedItem>(this.GetSections().Count * 2);

        foreach (TreeNode section in this.GetSections())
        {
            first = null;
            previous = null;

            foreach (PlanePoint point in section.GetChildren())
            {
                if (first == null)
                {
                    first = point;
                    previous = point;
                    continue;
                }

                ret.Add(new IndexTriple2(previous.Id, point.Id));

                previous = point;
            }

            if (section.GetExpanded())
            {
                if (first != null)
                    ret.Add(new IndexTriple2(previous.Id, first.Id));
            }
        }

        return ret;
    }
}
