/*
 * Builds the input state for a sweep over integer polygons. AddPath turns each path into a ring of
 * OptionGroup edges linked through left and right, drops duplicate and collinear vertices, and
 * puts one SweepEventNode per local minimum into EventQueue, which is kept in non-increasing
 * Offset order. Reset then points ActiveEvents at that queue and fills YCoordinates with the
 * distinct event heights; TryDequeueEvent and TryPopYCoordinate consume these from the largest
 * value down. UnlinkEdge, SwapEdgePositions and DetachEdge keep a second list, headed by EdgeHead
 * and linked through next and down. UseLargeRange turns on once any coordinate exceeds 1073741823,
 * after which the geometric tests build their products with NumericUtil.abhg. The file also holds
 * an ICC-based colour space that forwards its work to an alternate space, a plain ring pair, and a
 * resolver that reads page styles from a property map.
 */
using System.Diagnostics.CodeAnalysis;


class ActiveSweep {
    /// <summary>
    /// Linked through Parent. InsertEvent keeps the highest Offset at the head, and Reset starts
    /// ActiveEvents here.
    /// </summary>
    internal SweepEventNode EventQueue;
    /// <summary>
    /// Cursor that TryDequeueEvent moves along the EventQueue chain. Nodes are never unlinked from
    /// EventQueue, so Reset can rewind this cursor.
    /// </summary>
    internal SweepEventNode ActiveEvents;
    /// <summary>
    /// Strictly descending list of distinct heights. AddYCoordinate fills it from Reset and
    /// UnlinkEdge, and TryPopYCoordinate drains it.
    /// </summary>
    internal ListNode YCoordinates;
    /// <summary>
    /// CreatePolygon records each polygon's list index in jbb. RemovePolygon leaves a null slot
    /// instead of shrinking the list, so the indices stored in later entries still match their
    /// positions.
    /// </summary>
    internal System.Collections.Generic.List<Polygon> Polygons;
    /// <summary>
    /// First node of the list whose nodes point toward the head through next and away from it
    /// through down; a node with no next is the head.
    /// </summary>
    internal OptionGroup EdgeHead;
    internal bool UseLargeRange;
    internal bool HasOutput;
    /// <summary>
    /// When true, AddPath keeps a collinear vertex that IsBetweenVertices places strictly between
    /// its neighbours; when false, every collinear vertex of a closed path is removed.
    /// </summary>
    bool strictMode;
    /// <summary>
    /// One list per accepted path, holding every edge created for it, including edges RemoveEdge
    /// later spliced out of the ring. Clear nulls each entry before emptying the lists.
    /// </summary>
    internal System.Collections.Generic.List<System.Collections.Generic.List<OptionGroup>> EdgeLists = new System.Collections.Generic.List<System.Collections.Generic.List<OptionGroup>>();
    internal ActiveSweep() {
        EventQueue = null;
        ActiveEvents = null;
        UseLargeRange = false;
        HasOutput = false;
    }
    /// <summary>
    /// The bounds are exclusive, so exactly 1e-20 or -1e-20 returns false.
    /// </summary>
    internal static bool IsNearZero(double value) {
        return value > -1e-20 && value < 1e-20;
    }
    public bool GetStrictMode() {
        return strictMode;
    }
    public void SetStrictMode(bool value) {
        strictMode = value;
    }
    public void Swap(ref long first, ref long second) {
        long temp = first;
        first = second;
        second = temp;
    }
    /// <summary>
    /// end holds the start-minus-origin delta written by SetDelta, so a zero ipv delta means both
    /// ends lie at the same height.
    /// </summary>
    internal static bool IsHorizontal(OptionGroup edge) {
        return edge.end.ipv == 0;
    }
    /// <summary>
    /// Follows vhz from ring until it comes back to ring, comparing each vhy with point. The ring
    /// must be circular and non-null, or the loop never ends or fails.
    /// </summary>
    internal bool ContainsVertex(IntPoint point, RingNode ring) {
        RingNode node = ring;
        do {
            if (node.vhy == point) {
                return true;
            }
            node = node.vhz;
        }
        while (node != ring);
        return false;
    }
    /// <summary>
    /// Returns true when point equals either endpoint. Otherwise it returns true only if point lies
    /// strictly between the endpoints on each axis and the two cross products match. Example: start
    /// (0,0), end (4,2) and point (2,1) give 2*2 == 4*1, so the result is true; point (6,3) fails
    /// the ipu test because 6 &lt; 4 is false. When both endpoints share an ipu and point has the
    /// same ipu, both sides of that comparison are false, so the axis test still passes.
    /// </summary>
    internal bool IsPointInCone(IntPoint point, IntPoint lineStart, IntPoint lineEnd, bool largeRange) {
        if (largeRange) {
            if (point.ipu != lineStart.ipu || point.ipv != lineStart.ipv) {
                if (point.ipu != lineEnd.ipu || point.ipv != lineEnd.ipv) {
                    // Same test as the branch below, but the products come from NumericUtil.abhg
                    // instead of long multiplication, which CheckRange allows once coordinates
                    // exceed 1073741823.
                    return point.ipu > lineStart.ipu == point.ipu < lineEnd.ipu && point.ipv > lineStart.ipv == point.ipv < lineEnd.ipv && NumericUtil.abhg(point.ipu - lineStart.ipu, lineEnd.ipv - lineStart.ipv) == NumericUtil.abhg(lineEnd.ipu - lineStart.ipu, point.ipv - lineStart.ipv);
                }
            }
            return true;
        }
        if (point.ipu != lineStart.ipu || point.ipv != lineStart.ipv) {
            if (point.ipu != lineEnd.ipu || point.ipv != lineEnd.ipv) {
                return point.ipu > lineStart.ipu == point.ipu < lineEnd.ipu && point.ipv > lineStart.ipv == point.ipv < lineEnd.ipv && (point.ipu - lineStart.ipu) * (lineEnd.ipv - lineStart.ipv) == (lineEnd.ipu - lineStart.ipu) * (point.ipv - lineStart.ipv);
            }
        }
        return true;
    }
    /// <summary>
    /// True when point lies on any segment from a node's vhy to the next node's vhy, vertices
    /// included, as judged by IsPointInCone.
    /// </summary>
    internal bool IntersectsRing(IntPoint point, RingNode ring, bool largeRange) {
        RingNode node = ring;
        do {
            if (IsPointInCone(point, node.vhy, node.vhz.vhy, largeRange)) {
                return true;
            }
            node = node.vhz;
        }
        while (node != ring);
        return false;
    }
    /// <summary>
    /// Cross-multiplies the deltas SetDelta stored in end: dy1*dx2 == dx1*dy2. Example: deltas
    /// (2,4) and (1,2) give 4*1 == 2*2, so the edges count as parallel.
    /// </summary>
    internal static bool AreEdgesParallel(OptionGroup first, OptionGroup second, bool largeRange) {
        if (largeRange) {
            return NumericUtil.abhg(first.end.ipv, second.end.ipu) == NumericUtil.abhg(first.end.ipu, second.end.ipv);
        }
        return first.end.ipv * second.end.ipu == first.end.ipu * second.end.ipv;
    }
    /// <summary>
    /// Zero cross product of (first - second) and (second - third). Example: (0,0), (1,1), (3,3)
    /// give (-1)*(-2) - (-1)*(-2) = 0, so the points are collinear.
    /// </summary>
    internal static bool AreCollinear(IntPoint first, IntPoint second, IntPoint third, bool largeRange) {
        if (largeRange) {
            return NumericUtil.abhg(first.ipv - second.ipv, second.ipu - third.ipu) == NumericUtil.abhg(first.ipu - second.ipu, second.ipv - third.ipv);
        }
        return (first.ipv - second.ipv) * (second.ipu - third.ipu) - (first.ipu - second.ipu) * (second.ipv - third.ipv) == 0;
    }
    /// <summary>
    /// Same cross-product test as AreCollinear, applied to the directions first-to-second and
    /// third-to-fourth.
    /// </summary>
    internal static bool AreParallel(IntPoint first, IntPoint second, IntPoint third, IntPoint fourth, bool largeRange) {
        if (largeRange) {
            return NumericUtil.abhg(first.ipv - second.ipv, third.ipu - fourth.ipu) == NumericUtil.abhg(first.ipu - second.ipu, third.ipv - fourth.ipv);
        }
        return (first.ipv - second.ipv) * (third.ipu - fourth.ipu) - (first.ipu - second.ipu) * (third.ipv - fourth.ipv) == 0;
    }
    /// <summary>
    /// Empties the event queue and the edge lists and turns both flags off. strictMode, Polygons,
    /// YCoordinates and EdgeHead are left as they are.
    /// </summary>
    public virtual void Clear() {
        ClearEventQueue();
        for (int i = 0; i < EdgeLists.Count; i++) {
            for (int j = 0; j < EdgeLists[i].Count; j++) {
                EdgeLists[i][j] = null;
            }
            EdgeLists[i].Clear();
        }
        EdgeLists.Clear();
        UseLargeRange = false;
        HasOutput = false;
    }
    /// <summary>
    /// Walks the Parent chain so that EventQueue ends as null; ActiveEvents is dropped because it
    /// pointed into the same chain.
    /// </summary>
    void ClearEventQueue() {
        while (EventQueue != null) {
            SweepEventNode next = EventQueue.Parent;
            EventQueue = null;
            EventQueue = next;
        }
        ActiveEvents = null;
    }
    /// <summary>
    /// Uses two thresholds, 1073741823 (2^30 - 1) and 4611686018427387903 (2^62 - 1). Example: with
    /// largeRange false, the point (2000000000, 5) passes the lower limit, so the flag turns true
    /// and the recursive call checks the point against the upper limit, which it passes. A
    /// coordinate whose magnitude exceeds the upper limit throws ValidationException. Nothing here
    /// sets the flag back to false.
    /// </summary>
    void CheckRange(IntPoint point, ref bool largeRange) {
        if (largeRange) {
            if (point.ipu > 4611686018427387903 || point.ipv > 4611686018427387903 || -point.ipu > 4611686018427387903 || -point.ipv > 4611686018427387903) {
                throw new ValidationException(StringTable.GetString(873889736));
            }
        } else if (point.ipu > 1073741823 || point.ipv > 1073741823 || -point.ipu > 1073741823 || -point.ipv > 1073741823) {
            largeRange = true;
            CheckRange(point, ref largeRange);
        }
    }
    /// <summary>
    /// left is the edge of the next vertex and right the edge of the previous one; index -1 is the
    /// unmarked state that Reset also restores.
    /// </summary>
    void InitEdge(OptionGroup edge, OptionGroup next, OptionGroup previous, IntPoint point) {
        edge.left = next;
        edge.right = previous;
        edge.target = point;
        edge.index = -1;
    }
    /// <summary>
    /// origin takes whichever end has the larger or equal ipv, and start takes the other. Example:
    /// target (0,5) with next target (3,1) gives origin (0,5), start (3,1), delta (3,-4) and weight
    /// -0.75.
    /// </summary>
    void InitEdgeBounds(OptionGroup edge, PolyKind kind) {
        if (edge.target.ipv >= edge.left.target.ipv) {
            edge.origin = edge.target;
            edge.start = edge.left.target;
        } else {
            edge.start = edge.target;
            edge.origin = edge.left.target;
        }
        SetDelta(edge);
        edge.kind = kind;
    }
    /// <summary>
    /// Moves through left links to the first edge that shares origin with its right neighbour and
    /// whose own vertex is not its start end. Edges with weight -3.4E+38 are horizontal, as set by
    /// SetDelta.
    /// </summary>
    OptionGroup FindNextLocalMinimum(OptionGroup edge) {
        while (true) {
            while (edge.origin != edge.right.origin || edge.target == edge.start) {
                edge = edge.left;
            }
            // Neither edge at the meeting point is horizontal, so this is a local minimum.
            if (edge.weight != -3.4E+38 && edge.right.weight != -3.4E+38) {
                break;
            }
            // Skips to the far end of the run of horizontals, then walks back over it through left
            // links to the first non-horizontal edge.
            while (edge.right.weight == -3.4E+38) {
                edge = edge.right;
            }
            OptionGroup horizontal = edge;
            while (edge.weight == -3.4E+38) {
                edge = edge.left;
            }
            // The non-horizontal edge continues at the same height as its neighbour's origin, so
            // this is not a minimum and the search goes on.
            if (edge.start.ipv == edge.right.origin.ipv) {
                continue;
            }
            // Chooses the horizontal instead when its right neighbour's origin lies at a smaller
            // ipu than the non-horizontal edge's origin.
            if (horizontal.right.origin.ipu < edge.origin.ipu) {
                edge = horizontal;
            }
            break;
        }
        return edge;
    }
    /// <summary>
    /// Follows one bound from edge through left links (forward) or right links (backward). Each
    /// edge on the way gets up set to the next edge, and horizontals whose origin ipu does not meet
    /// the adjoining start ipu are flipped with ReverseHorizontal. Returns the edge just past the
    /// bound, where FindNextLocalMinimum resumes. An index of -2 marks the end of an open path.
    /// </summary>
    OptionGroup ProcessBound(OptionGroup edge, bool forward) {
        OptionGroup result = edge;
        // The bound starts at an open-path end. The scan goes past edges that chain at equal
        // heights, then back over horizontals. If it returns to the start, the bound is empty and
        // the neighbour is returned. Otherwise the neighbouring edge gets its own event, with only
        // End set and row 0, and that event is inserted after the recursive call has linked the
        // neighbour's bound.
        if (result.index == -2) {
            edge = result;
            if (forward) {
                while (edge.start.ipv == edge.left.origin.ipv) {
                    edge = edge.left;
                }
                while (edge != result && edge.weight == -3.4E+38) {
                    edge = edge.right;
                }
            } else {
                while (edge.start.ipv == edge.right.origin.ipv) {
                    edge = edge.right;
                }
                while (edge != result && edge.weight == -3.4E+38) {
                    edge = edge.left;
                }
            }
            if (edge == result) {
                if (forward) {
                    result = edge.left;
                } else {
                    result = edge.right;
                }
            } else {
                if (forward) {
                    edge = result.left;
                } else {
                    edge = result.right;
                }
                SweepEventNode node = new SweepEventNode();
                node.Parent = null;
                node.Offset = edge.origin.ipv;
                node.Start = null;
                node.End = edge;
                edge.row = 0;
                result = ProcessBound(edge, forward);
                InsertEvent(node);
            }
            return result;
        }
        OptionGroup first;
        // A horizontal first edge is reversed when the neighbour on the opposite side does not
        // meet it at origin ipu. If that neighbour is also horizontal, the edge is reversed only
        // when neither of the neighbour's ends has that ipu.
        if (edge.weight == -3.4E+38) {
            if (forward) {
                first = edge.right;
            } else {
                first = edge.left;
            }
            if (first.weight == -3.4E+38) {
                if (first.origin.ipu != edge.origin.ipu && first.start.ipu != edge.origin.ipu) {
                    ReverseHorizontal(edge);
                }
            } else if (first.origin.ipu != edge.origin.ipu) {
                ReverseHorizontal(edge);
            }
        }
        first = edge;
        if (forward) {
            // Extends the bound while each edge's start height equals the next edge's origin
            // height, stopping before an edge marked -2.
            while (result.start.ipv == result.left.origin.ipv && result.left.index != -2) {
                result = result.left;
            }
            // When the bound ends on a horizontal, the code finds the last horizontal in the run
            // toward right. If that horizontal's right neighbour has a start ipu greater than the
            // bound edge's left neighbour, the neighbour becomes the new end.
            if (result.weight == -3.4E+38 && result.left.index != -2) {
                OptionGroup horizontal = result;
                while (horizontal.right.weight == -3.4E+38) {
                    horizontal = horizontal.right;
                }
                if (horizontal.right.start.ipu > result.left.start.ipu) {
                    result = horizontal.right;
                }
            }
            while (edge != result) {
                edge.up = edge.left;
                if (edge.weight == -3.4E+38 && edge != first && edge.origin.ipu != edge.right.start.ipu) {
                    ReverseHorizontal(edge);
                }
                edge = edge.left;
            }
            if (edge.weight == -3.4E+38 && edge != first && edge.origin.ipu != edge.right.start.ipu) {
                ReverseHorizontal(edge);
            }
            result = result.left;
        } else {
            while (result.start.ipv == result.right.origin.ipv && result.right.index != -2) {
                result = result.right;
            }
            if (result.weight == -3.4E+38 && result.right.index != -2) {
                OptionGroup horizontal = result;
                while (horizontal.left.weight == -3.4E+38) {
                    horizontal = horizontal.left;
                }
                // On equal ipu the backward direction takes the horizontal's neighbour, while the
                // forward direction above requires a strictly greater value.
                if (horizontal.left.start.ipu == result.right.start.ipu || horizontal.left.start.ipu > result.right.start.ipu) {
                    result = horizontal.left;
                }
            }
            while (edge != result) {
                edge.up = edge.right;
                if (edge.weight == -3.4E+38 && edge != first && edge.origin.ipu != edge.left.start.ipu) {
                    ReverseHorizontal(edge);
                }
                edge = edge.right;
            }
            if (edge.weight == -3.4E+38 && edge != first && edge.origin.ipu != edge.left.start.ipu) {
                ReverseHorizontal(edge);
            }
            result = result.right;
        }
        return result;
    }
    /// <summary>
    /// Open paths may not be clip paths. Returns false, adding nothing, when trimming leaves fewer
    /// than three vertices for a closed path or fewer than two for an open one, or when the path
    /// collapses or is flat and closed.
    /// </summary>
    public bool AddPath(System.Collections.Generic.List<IntPoint> path, PolyKind kind, bool closed) {
        int last;
        if (!closed && kind == PolyKind.Clip) {
            throw new ValidationException(StringTable.GetString(873888787));
        }
        // For closed paths, drops trailing points equal to the first point. Example:
        // [(0,0),(4,0),(4,4),(0,0)] moves last from 3 to 2.
        for (last = path.Count - 1; closed && last > 0 && path[last] == path[0]; last--)
        ;
        // Drops trailing points equal to the point before them.
        for (; last > 0 && path[last] == path[last - 1]; last--)
        ;
        if (closed && last < 2 || !closed && last < 1) {
            return false;
        }
        System.Collections.Generic.List<OptionGroup> edges = new System.Collections.Generic.List<OptionGroup>(last + 1);
        for (int i = 0; i <= last; i++) {
            edges.Add(new OptionGroup());
        }
        bool isFlat = true;
        edges[1].target = path[1];
        // Every vertex goes through CheckRange before any geometric test below, so UseLargeRange
        // is settled before AreCollinear uses it.
        CheckRange(path[0], ref UseLargeRange);
        CheckRange(path[last], ref UseLargeRange);
        // The ring is closed through edge 0 and edge last even for open paths; open ends are
        // marked later with index -2.
        InitEdge(edges[0], edges[1], edges[last], path[0]);
        InitEdge(edges[last], edges[0], edges[last - 1], path[last]);
        for (int i = last - 1; i >= 1; i--) {
            CheckRange(path[i], ref UseLargeRange);
            InitEdge(edges[i], edges[i + 1], edges[i - 1], path[i]);
        }
        OptionGroup firstEdge = edges[0];
        OptionGroup edge = firstEdge;
        OptionGroup loopStop = firstEdge;
        SweepEventNode node;
        // Removes coincident and collinear vertices. Whenever an edge is removed, loopStop moves
        // to the current edge, so the walk ends only after a full pass with no removals. firstEdge
        // moves to its left neighbour when it is removed itself.
        while (true) {
            // In an open path, a last vertex equal to the first one is kept, because removing it
            // would merge the two path ends.
            if (edge.target == edge.left.target) {
                if (closed || edge.left != firstEdge) {
                    if (edge == edge.left) {
                        break;
                    }
                    if (edge == firstEdge) {
                        firstEdge = edge.left;
                    }
                    edge = RemoveEdge(edge);
                    loopStop = edge;
                    continue;
                }
            }
            // Only two edges remain, so the ring can no longer shrink.
            if (edge.right == edge.left) {
                break;
            }
            if (closed && AreCollinear(edge.right.target, edge.target, edge.left.target, UseLargeRange)) {
                if (!GetStrictMode() || !IsBetweenVertices(edge.right.target, edge.target, edge.left.target)) {
                    if (edge == firstEdge) {
                        firstEdge = edge.left;
                    }
                    edge = RemoveEdge(edge);
                    edge = edge.right;
                    loopStop = edge;
                    continue;
                }
            }
            // Open paths stop once the current edge is the last vertex, so their two end vertices
            // are never tested for collinearity.
            edge = edge.left;
            if (edge != loopStop) {
                if (!closed) {
                    if (edge.left == firstEdge) {
                        break;
                    }
                }
            } else {
                break;
            }
        }
        if (closed) {
            if (edge.right == edge.left) {
                return false;
            }
        } else if (edge == edge.left) {
            return false;
        }
        // Marks the edge of the last vertex with -2; ProcessBound treats this mark as an open path
        // end.
        if (!closed) {
            HasOutput = true;
            firstEdge.right.index = -2;
        }
        // Sets origin, start and delta on every edge. isFlat stays true only if every vertex has
        // the same ipv as the first one.
        edge = firstEdge;
        do {
            InitEdgeBounds(edge, kind);
            edge = edge.left;
            if (isFlat) {
                if (edge.target.ipv != firstEdge.target.ipv) {
                    isFlat = false;
                }
            }
        }
        while (edge != firstEdge);
        // A flat closed path encloses nothing. A flat open path becomes one event at its height
        // with only End set, every horizontal oriented to chain with the next, and up links
        // running left to the marked end.
        if (isFlat) {
            if (closed) {
                return false;
            }
            edge.right.index = -2;
            node = new SweepEventNode();
            node.Parent = null;
            node.Offset = edge.origin.ipv;
            node.Start = null;
            node.End = edge;
            node.End.mode = EdgeSide.Right;
            node.End.row = 0;
            while (true) {
                if (edge.origin.ipu != edge.right.start.ipu) {
                    ReverseHorizontal(edge);
                }
                if (edge.left.index == -2) {
                    break;
                }
                edge.up = edge.left;
                edge = edge.left;
            }
            InsertEvent(node);
            EdgeLists.Add(edges);
            return true;
        }
        EdgeLists.Add(edges);
        OptionGroup firstMinimum = null;
        // When the edge before it has coincident ends, the search starts one edge further left.
        if (edge.right.origin == edge.right.start) {
            edge = edge.left;
        }
        // Visits each local minimum of the ring once, stopping when FindNextLocalMinimum returns
        // to the first minimum it found.
        while (true) {
            edge = FindNextLocalMinimum(edge);
            if (edge == firstMinimum) {
                break;
            }
            if (firstMinimum == null) {
                firstMinimum = edge;
            }
            node = new SweepEventNode();
            node.Parent = null;
            node.Offset = edge.origin.ipv;
            bool leftForward;
            OptionGroup other;
            // The edge with the larger weight becomes Start. Example: weights -0.5 on edge and 2
            // on edge.right make edge.right the Start, edge the End, and leftForward false. A
            // horizontal always has the smaller, sentinel weight.
            if (edge.weight < edge.right.weight) {
                node.Start = edge.right;
                node.End = edge;
                leftForward = false;
            } else {
                node.Start = edge;
                node.End = edge.right;
                leftForward = true;
            }
            node.Start.mode = EdgeSide.Left;
            node.End.mode = EdgeSide.Right;
            // Closed paths give Start a row of -1 when its left neighbour is End and 1 otherwise;
            // open paths use 0. End always gets the negated value.
            if (closed) {
                if (node.Start.left == node.End) {
                    node.Start.row = -1;
                } else {
                    node.Start.row = 1;
                }
            } else {
                node.Start.row = 0;
            }
            node.End.row = -node.Start.row;
            // A bound that stops on a -2 end is processed once more, so the search continues past
            // the open path end.
            edge = ProcessBound(node.Start, leftForward);
            if (edge.index == -2) {
                edge = ProcessBound(edge, leftForward);
            }
            other = ProcessBound(node.End, !leftForward);
            if (other.index == -2) {
                other = ProcessBound(other, !leftForward);
            }
            // For an open path, the side that begins at the marked end is dropped from the event,
            // leaving only the other bound.
            if (node.Start.index == -2) {
                node.Start = null;
            } else if (node.End.index == -2) {
                node.End = null;
            }
            InsertEvent(node);
            // The next search resumes after the bound that was followed through left links.
            if (!leftForward) {
                edge = other;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns true if at least one path was added. An exception from AddPath ends the loop, but
    /// paths added before it stay in place.
    /// </summary>
    public bool AddPaths(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> paths, PolyKind kind, bool closed) {
        bool added = false;
        for (int i = 0; i < paths.Count; i++) {
            if (AddPath(paths[i], kind, closed)) {
                added = true;
            }
        }
        return added;
    }
    /// <summary>
    /// Returns false when any two points coincide. A vertical pair compares ipv and any other pair
    /// compares ipu, both strictly. Example: (0,0), (2,0), (5,0) gives true, while middle (7,0)
    /// gives false because 7 &lt; 5 fails.
    /// </summary>
    internal bool IsBetweenVertices(IntPoint first, IntPoint middle, IntPoint last) {
        if (first == last || first == middle || last == middle) {
            return false;
        }
        if (first.ipu == last.ipu) {
            return middle.ipv > first.ipv == middle.ipv < last.ipv;
        }
        return middle.ipu > first.ipu == middle.ipu < last.ipu;
    }
    /// <summary>
    /// Splices edge out of the ring and returns its left neighbour. right is nulled, but the edge
    /// stays in its EdgeLists entry.
    /// </summary>
    OptionGroup RemoveEdge(OptionGroup edge) {
        edge.right.left = edge.left;
        edge.left.right = edge.right;
        OptionGroup next = edge.left;
        edge.right = null;
        return next;
    }
    /// <summary>
    /// end stores start minus origin, and weight is dx/dy. Horizontal edges get the sentinel
    /// -3.4E+38, which the rest of the class tests for. Example: origin (0,5), start (3,1) gives dx
    /// 3, dy -4 and weight -0.75.
    /// </summary>
    void SetDelta(OptionGroup edge) {
        System.Int64 dx = edge.start.ipu - edge.origin.ipu;
        System.Int64 dy = edge.start.ipv - edge.origin.ipv;
        edge.end.ipu = dx;
        edge.end.ipv = dy;
        if (edge.end.ipv != 0) {
            edge.weight = (double)dx / dy;
        } else {
            edge.weight = -3.4E+38;
        }
    }
    /// <summary>
    /// Keeps the chain in non-increasing Offset order, and a new node goes ahead of existing nodes
    /// with the same Offset. Example: queue 9,5,2 and a new 5 stops at 9, because 5 &lt; 5 is
    /// false, and gives 9,5(new),5,2.
    /// </summary>
    void InsertEvent(SweepEventNode node) {
        if (EventQueue == null) {
            EventQueue = node;
        } else if (node.Offset >= EventQueue.Offset) {
            node.Parent = EventQueue;
            EventQueue = node;
        } else {
            SweepEventNode current = EventQueue;
            while (current.Parent != null && node.Offset < current.Parent.Offset) {
                current = current.Parent;
            }
            node.Parent = current.Parent;
            current.Parent = node;
        }
    }
    /// <summary>
    /// Returns at most one node per call, so callers repeat until it returns false to collect every
    /// event at height y. node is set to the current head even when false is returned.
    /// </summary>
    internal bool TryDequeueEvent(long y, out SweepEventNode node) {
        node = ActiveEvents;
        if (ActiveEvents != null) {
            if (ActiveEvents.Offset == y) {
                ActiveEvents = ActiveEvents.Parent;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Swapping only ipu is enough because both ends of a horizontal share ipv; end and weight are
    /// not recomputed.
    /// </summary>
    void ReverseHorizontal(OptionGroup edge) {
        Swap(ref edge.start.ipu, ref edge.origin.ipu);
    }
    /// <summary>
    /// Rewinds ActiveEvents to the full queue. An empty queue returns early and leaves YCoordinates
    /// and EdgeHead untouched. Otherwise every event height is recorded, and each event edge has
    /// target set back to origin and index back to -1.
    /// </summary>
    internal virtual void Reset() {
        ActiveEvents = EventQueue;
        if (ActiveEvents == null) {
            return;
        }
        YCoordinates = null;
        for (SweepEventNode node = EventQueue; node != null; node = node.Parent) {
            AddYCoordinate(node.Offset);
            OptionGroup edge = node.Start;
            if (edge != null) {
                edge.target = edge.origin;
                edge.index = -1;
            }
            edge = node.End;
            if (edge != null) {
                edge.target = edge.origin;
                edge.index = -1;
            }
        }
        EdgeHead = null;
    }
    /// <summary>
    /// Skips leading empty paths and returns an all-zero rectangle when every path is empty. Top
    /// holds the smallest ipv and Bottom the largest. The else branches are enough because the box
    /// starts at a real point, so no value can be below Left and above Right at once. Example:
    /// points (3,1), (-2,4), (5,0) give Left -2, Right 5, Top 0 and Bottom 4.
    /// </summary>
    public static LongRectangle GetBoundingBox(System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> paths) {
        int i = 0;
        int count = paths.Count;
        while (true) {
            if (i < count) {
                if (paths[i].Count != 0) {
                    break;
                }
                i++;
                continue;
            }
            break;
        }
        if (i == count) {
            return new LongRectangle(0, 0, 0, 0);
        }
        LongRectangle box = new LongRectangle();
        box.Left = paths[i][0].ipu;
        box.Right = box.Left;
        box.Top = paths[i][0].ipv;
        box.Bottom = box.Top;
        while (i < count) {
            for (int j = 0; j < paths[i].Count; j++) {
                if (paths[i][j].ipu < box.Left) {
                    box.Left = paths[i][j].ipu;
                } else if (paths[i][j].ipu > box.Right) {
                    box.Right = paths[i][j].ipu;
                }
                if (paths[i][j].ipv < box.Top) {
                    box.Top = paths[i][j].ipv;
                } else if (paths[i][j].ipv > box.Bottom) {
                    box.Bottom = paths[i][j].ipv;
                }
            }
            i++;
        }
        return box;
    }
    /// <summary>
    /// Keeps the list strictly descending with no duplicates. Example: with 9,5,2, adding 7 stops
    /// at 9, because 7 &lt;= 5 fails, and inserts after it to give 9,7,5,2; adding 5 walks to the
    /// node holding 5 and returns without a change.
    /// </summary>
    internal void AddYCoordinate(long y) {
        if (YCoordinates == null) {
            ListNode node = new ListNode();
            node.Next = null;
            node.Value = y;
            YCoordinates = node;
        } else {
            if (y > YCoordinates.Value) {
                ListNode head = new ListNode();
                head.Value = y;
                head.Next = YCoordinates;
                YCoordinates = head;
            } else {
                ListNode current = YCoordinates;
                while (current.Next != null && y <= current.Next.Value) {
                    current = current.Next;
                }
                if (y == current.Value) {
                    return;
                }
                ListNode inserted = new ListNode();
                inserted.Value = y;
                inserted.Next = current.Next;
                current.Next = inserted;
            }
        }
    }
    /// <summary>
    /// Pops the largest height. y is 0 when the list is empty, so only the return value tells the
    /// two cases apart.
    /// </summary>
    internal bool TryPopYCoordinate(out long y) {
        if (YCoordinates == null) {
            y = 0;
            return false;
        }
        y = YCoordinates.Value;
        YCoordinates = YCoordinates.Next;
        return true;
    }
    internal bool HasPendingEvents() {
        return ActiveEvents != null;
    }
    /// <summary>
    /// jbb ends as the polygon's index in Polygons, which must already exist.
    /// </summary>
    internal Polygon CreatePolygon() {
        Polygon polygon = new Polygon();
        polygon.jbb = -1;
        polygon.jbc = false;
        polygon.jbd = false;
        polygon.jbe = null;
        polygon.jbf = null;
        polygon.jbg = null;
        polygon.jbh = null;
        Polygons.Add(polygon);
        polygon.jbb = Polygons.Count - 1;
        return polygon;
    }
    internal void RemovePolygon(int index) {
        Polygons[index].jbf = null;
        Polygons[index] = null;
    }
    /// <summary>
    /// Puts the successor edge.up, set by ProcessBound, into edge's place in the EdgeHead list,
    /// copying index, mode, row, column and depth. The ref argument is updated to the successor,
    /// whose target is reset to origin. A non-horizontal successor adds its start height as a
    /// future sweep height. Throws ValidationException when there is no successor.
    /// </summary>
    internal void UnlinkEdge(ref OptionGroup edge) {
        if (edge.up == null) {
            throw new ValidationException(StringTable.GetString(873888894));
        }
        OptionGroup previous = edge.next;
        OptionGroup following = edge.down;
        edge.up.index = edge.index;
        if (previous != null) {
            previous.down = edge.up;
        } else {
            EdgeHead = edge.up;
        }
        if (following != null) {
            following.next = edge.up;
        }
        edge.up.mode = edge.mode;
        edge.up.row = edge.row;
        edge.up.column = edge.column;
        edge.up.depth = edge.depth;
        edge = edge.up;
        edge.target = edge.origin;
        edge.next = previous;
        edge.down = following;
        if (!IsHorizontal(edge)) {
            AddYCoordinate(edge.start.ipv);
        }
    }
    /// <summary>
    /// Exchanges the list positions of two nodes, with separate handling for first directly before
    /// second, second directly before first, and nodes apart. It returns unchanged when either node
    /// has equal next and down, which holds when both are null. Afterwards, whichever node has no
    /// next becomes EdgeHead.
    /// </summary>
    internal void SwapEdgePositions(OptionGroup first, OptionGroup second) {
        if (first.down == first.next || second.down == second.next) {
            return;
        }
        if (first.down == second) {
            OptionGroup following = second.down;
            if (following != null) {
                following.next = first;
            }
            OptionGroup previous = first.next;
            if (previous != null) {
                previous.down = second;
            }
            second.next = previous;
            second.down = first;
            first.next = second;
            first.down = following;
        } else if (second.down == first) {
            OptionGroup following = first.down;
            if (following != null) {
                following.next = second;
            }
            OptionGroup previous = second.next;
            if (previous != null) {
                previous.down = first;
            }
            first.next = previous;
            first.down = second;
            second.next = first;
            second.down = following;
        } else {
            OptionGroup following = first.down;
            OptionGroup previous = first.next;
            first.down = second.down;
            if (first.down != null) {
                first.down.next = first;
            }
            first.next = second.next;
            if (first.next != null) {
                first.next.down = first;
            }
            second.down = following;
            if (second.down != null) {
                second.down.next = second;
            }
            second.next = previous;
            if (second.next != null) {
                second.next.down = second;
            }
        }
        if (first.next == null) {
            EdgeHead = first;
            return;
        }
        if (second.next == null) {
            EdgeHead = second;
            return;
        }
    }
    /// <summary>
    /// A node with no links that is not the head is not in the list, so nothing changes. Otherwise
    /// its neighbours are joined and both of its links are cleared.
    /// </summary>
    internal void DetachEdge(OptionGroup edge) {
        OptionGroup previous = edge.next;
        OptionGroup following = edge.down;
        if (previous == null && following == null && edge != EdgeHead) {
            return;
        }
        if (previous != null) {
            previous.down = following;
        } else {
            EdgeHead = following;
        }
        if (following != null) {
            following.next = previous;
        }
        edge.down = null;
        edge.next = null;
    }
}
/// <summary>
/// Accepts only 1, 3 or 4 channels. Without an alternate space, one is chosen by channel count.
/// Without ranges, each channel gets the pair 0,1; for example, 3 channels give {0,1,0,1,0,1}.
/// Ranges must hold exactly two entries per channel. Conversion, curve and byte work is passed to
/// Alternate, and the active configuration is copied from it at construction.
/// </summary>
sealed class IccBasedColorSpace : BindingResult {
    readonly int channelCount;
    readonly BindingResult alternate;
    readonly System.Collections.Generic.IReadOnlyList<double> ranges;
    readonly IccProfile profile;
    internal IccBasedColorSpace(int channels, [AllowNull] BindingResult alternateSpace, [AllowNull] System.Collections.Generic.IReadOnlyList<double> rangeValues, [AllowNull] IccProfile iccProfile) : base(ColorSpaceKind.ICCBased) {
        switch (channels) {
        case 1:
        case 3:
        case 4:
            break;
        default:
            throw new System.ArgumentOutOfRangeException(StringTable.GetString(873887674), StringTable.GetString(873887649));
        }
        channelCount = channels;
        BindingResult resolved = alternateSpace;
        if (alternateSpace == null) {
            if (ChannelCount() == 1) {
                resolved = Colors.eon;
            } else if (ChannelCount() == 3) {
                resolved = ColorSpaceFactory.aakc;
            } else {
                resolved = DeviceColorSpaces.xzk;
            }
        }
        alternate = resolved;
        // Runs after alternate is assigned, because the configuration is read from that space.
        SetActiveConfiguration(Alternate.GetActiveConfiguration());
        System.Collections.Generic.IReadOnlyList<double> values = rangeValues;
        if (rangeValues == null) {
            System.Collections.Generic.IReadOnlyList<double> defaults = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.SelectMany<double[], double>(System.Linq.Enumerable.Select<int, double[]>(System.Linq.Enumerable.Range(0, channels), (int channel) => {
                return new double[]{
                    0,
                    1
                };
            }), (double[] pair) => {
                return pair;
            }));
            values = defaults;
        }
        ranges = values;
        // The default ranges always have the right length, so this throw fires only for a supplied
        // list of the wrong size.
        if (Ranges.Count != 2 * channels) {
            throw new System.ArgumentOutOfRangeException(StringTable.GetString(873887641), rangeValues, string.Format(StringTable.GetString(873887620), 2 * channels, rangeValues.Count));
        }
        profile = iccProfile;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override int ChannelCount() {
        return channelCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override int Precision() {
        return ChannelCount();
    }
    [NonLocalized] public BindingResult Alternate {
        get {
            return alternate;
        }
    }
    [NonLocalized] public System.Collections.Generic.IReadOnlyList<double> Ranges {
        get {
            return ranges;
        }
    }
    [AllowNull] public IccProfile Profile {
        get {
            return profile;
        }
    }
    internal override double[] ApplyCurve(params double[] values) {
        return Alternate.ApplyCurve(values);
    }
    /// <summary>
    /// Only an array with one value per channel is passed on to Alternate; any other length throws
    /// ArgumentException.
    /// </summary>
    public override IPointSource ToPointSource(params double[] values) {
        if (values != null) {
            if (values.Length == ChannelCount()) {
                return Alternate.ToPointSource(values);
            }
        }
        throw new System.ArgumentException(string.Format(StringTable.GetString(873887358), ChannelCount(), values.Length), StringTable.GetString(873886776));
    }
    /// <summary>
    /// Computes one value with Brush3.Clamp from 0 and the first channel's range pair, then repeats
    /// it for every channel.
    /// </summary>
    public override IPointSource CreateState() {
        double[] values = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Repeat<double>(Brush3.Clamp(0, Ranges[0], Ranges[1]), ChannelCount()));
        return ToPointSource(values);
    }
    internal override System.Collections.Generic.IReadOnlyList<byte> TransformBytes(System.Collections.Generic.IReadOnlyList<byte> bytes) {
        return Alternate.TransformBytes(bytes);
    }
}
/// <summary>
/// Holds two ring references and a point, with no behaviour of its own.
/// </summary>
sealed class RingPair {
    public RingNode FirstRing;
    public RingNode SecondRing;
    public IntPoint Origin;
    public RingPair() {
    }
}
/// <summary>
/// Resolves both named styles in the constructor, so a missing or malformed entry throws there.
/// GetStyle resolves again on each call, with nothing cached.
/// </summary>
sealed class PageStyleResolver {
    readonly PropertyMap properties;
    readonly PageStyle firstStyle;
    readonly PageStyle secondStyle;
    public PageStyleResolver(PropertyMap map, InternedString firstName, InternedString secondName) {
        if (firstName == null) {
            throw new System.ArgumentNullException(StringTable.GetString(873916219));
        }
        if (secondName == null) {
            throw new System.ArgumentNullException(StringTable.GetString(873916198));
        }
        properties = map;
        if (map == null) {
            throw new System.ArgumentNullException(StringTable.GetString(873916205));
        }
        firstStyle = ResolveStyle(map, firstName);
        secondStyle = ResolveStyle(map, secondName);
    }
    public PageStyle GetFirstStyle() {
        return firstStyle;
    }
    public PageStyle GetSecondStyle() {
        return secondStyle;
    }
    public PageStyle GetStyle(InternedString name) {
        if (name == null) {
            throw new System.ArgumentNullException(StringTable.GetString(873916184));
        }
        return ResolveStyle(properties, name);
    }
    /// <summary>
    /// The Key248 name returns PageStyle.utp() without reading the map. Any other name must map to
    /// a PropertyMap, and a Key495 entry, when present, must be Key111 or Key110. Kind comes from
    /// Key72 with default Key336, variant from Key29 with default Key149, and the number from
    /// Key287 with default 0. An unknown kind or variant throws ReadException.
    /// </summary>
    static PageStyle ResolveStyle(PropertyMap map, InternedString name) {
        if (name == InternedString.Key248) {
            return PageStyle.utp();
        }
        PropertyMap entry;
        if (!map.TryGetAs<PropertyMap>(name, out entry)) {
            throw new ReadException(string.Format(StringTable.GetString(873916167), name, entry));
        }
        InternedString type;
        if (entry.TryGetAs<InternedString>(InternedString.Key495, out type) && type != InternedString.Key111 && type != InternedString.Key110) {
            throw new ReadException(string.Format(StringTable.GetString(873916344), type, name, entry));
        }
        InternedString kindValue;
        InternedString kindName = entry.TryGetAs<InternedString>(InternedString.Key72, out kindValue) ? kindValue : InternedString.Key336;
        PageStyle.bfk kind;
        if (kindName == InternedString.Key336) {
            kind = PageStyle.bfk.Default;
        } else if (kindName == InternedString.Key511) {
            kind = PageStyle.bfk.Alternate;
        } else if (kindName == InternedString.Key6) {
            kind = PageStyle.bfk.Extended;
        } else if (kindName == InternedString.Key7) {
            kind = PageStyle.bfk.Custom;
        } else {
            throw new ReadException(string.Format(StringTable.GetString(873916415), kindValue, entry));
        }
        InternedString variantValue;
        InternedString variantName = entry.TryGetAs<InternedString>(InternedString.Key29, out variantValue) ? variantValue : InternedString.Key149;
        PageStyle.bfl variant;
        if (variantName == InternedString.Key149) {
            variant = PageStyle.bfl.Default;
        } else if (variantName == InternedString.Key166) {
            variant = PageStyle.bfl.Alternate;
        } else {
            throw new ReadException(string.Format(StringTable.GetString(873915444), variantName, entry));
        }
        NumericObject number;
        int value = entry.TryGetAs<NumericObject>(InternedString.Key287, out number) ? number.ToInt() : 0;
        return new PageStyle(kind, variant, value);
    }
}
