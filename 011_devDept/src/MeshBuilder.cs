using System;
using devDept.Eyeshot.v2025;

internal sealed class MeshBuilder : IBodyFactory
{
	private IPointGeometry geometry;

	private System.Random random = new System.Random(DateTime.Now.Millisecond);

	private TaggedPlanePoint[] points;

	public bool randomize = true;

	private ContourData contour;

	public IBodyModel Create(System.Collections.Generic.IList<TaggedPlanePoint> input, ConstraintSet constraints)
	{
		geometry = constraints.GetGeometryFactory()();
		contour = new ContourData(constraints);
		contour.LoadVertices(input);
		Edge3 leftEdge = default(Edge3);
		Edge3 rightEdge = default(Edge3);
		int count = input.Count;
		points = new TaggedPlanePoint[count];
		int kept = 0;
		foreach (TaggedPlanePoint item in input)
		{
			points[kept++] = item;
		}

		VertexSorter.Sort(points, 57113);
		kept = 0;
		// Points are sorted first, so equal coordinates sit next to each other; each point is
		// compared only with the last kept one and duplicates are compacted out in place.
		// Duplicates are marked and counted in the contour but stay out of the triangulated range.
		for (int i = 1; i < count; ++i)
		{
			if (points[kept].X == points[i].X && points[kept].Y == points[i].Y)
			{
				if (MessageQueue.IsEnabled())
				{
					MessageQueue.GetInstance().MoveEntry(string.Format(StringResources.GetString(923150024), points[i].Id), StringResources.GetString(923149964));
				}

				points[i].kind = EdgeKind2.Undead;
				contour.UndeadCount++;
				continue;
			}

			kept++;
			points[kept] = points[i];
		}

		// Converts the index of the last kept point into a count; with input 4 points where one
		// repeats, kept ends at 2 and becomes 3.
		kept++;
		// Shuffling only reorders the first kept points, leaving marked duplicates past the end
		// untouched.
		if (randomize)
		{
			VertexSorter.Alternate(points, kept, 57113);
		}

		Triangulate(0, kept - 1, 0, ref leftEdge, ref rightEdge);
		contour.HullSize = CloseHull(ref leftEdge);
		return contour;
	}

	private void Merge(ref Edge3 leftOuter, ref Edge3 leftInner, ref Edge3 rightInner, ref Edge3 rightOuter, int direction)
	{
		Edge3 leftEdge = default(Edge3);
		Edge3 rightEdge = default(Edge3);
		Edge3 newEdge = default(Edge3);
		Edge3 following = default(Edge3);
		Edge3 previous = default(Edge3);
		Edge3 spare = default(Edge3);
		Edge3 scratch = default(Edge3);
		Edge3 baseEdge = default(Edge3);
		TaggedPlanePoint leftPoint = leftInner.GetPreviousVertex();
		TaggedPlanePoint leftNext = leftInner.GetVertex();
		TaggedPlanePoint rightPoint = rightInner.GetNextVertex();
		TaggedPlanePoint rightNext = rightInner.GetVertex();
		TaggedPlanePoint outerLeft;
		TaggedPlanePoint outerLeftNext;
		TaggedPlanePoint outerRight;
		TaggedPlanePoint outerRightNext;
		TaggedPlanePoint candidate;
		// When points are shuffled, the sorted order that the merge relies on no longer holds, so
		// the hull endpoints are first walked to their lowest points before the base edge is
		// chosen.
		if (randomize && direction == 1)
		{
			outerLeft = leftOuter.GetNextVertex();
			outerLeftNext = leftOuter.GetVertex();
			outerRight = rightOuter.GetPreviousVertex();
			outerRightNext = rightOuter.GetVertex();
			while (outerLeftNext.Y < outerLeft.Y)
			{
				leftOuter.RotateNext();
				leftOuter.MoveToTwin();
				outerLeft = outerLeftNext;
				outerLeftNext = leftOuter.GetVertex();
			}

			leftInner.MoveToTwin(ref scratch);
			for (candidate = scratch.GetVertex(); candidate.Y > leftPoint.Y; candidate = scratch.GetVertex())
			{
				scratch.RotateNext(ref leftInner);
				leftNext = leftPoint;
				leftPoint = candidate;
				leftInner.MoveToTwin(ref scratch);
			}

			while (rightNext.Y < rightPoint.Y)
			{
				rightInner.RotateNext();
				rightInner.MoveToTwin();
				rightPoint = rightNext;
				rightNext = rightInner.GetVertex();
			}

			rightOuter.MoveToTwin(ref scratch);
			for (candidate = scratch.GetVertex(); candidate.Y > outerRight.Y; candidate = scratch.GetVertex())
			{
				scratch.RotateNext(ref rightOuter);
				outerRightNext = outerRight;
				outerRight = candidate;
				rightOuter.MoveToTwin(ref scratch);
			}
		}

		// Advances both inner hulls until neither can move without crossing the line between them,
		// giving the lower common tangent used as the first base edge.
		bool moved;
		do
		{
			moved = false;
			if (geometry.TriangleArea(leftPoint, leftNext, rightPoint) > 0.0)
			{
				leftInner.RotatePrevious();
				leftInner.MoveToTwin();
				leftPoint = leftNext;
				leftNext = leftInner.GetVertex();
				moved = true;
			}

			if (geometry.TriangleArea(rightNext, rightPoint, leftPoint) > 0.0)
			{
				rightInner.RotateNext();
				rightInner.MoveToTwin();
				rightPoint = rightNext;
				rightNext = rightInner.GetVertex();
				moved = true;
			}
		}
		while (moved);
		leftInner.MoveToTwin(ref leftEdge);
		rightInner.MoveToTwin(ref rightEdge);
		contour.MakeTriangle(ref baseEdge);
		baseEdge.LinkTwin(ref leftInner);
		baseEdge.RotateNext();
		baseEdge.LinkTwin(ref rightInner);
		baseEdge.RotateNext();
		baseEdge.SetNextVertex(rightPoint);
		baseEdge.SetPreviousVertex(leftPoint);
		outerLeft = leftOuter.GetNextVertex();
		// If a base endpoint is also the outer hull edge's endpoint, the outer handle is moved
		// onto the base so it still lies on the merged hull.
		if (leftPoint == outerLeft)
		{
			baseEdge.RotateNext(ref leftOuter);
		}

		outerRight = rightOuter.GetPreviousVertex();
		if (rightPoint == outerRight)
		{
			baseEdge.RotatePrevious(ref rightOuter);
		}

		TaggedPlanePoint baseLeft = leftPoint;
		TaggedPlanePoint baseRight = rightPoint;
		TaggedPlanePoint leftCandidate = leftEdge.GetVertex();
		TaggedPlanePoint rightCandidate = rightEdge.GetVertex();
		while (true)
		{
			// The merge stops once neither candidate lies above the base edge; the base then is
			// the upper common tangent and closes the merged hull.
			bool leftBelow = geometry.TriangleArea(leftCandidate, baseLeft, baseRight) <= 0.0;
			bool rightBelow = geometry.TriangleArea(rightCandidate, baseLeft, baseRight) <= 0.0;
			if (leftBelow && rightBelow)
			{
				contour.MakeTriangle(ref newEdge);
				newEdge.SetNextVertex(baseLeft);
				newEdge.SetPreviousVertex(baseRight);
				newEdge.LinkTwin(ref baseEdge);
				newEdge.RotateNext();
				newEdge.LinkTwin(ref rightEdge);
				newEdge.RotateNext();
				newEdge.LinkTwin(ref leftEdge);
				if (randomize && direction == 1)
				{
					outerLeft = leftOuter.GetNextVertex();
					outerLeftNext = leftOuter.GetVertex();
					outerRight = rightOuter.GetPreviousVertex();
					outerRightNext = rightOuter.GetVertex();
					leftOuter.MoveToTwin(ref scratch);
					for (candidate = scratch.GetVertex(); candidate.X < outerLeft.X; candidate = scratch.GetVertex())
					{
						scratch.RotatePrevious(ref leftOuter);
						outerLeftNext = outerLeft;
						outerLeft = candidate;
						leftOuter.MoveToTwin(ref scratch);
					}

					while (outerRightNext.X > outerRight.X)
					{
						rightOuter.RotatePrevious();
						rightOuter.MoveToTwin();
						outerRight = outerRightNext;
						outerRightNext = rightOuter.GetVertex();
					}
				}

				return;
			}

			if (!leftBelow)
			{
				leftEdge.RotatePrevious(ref newEdge);
				newEdge.MoveToTwin();
				TaggedPlanePoint probe = newEdge.GetVertex();
				if (probe != null)
				{
					// Edges that fail the in-circle test against the base and the next candidate
					// are removed one by one, so the new triangle is empty of other points.
					for (bool inside = geometry.InCircle(baseLeft, baseRight, leftCandidate, probe) > 0.0; inside; inside = (probe != null && geometry.InCircle(baseLeft, baseRight, leftCandidate, probe) > 0.0))
					{
						newEdge.RotateNext();
						newEdge.MoveToTwin(ref previous);
						newEdge.RotateNext();
						newEdge.MoveToTwin(ref following);
						newEdge.LinkTwin(ref previous);
						leftEdge.LinkTwin(ref following);
						leftEdge.RotateNext();
						leftEdge.MoveToTwin(ref spare);
						newEdge.RotatePrevious();
						newEdge.LinkTwin(ref spare);
						leftEdge.SetNextVertex(baseLeft);
						leftEdge.SetPreviousVertex(null);
						leftEdge.SetVertex(probe);
						newEdge.SetNextVertex(null);
						newEdge.SetPreviousVertex(leftCandidate);
						newEdge.SetVertex(probe);
						leftCandidate = probe;
						following.CopyTo(ref newEdge);
						probe = newEdge.GetVertex();
					}
				}
			}

			if (!rightBelow)
			{
				rightEdge.RotateNext(ref newEdge);
				newEdge.MoveToTwin();
				TaggedPlanePoint probe = newEdge.GetVertex();
				if (probe != null)
				{
					for (bool inside = geometry.InCircle(baseLeft, baseRight, rightCandidate, probe) > 0.0; inside; inside = (probe != null && geometry.InCircle(baseLeft, baseRight, rightCandidate, probe) > 0.0))
					{
						newEdge.RotatePrevious();
						newEdge.MoveToTwin(ref previous);
						newEdge.RotatePrevious();
						newEdge.MoveToTwin(ref following);
						newEdge.LinkTwin(ref previous);
						rightEdge.LinkTwin(ref following);
						rightEdge.RotatePrevious();
						rightEdge.MoveToTwin(ref spare);
						newEdge.RotateNext();
						newEdge.LinkTwin(ref spare);
						rightEdge.SetNextVertex(null);
						rightEdge.SetPreviousVertex(baseRight);
						rightEdge.SetVertex(probe);
						newEdge.SetNextVertex(rightCandidate);
						newEdge.SetPreviousVertex(null);
						newEdge.SetVertex(probe);
						rightCandidate = probe;
						following.CopyTo(ref newEdge);
						probe = newEdge.GetVertex();
					}
				}
			}

			// Picks the side whose candidate makes the next triangle: the left candidate wins
			// unless it is below the base or the right candidate lies inside its circle.
			if (leftBelow || (!rightBelow && geometry.InCircle(leftCandidate, baseLeft, baseRight, rightCandidate) > 0.0))
			{
				baseEdge.LinkTwin(ref rightEdge);
				rightEdge.RotatePrevious(ref baseEdge);
				baseEdge.SetPreviousVertex(baseLeft);
				baseRight = rightCandidate;
				baseEdge.MoveToTwin(ref rightEdge);
				rightCandidate = rightEdge.GetVertex();
			}
			else
			{
				baseEdge.LinkTwin(ref leftEdge);
				leftEdge.RotateNext(ref baseEdge);
				baseEdge.SetNextVertex(baseRight);
				baseLeft = leftCandidate;
				baseEdge.MoveToTwin(ref leftEdge);
				leftCandidate = leftEdge.GetVertex();
			}
		}
	}

	private void Triangulate(int first, int last, int direction, ref Edge3 leftEdge, ref Edge3 rightEdge)
	{
		int count = last - first + 1;
		if (count == 2)
		{
			contour.MakeTriangle(ref leftEdge);
			leftEdge.SetNextVertex(points[first]);
			leftEdge.SetPreviousVertex(points[first + 1]);
			contour.MakeTriangle(ref rightEdge);
			rightEdge.SetNextVertex(points[first + 1]);
			rightEdge.SetPreviousVertex(points[first]);
			leftEdge.LinkTwin(ref rightEdge);
			leftEdge.RotatePrevious();
			rightEdge.RotateNext();
			leftEdge.LinkTwin(ref rightEdge);
			leftEdge.RotatePrevious();
			rightEdge.RotateNext();
			leftEdge.LinkTwin(ref rightEdge);
			rightEdge.RotatePrevious(ref leftEdge);
			return;
		}

		if (count == 3)
		{
			Edge3 edgeA = default(Edge3);
			Edge3 edgeB = default(Edge3);
			Edge3 edgeC = default(Edge3);
			Edge3 edgeD = default(Edge3);
			contour.MakeTriangle(ref edgeA);
			contour.MakeTriangle(ref edgeB);
			contour.MakeTriangle(ref edgeC);
			contour.MakeTriangle(ref edgeD);
			double area = geometry.TriangleArea(points[first], points[first + 1], points[first + 2]);
			// Three collinear points get no triangle, only two edge pairs chained through the
			// middle point.
			if (area == 0.0)
			{
				edgeA.SetNextVertex(points[first]);
				edgeA.SetPreviousVertex(points[first + 1]);
				edgeB.SetNextVertex(points[first + 1]);
				edgeB.SetPreviousVertex(points[first]);
				edgeC.SetNextVertex(points[first + 2]);
				edgeC.SetPreviousVertex(points[first + 1]);
				edgeD.SetNextVertex(points[first + 1]);
				edgeD.SetPreviousVertex(points[first + 2]);
				edgeA.LinkTwin(ref edgeB);
				edgeC.LinkTwin(ref edgeD);
				edgeA.RotateNext();
				edgeB.RotatePrevious();
				edgeC.RotateNext();
				edgeD.RotatePrevious();
				edgeA.LinkTwin(ref edgeD);
				edgeB.LinkTwin(ref edgeC);
				edgeA.RotateNext();
				edgeB.RotatePrevious();
				edgeC.RotateNext();
				edgeD.RotatePrevious();
				edgeA.LinkTwin(ref edgeB);
				edgeC.LinkTwin(ref edgeD);
				edgeB.CopyTo(ref leftEdge);
				edgeC.CopyTo(ref rightEdge);
				return;
			}

			edgeA.SetNextVertex(points[first]);
			edgeB.SetPreviousVertex(points[first]);
			edgeD.SetNextVertex(points[first]);
			if (area > 0.0)
			{
				edgeA.SetPreviousVertex(points[first + 1]);
				edgeB.SetNextVertex(points[first + 1]);
				edgeC.SetPreviousVertex(points[first + 1]);
				edgeA.SetVertex(points[first + 2]);
				edgeC.SetNextVertex(points[first + 2]);
				edgeD.SetPreviousVertex(points[first + 2]);
			}
			else
			{
				edgeA.SetPreviousVertex(points[first + 2]);
				edgeB.SetNextVertex(points[first + 2]);
				edgeC.SetPreviousVertex(points[first + 2]);
				edgeA.SetVertex(points[first + 1]);
				edgeC.SetNextVertex(points[first + 1]);
				edgeD.SetPreviousVertex(points[first + 1]);
			}

			edgeA.LinkTwin(ref edgeB);
			edgeA.RotateNext();
			edgeA.LinkTwin(ref edgeC);
			edgeA.RotateNext();
			edgeA.LinkTwin(ref edgeD);
			edgeB.RotatePrevious();
			edgeC.RotateNext();
			edgeB.LinkTwin(ref edgeC);
			edgeB.RotatePrevious();
			edgeD.RotatePrevious();
			edgeB.LinkTwin(ref edgeD);
			edgeC.RotateNext();
			edgeD.RotatePrevious();
			edgeC.LinkTwin(ref edgeD);
			edgeB.CopyTo(ref leftEdge);
			// For a clockwise triple the right handle is taken from the left one rather than from
			// edgeC.
			if (area > 0.0)
			{
				edgeC.CopyTo(ref rightEdge);
			}
			else
			{
				leftEdge.RotateNext(ref rightEdge);
			}

			return;
		}

		// The range splits at half the count, so each recursive call gets at least two points
		// while count is four or more; ranges of two and three points are built directly. Each
		// level flips the direction passed to its children.
		int half = count >> 1;
		Edge3 leftInner = default(Edge3);
		Edge3 rightInner = default(Edge3);
		Triangulate(first, first + half - 1, 1 - direction, ref leftEdge, ref leftInner);
		Triangulate(first + half, last, 1 - direction, ref rightInner, ref rightEdge);
		Merge(ref leftEdge, ref leftInner, ref rightInner, ref rightEdge, direction);
	}

	private int CloseHull(ref Edge3 start)
	{
		bool markGroups = !contour.Options.GetUseNetworkCheck();
		Edge3 outer = default(Edge3);
		Edge3 current = default(Edge3);
		Edge3 next = default(Edge3);
		start.RotatePrevious(ref outer);
		outer.MoveToTwin();
		contour.SuperTriangle.links[0] = outer;
		start.CopyTo(ref current);
		int count = 0;
		// Walks once around the outer hull starting from the given edge and returns the number of
		// hull edges; hull points in group 0 are moved to group 1 only when group marking is on.
		do
		{
			count++;
			current.RotateNext(ref next);
			current.RotatePrevious();
			current.MoveToTwin();
			if (markGroups && current.Cell.level != -1)
			{
				TaggedPlanePoint point = current.GetNextVertex();
				if (point.Group == 0)
				{
					point.Group = 1;
				}
			}

			current.SetCellOfEdge(contour.SuperTriangle);
			next.MoveToTwin(ref current);
			contour.DeallocateTriangle(next.Cell);
		}
		while (!current.IsSameEdge(start));
		return count;
	}
}
