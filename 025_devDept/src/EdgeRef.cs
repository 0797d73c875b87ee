/// <summary>
/// Finds and records where polyline segments meet, both between two contours and within one
/// contour, and turns overlapping stretches into trimmed contour runs. Each EdgeRef holds two
/// segment indices and the point where they meet. Cross-contour hits come from
/// CollectSegmentIntersections, which queries an IntersectionFinder by bounding box and fills
/// shared lists and hit-index sets. PruneIntersectedEdges then drops hits lying on flagged
/// vertices, and BuildTrimmedLoops sorts the overlap records and chains them through
/// AppendSegmentPair and AppendJoinSegment into parallel result lists. Contact within one contour
/// is gathered by CollectAllEdges, first between neighbouring segments and then between
/// non-adjacent ones through the finder, with a visited set so each pair is tested once. ValueNode
/// writes and reads a delimited value list, ResolvedNode and BranchNode parse an expression and
/// then resolve index references over repeated ClearDirty calls, and NoteRegistry is a single
/// shared list of notes.
/// </summary>
internal sealed class EdgeRef {
    public uint StartIndex;
    public uint EndIndex;
    public uint SpareFirst;
    public uint SpareSecond;
    public ByteBuffer2 Point = new ByteBuffer2(2);
    public EdgeRef() {
    }
    public EdgeRef(uint startIndex, uint endIndex, ByteBuffer2 point) {
        StartIndex = startIndex;
        EndIndex = endIndex;
        this.Point = point;
    }

    /// <summary>
    /// Lets otherLoop.VisitPairs fill profile.EdgeRefs with point hits, profile.OverlapEdges with
    /// overlaps and two sets with vertex indices, then rebuilds EdgeRefs without the hits that sit
    /// exactly on a flagged vertex. The list in profile is replaced, not edited in place.
    /// </summary>
    internal static void PruneIntersectedEdges(Contour loop, Contour otherLoop, IntersectionFinder finder, ProfileData2 profile) {
        EdgeRef edge;
        System.Collections.Generic.List<EdgeRef> list;
        int index;
        System.Collections.Generic.HashSet<uint> hashSet;
        System.Collections.Generic.HashSet<uint> hashSet2;
        System.Collections.Generic.List<uint> list2;
        System.Collections.Generic.List<EdgeRef> list3;
        // Both index lists are scratch buffers handed on to the pair visit; the first set receives
        // vertex indices of loop and the second those of otherLoop, which is how the filter below
        // reads them.
        System.Collections.Generic.List<uint> list4 = new System.Collections.Generic.List<uint>();
        list2 = new System.Collections.Generic.List<uint>();
        list2.Capacity = 8;
        hashSet = new System.Collections.Generic.HashSet<uint>();
        hashSet2 = new System.Collections.Generic.HashSet<uint>();
        list = profile.EdgeRefs;
        System.Collections.Generic.List<Edge5> list5 = profile.OverlapEdges;
        otherLoop.VisitPairs(loop, otherLoop, finder, list4, list2, list, list5, hashSet, hashSet2);
        // Nothing is pruned when no vertex was flagged, and an open otherLoop keeps all its hits;
        // in both cases EdgeRefs stays as VisitPairs left it.
        if (hashSet.Count == 0 && hashSet2.Count == 0 || !otherLoop.GetClosed()) {
            return;
        }
        // Presized to the current count, since filtering can only shrink the list.
        list3 = new System.Collections.Generic.List<EdgeRef>(list.Count);
        if (otherLoop.GetClosed()) {
            for (index = 0; index < list.Count; index++) {
                edge = list[index];
                // A hit is dropped only when its index is flagged and its point also lies on that
                // very vertex, so crossings elsewhere along a flagged segment are kept.
                if (!hashSet.Contains(edge.StartIndex) || !ByteBuffer2.Coincident(loop[edge.StartIndex].GetPoint(), edge.Point)) {
                    if (!hashSet2.Contains(edge.EndIndex) || !ByteBuffer2.Coincident(otherLoop[edge.EndIndex].GetPoint(), edge.Point)) {
                        list3.Add(edge);
                    }
                }
            }
        }
        profile.EdgeRefs = list3;
    }
    /// <summary>
    /// Intersects the segment of otherLoop running from vertex otherIndex to vertex otherNext with
    /// each loop segment the finder returns, adding point hits to edges and overlapping stretches
    /// to overlaps. For an overlap it also flags, in loopHits or otherHits, the index of the
    /// following vertex when the overlap reaches that segment's end vertex. candidates is cleared
    /// and refilled on every call, and the method always returns true.
    /// </summary>
    internal static bool CollectSegmentIntersections(Contour loop, Contour otherLoop, IntersectionFinder finder, System.Collections.Generic.List<uint> candidates, System.Collections.Generic.List<uint> scratch, System.Collections.Generic.List<EdgeRef> edges, System.Collections.Generic.List<Edge5> overlaps, uint otherIndex, uint otherNext, System.Collections.Generic.HashSet<uint> loopHits, System.Collections.Generic.HashSet<uint> otherHits) {
        // One context is shared by every filter created below, so all of them see the same other
        // segment.
        EdgeRef.IntersectionContext context = new EdgeRef.IntersectionContext();
        context.Loop = loop;
        context.OtherLoop = otherLoop;
        context.OtherIndex = otherIndex;
        Extents extents;
        double tolerance;
        System.Func<ByteBuffer2, bool> func;
        ChainSegment segment = context.OtherLoop[(int)context.OtherIndex];
        context.Curve = context.OtherLoop[(int)otherNext];
        candidates.Clear();
        // The query box comes from the other segment's two vertices and is widened by
        // AngleMath.Tolerance on every side, so segments that only touch within tolerance are
        // still returned as candidates.
        extents = ArcFactory.GetBounds(segment, context.Curve);
        tolerance = AngleMath.Tolerance;
        finder.QueryBox(extents.MinX - tolerance, extents.MinY - tolerance, extents.MaxX + tolerance, extents.MaxY + tolerance, candidates, scratch);
        uint next;
        System.Collections.Generic.List<uint>.Enumerator enumerator = candidates.GetEnumerator();
        try {
            while (enumerator.MoveNext()) {
                // A fresh filter per candidate carries the loop segment's index and its end
                // vertex, so IsEdgeEligible can tell whether a hit lies on an end vertex of either
                // segment.
                EdgeRef.IntersectionFilter filter = new EdgeRef.IntersectionFilter();
                filter.Context = context;
                filter.SegmentIndex = enumerator.Current;
                next = AngleMath.NextIndex(filter.SegmentIndex, filter.Context.Loop);
                ChainSegment segment2 = filter.Context.Loop[(int)filter.SegmentIndex];
                filter.Neighbor = filter.Context.Loop[(int)next];
                func = new System.Func<ByteBuffer2, bool>(filter.IsEdgeEligible);
                IntersectionResult result = ArcFactory.Intersect(segment2, filter.Neighbor, segment, filter.Context.Curve);
                switch (result.Kind) {
                case IntersectionKind.Point:
                case IntersectionKind.Tangent:
                    // A hit is kept unless it lies on an interior end vertex; since start vertices
                    // are never tested, a point shared by consecutive segments is left to the
                    // segment that starts there. When otherLoop is open and this is its first
                    // segment, every hit is kept.
                    if ((!filter.Context.OtherLoop.GetClosed() && filter.Context.OtherIndex == 0u) || !func(result.First)) {
                        edges.Add(new EdgeRef(filter.SegmentIndex, filter.Context.OtherIndex, result.First));
                    }
                    break;
                case IntersectionKind.TwoPoints:
                    if ((!filter.Context.OtherLoop.GetClosed() && filter.Context.OtherIndex == 0u) || !func(result.First)) {
                        edges.Add(new EdgeRef(filter.SegmentIndex, filter.Context.OtherIndex, result.First));
                    }
                    // Each of the two points is filtered on its own, so one may be kept while the
                    // other is dropped.
                    if ((!filter.Context.OtherLoop.GetClosed() && filter.Context.OtherIndex == 0u) || !func(result.Second)) {
                        edges.Add(new EdgeRef(filter.SegmentIndex, filter.Context.OtherIndex, result.Second));
                    }
                    break;
                case IntersectionKind.Overlap:
                case IntersectionKind.OverlapOpposite:
                case IntersectionKind.Identical:
                    // Overlaps are recorded whole, with both end points, and never added to edges.
                    overlaps.Add(new Edge5(filter.SegmentIndex, filter.Context.OtherIndex, result.First, result.Second));
                    // Checking both overlap points catches the end vertex whichever way the
                    // overlap runs; the flagged index is the vertex after SegmentIndex.
                    if (ByteBuffer2.Coincident(filter.Neighbor.GetPoint(), result.First) || ByteBuffer2.Coincident(filter.Neighbor.GetPoint(), result.Second)) {
                        loopHits.Add(AngleMath.NextIndex(filter.SegmentIndex, filter.Context.Loop));
                    }
                    if (ByteBuffer2.Coincident(filter.Context.Curve.GetPoint(), result.First) || ByteBuffer2.Coincident(filter.Context.Curve.GetPoint(), result.Second)) {
                        otherHits.Add(AngleMath.NextIndex(filter.Context.OtherIndex, filter.Context.OtherLoop));
                    }
                    break;
                // Every point of a multiple result is recorded, with no end-vertex filtering.
                case IntersectionKind.Multiple:
                    devDept.Geometry.InterPoint[] array = result.Points;
                    for (int index = 0; index < array.Length; index++) {
                        devDept.Geometry.InterPoint interPoint = array[index];
                        edges.Add(new EdgeRef(filter.SegmentIndex, filter.Context.OtherIndex, new ByteBuffer2(interPoint.X, interPoint.Y)));
                    }
                    break;
                case IntersectionKind.None:
                default:
                    break;
                }
            }
        } finally {
            enumerator.Dispose();
        }
        return true;
    }

    /// <summary>
    /// True when point coincides with the start vertex of either segment; end vertices are not
    /// checked. CheckSegmentPair uses it to skip hits at segment starts.
    /// </summary>
    public static bool IsNearPoint(ByteBuffer2 point, ChainSegment first, ChainSegment second) {
        if (!ByteBuffer2.Coincident(first.GetPoint(), point)) {
            return ByteBuffer2.Coincident(second.GetPoint(), point);
        }
        return true;
    }

    /// <summary>
    /// Same test as IsNearPoint: true when point matches the start vertex of first or second.
    /// </summary>
    public static bool IsNearPointAlt(ByteBuffer2 point, ChainSegment first, ChainSegment second) {
        if (!ByteBuffer2.Coincident(first.GetPoint(), point)) {
            return ByteBuffer2.Coincident(second.GetPoint(), point);
        }
        return true;
    }

    /// <summary>
    /// Turns the overlap records between loop and otherLoop into contour runs, returned with
    /// StartJoins, EndJoins and Orientations, which stay index-aligned with Loops. An overlap that
    /// begins where the previous one ended extends the same run; any other starts a new run. The
    /// list is reordered and its items may have their ends exchanged. An empty list gives an empty
    /// result.
    /// </summary>
    internal static TrimResult BuildTrimmedLoops(System.Collections.Generic.List<Edge5> list, Contour loop, Contour otherLoop) {
        Contour lastLoop = null;
        System.Collections.Generic.List<Contour> loops = null;
        Contour current = null;
        ChainSegment segment = null;
        ChainSegment next = null;
        TrimResult result = new TrimResult();
        if (list.Count == 0) {
            return result;
        }
        System.Collections.Generic.List<EdgeRef> endJoins = null;
        uint index = 0u;
        Edge5 edge;
        System.Collections.Generic.List<EdgeRef> startJoins;
        System.Collections.Generic.List<bool> orientations;
        ChainSegment endSegment;
        System.Collections.Generic.List<ChainSegment> segments;
        SegmentResult split;
        System.Collections.Generic.List<ChainSegment> lastSegments;
        double startDistance = 0.0;
        double endDistance = 0.0;
        // Normalises each overlap so StartPoint is the end nearer its loop segment's start vertex.
        // E.g. with that vertex at (0,0), StartPoint (5,0) and EndPoint (1,0) give distances 5 and
        // 1, so the item is passed to AngleMath.Swap to exchange its ends.
        System.Collections.Generic.List<Edge5>.Enumerator enumerator = list.GetEnumerator();
        try {
            while (enumerator.MoveNext()) {
                Edge5 item = enumerator.Current;
                ByteBuffer2 start = loop[(int)item.FirstIndex].GetPoint();
                startDistance = VectorMath2.Distance(start, item.StartPoint);
                endDistance = VectorMath2.Distance(start, item.EndPoint);
                if (startDistance > endDistance) {
                    AngleMath.Swap(item);
                }
            }
        } finally {
            ((System.IDisposable)enumerator).Dispose();
        }
        // Sorting runs after normalising, so the comparer built on loop sees each overlap's final
        // StartPoint.
        EdgeOrderComparer comparer = new EdgeOrderComparer(loop);
        list.Sort(0, list.Count, comparer);
        // These locals alias the result's own lists, so the helpers below fill the returned object
        // directly.
        loops = result.Loops;
        endJoins = result.EndJoins;
        startJoins = result.StartJoins;
        orientations = result.Orientations;
        current = new Contour();
        // The first overlap always opens a run.
        AppendSegmentPair(0u, list, loop, otherLoop, current, orientations, startJoins);
        for (index = 1u; index < list.Count; index++) {
            edge = list[(int)index];
            segment = loop[(int)edge.FirstIndex];
            next = loop[(int)AngleMath.NextIndex(edge.FirstIndex, loop)];
            // Contiguous case: this overlap starts at the run's current last point, so that last
            // vertex is replaced by a fresh split at the same point and the run is extended rather
            // than closed.
            if (ByteBuffer2.Coincident(edge.StartPoint, current.GetLastSegment().GetPoint())) {
                // The segments are copied, trimmed of their final entry and written back through
                // SetSegments before the new split is appended.
                segments = current.CopySegments();
                segments.RemoveAt(current.CopySegments().Count - 1);
                current.SetSegments(segments);
                split = ArcFactory.SplitAt(segment, next, edge.StartPoint, null);
                current.AddSegment(split.Segment);
                // atStart picks the end parameter: if the split lands on the loop segment's own
                // start, the new vertex keeps the segment's end parameter, otherwise both
                // parameters take the start value.
                bool atStart = ByteBuffer2.Coincident(split.Segment.GetPoint(), segment.GetPoint(), AngleMath.Tolerance);
                current[current.CopySegments().Count - 1].Owner = segment.Owner;
                current[current.CopySegments().Count - 1].SetStartParam(segment.GetStartParam());
                current[current.CopySegments().Count - 1].SetEndParam(atStart ? segment.GetEndParam() : segment.GetStartParam());
                endSegment = ArcFactory.SplitAt(segment, next, edge.EndPoint, null).Segment;
                // When the run's tail carries an Eyeshot curve, it is cut at the projection of the
                // new end point and only the first part is kept, cast back to TrimCurve or Curve
                // to match the original.
                if (current.GetTailSegment().GetCurve() != null) {
                    double parameter = 0.0;
                    current.GetTailSegment().GetCurve().Project(RegionOperations.ToPoint3D(endSegment.GetPoint()), out parameter);
                    devDept.Eyeshot.Entities.ICurve first;
                    devDept.Eyeshot.Entities.ICurve second;
                    current.GetTailSegment().GetCurve().SplitAt(parameter, out first, out second);
                    current.GetTailSegment().SetCurve(current.GetTailSegment().GetCurve() is devDept.Eyeshot.Entities.TrimCurve ? (devDept.Eyeshot.Entities.ICurve)(devDept.Eyeshot.Entities.TrimCurve)first : (devDept.Eyeshot.Entities.Curve)first);
                }
                current.AddSegment(endSegment);
                // atEnd picks the added vertex's start parameter: next's start parameter if the
                // split lands on next, else next's end parameter; its end parameter is always
                // next's.
                bool atEnd = ByteBuffer2.Coincident(endSegment.GetPoint(), next.GetPoint(), AngleMath.Tolerance);
                current[current.CopySegments().Count - 1].Owner = next.Owner;
                current[current.CopySegments().Count - 1].SetStartParam(atEnd ? next.GetStartParam() : next.GetEndParam());
                current[current.CopySegments().Count - 1].SetEndParam(next.GetEndParam());
            } else {
                // Non-contiguous case: the run so far is closed with the previous overlap's end,
                // then a new run is opened for this overlap.
                AppendJoinSegment(index - 1u, list, otherLoop, loops, ref current, endJoins);
                AppendSegmentPair(index, list, loop, otherLoop, current, orientations, startJoins);
            }
        }
        // The last run is closed after the loop, so each AppendSegmentPair call is matched by one
        // AppendJoinSegment and the four result lists end equally long.
        AppendJoinSegment((uint)(list.Count - 1), list, otherLoop, loops, ref current, endJoins);
        // When the last run ends where the first begins, the two are joined across the wraparound:
        // the last run drops its final vertex and takes the first run's segments, inherits its end
        // join, and the first run's entries leave all four lists. A single run is never merged.
        if (loops.Count > 1) {
            ByteBuffer2 lastPoint = loops[loops.Count - 1].GetLastSegment().GetPoint();
            ByteBuffer2 firstPoint = loops[0][0].GetPoint();
            if (ByteBuffer2.Coincident(lastPoint, firstPoint)) {
                lastLoop = loops[loops.Count - 1];
                lastSegments = lastLoop.CopySegments();
                lastSegments.RemoveAt(lastLoop.CopySegments().Count - 1);
                lastLoop.SetSegments(lastSegments);
                lastLoop.GetSegments().AddRange((System.Collections.Generic.IEnumerable<ChainSegment>)loops[0].GetSegments());
                endJoins[endJoins.Count - 1] = endJoins[0];
                endJoins.RemoveAt(0);
                startJoins.RemoveAt(0);
                loops.RemoveAt(0);
                orientations.RemoveAt(0);
            }
        }
        return result;
    }

    /// <summary>
    /// Opens a run for overlap index: adds splits at the overlap's start and end on loop segment
    /// FirstIndex, records in orientations whether the overlapping segments run opposite, and adds
    /// a start join naming the segments that meet at the run's first point.
    /// </summary>
    internal static void AppendSegmentPair(uint index, System.Collections.Generic.List<Edge5> list, Contour loop, Contour otherLoop, Contour current, System.Collections.Generic.List<bool> orientations, System.Collections.Generic.List<EdgeRef> joins) {
        Edge5 edge = list[(int)index];
        ChainSegment segment = loop[(int)edge.FirstIndex];
        ChainSegment next = loop[(int)AngleMath.NextIndex(edge.FirstIndex, loop)];
        ChainSegment other = otherLoop[(int)edge.SecondIndex];
        ChainSegment otherNext = otherLoop[(int)AngleMath.NextIndex(edge.SecondIndex, otherLoop)];
        ByteBuffer2 tangent = ArcFactory.GetTangent(segment, next, segment.GetPoint());
        ByteBuffer2 otherTangent = ArcFactory.GetTangent(other, otherNext, other.GetPoint());
        // Tangents are taken at each segment's start vertex and only a positive dot product counts
        // as same direction, so opposite or perpendicular tangents store true. E.g. (1,0) and
        // (-1,0) give -1, stored as true.
        bool sameDirection = ByteBuffer2.Dot(tangent, otherTangent) > 0.0;
        orientations.Add(!sameDirection);
        SegmentResult startSplit;
        // The start split is bounded by the overlap's end point only when the loop segment has a
        // curve.
        ByteBuffer2 limit = segment.GetCurve() != null ? edge.EndPoint : null;
        startSplit = ArcFactory.SplitAt(segment, next, edge.StartPoint, limit);
        current.AddSegment(startSplit.Segment);
        current[current.CopySegments().Count - 1].Owner = segment.Owner;
        current[current.CopySegments().Count - 1].SetStartParam(segment.GetStartParam());
        current[current.CopySegments().Count - 1].SetEndParam(segment.GetEndParam());
        SegmentResult endSplit;
        endSplit = ArcFactory.SplitAt(segment, next, edge.EndPoint, null);
        // A degenerate end split loses its curve, so no zero-length curve stays on the last
        // vertex.
        if (endSplit.Segment.IsDegenerate()) {
            endSplit.Segment.SetCurve(null);
        }
        current.AddSegment(endSplit.Segment);
        current[current.CopySegments().Count - 1].Owner = next.Owner;
        current[current.CopySegments().Count - 1].SetStartParam(next.GetStartParam());
        current[current.CopySegments().Count - 1].SetEndParam(next.GetEndParam());
        EdgeRef join = new EdgeRef();
        join.Point = startSplit.Segment.GetPoint();
        // If the overlap begins exactly at the segment's start vertex, the join names the
        // preceding segment, which also meets there; otherwise the segment itself.
        if (ByteBuffer2.Coincident(segment.GetPoint(), edge.StartPoint)) {
            join.StartIndex = AngleMath.PreviousIndex(edge.FirstIndex, loop);
        } else {
            join.StartIndex = edge.FirstIndex;
        }
        if (ByteBuffer2.Coincident(other.GetPoint(), join.Point)) {
            // On an open otherLoop the first segment has no predecessor, so index 0 is kept
            // instead of stepping back.
            bool openStart = edge.SecondIndex == 0u && !otherLoop.GetClosed();
            join.EndIndex = openStart ? 0u : AngleMath.PreviousIndex(edge.SecondIndex, otherLoop);
        } else {
            join.EndIndex = edge.SecondIndex;
        }
        joins.Add(join);
    }

    /// <summary>
    /// Closes the current run: it is stored as the new last entry of loops through AngleMath.Swap
    /// with a fresh contour, and an end join at the overlap's EndPoint is added. The join's
    /// EndIndex steps back on otherLoop when the point is on segment SecondIndex's start vertex,
    /// except at index 0 of an open otherLoop.
    /// </summary>
    internal static void AppendJoinSegment(uint index, System.Collections.Generic.List<Edge5> list, Contour otherLoop, System.Collections.Generic.List<Contour> loops, ref Contour current, System.Collections.Generic.List<EdgeRef> joins) {
        Edge5 edge = list[(int)index];
        ChainSegment other = otherLoop[(int)edge.SecondIndex];
        loops.Add(new Contour());
        AngleMath.Swap(ref current, loops, loops.Count - 1);
        EdgeRef join = new EdgeRef();
        join.Point = edge.EndPoint;
        join.StartIndex = edge.FirstIndex;
        if (ByteBuffer2.Coincident(other.GetPoint(), join.Point)) {
            bool openStart = edge.SecondIndex == 0u && !otherLoop.GetClosed();
            join.EndIndex = openStart ? 0u : AngleMath.PreviousIndex(edge.SecondIndex, otherLoop);
        } else {
            join.EndIndex = edge.SecondIndex;
        }
        // The stored run's tail is passed to ArcFactory.AdjustEnd with the join point when its
        // segment type is 2.
        ChainSegment tail = System.Linq.Enumerable.Last<Contour>((System.Collections.Generic.IEnumerable<Contour>)loops).GetTailSegment();
        if (tail.GetSegmentType() == 2) {
            ArcFactory.AdjustEnd(join.Point, tail);
        }
        joins.Add(join);
    }

    /// <summary>
    /// Adds an EdgeRef wherever neighbouring segments of contour meet away from their shared
    /// vertex, or where a segment has zero length. A contour with fewer than two entries yields
    /// nothing.
    /// </summary>
    public static void CollectLoopEdges(Contour contour, System.Collections.Generic.List<EdgeRef> list) {
        if (contour.GetSegmentCount() < 2u) {
            return;
        }
        if (contour.GetSegmentCount() == 2u) {
            // Two entries can only meet each other: a closed pair with equal and opposite bulges
            // is recorded at both vertices. E.g. bulges 0 and 0 pass since 0 equals -0, giving
            // EdgeRefs (0,1) and (1,0).
            if (contour.IsClosed() && AngleMath.AreEqual(contour[0].GetBulge(), -contour[1].GetBulge())) {
                list.Add(new EdgeRef(0u, 1u, contour[1].GetPoint()));
                list.Add(new EdgeRef(1u, 0u, contour[0].GetPoint()));
            }
            return;
        }
        // Each window of three consecutive vertices tests the two segments sharing the middle one;
        // closed contours add the two windows that wrap past the end. E.g. five closed entries
        // give (0,1,2), (1,2,3), (2,3,4), (3,4,0) and (4,0,1).
        for (uint index = 2u; index < contour.GetSegmentCount(); index++) {
            CollectCornerEdges(contour, list, index - 2u, index - 1u, index);
        }
        if (contour.IsClosed()) {
            CollectCornerEdges(contour, list, contour.GetSegmentCount() - 2u, contour.GetSegmentCount() - 1u, 0u);
            CollectCornerEdges(contour, list, contour.GetSegmentCount() - 1u, 0u, 1u);
        }
    }

    /// <summary>
    /// Tests the segment from vertex index to index2 against the one from index2 to index3. A
    /// zero-length first segment is recorded at its start; otherwise hits on the shared vertex
    /// index2 are ignored, since neighbours always meet there, and any other hit is recorded with
    /// the pair (index, index2).
    /// </summary>
    public static void CollectCornerEdges(Contour contour, System.Collections.Generic.List<EdgeRef> list, uint index, uint index2, uint index3) {
        ChainSegment segment = contour[(int)index];
        ChainSegment segment2 = contour[(int)index2];
        ChainSegment segment3 = contour[(int)index3];
        if (ByteBuffer2.Coincident(segment.GetPoint(), segment2.GetPoint())) {
            list.Add(new EdgeRef(index, index2, segment.GetPoint()));
            return;
        }
        IntersectionResult result = ArcFactory.Intersect(segment, segment2, segment2, segment3);
        switch (result.Kind) {
        default:
            return;
        case IntersectionKind.Point:
        case IntersectionKind.Tangent:
            if (ByteBuffer2.Coincident(result.First, segment2.GetPoint())) {
                break;
            }
            list.Add(new EdgeRef(index, index2, result.First));
            return;
        case IntersectionKind.TwoPoints:
            if (!ByteBuffer2.Coincident(result.First, segment2.GetPoint())) {
                list.Add(new EdgeRef(index, index2, result.First));
            }
            if (ByteBuffer2.Coincident(result.Second, segment2.GetPoint())) {
                break;
            }
            list.Add(new EdgeRef(index, index2, result.Second));
            return;
        // An overlap between neighbours records only its first point.
        case IntersectionKind.Overlap:
        case IntersectionKind.OverlapOpposite:
            list.Add(new EdgeRef(index, index2, result.First));
            return;
        // Unlike CollectSegmentIntersections, a Multiple result here throws instead of recording
        // points.
        case IntersectionKind.Multiple:
            throw new devDept.Eyeshot.EyeshotException(StringLookup.GetString(1159851773));
        // No intersection, or identical segments, adds nothing.
        case IntersectionKind.None:
        case IntersectionKind.Identical:
            break;
        }
    }

    /// <summary>
    /// Fewer than three entries leave no non-adjacent pair; otherwise a new visited set of index
    /// pairs is created per call and passed with list to FindSelfIntersections.
    /// </summary>
    public static void CollectNonAdjacentEdges(Contour contour, System.Collections.Generic.List<EdgeRef> list, IntersectionFinder finder) {
        if (contour.GetSegmentCount() < 3u) {
            return;
        }
        System.Collections.Generic.HashSet<System.Tuple<uint, uint>> hashSet = new System.Collections.Generic.HashSet<System.Tuple<uint, uint>>((System.Collections.Generic.IEqualityComparer<System.Tuple<uint, uint>>)new ListOps.TuplePairComparer(8));
        finder.FindSelfIntersections(contour, list, hashSet);
    }

    /// <summary>
    /// Queries the finder with the given box around segment index, widened by 1E-08 on every side,
    /// passing both segments, the result list and visited through to QueryPairs; always returns
    /// true.
    /// </summary>
    public static bool QueryBoxIntersections(Contour contour, IntersectionFinder finder, uint index, double minX, double minY, double maxX, double maxY, System.Collections.Generic.List<EdgeRef> list, System.Collections.Generic.HashSet<System.Tuple<uint, uint>> visited) {
        Extents extents;
        System.Collections.Generic.List<uint> list2 = new System.Collections.Generic.List<uint>();
        list2.Capacity = 8;
        uint next = AngleMath.NextIndex(index, contour);
        ChainSegment segment = contour[(int)index];
        ChainSegment segment2 = contour[(int)next];
        extents = new Extents();
        extents.MinX = minX;
        extents.MinY = minY;
        extents.MaxX = maxX;
        extents.MaxY = maxY;
        extents.Inflate(1E-08);
        finder.QueryPairs(extents.MinX, extents.MinY, extents.MaxX, extents.MaxY, list2, contour, segment, segment2, list, visited, index, next);
        return true;
    }

    /// <summary>
    /// Tests segment index–next against segment candidate and its successor. Pairs sharing any
    /// vertex index are skipped, which also skips a segment against itself. visited stores (index,
    /// candidate) but is checked with (candidate, index): once 3 is tested against 7, the later
    /// query of 7 against 3 finds (3,7) and returns. Hits at either segment's start vertex are
    /// dropped; always returns true.
    /// </summary>
    public static bool CheckSegmentPair(Contour contour, ChainSegment first, ChainSegment second, System.Collections.Generic.List<EdgeRef> list, System.Collections.Generic.HashSet<System.Tuple<uint, uint>> visited, uint candidate, uint index, uint next) {
        uint candidateNext = AngleMath.NextIndex(candidate, contour);
        if (index == candidate || index == candidateNext || next == candidate || next == candidateNext) {
            return true;
        }
        if (visited.Contains(new System.Tuple<uint, uint>(candidate, index))) {
            return true;
        }
        visited.Add(new System.Tuple<uint, uint>(index, candidate));
        ChainSegment segment = contour[(int)candidate];
        ChainSegment segment2 = contour[(int)candidateNext];
        IntersectionResult result = ArcFactory.Intersect(first, second, segment, segment2);
        switch (result.Kind) {
        case IntersectionKind.Point:
        case IntersectionKind.Tangent:
            if (IsNearPoint(result.First, first, segment)) {
                break;
            }
            list.Add(new EdgeRef(index, candidate, result.First));
            break;
        case IntersectionKind.TwoPoints:
            if (!IsNearPoint(result.First, first, segment)) {
                list.Add(new EdgeRef(index, candidate, result.First));
            }
            if (IsNearPoint(result.Second, first, segment)) {
                break;
            }
            list.Add(new EdgeRef(index, candidate, result.Second));
            break;
        // Overlap end points are filtered like crossing points, so both ends may be recorded.
        case IntersectionKind.Overlap:
        case IntersectionKind.OverlapOpposite:
            if (!IsNearPoint(result.First, first, segment)) {
                list.Add(new EdgeRef(index, candidate, result.First));
            }
            if (IsNearPoint(result.Second, first, segment)) {
                break;
            }
            list.Add(new EdgeRef(index, candidate, result.Second));
            break;
        case IntersectionKind.Multiple:
            throw new devDept.Eyeshot.EyeshotException(StringLookup.GetString(1159851773));
        case IntersectionKind.None:
        default:
            return true;
        }
        return true;
    }

    public static void CollectAllEdges(Contour contour, System.Collections.Generic.List<EdgeRef> list, IntersectionFinder finder) {
        CollectLoopEdges(contour, list);
        CollectNonAdjacentEdges(contour, list, finder);
    }

    /// <summary>
    /// Per-candidate state for CollectSegmentIntersections; IsEdgeEligible is bound to a Func and
    /// called on each hit point.
    /// </summary>
    private sealed class IntersectionFilter {
        public uint SegmentIndex;
        public ChainSegment Neighbor;
        public EdgeRef.IntersectionContext Context;
        public IntersectionFilter() {
        }
        /// <summary>
        /// True when point sits on the loop segment's end vertex, or else the other segment's,
        /// provided that contour has more than one entry and the segment is not the last of an open
        /// contour. E.g. an open loop with 4 entries: index 2 equals 4 - 2, so a hit on its end
        /// vertex 3 fails this test and the caller keeps it.
        /// </summary>
        internal bool IsEdgeEligible(ByteBuffer2 point) {
            if (ByteBuffer2.Coincident(Neighbor.GetPoint(), point) && Context.Loop.CopySegments().Count > 1 && (Context.Loop.GetClosed() || SegmentIndex != Context.Loop.GetSegmentCount() - 2u)) {
                return true;
            }
            return ByteBuffer2.Coincident(Context.Curve.GetPoint(), point) && Context.OtherLoop.CopySegments().Count > 1 && (Context.OtherLoop.GetClosed() || Context.OtherIndex != Context.OtherLoop.GetSegmentCount() - 2u);
        }
    }

    /// <summary>
    /// Data shared by all filters of one CollectSegmentIntersections call: both contours, the other
    /// segment's start index, and Curve, the entry at that segment's end vertex.
    /// </summary>
    private sealed class IntersectionContext {
        public Contour Loop;
        public ChainSegment Curve;
        public Contour OtherLoop;
        public uint OtherIndex;
        public IntersectionContext() {
        }
    }
}
/// <summary>
/// Holds an array of values and writes it after the base body as a count followed by the values,
/// comma-separated and ended by a semicolon.
/// </summary>
internal class ValueNode : Element4 {
    public object[] Values;
    public ValueNode(object[] values, string name) : base(StringLookup.GetString(1159810113), false, name, System.Drawing.Color.Black) {
        this.Values = values;
        Code = 406;
        Label = StringLookup.GetString(1159810128);
    }

    public ValueNode(int first, int second, int third, int fourth, bool flag, bool flag2, int fifth)
    : base(first, second, third, fourth, flag, flag2, fifth) {
    }

    /// <summary>
    /// Needs a non-empty Values, since the last entry is read at Length - 1. Each entry is written
    /// as string or double by runtime type, else cast to int. E.g. {1, 2.5, "x"} writes count 3,
    /// then 1 and 2.5 each followed by ',', and "x" followed by ';'.
    /// </summary>
    public override void WriteBody(System.Collections.Generic.Dictionary<string, int> dictionary) {
        base.WriteBody(dictionary);
        WriteInt(Values.Length, ',');
        int index;
        for (index = 0; index < Values.Length - 1; index++) {
            if (Values[index] is string) {
                WriteString((string)Values[index], ',');
            } else if (Values[index] is double) {
                WriteDouble((double)Values[index], ',');
            } else {
                WriteInt((int)Values[index], ',');
            }
        }
        int last = Values.Length - 1;
        if (Values[last] is string) {
            WriteString((string)Values[last], ';');
            return;
        }
        if (Values[last] is double) {
            WriteDouble((double)Values[last], ';');
            return;
        }
        WriteInt((int)Values[last], ';');
    }

    /// <summary>
    /// Reverses WriteBody: the trailing ';' is trimmed and fields split on ','; field 1 holds the
    /// count and values start at field 2, each typed by Element4.ParseValue. Fields beyond the
    /// count are ignored.
    /// </summary>
    public override void ReadBody(string text, System.Collections.Generic.List<Element4> elements) {
        string[] array = text.TrimEnd(new char[1] { ';' }).Split(new char[1] { ',' });
        int count = TextCodec.ParseLengthValue(array[1]);
        ValueNode node = this;
        node.Values = new object[count];
        for (int index = 0; index < count; index++) {
            Values[index] = Element4.ParseValue(array[2 + index]);
        }
    }
}
/// <summary>
/// Record referring to one other record by index: the first ClearDirty pass parses the index and a
/// closed flag from Expression, later passes look the index up in records and move to Resolved once
/// an Element2 is found.
/// </summary>
internal sealed class ResolvedNode : ParsedRecord {
    internal Element2 ResolvedItem;
    private bool closed;
    private int itemIndex = -1;
    /// <summary>
    /// The fields are reset after the base constructor and before the first ClearDirty pass, which
    /// parses Expression when Kind is Unparsed.
    /// </summary>
    internal ResolvedNode(int number, string name, string text, System.Collections.Generic.Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(number, name, text, records, ref position, resolve) {
        itemIndex = -1;
        ResolvedItem = null;
        closed = false;
        ClearDirty(records, resolve);
    }

    /// <summary>
    /// Advances the parse state by at most one step per call; IsDirty ends false after parsing or a
    /// failed lookup, and true once resolved or when already Resolved.
    /// </summary>
    internal override void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> records, bool resolve) {
        IsDirty = false;
        ParseState state = Kind;
        switch (state) {
        default:
            return;
        case ParseState.Unparsed:
        {
            string text = Expression;
            // Drops characters from the front while the first lookup string still occurs, then
            // removes one character at each occurrence of the second until none is found.
            int position = text.IndexOf(StringLookup.GetString(1159768709));
            while (position > -1) {
                text = text.Remove(0, 1);
                position = text.IndexOf(StringLookup.GetString(1159768709));
            }
            position = text.IndexOf(StringLookup.GetString(1159768733));
            while (position > -1) {
                text = text.Remove(position, 1);
                position = text.IndexOf(StringLookup.GetString(1159768733));
            }
            string token = string.Empty;
            // The first token is discarded; the second, trimmed and stripped of its leading
            // character, becomes itemIndex if it parses as an int, else -1.
            TextScanner.NextToken(ref text, ref token);
            TextScanner.NextToken(ref text, ref token);
            token = token.Trim();
            token = token.Remove(0, 1);
            int value;
            if (int.TryParse(token, out value)) {
                itemIndex = value;
            } else {
                itemIndex = -1;
            }

            // Whatever text remains after the two tokens sets closed by exact comparison with a
            // lookup string.
            if (text == StringLookup.GetString(1159748617)) {
                closed = true;
            } else {
                closed = false;
            }

            IsDirty = false;
            Kind = ParseState.Parsed;
            return;
        }
        case ParseState.Parsed:
            // A lookup that finds nothing, or a record that is not an Element2, leaves Kind at
            // Parsed with IsDirty false, so a later call tries again.
            ResolvedItem = (FindByIndex(itemIndex, records) as Element2);
            if (ResolvedItem != null) {
                IsDirty = true;
                Kind = ParseState.Resolved;
                return;
            }
            break;
        case ParseState.Resolved:
            IsDirty = true;
            break;
        }
    }

    internal void AttachTo(ParsedRecord record) {
    }
}
/// <summary>
/// Record holding child references and one further reference by index: parsing reads the child
/// indices from a delimited section of Expression, then the else index and a closed flag; resolving
/// looks them up in records.
/// </summary>
internal sealed class BranchNode : ParsedRecord {
    internal ParsedRecord ElseBranch;
    private System.Collections.Generic.List<int> childIndices = null;
    private int elseIndex = -1;
    private bool closed = false;
    internal System.Collections.Generic.List<ParsedRecord> Children;
    internal BranchNode(int number, string name, string text, System.Collections.Generic.Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(number, name, text, records, ref position, resolve) {
        childIndices = null;
        elseIndex = -1;
        closed = false;
        values = new double[3];
        values[0] = -1.0;
        values[1] = -1.0;
        values[2] = -1.0;
        ClearDirty(records, resolve);
    }

    public bool IsClosed() {
        return closed;
    }

    /// <summary>
    /// Flattens the leaves of every child's IndexSetNode definition into one list and returns its
    /// length. Needs Children from a Parsed pass, with each child a CurveItem whose Definition is
    /// an IndexSetNode; the flags filled by CollectLeaves are discarded.
    /// </summary>
    internal int CollectCurves(out System.Collections.Generic.List<CurvePart> list) {
        list = new System.Collections.Generic.List<CurvePart>();
        for (int index = 0; index < Children.Count; index++) {
            IndexSetNode node = (Children[index] as CurveItem).Definition as IndexSetNode;
            System.Collections.Generic.List<bool> flags = new System.Collections.Generic.List<bool>();
            CurvePart[] parts;
            node.CollectLeaves(out parts, ref flags);
            foreach (CurvePart part in parts) {
                list.Add(part);
            }
        }
        return list.Count;
    }

    /// <summary>
    /// Same stepwise state machine as ResolvedNode.ClearDirty, with a different expression layout
    /// and a stricter resolve condition.
    /// </summary>
    internal override void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> records, bool resolve) {
        IsDirty = false;
        ParseState state = Kind;
        switch (state) {
        default:
            return;
        case ParseState.Unparsed:
        {
            string text = Expression;
            int open = text.IndexOf(StringLookup.GetString(1159768709));
            int close = text.IndexOf(StringLookup.GetString(1159768733));
            childIndices = new System.Collections.Generic.List<int>();
            // Child indices come from the text between the first occurrences of the two lookup
            // strings; each non-empty token loses its leading character and becomes an int, or -1
            // when parsing fails, keeping text order.
            string inner = text.Substring(open + 1, close - open - 1);
            string token = string.Empty;
            int value = -1;
            while (inner.Length > 0) {
                TextScanner.NextToken(ref inner, ref token);
                token = token.Trim();
                if (!string.IsNullOrEmpty(token)) {
                    token = token.Remove(0, 1);
                    int childIndex;
                    if (int.TryParse(token, out value)) {
                        childIndex = value;
                    } else {
                        childIndex = -1;
                    }
                    childIndices.Add(childIndex);
                }
            }
            // Everything through the closing string, then through the next separator string, is
            // cut away before the else index and the closed token are read.
            text = text.Remove(0, close + 1);
            int separator = text.IndexOf(StringLookup.GetString(1159775992));
            text = text.Remove(0, separator + 1);
            text = text.Trim();
            TextScanner.NextToken(ref text, ref token);
            token = token.Trim();
            token = token.Remove(0, 1);
            if (int.TryParse(token, out value)) {
                elseIndex = value;
            } else {
                elseIndex = -1;
            }

            TextScanner.NextToken(ref text, ref token);
            token = token.Trim();
            if (token == StringLookup.GetString(1159748617)) {
                closed = true;
            } else {
                closed = false;
            }

            IsDirty = false;
            Kind = ParseState.Parsed;
            return;
        }
        case ParseState.Parsed:
        {
            // Children is rebuilt on each call in the Parsed state and may hold null for indices
            // that are not found.
            Children = new System.Collections.Generic.List<ParsedRecord>();
            for (int i = 0; i < childIndices.Count; i++) {
                int childIndex = childIndices[i];
                ParsedRecord child = FindByIndex(childIndex, records);
                Children.Add(child);
            }
            ElseBranch = FindByIndex(elseIndex, records);
            // Moves to Resolved only with at least one child and a found else reference; otherwise
            // Kind stays Parsed for another try.
            if (Children.Count > 0 && ElseBranch != null) {
                IsDirty = true;
                Kind = ParseState.Resolved;
                return;
            }
            break;
        }
        case ParseState.Resolved:
            IsDirty = true;
            break;
        }
    }
}
/// <summary>
/// Process-wide collection of Note entries: one instance built by the static initialiser behind a
/// private constructor, plus a static enabled flag.
/// </summary>
internal sealed class NoteRegistry : Registry3<Note> {
    /// <summary>
    /// Static, so one switch is shared across the process, stored apart from the instance.
    /// </summary>
    private static bool enabled;
    private NodeKind kind;
    private static readonly NoteRegistry instance = new NoteRegistry();
    static NoteRegistry() {
    }
    private System.Collections.Generic.List<Note> entries = new System.Collections.Generic.List<Note>();

    private NoteRegistry() {
    }

    public static bool IsEnabled() {
        return enabled;
    }

    public static void SetEnabled(bool value) {
        enabled = value;
    }

    /// <summary>
    /// Always returns the same instance, typed as the base registry.
    /// </summary>
    public static Registry3<Note> GetInstance() {
        return instance;
    }

    public void Add(Note note) {
        entries.Add(note);
    }

    public void ClearEntries() {
        entries.Clear();
    }

    /// <summary>
    /// These helpers wrap text in a Note of kind Text, Pair or Marker and append it; entries keep
    /// insertion order and allow duplicates.
    /// </summary>
    public void AddNote(string text) {
        entries.Add(new Note(NodeKind.Text, text));
    }

    public void AddPair(string first, string second) {
        entries.Add(new Note(NodeKind.Pair, first, second));
    }

    public void AddMarker(string first, string second) {
        entries.Add(new Note(NodeKind.Marker, first, second));
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made through it show in the registry.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public System.Collections.Generic.IList<Note> Entries() {
        return entries;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public NodeKind GetKind() {
        return kind;
    }
}
