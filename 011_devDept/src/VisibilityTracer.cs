/// <summary>
/// Locates a target point in a triangulated mesh starting from an edge handle. ComputeVisibility
/// first picks the start edge whose next vertex is nearest the target, comparing the given edge,
/// the remembered bestPath and each cell from edgeSet. It then checks for direct vertex or edge
/// hits, switches to the twin edge when the target lies on the negative side, and hands over to
/// TraceSegment. TraceSegment walks across edges by signed triangle areas until the target is on a
/// vertex, on an edge or inside a triangle, or until a constrained edge or a level -1 cell yields
/// Outside. Reset clears bestPath and edgeSet.
/// </summary>
internal sealed class VisibilityTracer
{
	private NeighborNodes edgeSet;

	private ContourData contour;

	private IPointGeometry geometry;

	internal Edge3 bestPath;

	public VisibilityTracer(ContourData model)
		: this(model, (IPointGeometry)StrategyFactory.Create())
	{
	}

	public VisibilityTracer(ContourData model, IPointGeometry standardFunctions)
	{
		contour = model;
		geometry = standardFunctions;
		edgeSet = new NeighborNodes(model);
	}

	public void CopyTo(ref Edge3 me)
	{
		me.CopyTo(ref bestPath);
	}

	public void Reset()
	{
		edgeSet.Reset();
		bestPath.Cell = null;
	}

	public LocateResult TraceSegment(PlanePoint target, ref Edge3 avlEdge, bool ignoreFrameEdges)
	{
		Edge3 next = default(Edge3);
		CursorState cursor = default(CursorState);
		TaggedPlanePoint nextVertex = avlEdge.GetNextVertex();
		TaggedPlanePoint previousVertex = avlEdge.GetPreviousVertex();
		TaggedPlanePoint originVertex = avlEdge.GetVertex();
		while (true)
		{
			if (originVertex.X == target.X && originVertex.Y == target.Y)
			{
				avlEdge.RotatePrevious();
				return LocateResult.OnVertex;
			}
			double nextSideArea = geometry.TriangleArea(nextVertex, originVertex, target);
			double previousSideArea = geometry.TriangleArea(originVertex, previousVertex, target);
			bool rotateToPrevious;
			if (nextSideArea > 0.0)
			{
				rotateToPrevious = ((previousSideArea > 0.0) ? ((originVertex.X - target.X) * (previousVertex.X - nextVertex.X) + (originVertex.Y - target.Y) * (previousVertex.Y - nextVertex.Y) > 0.0) : true);
			}
			else if (previousSideArea > 0.0)
			{
				rotateToPrevious = false;
			}
			else
			{
				if (nextSideArea == 0.0)
				{
					avlEdge.RotatePrevious();
					return LocateResult.OnEdge;
				}
				if (previousSideArea == 0.0)
				{
					avlEdge.RotateNext();
					return LocateResult.OnEdge;
				}
				return LocateResult.InTriangle;
			}
			if (rotateToPrevious)
			{
				avlEdge.RotatePrevious(ref next);
				previousVertex = originVertex;
			}
			else
			{
				avlEdge.RotateNext(ref next);
				nextVertex = originVertex;
			}
			next.MoveToTwin(ref avlEdge);
			if (contour.HasConstraints & ignoreFrameEdges)
			{
				next.GetAttribute(ref cursor);
				if (cursor.Edge.hashValue != -1)
				{
					next.CopyTo(ref avlEdge);
					return LocateResult.Outside;
				}
			}
			if (avlEdge.Cell.level == -1)
			{
				next.CopyTo(ref avlEdge);
				return LocateResult.Outside;
			}
			originVertex = avlEdge.GetVertex();
		}
	}

	public LocateResult ComputeVisibility(PlanePoint target, ref Edge3 avlEdge)
	{
		Edge3 candidate = default(Edge3);
		TaggedPlanePoint nextVertex = avlEdge.GetNextVertex();
		double bestDistance = (target.X - nextVertex.X) * (target.X - nextVertex.X) + (target.Y - nextVertex.Y) * (target.Y - nextVertex.Y);
		double num;
		if (bestPath.Cell != null && !Edge3.IsBoundaryCell(bestPath.Cell))
		{
			nextVertex = bestPath.GetNextVertex();
			if (nextVertex.X == target.X && nextVertex.Y == target.Y)
			{
				bestPath.CopyTo(ref avlEdge);
				return LocateResult.OnVertex;
			}
			num = (target.X - nextVertex.X) * (target.X - nextVertex.X) + (target.Y - nextVertex.Y) * (target.Y - nextVertex.Y);
			if (num < bestDistance)
			{
				bestPath.CopyTo(ref avlEdge);
				bestDistance = num;
			}
		}
		edgeSet.UpdateLevel();
		foreach (GraphNode2 item in edgeSet)
		{
			candidate.Cell = item;
			if (!Edge3.IsBoundaryCell(candidate.Cell))
			{
				nextVertex = candidate.GetNextVertex();
				num = (target.X - nextVertex.X) * (target.X - nextVertex.X) + (target.Y - nextVertex.Y) * (target.Y - nextVertex.Y);
				if (num < bestDistance)
				{
					candidate.CopyTo(ref avlEdge);
					bestDistance = num;
				}
			}
		}
		nextVertex = avlEdge.GetNextVertex();
		TaggedPlanePoint previousVertex = avlEdge.GetPreviousVertex();
		if (nextVertex.X == target.X && nextVertex.Y == target.Y)
		{
			return LocateResult.OnVertex;
		}
		if (previousVertex.X == target.X && previousVertex.Y == target.Y)
		{
			avlEdge.RotateNext();
			return LocateResult.OnVertex;
		}
		num = geometry.TriangleArea(nextVertex, previousVertex, target);
		if (num < 0.0)
		{
			avlEdge.MoveToTwin();
		}
		else if (num == 0.0 && (nextVertex.X < target.X) == (target.X < previousVertex.X) && (nextVertex.Y < target.Y) == (target.Y < previousVertex.Y))
		{
			return LocateResult.OnEdge;
		}
		return TraceSegment(target, ref avlEdge, ignoreFrameEdges: false);
	}
}
