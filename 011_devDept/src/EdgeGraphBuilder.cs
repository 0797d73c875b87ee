/*
 * Turns a contour into one plane point per cell and, for each vertex, a ring or open chain of
 * those points, then lists the segments between them. Build projects every cell, makes one
 * TreeNode section per vertex and fills it by rotating around that vertex. CollectItems then reads
 * the filled sections. Chains that reach the outside are capped by extra boundary points, which
 * neighbouring sections share through a cache keyed by edge hash.
 */
using System;
using System.Collections.Generic;

internal sealed class EdgeGraphBuilder : IDrawableNode
{
	private ContourData contour;
	private PlanePoint[] points;
	private Dictionary<int, TreeNode> sections;
	private Dictionary<int, PlanePoint> boundaryPoints;
	private int extraCount;
	private BoundingBox2D bounds;
	private IPointGeometry projector = StrategyFactory.Create();

	public EdgeGraphBuilder(ContourData contour)
	{
		this.contour = contour;
		Build();
	}

	public PlanePoint[] GetPoints()
	{
		return points;
	}

	public ICollection<TreeNode> GetSections()
	{
		return sections.Values;
	}

	public IEnumerable<ICountedItem> GetItems()
	{
		return CollectItems();
	}

	private void Build()
	{
		contour.Renumber();
		contour.MapVertices();
		// Extra boundary points fill the slots after the cells, so at most HullSize distinct
		// outside edges fit.
		points = new PlanePoint[contour.Cells.Count + contour.HullSize];
		sections = new Dictionary<int, TreeNode>(contour.Vertices.Count);
		boundaryPoints = new Dictionary<int, PlanePoint>();
		extraCount = 0;
		bounds = new BoundingBox2D();
		ProjectVertices();
		foreach (TaggedPlanePoint region in contour.Vertices.Values)
		{
			sections.Add(region.Id, new TreeNode(region));
		}
		foreach (TreeNode section in sections.Values)
		{
			BuildSection(section);
		}
	}

	private void ProjectVertices()
	{
		PlanePoint point;
		double size, u, v;
		Edge3 edge = default(Edge3);
		u = 0d;
		v = 0d;
		foreach (GraphNode2 vertex in contour.Cells)
		{
			edge.Cell = vertex;
			point = projector.Project(edge.GetNextVertex(), edge.GetPreviousVertex(), edge.GetVertex(), ref u, ref v);
			point.Id = vertex.level;
			points[vertex.level] = point;
			bounds.Extend(point);
		}
		size = Math.Max(bounds.GetWidth(), bounds.GetHeight());
		// Inflate gets a tenth of the larger side for both axes, for example 4 for a 40×20 box.
		bounds.Inflate(size / 10d, size / 10d);
	}

	private void BuildSection(TreeNode section)
	{
		TaggedPlanePoint region = section.GetItem() as TaggedPlanePoint;
		PlanePoint boundaryPoint;
		List<PlanePoint> ring = new List<PlanePoint>();
		Edge3 current = default(Edge3);
		int key;
		TaggedPlanePoint first;
		int vertexCount;
		Edge3 previous = default(Edge3);
		TaggedPlanePoint third, second;
		Edge3 next = default(Edge3);
		CursorState cursor = default(CursorState);
		Edge3 start = default(Edge3);

		region.tag.CopyTo(ref start);
		start.CopyTo(ref current);
		start.RotatePreviousTwin(ref next);
		// If the first step meets an outside cell (Id -1) but the opposite turn does not, start
		// shifts one step back so the walk begins inside.
		if (next.Cell.Id == -1)
		{
			start.TwinThenNext(ref previous);
			if (previous.Cell.Id != -1)
			{
				start.CopyTo(ref next);
				start.TwinThenNext();
				start.CopyTo(ref current);
			}
		}

		while (next.Cell.Id != -1)
		{
			ring.Add(points[current.Cell.level]);
			section.RegisterChild(current.Cell.level, sections[current.GetVertex().Id]);
			if (next.IsSameEdge(start))
			{
				section.AddChildren(ring);
				return;
			}
			next.CopyTo(ref current);
			next.RotatePreviousTwin();
		}

		section.SetExpanded(false);
		vertexCount = contour.Cells.Count;
		current.RotatePrevious(ref next);
		next.GetAttribute(ref cursor);
		key = cursor.Edge.hashValue;
		// The cell where the walk stopped is not yet in the ring, because the loop adds a cell
		// only before stepping past it.
		ring.Add(points[current.Cell.level]);
		section.RegisterChild(current.Cell.level, sections[current.GetVertex().Id]);
		// Keying by the outside edge's hash lets the neighbouring section that shares this edge
		// reuse the same boundary point and index.
		if (!boundaryPoints.TryGetValue(key, out boundaryPoint))
		{
			first = current.GetNextVertex();
			third = current.GetVertex();
			// The direction passed is the edge vector from third to first turned by a quarter
			// turn: (first.Y - third.Y, third.X - first.X).
			boundaryPoint = NodeFactory.CreateBoundaryPoint(bounds, points[current.Cell.level], first.Y - third.Y, third.X - first.X);
			boundaryPoint.Id = vertexCount + extraCount;
			points[vertexCount + extraCount] = boundaryPoint;
			extraCount++;
			boundaryPoints.Add(key, boundaryPoint);
		}
		ring.Add(boundaryPoint);
		// The two reversals turn [f1..fk, cap1], and then [cap1, fk..f1, b1..bm, cap2], into cap2,
		// bm..b1, f1..fk, cap1, which is one chain running from cap to cap.
		ring.Reverse();

		start.CopyTo(ref current);
		current.TwinThenNext(ref previous);
		while (previous.Cell.Id != -1)
		{
			ring.Add(points[previous.Cell.level]);
			section.RegisterChild(previous.Cell.level, sections[previous.GetVertex().Id]);
			previous.CopyTo(ref current);
			previous.TwinThenNext();
		}

		current.GetAttribute(ref cursor);
		key = cursor.Edge.hashValue;
		if (!boundaryPoints.TryGetValue(key, out boundaryPoint))
		{
			first = current.GetNextVertex();
			second = current.GetPreviousVertex();
			boundaryPoint = NodeFactory.CreateBoundaryPoint(bounds, points[current.Cell.level], second.Y - first.Y, first.X - second.X);
			boundaryPoint.Id = vertexCount + extraCount;
			boundaryPoints.Add(key, boundaryPoint);
			points[vertexCount + extraCount] = boundaryPoint;
			extraCount++;
		}
		ring.Add(boundaryPoint);
		// Only this cap, which ends up first in the chain, is registered, because CollectItems
		// looks up every point of an open chain except the last.
		section.RegisterChild(boundaryPoint.Id, sections[current.GetPreviousVertex().Id]);
		ring.Reverse();
		section.AddChildren(ring);
	}

	private IEnumerable<ICountedItem> CollectItems()
	{
		IEnumerator<PlanePoint> enumerator;
		PlanePoint previous;
		List<ICountedItem> items = new List<ICountedItem>(GetSections().Count * 2);
		foreach (TreeNode section in GetSections())
		{
			enumerator = section.GetChildren().GetEnumerator();
			enumerator.MoveNext();
			PlanePoint first = previous = enumerator.Current;
			while (enumerator.MoveNext())
			{
				// A segment shared by two sections is emitted only by the section with the smaller
				// key, so each segment appears once. Closed rings also add the closing segment
				// from last to first.
				if (section.GetKey() < section.FindChild(previous).GetKey())
				{
					items.Add(new IndexTriple2(previous.Id, enumerator.Current.Id));
				}
				previous = enumerator.Current;
			}
			if (section.GetExpanded() && section.GetKey() < section.FindChild(previous).GetKey())
			{
				items.Add(new IndexTriple2(previous.Id, first.Id));
			}
		}
		return items;
	}
}
