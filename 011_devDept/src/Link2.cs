/*
 * Finds where edges of two contours, or of one contour with itself, cross or overlap, and records
 * each crossing as a Link2 that pairs an edge index on each side with the point. Edge i runs from
 * vertex i to the vertex AngleMath.NextIndex returns for i. CollectIntersections tests one pathB
 * edge against the pathA edges a BoundaryPath query returns. PruneEdges hands the lists it fills
 * to pathB.ApplySegments and then drops links lying on vertices claimed by overlaps. BuildBoundary
 * uses AddEdgePair and AddClosingPair to chain overlap pieces into contours, and AddAllEdges
 * gathers the crossings of a single contour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class Link2
{
	/// <summary>
	/// Decides whether a hit lies at the far end of either edge under test; firstCurve and
	/// context.curveB are the vertices that follow the A and B edges.
	/// </summary>
	private sealed class EdgeFilter
	{
		public uint edgeIndex;

		public BulgedSegment firstCurve;

		public EdgeContext context;

		/// <summary>
		/// A point on an edge's end vertex is also the start of the following edge, so it matches.
		/// The exception is the last edge of an open path (index VertexCount - 2), whose end has no
		/// following edge. A path with one vertex never matches.
		/// </summary>
		internal bool Matches(Vector2 point)
		{
			if (Vector2.AreEqual(firstCurve.GetOrigin(), point) && context.pathA.VerticesCopy().Count > 1)
			{
				if (context.pathA.IsClosed() || edgeIndex != context.pathA.VertexCount() - 2)
				{
					return true;
				}
			}
			if (Vector2.AreEqual(context.curveB.GetOrigin(), point) && context.pathB.VerticesCopy().Count > 1)
			{
				if (!context.pathB.IsClosed())
				{
					return context.segmentIndex != context.pathB.VertexCount() - 2;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Shared by every EdgeFilter made for one pathB edge; segmentIndex is that edge and curveB is
	/// the vertex where it ends.
	/// </summary>
	private sealed class EdgeContext
	{
		public Contour pathA;

		public BulgedSegment curveB;

		public Contour pathB;

		public uint segmentIndex;
	}

	/// <summary>
	/// firstIndex is the edge on the first contour, or the first of two edges of one contour, and
	/// secondIndex is the edge on the other side.
	/// </summary>
	public uint firstIndex;

	public uint secondIndex;

	public uint thirdIndex;

	public uint fourthIndex;

	public Vector2 Point = new Vector2(2);

	public Link2()
	{
	}

	public Link2(uint firstIndex, uint secondIndex, Vector2 point)
	{
		this.firstIndex = firstIndex;
		this.secondIndex = secondIndex;
		Point = point;
	}

	/// <summary>
	/// Returns with lists unchanged when both touched sets are empty or pathB is open. Otherwise it
	/// rebuilds lists.Segments without certain links. For example, if touchedA holds 4, a link with
	/// firstIndex 4 lying exactly at pathA[4]'s origin is removed, while the same link at any other
	/// point is kept.
	/// </summary>
	internal static void PruneEdges(Contour pathA, Contour pathB, BoundaryPath boundary, ContourLists lists)
	{
		List<uint> candidates = new List<uint>();
		List<uint> scratch = new List<uint>();
		scratch.Capacity = 8;
		HashSet<uint> touchedA = new HashSet<uint>();
		HashSet<uint> touchedB = new HashSet<uint>();
		List<Link2> segments = lists.Segments;
		List<Arc2> arcs = lists.Arcs;
		pathB.ApplySegments(pathA, pathB, boundary, candidates, scratch, segments, arcs, touchedA, touchedB);
		if ((touchedA.Count == 0 && touchedB.Count == 0) || !pathB.IsClosed())
		{
			return;
		}
		List<Link2> kept = new List<Link2>(segments.Count);
		if (pathB.IsClosed())
		{
			for (int i = 0; i < segments.Count; i++)
			{
				Link2 link = segments[i];
				// A link is removed when either side matches: its edge is in that side's touched
				// set and the point equals that edge's start vertex.
				if ((!touchedA.Contains(link.firstIndex) || !Vector2.AreEqual(pathA[(int)link.firstIndex].GetOrigin(), link.Point)) && (!touchedB.Contains(link.secondIndex) || !Vector2.AreEqual(pathB[(int)link.secondIndex].GetOrigin(), link.Point)))
				{
					kept.Add(link);
				}
			}
		}
		lists.Segments = kept;
	}

	/// <summary>
	/// Tests edge indexB of pathB, which runs from indexB to nextIndexB, against every pathA edge
	/// the boundary query returns. Crossings go to links and overlaps to overlaps. candidates is
	/// cleared first so the same list can be reused across calls, and the method always returns
	/// true.
	/// </summary>
	internal static bool CollectIntersections(Contour pathA, Contour pathB, BoundaryPath boundary, List<uint> candidates, List<uint> scratch, List<Link2> links, List<Arc2> overlaps, uint indexB, uint nextIndexB, HashSet<uint> touchedA, HashSet<uint> touchedB)
	{
		EdgeContext context = new EdgeContext();
		context.pathA = pathA;
		context.pathB = pathB;
		context.segmentIndex = indexB;
		BulgedSegment segmentB = context.pathB[(int)context.segmentIndex];
		context.curveB = context.pathB[(int)nextIndexB];
		candidates.Clear();
		Bounds4 bounds = CurveGeometry.ComputeBoundingBox(segmentB, context.curveB);
		double tolerance = AngleMath.LinearTolerance;
		// The box is grown by LinearTolerance on every side so that edges touching within
		// tolerance still come back as candidates.
		boundary.Query(bounds.MinX - tolerance, bounds.MinY - tolerance, bounds.MaxX + tolerance, bounds.MaxY + tolerance, candidates, scratch);
		foreach (uint item in candidates)
		{
			EdgeFilter filter = new EdgeFilter();
			filter.context = context;
			filter.edgeIndex = item;
			uint nextIndex = AngleMath.NextIndex(filter.edgeIndex, filter.context.pathA);
			BulgedSegment segmentA = filter.context.pathA[(int)filter.edgeIndex];
			filter.firstCurve = filter.context.pathA[(int)nextIndex];
			Func<Vector2, bool> isEndpoint = new Func<Vector2, bool>(filter.Matches);
			IntersectionResult result = CurveGeometry.IntersectSegments(segmentA, filter.firstCurve, segmentB, filter.context.curveB);
			switch (result.ConfigBlock)
			{
			case IntersectionStatus.SinglePoint:
			case IntersectionStatus.TouchPoint:
				// A hit on an edge's end vertex is skipped, except on the first edge of an open
				// pathB, where no hit is filtered.
				if ((filter.context.pathB.IsClosed() || filter.context.segmentIndex != 0) && isEndpoint(result.FirstPointQueue))
				{
					break;
				}
				links.Add(new Link2(filter.edgeIndex, filter.context.segmentIndex, result.FirstPointQueue));
				break;
			case IntersectionStatus.TwoPoints:
				// Each of the two points is filtered on its own by the same rule, so one pair of
				// edges can yield zero, one or two links.
				if ((!filter.context.pathB.IsClosed() && filter.context.segmentIndex == 0) || !isEndpoint(result.FirstPointQueue))
				{
					links.Add(new Link2(filter.edgeIndex, filter.context.segmentIndex, result.FirstPointQueue));
				}
				if ((!filter.context.pathB.IsClosed() && filter.context.segmentIndex == 0) || !isEndpoint(result.SecondPointQueue))
				{
					links.Add(new Link2(filter.edgeIndex, filter.context.segmentIndex, result.SecondPointQueue));
				}
				break;
			case IntersectionStatus.Overlap:
			case IntersectionStatus.OverlapReversed:
			case IntersectionStatus.Coincident:
				// An overlap is stored as one Arc2 holding both ends. When either end lands on the
				// end vertex of the A or B edge, the following edge's index goes into touchedA or
				// touchedB, which PruneEdges reads later.
				overlaps.Add(new Arc2(filter.edgeIndex, filter.context.segmentIndex, result.FirstPointQueue, result.SecondPointQueue));
				if (Vector2.AreEqual(filter.firstCurve.GetOrigin(), result.FirstPointQueue) || Vector2.AreEqual(filter.firstCurve.GetOrigin(), result.SecondPointQueue))
				{
					touchedA.Add(AngleMath.NextIndex(filter.edgeIndex, filter.context.pathA));
				}
				if (Vector2.AreEqual(filter.context.curveB.GetOrigin(), result.FirstPointQueue) || Vector2.AreEqual(filter.context.curveB.GetOrigin(), result.SecondPointQueue))
				{
					touchedB.Add(AngleMath.NextIndex(filter.context.segmentIndex, filter.context.pathB));
				}
				break;
			case IntersectionStatus.MultiplePoints:
				// Every point of a multiple-point result is kept, with no end-vertex filter.
				foreach (InterPoint point in result.Points)
				{
					links.Add(new Link2(filter.edgeIndex, filter.context.segmentIndex, new Vector2(point.X, point.Y)));
				}
				break;
			case IntersectionStatus.None:
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// True when point equals the start vertex of either segment; AddPairIntersections uses it to
	/// drop hits on a vertex where one of the two edges begins.
	/// </summary>
	public static bool IsAtEndpoint(Vector2 point, BulgedSegment first, BulgedSegment second)
	{
		if (!Vector2.AreEqual(first.GetOrigin(), point))
		{
			return Vector2.AreEqual(second.GetOrigin(), point);
		}
		return true;
	}

	/// <summary>
	/// Runs the same test as IsAtEndpoint.
	/// </summary>
	public static bool IsAtEndpointPair(Vector2 point, BulgedSegment first, BulgedSegment second)
	{
		if (!Vector2.AreEqual(first.GetOrigin(), point))
		{
			return Vector2.AreEqual(second.GetOrigin(), point);
		}
		return true;
	}

	/// <summary>
	/// Turns overlaps into contour pieces. Each overlap is oriented so RowBuffer is the end nearer
	/// pathA's vertex RowCount, then the list is sorted with ByDistanceComparer over pathA. An
	/// overlap whose start meets the current piece's tail extends that piece; any other overlap
	/// starts a new one. Each piece gets a flag and a primary link at its start from AddEdgePair,
	/// and a secondary link at its end from AddClosingPair. An empty list gives empty buffers, and
	/// the overlaps list is reordered in place.
	/// </summary>
	internal static ResultBuffers BuildBoundary(List<Arc2> overlaps, Contour pathA, Contour pathB)
	{
		ResultBuffers result = new ResultBuffers();
		if (overlaps.Count == 0)
		{
			return result;
		}
		foreach (Arc2 item in overlaps)
		{
			Vector2 origin = pathA[(int)item.RowCount].GetOrigin();
			// Squared distances are enough to compare. With the vertex at (0,0) and ends (3,0) and
			// (1,0), 9 > 1, so SwapEndpoints is called.
			double startDistance = PlanarOps.SquaredDistance(origin, item.RowBuffer);
			double endDistance = PlanarOps.SquaredDistance(origin, item.ColumnBuffer);
			if (startDistance > endDistance)
			{
				AngleMath.SwapEndpoints(item);
			}
		}
		overlaps.Sort(0, overlaps.Count, new ByDistanceComparer(pathA));
		List<Link2> primary = result.Primary;
		List<Link2> secondary = result.Secondary;
		List<Contour> items = result.Items;
		List<bool> flags = result.Flags;
		Contour current = new Contour();
		AddEdgePair(0u, overlaps, pathA, pathB, current, flags, primary);
		for (uint index = 1u; index < overlaps.Count; index++)
		{
			Arc2 overlap = overlaps[(int)index];
			BulgedSegment segment = pathA[(int)overlap.RowCount];
			BulgedSegment next = pathA[(int)AngleMath.NextIndex(overlap.RowCount, pathA)];
			// This overlap continues the chain. The tail vertex is replaced by the A edge trimmed
			// at this overlap's start, and then a vertex for the overlap's end is added.
			if (Vector2.AreEqual(overlap.RowBuffer, current.TailVertex().GetOrigin()))
			{
				List<BulgedSegment> vertices = current.VerticesCopy();
				vertices.RemoveAt(current.VerticesCopy().Count - 1);
				current.SetVertices(vertices);
				EdgePair startPair = CurveGeometry.TrimSegments(segment, next, overlap.RowBuffer, null);
				current.AddVertex(startPair.SecondaryBuffer);
				bool startsAtSegment = Vector2.AreEqualWithTolerance(startPair.SecondaryBuffer.GetOrigin(), segment.GetOrigin(), AngleMath.LinearTolerance);
				current[current.VerticesCopy().Count - 1].userData = segment.userData;
				current[current.VerticesCopy().Count - 1].SetStartAnchor(segment.GetStartAnchor());
				// The end anchor comes from the segment's end anchor only when the trimmed start
				// lies on the segment's own start vertex within LinearTolerance; otherwise the
				// segment's start anchor is reused.
				current[current.VerticesCopy().Count - 1].SetEndAnchor(startsAtSegment ? segment.GetEndAnchor() : segment.GetStartAnchor());
				BulgedSegment endSegment = CurveGeometry.TrimSegments(segment, next, overlap.ColumnBuffer, null).SecondaryBuffer;
				// When the last vertex carries a curve, the curve is projected at the new end
				// point and split there, and only the first part is kept. Both branches store that
				// first part, cast as TrimCurve when the old curve was one.
				if (current.LastVertex().GetCurve() != null)
				{
					current.LastVertex().GetCurve().Project(RegionBoolean.ToPoint3D(endSegment.GetOrigin()), out var parameter);
					current.LastVertex().GetCurve().SplitAt(parameter, out var first, out var second);
					current.LastVertex().SetCurve((current.LastVertex().GetCurve() is TrimCurve) ? ((TrimCurve)first) : ((Curve)first));
				}
				current.AddVertex(endSegment);
				bool startsAtNext = Vector2.AreEqualWithTolerance(endSegment.GetOrigin(), next.GetOrigin(), AngleMath.LinearTolerance);
				current[current.VerticesCopy().Count - 1].userData = next.userData;
				current[current.VerticesCopy().Count - 1].SetStartAnchor(startsAtNext ? next.GetStartAnchor() : next.GetEndAnchor());
				current[current.VerticesCopy().Count - 1].SetEndAnchor(next.GetEndAnchor());
			}
			else
			{
				// A gap: the chain ends at the previous overlap, which receives the closing link,
				// and a new chain begins with this overlap.
				AddClosingPair(index - 1, overlaps, pathB, items, ref current, secondary);
				AddEdgePair(index, overlaps, pathA, pathB, current, flags, primary);
			}
		}
		// The last chain is closed after the loop, so items, flags, primary and secondary each
		// hold one entry per chain.
		AddClosingPair((uint)(overlaps.Count - 1), overlaps, pathB, items, ref current, secondary);
		// When the last chain ends where the first begins, the two are merged. The last chain
		// drops its duplicate tail vertex and appends the first chain's vertices, and it takes
		// over the first chain's closing link. The first chain's entries are then removed from all
		// four lists, which keeps them aligned.
		if (items.Count > 1)
		{
			Vector2 lastOrigin = items[items.Count - 1].TailVertex().GetOrigin();
			Vector2 firstOrigin = items[0][0].GetOrigin();
			if (Vector2.AreEqual(lastOrigin, firstOrigin))
			{
				Contour last = items[items.Count - 1];
				List<BulgedSegment> lastVertices = last.VerticesCopy();
				lastVertices.RemoveAt(last.VerticesCopy().Count - 1);
				last.SetVertices(lastVertices);
				last.Vertices().AddRange(items[0].Vertices());
				secondary[secondary.Count - 1] = secondary[0];
				secondary.RemoveAt(0);
				primary.RemoveAt(0);
				items.RemoveAt(0);
				flags.RemoveAt(0);
			}
		}
		return result;
	}

	/// <summary>
	/// Starts a chain for the overlap at index by adding two vertices to target. The first is the A
	/// edge trimmed at the overlap's start, carrying the A edge's user data and anchors. The second
	/// is the edge trimmed at the overlap's end, carrying the next vertex's user data and anchors.
	/// The method also records a direction flag and adds a link at the start point.
	/// </summary>
	internal static void AddEdgePair(uint index, List<Arc2> overlaps, Contour pathA, Contour pathB, Contour target, List<bool> flags, List<Link2> links)
	{
		Arc2 overlap = overlaps[(int)index];
		BulgedSegment segmentA = pathA[(int)overlap.RowCount];
		BulgedSegment nextA = pathA[(int)AngleMath.NextIndex(overlap.RowCount, pathA)];
		BulgedSegment segmentB = pathB[(int)overlap.ColumnCount];
		BulgedSegment nextB = pathB[(int)AngleMath.NextIndex(overlap.ColumnCount, pathB)];
		Vector2 tangentA = CurveGeometry.ComputeTangent(segmentA, nextA, segmentA.GetOrigin());
		Vector2 tangentB = CurveGeometry.ComputeTangent(segmentB, nextB, segmentB.GetOrigin());
		// A tangent dot product that is not positive, perpendicular included, counts as opposite
		// directions and stores true.
		bool sameDirection = Vector2.Dot(tangentA, tangentB) > 0.0;
		flags.Add(!sameDirection);
		// The overlap's end is passed to the first trim only when segmentA carries a curve.
		Vector2 trimEnd = ((segmentA.GetCurve() != null) ? overlap.ColumnBuffer : null);
		EdgePair startPair = CurveGeometry.TrimSegments(segmentA, nextA, overlap.RowBuffer, trimEnd);
		target.AddVertex(startPair.SecondaryBuffer);
		target[target.VerticesCopy().Count - 1].userData = segmentA.userData;
		target[target.VerticesCopy().Count - 1].SetStartAnchor(segmentA.GetStartAnchor());
		target[target.VerticesCopy().Count - 1].SetEndAnchor(segmentA.GetEndAnchor());
		EdgePair endPair = CurveGeometry.TrimSegments(segmentA, nextA, overlap.ColumnBuffer, null);
		if (endPair.SecondaryBuffer.IsStraight())
		{
			endPair.SecondaryBuffer.SetCurve(null);
		}
		target.AddVertex(endPair.SecondaryBuffer);
		target[target.VerticesCopy().Count - 1].userData = nextA.userData;
		target[target.VerticesCopy().Count - 1].SetStartAnchor(nextA.GetStartAnchor());
		target[target.VerticesCopy().Count - 1].SetEndAnchor(nextA.GetEndAnchor());
		Link2 link = new Link2();
		link.Point = startPair.SecondaryBuffer.GetOrigin();
		// A start lying exactly on the A edge's start vertex is linked to the previous edge, which
		// ends there. For example, an overlap on edge 3 that starts at vertex 3 is linked to edge
		// 2.
		if (Vector2.AreEqual(segmentA.GetOrigin(), overlap.RowBuffer))
		{
			link.firstIndex = AngleMath.PreviousIndex(overlap.RowCount, pathA);
		}
		else
		{
			link.firstIndex = overlap.RowCount;
		}
		// pathB follows the same rule, except that vertex 0 of an open path has no previous edge
		// and keeps index 0.
		if (Vector2.AreEqual(segmentB.GetOrigin(), link.Point))
		{
			bool atOpenStart = overlap.ColumnCount == 0 && !pathB.IsClosed();
			link.secondIndex = (atOpenStart ? 0u : AngleMath.PreviousIndex(overlap.ColumnCount, pathB));
		}
		else
		{
			link.secondIndex = overlap.ColumnCount;
		}
		links.Add(link);
	}

	/// <summary>
	/// Ends the chain held in current. A new empty contour is appended to items and passed with
	/// current to SwapAt, after which the last contour in items is read as the finished chain. The
	/// link sits at the overlap's end point, with firstIndex set to the overlap's A edge and the B
	/// index chosen as in AddEdgePair.
	/// </summary>
	internal static void AddClosingPair(uint index, List<Arc2> overlaps, Contour pathB, List<Contour> items, ref Contour current, List<Link2> links)
	{
		Arc2 overlap = overlaps[(int)index];
		BulgedSegment segmentB = pathB[(int)overlap.ColumnCount];
		items.Add(new Contour());
		AngleMath.SwapAt(ref current, items, items.Count - 1);
		Link2 link = new Link2();
		link.Point = overlap.ColumnBuffer;
		link.firstIndex = overlap.RowCount;
		if (Vector2.AreEqual(segmentB.GetOrigin(), link.Point))
		{
			bool atOpenStart = overlap.ColumnCount == 0 && !pathB.IsClosed();
			link.secondIndex = (atOpenStart ? 0u : AngleMath.PreviousIndex(overlap.ColumnCount, pathB));
		}
		else
		{
			link.secondIndex = overlap.ColumnCount;
		}
		BulgedSegment lastSegment = items.Last().LastVertex();
		if (lastSegment.GetSegmentKind() == 2)
		{
			CurveGeometry.TrimToPoint(link.Point, lastSegment);
		}
		links.Add(link);
	}

	/// <summary>
	/// Records where consecutive edges of one contour meet. A contour with fewer than two vertices
	/// gives nothing.
	/// </summary>
	public static void AddPolygonEdges(Contour path, List<Link2> links)
	{
		if (path.VertexCount() < 2)
		{
			return;
		}
		// With two vertices, links are added only for a loop whose bulges are opposite: (0,1) at
		// vertex 1 and (1,0) at vertex 0.
		if (path.VertexCount() == 2)
		{
			if (path.IsLoop() && AngleMath.AreEqual(path[0].GetBulge(), -path[1].GetBulge()))
			{
				links.Add(new Link2(0u, 1u, path[1].GetOrigin()));
				links.Add(new Link2(1u, 0u, path[0].GetOrigin()));
			}
			return;
		}
		// Triple (i-2, i-1, i) covers edges i-2 and i-1, which share vertex i-1. A loop adds the
		// two wraparound triples, so a 4-vertex loop visits (0,1,2), (1,2,3), (2,3,0) and (3,0,1).
		for (uint index = 2u; index < path.VertexCount(); index++)
		{
			AddTripleEdges(path, links, index - 2, index - 1, index);
		}
		if (path.IsLoop())
		{
			AddTripleEdges(path, links, path.VertexCount() - 2, path.VertexCount() - 1, 0u);
			AddTripleEdges(path, links, path.VertexCount() - 1, 0u, 1u);
		}
	}

	/// <summary>
	/// Compares edge first, which runs from vertex first to vertex second, with edge second, which
	/// runs from second to third. If the first edge has zero length, its vertex is linked directly.
	/// </summary>
	public static void AddTripleEdges(Contour path, List<Link2> links, uint first, uint second, uint third)
	{
		BulgedSegment firstSegment = path[(int)first];
		BulgedSegment secondSegment = path[(int)second];
		BulgedSegment thirdSegment = path[(int)third];
		if (Vector2.AreEqual(firstSegment.GetOrigin(), secondSegment.GetOrigin()))
		{
			links.Add(new Link2(first, second, firstSegment.GetOrigin()));
		}
		else
		{
			IntersectionResult result = CurveGeometry.IntersectSegments(firstSegment, secondSegment, secondSegment, thirdSegment);
			switch (result.ConfigBlock)
			{
			case IntersectionStatus.SinglePoint:
			case IntersectionStatus.TouchPoint:
				// Both edges always meet at vertex second, so only hits away from that vertex are
				// recorded.
				if (!Vector2.AreEqual(result.FirstPointQueue, secondSegment.GetOrigin()))
				{
					links.Add(new Link2(first, second, result.FirstPointQueue));
				}
				break;
			case IntersectionStatus.TwoPoints:
				if (!Vector2.AreEqual(result.FirstPointQueue, secondSegment.GetOrigin()))
				{
					links.Add(new Link2(first, second, result.FirstPointQueue));
				}
				if (!Vector2.AreEqual(result.SecondPointQueue, secondSegment.GetOrigin()))
				{
					links.Add(new Link2(first, second, result.SecondPointQueue));
				}
				break;
			case IntersectionStatus.Overlap:
			case IntersectionStatus.OverlapReversed:
				// For an overlap, only its first point is linked, with no filter.
				links.Add(new Link2(first, second, result.FirstPointQueue));
				break;
			case IntersectionStatus.MultiplePoints:
				// More than two crossings between adjacent edges throws.
				throw new EyeshotException(StringResources.GetString(923196445));
			}
		}
	}

	/// <summary>
	/// With fewer than three vertices there are no non-adjacent edges to test. The visited set is
	/// shared across the boundary's visits so that each edge pair is intersected once.
	/// </summary>
	public static void AddSelfIntersections(Contour path, List<Link2> links, BoundaryPath boundary)
	{
		if (path.VertexCount() < 3)
		{
			return;
		}
		HashSet<Tuple<uint, uint>> visited = new HashSet<Tuple<uint, uint>>(new ListHelpers.UintPairComparer(8));
		boundary.VisitIntersecting(path, links, visited);
	}

	/// <summary>
	/// Queries the boundary over the given box, grown by 1E-08, for edges that may cross edge
	/// index. QueryRange receives the same links and visited set. The method always returns true.
	/// </summary>
	public static bool AddIntersectionBox(Contour path, BoundaryPath boundary, uint index, double minX, double minY, double maxX, double maxY, List<Link2> links, HashSet<Tuple<uint, uint>> visited)
	{
		List<uint> candidates = new List<uint>();
		candidates.Capacity = 8;
		uint nextIndex = AngleMath.NextIndex(index, path);
		BulgedSegment segment = path[(int)index];
		BulgedSegment next = path[(int)nextIndex];
		Bounds4 bounds = new Bounds4
		{
			MinX = minX,
			MinY = minY,
			MaxX = maxX,
			MaxY = maxY
		};
		bounds.Inflate(1E-08);
		boundary.QueryRange(bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY, candidates, path, segment, next, links, visited, index, nextIndex);
		return true;
	}

	/// <summary>
	/// Intersects edge index with the other edge, whose vertices are first and second (indices
	/// otherIndex and otherNextIndex).
	/// </summary>
	public static bool AddPairIntersections(Contour path, BulgedSegment first, BulgedSegment second, List<Link2> links, HashSet<Tuple<uint, uint>> visited, uint index, uint otherIndex, uint otherNextIndex)
	{
		uint nextIndex = AngleMath.NextIndex(index, path);
		// Edges that are the same, or that share a vertex, are skipped here; AddTripleEdges
		// handles adjacent pairs.
		if (otherIndex == index || otherIndex == nextIndex || otherNextIndex == index || otherNextIndex == nextIndex)
		{
			return true;
		}
		// The pair is looked up as (index, otherIndex) but stored as (otherIndex, index), so it is
		// caught when met from the other edge. Visiting 5 against 2 stores (2,5), and a later
		// visit of 2 against 5 finds it.
		if (visited.Contains(new Tuple<uint, uint>(index, otherIndex)))
		{
			return true;
		}
		visited.Add(new Tuple<uint, uint>(otherIndex, index));
		BulgedSegment segment = path[(int)index];
		BulgedSegment next = path[(int)nextIndex];
		IntersectionResult result = CurveGeometry.IntersectSegments(first, second, segment, next);
		switch (result.ConfigBlock)
		{
		case IntersectionStatus.SinglePoint:
		case IntersectionStatus.TouchPoint:
			// Hits on the start vertex of either edge are dropped. In every case, links are stored
			// as (otherIndex, index).
			if (IsAtEndpoint(result.FirstPointQueue, first, segment))
			{
				break;
			}
			links.Add(new Link2(otherIndex, index, result.FirstPointQueue));
			break;
		case IntersectionStatus.TwoPoints:
			if (!IsAtEndpoint(result.FirstPointQueue, first, segment))
			{
				links.Add(new Link2(otherIndex, index, result.FirstPointQueue));
			}
			if (IsAtEndpoint(result.SecondPointQueue, first, segment))
			{
				break;
			}
			links.Add(new Link2(otherIndex, index, result.SecondPointQueue));
			break;
		case IntersectionStatus.Overlap:
		case IntersectionStatus.OverlapReversed:
			if (!IsAtEndpoint(result.FirstPointQueue, first, segment))
			{
				links.Add(new Link2(otherIndex, index, result.FirstPointQueue));
			}
			if (IsAtEndpoint(result.SecondPointQueue, first, segment))
			{
				break;
			}
			links.Add(new Link2(otherIndex, index, result.SecondPointQueue));
			break;
		case IntersectionStatus.MultiplePoints:
			throw new EyeshotException(StringResources.GetString(923196445));
		}
		return true;
	}

	/// <summary>
	/// Adds the meetings of adjacent edges first, then the crossings of non-adjacent edges, all
	/// appended to links.
	/// </summary>
	public static void AddAllEdges(Contour path, List<Link2> links, BoundaryPath boundary)
	{
		AddPolygonEdges(path, links);
		AddSelfIntersections(path, links, boundary);
	}
}
