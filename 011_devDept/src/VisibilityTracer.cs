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
		TaggedPlanePoint vertex = avlEdge.GetNextVertex();
		TaggedPlanePoint vertex2 = avlEdge.GetPreviousVertex();
		TaggedPlanePoint vertex3 = avlEdge.GetVertex();
		while (true)
		{
			if (vertex3.X == target.X && vertex3.Y == target.Y)
			{
				avlEdge.RotatePrevious();
				return LocateResult.OnVertex;
			}
			double num = geometry.TriangleArea(vertex, vertex3, target);
			double num2 = geometry.TriangleArea(vertex3, vertex2, target);
			bool flag;
			if (num > 0.0)
			{
				flag = ((num2 > 0.0) ? ((vertex3.X - target.X) * (vertex2.X - vertex.X) + (vertex3.Y - target.Y) * (vertex2.Y - vertex.Y) > 0.0) : true);
			}
			else if (num2 > 0.0)
			{
				flag = false;
			}
			else
			{
				if (num == 0.0)
				{
					avlEdge.RotatePrevious();
					return LocateResult.OnEdge;
				}
				if (num2 == 0.0)
				{
					avlEdge.RotateNext();
					return LocateResult.OnEdge;
				}
				return LocateResult.InTriangle;
			}
			if (flag)
			{
				avlEdge.RotatePrevious(ref next);
				vertex2 = vertex3;
			}
			else
			{
				avlEdge.RotateNext(ref next);
				vertex = vertex3;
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
			vertex3 = avlEdge.GetVertex();
		}
	}

	public LocateResult ComputeVisibility(PlanePoint target, ref Edge3 avlEdge)
	{
		Edge3 candidate = default(Edge3);
		TaggedPlanePoint vertex = avlEdge.GetNextVertex();
		double bestDistance = (target.X - vertex.X) * (target.X - vertex.X) + (target.Y - vertex.Y) * (target.Y - vertex.Y);
		double num;
		if (bestPath.Cell != null && !Edge3.IsBoundaryCell(bestPath.Cell))
		{
			vertex = bestPath.GetNextVertex();
			if (vertex.X == target.X && vertex.Y == target.Y)
			{
				bestPath.CopyTo(ref avlEdge);
				return LocateResult.OnVertex;
			}
			num = (target.X - vertex.X) * (target.X - vertex.X) + (target.Y - vertex.Y) * (target.Y - vertex.Y);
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
				vertex = candidate.GetNextVertex();
				num = (target.X - vertex.X) * (target.X - vertex.X) + (target.Y - vertex.Y) * (target.Y - vertex.Y);
				if (num < bestDistance)
				{
					candidate.CopyTo(ref avlEdge);
					bestDistance = num;
				}
			}
		}
		vertex = avlEdge.GetNextVertex();
		TaggedPlanePoint vertex2 = avlEdge.GetPreviousVertex();
		if (vertex.X == target.X && vertex.Y == target.Y)
		{
			return LocateResult.OnVertex;
		}
		if (vertex2.X == target.X && vertex2.Y == target.Y)
		{
			avlEdge.RotateNext();
			return LocateResult.OnVertex;
		}
		num = geometry.TriangleArea(vertex, vertex2, target);
		if (num < 0.0)
		{
			avlEdge.MoveToTwin();
		}
		else if (num == 0.0 && (vertex.X < target.X) == (target.X < vertex2.X) && (vertex.Y < target.Y) == (target.Y < vertex2.Y))
		{
			return LocateResult.OnEdge;
		}
		return TraceSegment(target, ref avlEdge, ignoreFrameEdges: false);
	}
}
