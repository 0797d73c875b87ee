/*
 * Inserts segments and points into a triangulation held in ContourData. ApplyIntersections copies
 * the build options into the validation options, then InsertSegments runs each segment through the
 * mesh, tracing along existing edges, flipping crossed edges whose attribute hashValue is -1 and
 * splitting crossed edges that carry an attribute at the intersection point, with Legalize
 * flipping edges that fail the in-circle test. InsertWeightedPoints then queues hull cells and
 * cells containing added points, floods that marking across edges without an attribute, deletes
 * the marked cells and traverses from the cells holding weighted points. The markedCells list is
 * the shared state: MarkOuterCells and the point loop fill it, and RemoveMarkedCells consumes and
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.v2025;

internal sealed class EdgeSplitter
{
    /// <summary>
    /// Orientation and in-circle predicates, created once from the constraint set's factory; every
    /// side decision in this class rests on the sign of TriangleArea.
    /// </summary>
    private IPointGeometry geometry;
    private ContourData data;
    private ValidationOptions options;
    private VisibilityTracer tracer;
    /// <summary>
    /// Cells queued for removal; filled by MarkOuterCells, the added-point loop and the flood
    /// inside RemoveMarkedCells, and cleared after removal so the next call starts empty.
    /// </summary>
    private List<GraphNode2> markedCells;
    private IEntityCollection<LogMessage> messages;

    public EdgeSplitter(ContourData contourData, ConstraintSet constraints)
    {
        data = contourData;
        geometry = constraints.GetGeometryFactory().Invoke();
        options = contourData.Options;
        tracer = contourData.Tracer;
        markedCells = new List<GraphNode2>();
        messages = MessageQueue.GetInstance();
    }

    public void ApplyIntersections(IDocumentModel model, BuildOptions buildOptions)
    {
        // Network checking is on exactly when the model has views, and those views are the segment
        // sources InsertSegments reads.
        options.SetUseNetworkCheck((model.GetViews().Count > 0));

        if (buildOptions != null)
        {
            options.SetAllowRetry(buildOptions.GetAllowRetry());
            options.SetUseHardwareCheck(buildOptions.GetUseHardwareCheck());
            options.SetLookupMode(buildOptions.GetLookupMode());
            // Allowing retry also forces the options enabled; without build options the settings
            // already held stay as they are.
            if (options.GetAllowRetry())
                options.SetEnabled(true);
        }

        options.isFlagged = (model.GetSections().Count > 0);
        data.InfVertex1 = null;
        data.InfVertex2 = null;
        data.InfVertex3 = null;

        // Segments are inserted only when isActive is set, and before any points, so the removal
        // flood below sees the edges the segments created.
        if (options.isActive)
        {
            data.HasConstraints = true;
            InsertSegments(model);
        }

        if (options.GetUseNetworkCheck())
        {
            if (data.Cells.Count > 0)
            {
                // AddRange appends, so model points and sections pile up on the lists if this
                // method runs more than once.
                data.AddedPoints.AddRange(model.GetPoints());
                data.WeightedPoints.AddRange(model.GetSections());
                InsertWeightedPoints();
            }
        }
    }

    private void InsertWeightedPoints()
    {
        GraphNode2[] startCells = null;
        GraphNode2 superTriangle = data.SuperTriangle; //super triangle
        int iN, i;

        Edge3 ry = new Edge3();

        // With hardware checking off, hull cells whose hull edge has no attribute are queued for
        // removal first.
        if (!data.Options.GetUseHardwareCheck())
            MarkOuterCells();

        if (!data.Options.GetUseCache())
        {
            foreach (PlanePoint g in data.AddedPoints)
            {
                if (data.Bounds.Contains(g))
                {

                    // Each search starts from the twin of super-triangle edge 0, and the point is
                    // tried only if it lies strictly on the positive side of that edge's two end
                    // vertices.
                    ry.Cell = superTriangle;
                    ry.Edge = 0;
                    ry.MoveToTwin();
                    TaggedPlanePoint v1 = ry.GetNextVertex();
                    TaggedPlanePoint v2 = ry.GetPreviousVertex();

                    double determinant = geometry.TriangleArea(v1, v2, g);
                    if (determinant > 0.0)
                    {
                        // A cell holding an added point is marked and queued once, so
                        // RemoveMarkedCells deletes it and spreads the removal from there.
                        if (data.Tracer.ComputeVisibility(g, ref ry) != LocateResult.Outside && !ry.IsCellMarked())
                        {
                            ry.MarkCell();
                            markedCells.Add(ry.Cell);
                        }
                    }
                }
            }
        }

        if (data.WeightedPoints.Count > 0)
        {
            iN = 0;
            startCells = new GraphNode2[data.WeightedPoints.Count];

            foreach (WeightedPoint w in data.WeightedPoints)
            {
                // Each entry defaults to the super triangle, so points outside Bounds or not found
                // still get a start cell, and startCells stays index-aligned with WeightedPoints.
                startCells[iN] = superTriangle;

                if (data.Bounds.Contains(w.Center))
                {
                    ry.Cell = superTriangle;
                    ry.Edge = 0;
                    ry.MoveToTwin();
                    TaggedPlanePoint v1 = ry.GetNextVertex();
                    TaggedPlanePoint v2 = ry.GetPreviousVertex();

                    double determinant = geometry.TriangleArea(v1, v2, w.Center);
                    if (determinant > 0.0)
                    {
                        if (data.Tracer.ComputeVisibility(w.Center, ref ry) != LocateResult.Outside && !ry.IsCellMarked())
                        {
                            startCells[iN] = ry.Cell;
                            // Rank and weight go onto the located cell so the traversal below can
                            // read them.
                            startCells[iN].rank = w.Level;
                            startCells[iN].weight = w.Weight;
                        }
                    }
                }
                iN++;
            }
        }

        // Removal runs before traversal; the loop below then skips start cells whose level is -1
        // and boundary cells.
        if (markedCells.Count > 0)
            RemoveMarkedCells();

        {
            if (startCells != null)
            {
                NodeTraverser bl = new NodeTraverser(data);
                for (i = 0; i < startCells.Length; i++)
                {
                    if (startCells[i].level != -1 && !Edge3.IsBoundaryCell(startCells[i]))
                        bl.Traverse(startCells[i], 0);
                }
            }
            markedCells.Clear();
        }
    }

    /// <summary>
    /// Each view gives one segment from its points 0 and 1, and its Count() becomes the criterion
    /// value set on every edge the segment ends up covering.
    /// </summary>
    private void InsertSegments(IDocumentModel model)
    {
        data.SegmentCount = 0;
        if (options.GetUseNetworkCheck())
        {
            // With no cells the method returns here, so MarkAllEdges below is not reached either.
            if (data.Cells.Count == 0)
                return;

            if (model.GetViews().Count > 0)
                data.MapVertices();

            foreach (IElementSource source in model.GetViews())
            {
                data.SegmentCount++;
                TaggedPlanePoint p1 = source.GetPoint(0);
                TaggedPlanePoint p2 = source.GetPoint(1);
                // Endpoints with equal coordinates produce no segment and are only reported, yet
                // SegmentCount still counts them.
                if (p1.X == p2.X && p1.Y == p2.Y)
                {
                    if (MessageQueue.IsEnabled())
                        messages.MoveEntry("Repeated points " + p1.Id.ToString() + " " + p2.Id.ToString() + " in add_geometry", "WARNING");
                }
                else
                    InsertSegment(p1, p2, source.Count());
            }
        }

        // Hull edges receive criterion 1 when hardware checking is on or network checking is off.
        if (options.GetUseHardwareCheck() || !options.GetUseNetworkCheck())
            MarkAllEdges();
    }

    /// <summary>
    /// Walks the hull from the twin of super-triangle edge 0 until it comes back to that start edge
    /// cx. An unmarked cell whose hull edge has no attribute (hashValue -1) is queued for removal;
    /// an attributed hull edge gets recordCount 1 the first time it is seen, and its two end
    /// vertices get Group 1 if still 0.
    /// </summary>
    private void MarkOuterCells()
    {
        CursorState f = default(CursorState);
        GraphNode2 s = data.SuperTriangle; //super triangle

        Edge3 pl = default(Edge3);
        pl.Cell = s;
        pl.Edge = 0;
        pl.MoveToTwin();
        Edge3 cx = default(Edge3);
        pl.CopyTo(ref cx);
        do
        {
            if (!pl.IsCellMarked())
            {
                pl.GetAttribute(ref f);
                if (f.Edge.hashValue == -1)
                {
                    if (!pl.IsCellMarked())
                    {
                        pl.MarkCell();
                        markedCells.Add(pl.Cell);
                    }
                }
                else if (f.Edge.recordCount == 0)
                {
                    f.Edge.recordCount = 1;
                    TaggedPlanePoint premarginU = pl.GetNextVertex();
                    TaggedPlanePoint premarginV = pl.GetPreviousVertex();

                    if (premarginU.Group == 0)
                        premarginU.Group = 1;

                    if (premarginV.Group == 0)
                        premarginV.Group = 1;
                }
            }

            // Advance by rotating to the next edge, then pivot with TwinThenNext until the next
            // step would enter a cell with level -1; the last edge reached is the next one
            // examined.
            pl.RotateNext();
            Edge3 position = default(Edge3);
            pl.TwinThenNext(ref position);
            while (position.Cell.level != -1)
            {
                position.CopyTo(ref pl);

                pl.TwinThenNext(ref position);
            }
        } while (!pl.IsSameEdge(cx));
    }

    /// <summary>
    /// First pass floods the marking; the for-loop re-reads Count, so cells appended during the
    /// loop are processed too.
    /// </summary>
    private void RemoveMarkedCells()
    {

        Contour2 ldomLts = data.OuterContour;
        GraphNode2 ldomGts = data.SuperTriangle;
        CursorState f = default(CursorState);
        int i;

        for (i = 0; i < markedCells.Count; i++)
        {
            Edge3 po1 = default(Edge3);
            Edge3 po2 = default(Edge3);

            po1.Cell = markedCells[i];
            // The cell is unmarked while its three edges are examined and marked again after the
            // edge loop.
            po1.UnmarkCell();
            po1.Edge = 0;
            while (po1.Edge < 3)
            {
                po1.MoveToTwin(ref po2);
                po1.GetAttribute(ref f);
                // Neighbour with level -1 or also queued: an attributed edge between them is
                // dropped with RemoveContour, and a queued neighbour has its attribute owner set
                // to the outer contour while staying marked.
                if (po2.Cell.level == -1 || po2.IsCellMarked())
                {
                    if (f.Edge.hashValue != -1)
                    {
                        data.RemoveContour(f.Edge);
                        if (po2.Cell.level != -1)
                        {
                            po2.UnmarkCell();
                            po2.SetAttributeOwner(ldomLts);
                            po2.MarkCell();
                        }
                    }
                }
                else
                {
                    // Kept neighbour across an edge without attribute: the marking spreads to it.
                    // Across an attributed edge the flood stops; the edge's data is pointed at the
                    // super triangle, recordCount becomes 1 if 0, and both end vertices get Group
                    // 1 if 0.
                    if (f.Edge.hashValue == -1)
                    {
                        po2.MarkCell();
                        markedCells.Add(po2.Cell);
                    }
                    else
                    {
                        f.SetData(ldomGts);
                        if (f.Edge.recordCount == 0)
                            f.Edge.recordCount = 1;

                        TaggedPlanePoint premarginU = po2.GetNextVertex();
                        TaggedPlanePoint premarginV = po2.GetPreviousVertex();

                        if (premarginU.Group == 0)
                            premarginU.Group = 1;

                        if (premarginV.Group == 0)
                            premarginV.Group = 1;
                    }
                }
                po1.Edge++;
            }
            po1.MarkCell();
        }

        // Second pass clears vertex references, flags vertices left with no kept cell and
        // deallocates each queued cell.
        for (i = 0; i < markedCells.Count; i++)
        {
            Edge3 cl = default(Edge3);
            Edge3 twin = default(Edge3);
            cl.Cell = markedCells[i];
            cl.Edge = 0;
            while (cl.Edge < 3)
            {
                TaggedPlanePoint p = cl.GetNextVertex();
                if (p != null)
                {
                    bool allColineared = true;
                    // Clearing the vertex here and in every marked cell around it means
                    // GetNextVertex returns null for it later, so it is not examined again from
                    // another marked cell.
                    cl.SetNextVertex(null);

                    Edge3 rot_clk = default(Edge3); //rotate all clockwise

                    // Rotates clockwise around the vertex; if a level -1 cell stops the rotation
                    // before it returns to cl, the fan is open and the other side is scanned with
                    // TwinThenNext.
                    cl.RotatePreviousTwin(ref rot_clk);
                    while (rot_clk.Cell.level != -1 && !rot_clk.IsSameEdge(cl))
                    {
                        if (rot_clk.IsCellMarked())
                            rot_clk.SetNextVertex(null);
                        else
                            allColineared = false;
                        rot_clk.RotatePreviousTwin();
                    }

                    if (rot_clk.Cell.level == -1)
                    {
                        cl.TwinThenNext(ref rot_clk);
                        while (rot_clk.Cell.level != -1)
                        {
                            if (rot_clk.IsCellMarked())
                                rot_clk.SetNextVertex(null);
                            else
                                allColineared = false;
                            rot_clk.TwinThenNext();
                        }
                    }

                    // A vertex surrounded only by removed cells is flagged Undead and counted.
                    if (allColineared)
                    {
                        p.kind = EdgeKind2.Undead;
                        data.UndeadCount++;
                    }
                }
                cl.Edge++;
            }

            cl.Edge = 0;
            while (cl.Edge < 3)
            {
                // HullSize drops by 1 for each edge facing a level -1 cell and rises by 1 for each
                // edge facing any other cell, whose edge is relinked to the super triangle.
                // Example: one edge outside and two facing other cells gives -1 + 2 = +1.
                cl.MoveToTwin(ref twin);
                if (twin.Cell.level == -1)
                {
                    data.HullSize--;

                }
                else
                {
                    twin.SetCellOfEdge(ldomGts);
                    data.HullSize++;
                }
                cl.Edge++;
            }
            data.DeallocateTriangle(cl.Cell);
        }
        markedCells.Clear();
    }

    /// <summary>
    /// Pivots mlocn around its vertex p, which the loops keep fixed, until m lies between the
    /// edge's apex r and its previous vertex q. Clockwise rotation runs while m is on the positive
    /// side of (m, p, r), counterclockwise while (p, m, q) is positive, and reaching a level -1
    /// cell throws. The result says whether m ended exactly on the right or left side.
    /// </summary>
    private SideResult Move(ref Edge3 mlocn, TaggedPlanePoint m)
    {
        double _temp_, _temp_at_left;
        TaggedPlanePoint p = mlocn.GetNextVertex();
        TaggedPlanePoint q = mlocn.GetPreviousVertex();
        TaggedPlanePoint r = mlocn.GetVertex();
        _temp_ = geometry.TriangleArea(m, p, r);
        bool rightPositive = _temp_ > 0.0;

        _temp_at_left = geometry.TriangleArea(p, m, q);
        bool leftPositive = _temp_at_left > 0.0;

        // Both tests positive: the clockwise neighbour decides, so a level -1 neighbour allows
        // only counterclockwise rotation and any other allows only clockwise.
        if (rightPositive && leftPositive)
        {
            Edge3 rot_clk = default(Edge3); //rotate all clockwise
            mlocn.RotatePreviousTwin(ref rot_clk);
            if (rot_clk.Cell.level == -1)
                rightPositive = false;
            else
                leftPositive = false;
        }

        while (rightPositive)
        {
            mlocn.RotatePreviousTwin();
            if (mlocn.Cell.level == -1)
            {
                messages.Rename("Catastrophic failure in impl_mb.move.", "move[1]");
                throw new Exception("Catastrophic failure in impl_mb.move.");
            }

            r = mlocn.GetVertex();

            _temp_at_left = _temp_;
            _temp_ = geometry.TriangleArea(m, p, r);
            rightPositive = _temp_ > 0.0;
        }

        while (leftPositive)
        {
            mlocn.TwinThenNext();
            if (mlocn.Cell.level == -1)
            {
                messages.Rename("Catastrophic failure in impl_mb.move.", "move[2]");
                throw new Exception("Catastrophic failure in impl_mb.move.");
            }

            q = mlocn.GetPreviousVertex();

            _temp_ = _temp_at_left;
            _temp_at_left = geometry.TriangleArea(p, m, q);
            leftPositive = _temp_at_left > 0.0;
        }

        // Right is checked first, so when both final values are 0.0 the result is
        // E_COLINEAR_TO_RT.
        if (_temp_ == 0.0)
            return SideResult.E_COLINEAR_TO_RT;

        if (_temp_at_left == 0.0)
            return SideResult.E_COLINEAR_TO_LT;

        return SideResult.E_GENERAL_MOVE;
    }

    private void SplitAtIntersection(ref Edge3 mlocn, ref CursorState edge, TaggedPlanePoint m)
    {

        Contour2 ldomLts = data.OuterContour;
        TaggedPlanePoint p, q, r, s;

        double _temp1, _temp2, _temp3;

        r = mlocn.GetVertex();
        p = mlocn.GetNextVertex();
        s = mlocn.GetPreviousVertex();

        _temp1 = s.X - p.X;
        double _temp = s.Y - p.Y;
        _temp2 = m.X - r.X;
        double _temp4 = m.Y - r.Y;
        _temp3 = p.X - m.X;
        double _temp5 = p.Y - m.Y;

        // Solves q = p + d·(s − p) on the line through r and m; a determinant of 0 means the lines
        // are parallel and the method throws. Example: p=(0,0), s=(2,0), r=(1,−1), m=(1,1) give
        // determinant 0·0 − 2·2 = −4 and d = (2·(−1) − 0·(−1)) / −4 = 0.5, so q = (1,0).
        double determinant = (_temp * _temp2) - (_temp1 * _temp4);
        if (determinant == 0d)
        {
            messages.Rename("Catastrophic failure in Dom_CdIeU4_3.lintersect[4].", "lintersect");
            throw new Exception("Catastrophic failure in Dom_CdIeU4_3.lintersect[4].");
        }

        double d = ((_temp4 * _temp3) - (_temp2 * _temp5)) / determinant;

        // The new vertex takes the crossed edge's recordCount as its third constructor value.
        q = new TaggedPlanePoint(p.X + (d * (s.X - p.X)), p.Y + (d * (s.Y - p.Y)), edge.Edge.recordCount);

        // Id and hashValue share the next free id, and the vertex is registered in Vertices before
        // InsertVertex places it.
        q.Id = q.hashValue = data.NextPointId++;
        data.Vertices.Add(q.hashValue, q);
        if (data.InsertVertex(q, ref mlocn, ref edge, false, false) != InsertResult.Successful)
        {
            messages.Rename("Catastrophic failure in Dom_CdIeU4_3.lintersect[5].", "lintersect");
            throw new Exception("Catastrophic failure in Dom_CdIeU4_3.lintersect[5].");
        }
        // tag keeps the edge found for q; InsertSegment reads a vertex's tag before deciding
        // whether to search for it.
        q.tag = mlocn;
        if (data.PendingCount > 0)
            data.PendingCount--;
        // Both halves of the split attributed edge get the outer contour, then each chain is
        // walked with LoadOpposite, setting q as second vertex, until a record with hashValue -1
        // ends it.
        edge.Flip();
        CursorState temp = default(CursorState);
        edge.LoadNeighbor(ref temp);
        edge.SetEdge(ldomLts);
        temp.SetEdge(ldomLts);
        do
        {
            edge.SetSecondVertex(q);
            edge.LoadOpposite();
        } while (edge.Edge.hashValue != -1);
        do
        {
            temp.SetSecondVertex(q);
            temp.LoadOpposite();
        } while (temp.Edge.hashValue != -1);

        // After turning toward r, the edge from q must end at r either as the apex, then rotate
        // onto it, or as the previous vertex; otherwise the method throws.
        Move(ref mlocn, r);
        s = mlocn.GetPreviousVertex();
        if ((mlocn.GetVertex().X == r.X) && (mlocn.GetVertex().Y == r.Y))
            mlocn.RotatePreviousTwin();
        else
            if ((s.X != r.X) || (s.Y != r.Y))
            {
                messages.Rename("Catastrophic failure in Dom_CdIeU4_3.lintersect[6].", "lintersect");
                throw new Exception("Catastrophic failure in Dom_CdIeU4_3.lintersect[6].");
            }
    }

    /// <summary>
    /// Walks from the vertex at startl toward m, setting criterion intcriv on each edge followed.
    /// Returns true once an edge ends at m, and false when the next crossed edge has no attribute,
    /// leaving startl where it stopped so the caller can force the rest. Attributed crossed edges
    /// are split and tracing resumes from the new vertex; each vertex passed adds one level of
    /// recursion.
    /// </summary>
    private bool TraceSegment(ref Edge3 startl, TaggedPlanePoint m, int intcriv)
    {
        SideResult rs;
        TaggedPlanePoint p, q;
        CursorState edge = default(CursorState);

        rs = Move(ref startl, m);
        p = startl.GetPreviousVertex();
        q = startl.GetVertex();

        // Apex equals m: rotate onto the edge that ends at m and finish.
        if (q.X == m.X && q.Y == m.Y)
        {
            startl.RotatePrevious();
            data.SetEdgeCriterion(ref startl, intcriv);
            return true;
        }
        if (p.X == m.X && p.Y == m.Y)
        {
            data.SetEdgeCriterion(ref startl, intcriv);
            return true;
        }

        // m lies exactly along the right edge, so that edge is on the segment: mark it and
        // continue from the edge reached by RotatePrevious.
        if (rs == SideResult.E_COLINEAR_TO_RT)
        {
            startl.RotatePrevious();
            data.SetEdgeCriterion(ref startl, intcriv);
            return TraceSegment(ref startl, m, intcriv);
        }

        if (rs == SideResult.E_COLINEAR_TO_LT)
        {
            data.SetEdgeCriterion(ref startl, intcriv);
            startl.RotateNext();
            return TraceSegment(ref startl, m, intcriv);
        }

        Edge3 locPos = default(Edge3);
        startl.RotateNext(ref locPos);
        locPos.GetAttribute(ref edge);
        if (edge.Edge.hashValue == -1)
            return false;
        SplitAtIntersection(ref locPos, ref edge, m);
        locPos.CopyTo(ref startl);

        data.SetEdgeCriterion(ref startl, intcriv);

        return TraceSegment(ref startl, m, intcriv);
    }

    /// <summary>
    /// Flips the edge after startLoc when the in-circle test fails, then recurses on both resulting
    /// edges. It never flips an edge facing a level -1 cell or carrying an attribute. moveRT
    /// selects which orientation, (v, m, r) or (r, l, v), must be positive for a flip to be
    /// considered.
    /// </summary>
    private void Legalize(ref Edge3 startLoc, bool moveRT)
    {
        TaggedPlanePoint m, l, r, v;

        Edge3 sh = default(Edge3);
        startLoc.RotateNext(ref sh);

        Edge3 tr = default(Edge3);
        sh.MoveToTwin(ref tr);
        if (tr.Cell.level == -1)
            return;

        CursorState edge = default(CursorState);
        sh.GetAttribute(ref edge);
        if (edge.Edge.hashValue != -1)
            return;

        v = sh.GetVertex();
        m = sh.GetNextVertex();
        l = sh.GetPreviousVertex();
        r = tr.GetVertex();
        double _temp;
        if (moveRT)
        {
            _temp = geometry.TriangleArea(v, m, r);
            if (_temp <= 0.0)
                return;
        }
        else
        {
            _temp = geometry.TriangleArea(r, l, v);
            if (_temp <= 0.0)
                return;
        }

        // The edge is kept only when (l, m, r) is positive and InCircle is at most 0; when (l, m,
        // r) is not positive it is flipped without the in-circle test.
        _temp = geometry.TriangleArea(l, m, r);
        if (_temp > 0.0)
            if (geometry.InCircle(m, r, l, v) <= 0.0)
                return;

        data.FlipEdge(ref sh);
        startLoc.RotatePrevious();
        Legalize(ref startLoc, moveRT);
        Legalize(ref tr, moveRT);
    }

    /// <summary>
    /// Clears a path from mprevfirst toward m by flipping crossed edges. Each pass inspects the
    /// vertex r across the flipped edge: reaching m or a vertex exactly on the segment ends the
    /// loop after legalizing both sides; otherwise r's side decides which side is legalized and
    /// which edge is crossed next, which is flipped if it has no attribute and split if it has one.
    /// A set lp means m is not reached yet, so tracing resumes and forcing recurses if it stops
    /// again.
    /// </summary>
    private void ForceSegment(ref Edge3 mlocn, TaggedPlanePoint m, int intcriv)
    {
        bool lp = false;
        bool rp_notchcnt = false;
        TaggedPlanePoint r;
        double _temp;

        TaggedPlanePoint mprevfirst = mlocn.GetNextVertex();
        mlocn.RotateNext();
        data.FlipEdge(ref mlocn);

        do
        {
            r = mlocn.GetNextVertex();
            if (r.X == m.X && r.Y == m.Y)
            {
                Edge3 n = default(Edge3);
                mlocn.TwinThenNext(ref n);
                Legalize(ref mlocn, false);
                Legalize(ref n, true);
                rp_notchcnt = true;
            }
            else
            {
                // The sign of (start, m, r) tells which side of the segment r is on; exactly 0
                // means r sits on the segment's line.
                _temp = geometry.TriangleArea(mprevfirst, m, r);
                if (_temp == 0)
                {
                    lp = true;
                    Edge3 n = default(Edge3);
                    mlocn.TwinThenNext(ref n);

                    Legalize(ref mlocn, false);
                    Legalize(ref n, true);
                    rp_notchcnt = true;
                }
                else
                {
                    if (_temp > 0.0)
                    {
                        Edge3 n = default(Edge3);
                        mlocn.TwinThenNext(ref n);
                        Legalize(ref n, true);
                        mlocn.RotatePrevious();
                    }
                    else
                    {
                        Legalize(ref mlocn, false);
                        mlocn.TwinThenNext();
                    }

                    CursorState edge = default(CursorState);
                    mlocn.GetAttribute(ref edge);
                    if (edge.Edge.hashValue == -1)
                        data.FlipEdge(ref mlocn);
                    else
                    {
                        lp = true;
                        SplitAtIntersection(ref mlocn, ref edge, m);
                        rp_notchcnt = true;
                    }
                }
            }
        } while (!rp_notchcnt);

        data.SetEdgeCriterion(ref mlocn, intcriv);
        if (lp)
            if (!TraceSegment(ref mlocn, m, intcriv))
                ForceSegment(ref mlocn, m, intcriv);
    }

    /// <summary>
    /// Inserts the segment from both ends: traces p1 toward p2, then p2 back toward the vertex
    /// where the first trace stopped, and forces only the gap between the two stop points. An end
    /// whose tag edge does not start at it is searched for from the super triangle and must be
    /// found OnVertex, else the method throws; the start edge then comes from the tracer.
    /// </summary>
    private void InsertSegment(TaggedPlanePoint p1, TaggedPlanePoint p2, int intcriv)
    {
        Edge3 startl, chstl = default(Edge3);
        startl = default(Edge3);
        TaggedPlanePoint minVertex = null;
        GraphNode2 ldomGts = data.SuperTriangle;

        startl = p1.tag;
        if (startl.Cell != null)
            minVertex = startl.GetNextVertex();

        if (minVertex != p1)
        {
            startl.Cell = ldomGts;
            startl.Edge = 0;
            startl.MoveToTwin();
            if (tracer.ComputeVisibility(p1, ref startl) != LocateResult.OnVertex)
            {
                messages.Rename("Catastrophic failure in Dom_CdIeU4_3.insert_vertices.", "insert_vertices[2]");
                throw new Exception("Catastrophic failure in Dom_CdIeU4_3.insert_vertices.");
            }
        }

        tracer.CopyTo(ref startl);
        if (TraceSegment(ref startl, p2, intcriv))
            return;

        // p1 now names the vertex where the first trace stopped.
        p1 = startl.GetNextVertex();
        minVertex = null;
        chstl = p2.tag;
        if (chstl.Cell != null)
            minVertex = chstl.GetNextVertex();
        if (minVertex != p2)
        {
            chstl.Cell = ldomGts;
            chstl.Edge = 0;
            chstl.MoveToTwin();
            if (tracer.ComputeVisibility(p2, ref chstl) != LocateResult.OnVertex)
            {
                messages.Rename("Catastrophic failure in Dom_CdIeU4_3.insert_vertices.", "insert_vertices[1]");
                throw new Exception("Catastrophic failure in Dom_CdIeU4_3.insert_vertices.");
            }
        }

        tracer.CopyTo(ref chstl);
        if (TraceSegment(ref chstl, p1, intcriv))
            return;

        p2 = chstl.GetNextVertex();
        ForceSegment(ref startl, p2, intcriv);
    }

    /// <summary>
    /// Walks the hull with the same stepping as MarkOuterCells and sets criterion 1 on each edge it
    /// visits.
    /// </summary>
    private void MarkAllEdges()
    {
        GraphNode2 s = data.SuperTriangle; //super triangle

        Edge3 pl = default(Edge3);
        pl.Cell = s;
        pl.Edge = 0;

        pl.MoveToTwin();
        Edge3 cx = default(Edge3);
        pl.CopyTo(ref cx);

        do
        {
            data.SetEdgeCriterion(ref pl, 1);

            pl.RotateNext();

            Edge3 ps = default(Edge3);
            pl.TwinThenNext(ref ps);
            while (ps.Cell.level != -1)
            {
                ps.CopyTo(ref pl);
                pl.TwinThenNext(ref ps);
            }
        } while (!pl.IsSameEdge(cx));
    }
}
