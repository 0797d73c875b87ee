/*
 * Builds and refines a triangle mesh of a surface in its 2D parameter space, with distances and
 * midpoints measured on the surface by an evaluator. The constructor checks the inputs, lifts the
 * contours to Point3D and hands the outer and inner loops to the base ProcessContours. Boundary
 * edges are split by recursive bisection in AddPointsAlongEdge. DoSmoothing first drops vertices
 * that no triangle uses. Each pass then flips edges, removes interior vertices with three or four
 * triangles, relaxes the remaining interior vertices and collapses edges where that improves
 * neighbour spacing. Removing a vertex moves the last vertex into the freed slot, so points,
 * triangle indices, per-vertex triangle lists and the metric are renumbered together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Triangulation;
using devDept.Eyeshot.Triangulation.Delaunay;
using System.ComponentModel;

internal sealed class SurfaceMesher : Mesher
{
	/// <summary>
	/// Gives surface arc lengths and midpoints between parameter-space points, within the given
	/// boundary and angle tolerances, and builds the per-vertex metric used while smoothing.
	/// </summary>
	readonly ISurfaceEvaluator projector;
	/// <summary>
	/// Set to elementSize / 100 at the start of DoSmoothing; maximizeAngleAndSwap uses it as the
	/// least parameter-space area either triangle of a flip may have.
	/// </summary>
	double autosavedMaxAngle;

	public SurfaceMesher(Surface surface, Polygon2D[] contours, double boundaryTolerance, double angleToleranceDeg, double elementSize, mesherSmoothingType smoothing, int smoothingPasses)
		: base(elementSize, smoothing, smoothingPasses)
	{
		// Bisection stops only once a span is no longer than elementSize, and Laplacian smoothing
		// divides by it, so it must be positive.
		if (elementSize <= 0)
			throw new devDept.Eyeshot.EyeshotException(StringResolver.GetString(-436327435));

		if (contours.Length == 0)
			throw new devDept.Eyeshot.EyeshotException(StringResolver.GetString(-436327540));

		projector = new SurfaceEvaluator(surface, boundaryTolerance, angleToleranceDeg);

		Point3D[] outerLoop = to3D(contours[0]);
		// Index 0 is the outer loop. The inner loops come from the reversed array, so contours A,
		// B, C give inner loops C, B.
		Point3D[][] innersLoop = contours.Reverse().Take(contours.Length - 1).Select(to3D).ToArray();

		ProcessContours(null, outerLoop, innersLoop, null, true);
	}

	static Point3D to3D(Point2D v)
	{
		return new Point3D(v.X, v.Y);
	}

	static Point3D[] to3D(Polygon2D p)
	{
		return p.Points.Select(to3D).ToArray();
	}

	/// <summary>
	/// Appends the bisection points of one edge and gives each an empty adjacency list, so
	/// adjacency stays index-aligned with points. Each new position is recorded as required on both
	/// endpoints, and indexPosition grows by the count added.
	/// </summary>
	protected override void AddPointsAlongEdge(IndexLine line, ref int indexPosition)
	{
		foreach (MeshNode v in computeInternalPointsAlongEdge(line))
		{
			points.Add(v);
			adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());

			if (points[line.V1].requiredPoints == null) points[line.V1].requiredPoints = new LinkedList<Point3D>();
			points[line.V1].requiredPoints.AddLast((Point3D)v.position);

			if (points[line.V2].requiredPoints == null) points[line.V2].requiredPoints = new LinkedList<Point3D>();
			points[line.V2].requiredPoints.AddLast((Point3D)v.position);

			indexPosition++;
		}
	}

	MeshNode[] computeInternalPointsAlongEdge(IndexLine line)
	{
		return recurseComputeInternalPointsAlongEdge(points[line.V1], points[line.V2]).ToArray();
	}

	/// <summary>
	/// Splits at the surface midpoint and recurses on both halves until a span is no longer than
	/// elementSize. Points come out midpoint first, then the left half, then the right, so they are
	/// not sorted along the edge. For a length of 3.5 × elementSize with even halving, the halves
	/// are 1.75 and the quarters 0.875, giving three points.
	/// </summary>
	List<MeshNode> recurseComputeInternalPointsAlongEdge(MeshNode v1, MeshNode v2)
	{
		List<MeshNode> result = new List<MeshNode>();

		double lineLength = projector.arcLength(v1.position, v2.position);
		Point2D middle = projector.middle(v1.position, v2.position);

		if (lineLength <= elementSize) return result; // no internal points

		MeshNode middleV = new MeshNode(to3D(middle), brMin, brRange, gridSize);
		result.Add(middleV);

		// Point must be recursively added considering every couple of points
		result.AddRange(recurseComputeInternalPointsAlongEdge(v1, middleV));
		result.AddRange(recurseComputeInternalPointsAlongEdge(middleV, v2));
		return result;
	}

	/// <summary>
	/// Returns false only when the background worker asks to cancel; with fewer than one pass the
	/// mesh is left as it is.
	/// </summary>
	protected override bool DoSmoothing(BackgroundWorker bw, DoWorkEventArgs e)
	{
		if (smoothingPasses < 1)
			return true;

		autosavedMaxAngle = elementSize / 100;

		// Built once here and kept in step through updatePointParametricCoordinates whenever a
		// vertex moves or is renumbered.
		IVertexMetric metric = projector.buildCornerTable(points);
		LinkedList<DelaunayTriangle>[] trianglesOfVertex = getTrianglesOfVertex();

		for (int i = 0; i < trianglesOfVertex.Length; i++)
		{
			// cancelVertex moves the last vertex into slot i, so i is decremented to test that
			// vertex as well.
			if (trianglesOfVertex[i] != null && trianglesOfVertex[i].Count == 0)
			{
				cancelVertex(i, trianglesOfVertex, metric);
				i--;
			}
		}

		int parallelHelperOutput_Old = 0;

		for (int pass = 0; pass < smoothingPasses; pass++)
		{
			// Flips rewrite triangles in place, so the per-vertex lists are rebuilt right after.
			if (pass > 0) swapEdges(getBoundaryEdges(), metric);

			trianglesOfVertex = getTrianglesOfVertex();

			// Starting at boundaryVertexCount means lower-indexed vertices are neither removed nor
			// moved by this loop.
			int parallelHelperOutput = boundaryVertexCount;

			while (parallelHelperOutput < points.Count)
			{
				if (trianglesOfVertex[parallelHelperOutput] == null)
				{

				}
				else if (trianglesOfVertex[parallelHelperOutput].Count == 3 && avoidTriangle(parallelHelperOutput, trianglesOfVertex, metric))
				{
					// The vertex was removed and the former last vertex now sits at this index;
					// decrementing before the increment at the loop end visits it.
					parallelHelperOutput--;
				}
				else if (trianglesOfVertex[parallelHelperOutput].Count == 4 && avoidQuadrangle(parallelHelperOutput, trianglesOfVertex, metric))
				{
					parallelHelperOutput--;
				}
				else
				{

					double xFin = 0;

					double yFin = 0;

					double wTot = 0;

					MeshNode v1 = points[parallelHelperOutput];
					// This call also reorders the vertex's triangle list in place into ring order.
					int[] orderedRing = orderTrianglesClockwise(trianglesOfVertex[parallelHelperOutput], parallelHelperOutput);

					Point2D tempNew = new Point2D();

					for (int i = 0; i < orderedRing.Length; i++)
					{
						int j = orderedRing[i];
						MeshNode v2 = points[j];

						mesherSmoothingType tempSmoothing = smoothingMode;

						switch (tempSmoothing)
						{
							case mesherSmoothingType.Laplacian:
								{
									// length is the neighbour distance in units of elementSize,
									// and next lies on the parameter segment from v2 toward v1 at
									// fraction 1 / length. With an arc of 2 × elementSize, next is
									// halfway between them.
									double length = metric.arcLength(j, parallelHelperOutput) / elementSize;
									Point2D next = v2.position + (v1.position - v2.position) / length;
									xFin += next.X;
									yFin += next.Y;
									wTot += 1;
								}
								break;

							case mesherSmoothingType.AreaCentroidWeighted:
								{
									{
										// k is the ring vertex before j, wrapping to the last when
										// i is 0, so each fan triangle (k, j, v1) is counted once,
										// its centroid weighted by its Heron area in the metric.
										int k = orderedRing[i == 0 ? orderedRing.Length - 1 : i - 1];
										MeshNode v3 = points[k];
										tempNew.X = (v1.position.X + v2.position.X + v3.position.X) / 3.0;
										tempNew.Y = (v1.position.Y + v2.position.Y + v3.position.Y) / 3.0;

										var triangle = new IndexTriangle(k, j, parallelHelperOutput);
										double area = ComputeTriangleArea(triangle, metric);

										xFin += area * tempNew.X;
										yFin += area * tempNew.Y;
										wTot += area;
									}
								}
								break;
						}
					}

					Point3D final = new Point3D(xFin / wTot, yFin / wTot);

					// Laplacian or Area Centroid Weighted
					{
						// The old position gets zero weight, so the candidate is exactly the
						// weighted average.
						Point2D parallelHelperResult1 = 0.0 * v1.position + (Point2D)(1.0 * final);

						// The move is kept only if every incident triangle keeps a nonzero
						// orientation of the same sign with v1 at the candidate; otherwise v1
						// stays put.
						if (trianglesOfVertex[parallelHelperOutput].All(t => isInsideTriangle(t, parallelHelperOutput, parallelHelperResult1)))
						{

							v1.position.X = parallelHelperResult1.X;
							v1.position.Y = parallelHelperResult1.Y;

							metric.updatePointParametricCoordinates(parallelHelperOutput, v1.position);
						}
					}

					int totalCountExceptEdgePoints = points.Count - boundaryVertexCount;
					// Percentage of interior vertices passed: with boundaryVertexCount 100, 300
					// points and index 150 it is 100 × 50 / 200 = 25. It is reported only when it
					// rises.
					int parallelHelperOutput_New = (int)(100f * (parallelHelperOutput - boundaryVertexCount) / totalCountExceptEdgePoints);

					if (bw != null && parallelHelperOutput_New > parallelHelperOutput_Old)
					{
						parallelHelperOutput_Old = parallelHelperOutput_New;
						bw.ReportProgress(parallelHelperOutput_New, smoothing);
					}

					if (bw != null && bw.CancellationPending)
					{
						e.Cancel = true;
						return false;
					}
				}

				parallelHelperOutput++;
			}

			// Edges are recomputed after the removals above, so Mum and Dad index the current
			// triangle order.
			swapEdges(getBoundaryEdges(), trianglesOfVertex, metric);
		}

		UpdateProgressTo100(smoothing, bw);

		return true;
	}

	/// <summary>
	/// Returns SharedEdge records grouped by vertex index; Mum and Dad index the triangles in their
	/// current list order, and callers skip edges whose Dad is -1.
	/// </summary>
	LinkedList<SharedEdge>[] getBoundaryEdges()
	{
		LinkedList<SharedEdge>[] boundaryEdges;
		Utility.GetEdgesWithoutDuplicates(triangles.Cast<IndexTriangle>().ToArray(), points.Count, out boundaryEdges);
		return boundaryEdges;
	}

	/// <summary>
	/// Returns the quadrilateral of two triangles sharing line in cyclic order, with the shared
	/// edge in slots 1 and 3 and the other diagonal in slots 0 and 2. For mum (a, b, c) sharing a–b
	/// with dad, whose far corner is d, the result is (d, b, c, a), whose other diagonal is d–c.
	/// </summary>
	static int[] orderTwoAdjTriangles(IndexLine line, IndexTriangle mum, IndexTriangle dad)
	{
		// Save edge vertices of the first triangle
		int[] fourVertices = new[] { mum.V1, mum.V2, mum.V3, cornerOfTriOppositeToLine(dad, line.V1, line.V2) };

		// Rotate to make sure the first 2 vertices are not the edge we want to change
		if ((fourVertices[0] == line.V1 && fourVertices[1] == line.V2) || (fourVertices[0] == line.V2 && fourVertices[1] == line.V1))
		{
			// The old edge is at 0-1. We change the edge to 2-3
			Utility.Swap(ref fourVertices[0], ref fourVertices[3]);
		}
		else if ((fourVertices[1] == line.V1 && fourVertices[2] == line.V2) || (fourVertices[1] == line.V2 && fourVertices[2] == line.V1))
		{
			// The old edge is at 1-2. We change the edge to 3-0
			Utility.Swap(ref fourVertices[2], ref fourVertices[3]);
		}
		else
		{
			// The old edge is at 2-0. We change the edge to 3-1
			Utility.RotateRight(fourVertices);
		}

		return fourVertices;
	}

	bool isQuadrangleConvex(int[] fourVertices)
	{
		Point2D[] quadPositions = new Point2D[5];
		for (int i = 0; i < 4; i++)
		{
			quadPositions[i] = points[fourVertices[i]].position;
		}
		// A copy of the first point closes the ring for IsPolygonConvex.
		quadPositions[4] = (Point2D)quadPositions[0].Clone();
		return Utility.IsPolygonConvex(quadPositions);
	}

	/// <summary>
	/// Returns true if the triangle collapses into a line
	/// </summary>
	bool isCollapsingTriangle(IndexTriangle tri, IVertexMetric metric)
	{
		double area = ComputeTriangleArea(tri, metric);

		// Approximated collapse condition
		double collapsingArea = elementSize * elementSize / 100 /100 * Math.Sqrt(3) / 4;
		// The threshold is the area of an equilateral triangle with side elementSize / 100: for
		// elementSize 10 it is 0.01 × √3 / 4 ≈ 0.0043.
		return area < collapsingArea;
	}

	static double ComputeTriangleArea(IndexTriangle tri, IVertexMetric metric)
	{
		//Heron’s formula
		double side1 = metric.arcLength(tri.V1, tri.V2);
		double side2 = metric.arcLength(tri.V2, tri.V3);
		double side3 = metric.arcLength(tri.V3, tri.V1);
		double p = (side1 + side2 + side3) / 2;
		// Sides are surface arc lengths; if they break the triangle inequality the product is
		// negative and Math.Sqrt returns NaN.
		double area = Math.Sqrt(p * (p - side1) * (p - side2) * (p - side3));
		return area;
	}

	static double computeAngularDistance(Point2D u, Point2D v, Point2D w)
	{
		// Absolute value of Triangle.Area2D over the three parameter-space points, so orientation
		// is ignored.
		return Math.Abs(Triangle.Area2D(u.X, u.Y, v.X, v.Y, w.X, w.Y));
	}

	/// <summary>
	/// Replaces the diagonal k–edgeC.V2 of the quadrilateral formed by the edge's two triangles
	/// with the other diagonal, returning false and changing nothing when a test fails. The
	/// triangles are rewritten in place inside t, so edgeC keeps its Mum and Dad indices and only
	/// neighbouring edges are re-pointed.
	/// </summary>
	bool maximizeAngleAndSwap(SharedEdge edgeC, int k, LinkedList<SharedEdge>[] boundaryEdges, IndexTriangle[] t, IVertexMetric metric)
	{
		IndexTriangle mum = t[edgeC.Mum];
		IndexTriangle dad = t[edgeC.Dad];

		int[] fourVertices = orderTwoAdjTriangles(new IndexLine(k, edgeC.V2), mum, dad);

		// Check that the areas are not too small
		double oldTriangleArea = computeAngularDistance(points[fourVertices[0]].position, points[fourVertices[1]].position, points[fourVertices[2]].position);
		double oldSimilarTriangleArea = computeAngularDistance(points[fourVertices[0]].position, points[fourVertices[2]].position, points[fourVertices[3]].position);

		// Both areas belong to the triangles either side of the new diagonal 0–2. Each must reach
		// autosavedMaxAngle, and the larger may be at most 10 times the smaller.
		if ((oldTriangleArea < autosavedMaxAngle) || (oldSimilarTriangleArea < autosavedMaxAngle)) return false;

		// Check whether the two triangles are too "unlike" - skip if so
		if ((oldTriangleArea > oldSimilarTriangleArea ? oldTriangleArea / oldSimilarTriangleArea : oldSimilarTriangleArea / oldTriangleArea) > 10) return false;

		if (!isQuadrangleConvex(fourVertices)) return false;

		double oldDist = metric.arcLength(k, edgeC.V2);
		double newDist = metric.arcLength(fourVertices[0], fourVertices[2]);

		// The new diagonal must deviate from elementSize by no more than 95% of the old deviation:
		// with elementSize 1 and an old diagonal of 1.5, at most 0.475.
		if (Math.Abs(oldDist - elementSize) * 0.95 < Math.Abs(newDist - elementSize)) return false;

		// Check whether the two triangles collapse into a line - skip if so
		if (isCollapsingTriangle(mum, metric) || isCollapsingTriangle(dad, metric)) return false;

		// Swap edges
		DelaunayTriangle newMum = new DelaunayTriangle(fourVertices[0], fourVertices[1], fourVertices[2]);
		DelaunayTriangle newDad = new DelaunayTriangle(fourVertices[0], fourVertices[2], fourVertices[3]);

		// mum and dad are the objects held in t, so these assignments change the stored triangles.
		mum.V1 = newMum.V1;
		mum.V2 = newMum.V2;
		mum.V3 = newMum.V3;
		dad.V1 = newDad.V1;
		dad.V2 = newDad.V2;
		dad.V3 = newDad.V3;

		// The record moves to the list of its new first endpoint, keeping boundaryEdges grouped by
		// vertex.
		boundaryEdges[k].Remove(edgeC);

		boundaryEdges[fourVertices[0]].AddLast(edgeC);
		edgeC.V2 = fourVertices[2];

		// Update all edges that are connected to the end points for V1/V3 so that they are adjacent to the right triangle now
		foreach (int ind in fourVertices)
		{
			foreach (SharedEdge d in boundaryEdges[ind])
			{
				if (ReferenceEquals(d, edgeC))
				{
					continue;
				}
				// ContainsVertex is true when the triangle lacks either endpoint, so an edge whose
				// Mum or Dad no longer holds it is switched to the other rewritten triangle.
				if (-1 != d.Mum && ContainsVertex(ind, d.V2, t[d.Mum]))
				{
					d.Mum = (d.Mum == edgeC.Mum) ? edgeC.Dad : edgeC.Mum;
				}
				if (-1 != d.Dad && ContainsVertex(ind, d.V2, t[d.Dad]))
				{
					d.Dad = (d.Dad == edgeC.Mum) ? edgeC.Dad : edgeC.Mum;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// True when t is missing vertex or otherVertex, that is, when t does not contain the edge
	/// between them.
	/// </summary>
	static bool ContainsVertex(int vertex, int otherVertex, IndexTriangle t)
	{
		return ((vertex != t.V1) && (vertex != t.V2) && (vertex != t.V3))
			   || ((otherVertex != t.V1) && (otherVertex != t.V2) && (otherVertex != t.V3));
	}

	LinkedList<SharedEdge>[] swapEdges(LinkedList<SharedEdge>[] boundaryEdges, IVertexMetric metric)
	{
		int i;
		// Flips go to copies of the lists, so the loop can enumerate the originals while records
		// move between lists; both hold the same SharedEdge objects.
		LinkedList<SharedEdge>[] toRevert = boundaryEdges.Select(b => new LinkedList<SharedEdge>(b)).ToArray();

		var triangleArray = triangles.ToArray();

		for (i = 0; i < boundaryEdges.Length; i++)
		{
			foreach (var edgeC in boundaryEdges[i])
			{
				var correspEdge = toRevert[i].FirstOrDefault(e => e.V2 == edgeC.V2);
				if (-1 != correspEdge.Dad)
				{
					maximizeAngleAndSwap(correspEdge, i, toRevert, triangleArray, metric);
				}
			}
		}

		// Triangles changed in place, so rebuilding from the array keeps the order that Mum and
		// Dad refer to.
		triangles = new LinkedList<DelaunayTriangle>(triangleArray);
		return toRevert;
	}

	/// <summary>
	/// Each triangle is appended to the lists of its three vertices; a vertex with no triangles
	/// gets an empty list, which DoSmoothing uses to drop it.
	/// </summary>
	LinkedList<DelaunayTriangle>[] getTrianglesOfVertex()
	{
		LinkedList<DelaunayTriangle>[] ret = new LinkedList<DelaunayTriangle>[points.Count];

		for (int i = 0; i < ret.Length; i++)
		{
			ret[i] = new LinkedList<DelaunayTriangle>();
		}

		foreach (DelaunayTriangle tri in triangles)
		{
			ret[tri.V1].AddLast(tri);
			ret[tri.V2].AddLast(tri);
			ret[tri.V3].AddLast(tri);
		}

		return ret;
	}

	static bool contains(DelaunayTriangle tri, int v)
	{
		return tri.V1 == v || tri.V2 == v || tri.V3 == v;
	}

	/// <summary>
	/// Expects tri to hold both endpoints and returns its third vertex.
	/// </summary>
	static int cornerOfTriOppositeToLine(IndexTriangle tri, int edgeV0, int edgeV1)
	{
		if (tri.V1 == edgeV0 || tri.V1 == edgeV1)
		{
			if (tri.V2 == edgeV0 || tri.V2 == edgeV1)
				return tri.V3;
			return tri.V2;
		}

		return tri.V1;
	}

	/// <summary>
	/// Walks the fan around v. Item1 is the vertex before v in t1's cyclic order; t2 is then
	/// swapped to the triangle sharing v–Item1, and each next item is the far corner across the
	/// last edge. The ref swaps leave the caller's variables in ring order.
	/// </summary>
	static (int, int, int) orderTriangles(ref DelaunayTriangle t1, ref DelaunayTriangle t2, ref DelaunayTriangle t3, int v)
	{
		(int, int, int) ret = (0, 0, 0);
		ret.Item1 = (t1.V1 == v) ? t1.V3 : t1.V2 == v ? t1.V1 : t1.V2;

		if (contains(t3, ret.Item1))
		{
			Utility.Swap(ref t2, ref t3);
		}

		ret.Item2 = cornerOfTriOppositeToLine(t2, v, ret.Item1);
		ret.Item3 = cornerOfTriOppositeToLine(t3, v, ret.Item2);
		return ret;
	}

	static (int, int, int, int) orderTriangles(ref DelaunayTriangle t1, ref DelaunayTriangle t2, ref DelaunayTriangle t3, ref DelaunayTriangle t4, int v)
	{
		(int, int, int, int) ret = (0, 0, 0, 0);
		ret.Item1 = (t1.V1 == v) ? t1.V3 : t1.V2 == v ? t1.V1 : t1.V2;

		if (contains(t3, ret.Item1))
		{
			Utility.Swap(ref t2, ref t3);
		}
		else if (contains(t4, ret.Item1))
		{
			Utility.Swap(ref t2, ref t4);
		}

		ret.Item2 = cornerOfTriOppositeToLine(t2, v, ret.Item1);

		if (contains(t4, ret.Item2))
		{
			Utility.Swap(ref t3, ref t4);
		}

		ret.Item3 = cornerOfTriOppositeToLine(t3, v, ret.Item2);
		ret.Item4 = cornerOfTriOppositeToLine(t4, v, ret.Item3);
		return ret;
	}

	/// <summary>
	/// Returns the ring of neighbours of v and reorders the node values of tris to match, at each
	/// step pulling forward a later triangle that holds the previous ring vertex. The fan must be
	/// closed: if no later triangle holds it, other becomes null and the loop throws.
	/// </summary>
	static int[] orderTrianglesClockwise(LinkedList<DelaunayTriangle> tris, int v)
	{
		int[] ret = new int[tris.Count];
		LinkedListNode<DelaunayTriangle> first = tris.First;
		ret[0] = (first.Value.V1 == v) ? first.Value.V3 : first.Value.V2 == v ? first.Value.V1 : first.Value.V2;

		for (int ret_i = 1; ret_i < tris.Count; ret_i++)
		{
			first = first.Next;
			var other = first;
			while (!contains(other.Value, ret[ret_i - 1]))
			{
				other = other.Next;
			}
			DelaunayTriangle tempDump = first.Value;
			first.Value = other.Value;
			other.Value = tempDump;
			ret[ret_i] = cornerOfTriOppositeToLine(first.Value, v, ret[ret_i - 1]);
		}

		return ret;
	}

	/// <summary>
	/// Sums each neighbour's distance deviation from elementSize: distances 0.8, 1.1 and 1.3 with
	/// elementSize 1 give 0.2 + 0.1 + 0.3 = 0.6.
	/// </summary>
	double evalExcessDistanceFromOptimal(int vertexToRemove, LinkedList<DelaunayTriangle> triangles, IVertexMetric metric)
	{
		double ret = 0;

		foreach (int i in orderTrianglesClockwise(triangles, vertexToRemove))
		{
			ret += Math.Abs(metric.arcLength(vertexToRemove, i) - elementSize);
		}

		return ret;
	}

	/// <summary>
	/// Merges v2 into v1 at final, and triangles in rem that used v2 now use v1. The two triangles
	/// at list positions edgeV0 and edgeV1 are nulled rather than removed, so later positions still
	/// match triangleArray and the Mum and Dad indices until swapEdges cleans up.
	/// </summary>
	void fromFourToTwoTriangles(int edgeV0, int edgeV1, int v1, int v2, Point2D final, LinkedList<DelaunayTriangle> rem, IVertexMetric metric)
	{
		points[v1].position = new Point3D(final.X, final.Y);

		metric.updatePointParametricCoordinates(v1, final);
		points[v2] = null;

		foreach (DelaunayTriangle d in rem)
		{
			if (d.V1 == v2)
			{
				d.V1 = v1;
			}
			else
				if (d.V2 == v2)
			{
				d.V2 = v1;
			}
			else if (d.V3 == v2)
			{
				d.V3 = v1;
			}
		}

		var curr = triangles.First;
		for (int i = 0, j = 0; curr != null && j < 2; i++)
		{
			if (i == edgeV0 || i == edgeV1)
			{
				curr.Value = null;
				j++;
			}

			curr = curr.Next;
		}
	}

	/// <summary>
	/// Moving either endpoint to final must flip no triangle around it; triangles holding both
	/// endpoints are skipped since the merge discards them.
	/// </summary>
	bool isInsideWall(LinkedList<DelaunayTriangle>[] triangles, int[] vertexToRemove, Point2D final)
	{
		foreach (int i in vertexToRemove)
		{
			foreach (DelaunayTriangle t in triangles[i])
			{
				if (!contains(t, vertexToRemove[0]) || !contains(t, vertexToRemove[1]))
				{
					if (!isInsideTriangle(t, i, final))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Collapses interior edges into their surface midpoint when neighbour distances end up closer
	/// to elementSize overall. Vertices touched by a collapse get their copy list nulled, so later
	/// edges at them are skipped. Null triangles and points are removed after the loop.
	/// </summary>
	void swapEdges(LinkedList<SharedEdge>[] boundaryEdges, LinkedList<DelaunayTriangle>[] trianglesOfVertex, IVertexMetric metric)
	{
		var toRevert = boundaryEdges.Select(b => new LinkedList<SharedEdge>(b)).ToArray();
		DelaunayTriangle[] triangleArray = triangles.ToArray();

		for (int i = boundaryVertexCount; i < boundaryEdges.Length; i++)
		{
			foreach (SharedEdge edgeC in boundaryEdges[i])
			{
				if (null != toRevert[i] && null != toRevert[edgeC.V2])
				{
					SharedEdge correspEdge = toRevert[i].FirstOrDefault(e => e.V2 == edgeC.V2);

					if (-1 != correspEdge.Dad)
					{
						int newPoint = edgeC.V2;

						if (edgeC.V2 < boundaryVertexCount) continue;

						int triToRemove1 = cornerOfTriOppositeToLine(triangleArray[correspEdge.Dad], i, newPoint);
						int triToRemove2 = cornerOfTriOppositeToLine(triangleArray[correspEdge.Mum], i, newPoint);

						// A collapse takes one triangle from each far corner, so an interior
						// corner with only three is left alone.
						if (trianglesOfVertex[triToRemove1].Count == 3 && triToRemove1 >= boundaryVertexCount) continue;
						if (trianglesOfVertex[triToRemove2].Count == 3 && triToRemove2 >= boundaryVertexCount) continue;

						// The shared edge lies in both rings, so subtracting it once counts it
						// once. With elementSize 1, ring sums 0.9 and 0.8 and an edge of 0.4
						// (deviation 0.6), the original error is 1.1.
						double originalError = evalExcessDistanceFromOptimal(i, trianglesOfVertex[i], metric)
										 + evalExcessDistanceFromOptimal(newPoint, trianglesOfVertex[newPoint], metric)
										 - Math.Abs(metric.arcLength(i, newPoint) - elementSize);

						Point2D final = projector.middle(points[i].position, points[newPoint].position);

						int[] original = new[] { i, newPoint };

						if (!isInsideWall(trianglesOfVertex, original, final)) continue;

						double newError = 0;
						// Each neighbour of either endpoint, other than the endpoints, is counted
						// once, measured from final.
						List<int> evaluated = new List<int>();

						foreach (int j in original)
						{
							foreach (int k in orderTrianglesClockwise(trianglesOfVertex[j], j))
							{
								if (k != i && k != newPoint && !evaluated.Contains(k))
								{
									evaluated.Add(k);

									newError += Math.Abs(metric.arcLength(final, k) - elementSize);
								}
							}
						}

						if (newError < originalError)
						{
							fromFourToTwoTriangles(correspEdge.Mum, correspEdge.Dad, i, newPoint, final, trianglesOfVertex[newPoint], metric);
							foreach (int j in evaluated)
							{
								toRevert[j] = null;
							}

							toRevert[newPoint] = null;
							break;
						}
					}
				}
			}
		}
		{
			//Clean invalid triangles
			LinkedListNode<DelaunayTriangle> current = triangles.First;
			for (; current != null;)
			{
				LinkedListNode<DelaunayTriangle> delete = current;
				current = current.Next;
				if (delete.Value == null)
				{
					triangles.Remove(delete);
				}
			}
			//Remove vertices left without position
			for (int i = 0; i < points.Count; i++)
			{
				// cancelVertex fills slot i with the last point, which may itself be null, so i is
				// checked again.
				if (points[i] == null)
				{
					cancelVertex(i, metric);
					--i;
				}
			}
		}
	}

	static double getValueInQ_LenTriangleLenQ(double P, double Q, double Len, double Triangle)
	{
		return P * Triangle - Q * Len;
	}

	/// <summary>
	/// Cross product of Q − P and Len − P, twice the signed area of the three points; its sign
	/// gives the orientation.
	/// </summary>
	static double getValueInQ_PTriangleP(Point2D P, Point2D Q, Point2D Len)
	{
		return getValueInQ_LenTriangleLenQ((Q.X - P.X), (Q.Y - P.Y), (Len.X - P.X), (Len.Y - P.Y));
	}

	/// <summary>
	/// Compares t's orientation with that of t after replacing vertex removed by final; true only
	/// when both are nonzero with the same sign. If removed is not in t, l stays 0 and the result
	/// is false.
	/// </summary>
	bool isInsideTriangle(IndexTriangle t, int removed, Point2D final)
	{
		double q = getValueInQ_PTriangleP(points[t.V1].position, points[t.V2].position, points[t.V3].position);
		double l = 0.0;

		if (t.V1 == removed)
			l = getValueInQ_PTriangleP(final, points[t.V2].position, points[t.V3].position);
		else if (t.V2 == removed)
			l = getValueInQ_PTriangleP(points[t.V1].position, final, points[t.V3].position);
		else if (t.V3 == removed)
			l = getValueInQ_PTriangleP(points[t.V1].position, points[t.V2].position, final);

		return l > 0.0 && q > 0.0 || l < 0.0 && q < 0.0;
	}

	bool isInsideTriangle(IndexTriangle t, IndexTriangle tt)
	{
		double q = getValueInQ_PTriangleP(points[t.V1].position, points[t.V2].position, points[t.V3].position);
		double l = getValueInQ_PTriangleP(points[tt.V1].position, points[tt.V2].position, points[tt.V3].position);
		return l > 0.0 && q > 0.0 || l < 0.0 && q < 0.0;
	}

	void removeTriangle(LinkedList<DelaunayTriangle>[] trianglesOfVertex, DelaunayTriangle t)
	{
		trianglesOfVertex[t.V1].Remove(t);
		trianglesOfVertex[t.V2].Remove(t);
		trianglesOfVertex[t.V3].Remove(t);
		triangles.Remove(t);
	}

	/// <summary>
	/// Moves the last vertex into slot toRemove: triangles using the last index are renumbered and
	/// the metric slot takes that position. Triangles still using toRemove are not changed, so they
	/// must be removed or rewritten before the call.
	/// </summary>
	void cancelVertex(int toRemove, IVertexMetric metric)
	{
		int lastPosition = points.Count - 1;

		if (toRemove > lastPosition) throw new Exception();

		if (toRemove != lastPosition)
		{
			foreach (DelaunayTriangle t in triangles)
			{
				if (t.V1 == lastPosition)
				{
					t.V1 = toRemove;
				}
				if (t.V2 == lastPosition)
				{
					t.V2 = toRemove;
				}
				if (t.V3 == lastPosition)
				{
					t.V3 = toRemove;
				}
			}
		}

		// Updating parametric location
		if (points[lastPosition] != null)
			metric.updatePointParametricCoordinates(toRemove, points[lastPosition].position);

		points[toRemove] = points[lastPosition];

		points.RemoveAt(lastPosition);
	}

	void cancelVertex(int toRemove, LinkedList<DelaunayTriangle>[] trianglesOfVertex, IVertexMetric metric)
	{
		cancelVertex(toRemove, metric);

		// points.Count is now the old last index; its triangle list moves to toRemove and the old
		// slot is nulled, mirroring the renumbering.
		int lastPosition = points.Count;
		Utility.Swap(ref trianglesOfVertex[lastPosition], ref trianglesOfVertex[toRemove]);
		trianglesOfVertex[lastPosition] = null;
	}

	/// <summary>
	/// Replaces an interior vertex with three triangles by one triangle of its neighbours, unless
	/// their mean distance exceeds elementSize. With elementSize 1 and distances 0.8, 0.9 and 1.0
	/// the ratio is 2.7, so the vertex goes.
	/// </summary>
	bool avoidTriangle(int triToRemove, LinkedList<DelaunayTriangle>[] trianglesOfVertex, IVertexMetric metric)
	{
		var toRemove = trianglesOfVertex[triToRemove];

		if (toRemove.Count != 3) return false;

		var first = toRemove.First.Value;
		var second = toRemove.First.Next.Value;
		var third = toRemove.First.Next.Next.Value;

		var adjTris = orderTriangles(ref first, ref second, ref third, triToRemove);

		if ((metric.arcLength(triToRemove, adjTris.Item1) + metric.arcLength(triToRemove, adjTris.Item2) + metric.arcLength(triToRemove, adjTris.Item3)) / elementSize > 3) return false;

		// Elimina precedenti
		removeTriangle(trianglesOfVertex, toRemove.First());
		// removeTriangle also drops the triangle from toRemove, this vertex's own list, so First()
		// yields the next one each time.
		removeTriangle(trianglesOfVertex, toRemove.First());
		removeTriangle(trianglesOfVertex, toRemove.First());

		// Aggiunge nuovi
		addTriangle(trianglesOfVertex, adjTris.Item1, adjTris.Item2, adjTris.Item3);
		cancelVertex(triToRemove, trianglesOfVertex, metric);

		return true;
	}

	void addTriangle(LinkedList<DelaunayTriangle>[] trianglesOfVertex, int v1, int v2, int v3)
	{
		addTriangle(trianglesOfVertex, new DelaunayTriangle(v1, v2, v3));
	}

	void addTriangle(LinkedList<DelaunayTriangle>[] trianglesOfVertex, DelaunayTriangle t)
	{
		trianglesOfVertex[t.V1].AddLast(t);
		trianglesOfVertex[t.V2].AddLast(t);
		trianglesOfVertex[t.V3].AddLast(t);
		triangles.AddFirst(t);
	}

	/// <summary>
	/// Replaces an interior vertex with four triangles by two, split along the neighbour diagonal
	/// closer to elementSize. This happens only if that diagonal's deviation is below the summed
	/// deviation of the four spokes and both new triangles share first's orientation.
	/// </summary>
	bool avoidQuadrangle(int pToRemove, LinkedList<DelaunayTriangle>[] trianglesOfVertex, IVertexMetric metric)
	{
		var toRemove = trianglesOfVertex[pToRemove];

		if (toRemove.Count != 4) return false;

		// With elementSize 1 and spokes 0.6, 0.7, 0.6 and 0.7, value0 is 1.4, so a diagonal of 1.3
		// (deviation 0.3) qualifies.
		double value0 = evalExcessDistanceFromOptimal(pToRemove, toRemove, metric);
		var first = toRemove.First.Value;
		var second = toRemove.First.Next.Value;
		var third = toRemove.First.Next.Next.Value;
		var fourth = toRemove.First.Next.Next.Next.Value;

		// Ordina adiacenti
		var adjTris = orderTriangles(ref first, ref second, ref third, ref fourth, pToRemove);

		// Deviation of each diagonal from the ideal length
		double value013 = Math.Abs(metric.arcLength(adjTris.Item1, adjTris.Item3) - elementSize);
		double value024 = Math.Abs(metric.arcLength(adjTris.Item2, adjTris.Item4) - elementSize);

		// Controlla che almeno una migliori
		if (value013 >= value0 && value024 >= value0) return false;

		// On a tie the 2–4 diagonal is used.
		bool useDiagonal13 = value013 < value024;
		var newFirst = useDiagonal13 ? new DelaunayTriangle(adjTris.Item1, adjTris.Item2, adjTris.Item3) : new DelaunayTriangle(adjTris.Item1, adjTris.Item2, adjTris.Item4);
		var newSecond = useDiagonal13 ? new DelaunayTriangle(adjTris.Item1, adjTris.Item3, adjTris.Item4) : new DelaunayTriangle(adjTris.Item2, adjTris.Item3, adjTris.Item4);

		// Controlla che i due triangoli non si ribaltino, e in caso ritorna falso
		if (!isInsideTriangle(first, newFirst) || !isInsideTriangle(first, newSecond)) return false;

		// Prosegue nell'eliminazione dei vecchi triangoli

		removeTriangle(trianglesOfVertex, first);
		removeTriangle(trianglesOfVertex, second);
		removeTriangle(trianglesOfVertex, third);
		removeTriangle(trianglesOfVertex, fourth);

		addTriangle(trianglesOfVertex, newFirst);
		addTriangle(trianglesOfVertex, newSecond);

		cancelVertex(pToRemove, trianglesOfVertex, metric);

		return true;
	}
}
