/*
 * Holds a 2D chain of vertices and computes its bounds, length, signed area, point winding count,
 * chord discretization, vertex simplification and reversal. Each segment stores a vertex plus the
 * description of the edge leaving it: a bulge for a straight or arc edge, or a curve. Nearly every
 * computation goes through a VisitPairs overload. It walks consecutive (previous, current) index
 * pairs, starting with the closing pair (last, 0) when the contour is closed, and passes each pair
 * to a static callback that adds into a ref value, an Extents or a target contour. The static
 * entry points reject degenerate contours, set up that accumulator and call the matching
 * VisitPairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Geometry;
using Curve = devDept.Eyeshot.Entities.Curve;

internal sealed class Contour : ICloneable
{
	/// <summary>
	/// Whether the chain wraps from the last vertex back to the first; it decides whether
	/// VisitPairs includes the closing pair, so n segments give n edges when closed and n-1 when
	/// open.
	/// </summary>
	private bool closed;
	private Contour parent;
	/// <summary>
	/// Ordered vertices; the edge from vertex i to vertex i+1 is described by segment i's bulge,
	/// kind and curve. GetSegments exposes this list live and SetSegments replaces it outright.
	/// </summary>
	private List<ChainSegment> segments = new List<ChainSegment>();

	public Contour()
	{
		SetClosed(false);
		segments = new List<ChainSegment>();
	}

	/// <summary>
	/// Only records the parent; closed keeps its default false and the list comes from the field
	/// initializer.
	/// </summary>
	public Contour(Contour parent)
	{
		this.parent = parent;
	}

	/// <summary>
	/// Stores the caller's list itself, so later changes the caller makes to that list show in this
	/// contour.
	/// </summary>
	public Contour(bool closed, List<ChainSegment> segments)
	{
		SetClosed(closed);
		this.segments = segments;
	}

	public ChainSegment this[int index]
	{
		get { return segments[index]; }
		set { segments[index] = value; }
	}

	public ChainSegment this[uint index]
	{
		get { return segments[(int)index]; }
		set { segments[(int)index] = value; }
	}

	public bool GetClosed()
	{
		return closed;
	}

	public void SetClosed(bool value)
	{
		closed = value;
	}

	public bool IsClosed()
	{
		return GetClosed();
	}

	/// <summary>
	/// Builds a fresh segment from the values and appends it without comparing it to the previous
	/// vertex; AppendSegment is the variant that merges coincident vertices.
	/// </summary>
	public void AddSegment(double x, double y, double bulge, Curve curve, bool marked, object startData, object endData)
	{
		ChainSegment segment = new ChainSegment(x, y, bulge);
		segment.SetCurve(curve);
		segment.SetMarked(marked);
		segment.SetStartData(startData);
		segment.SetEndData(endData);
		segments.Add(segment);
	}

	/// <summary>
	/// Stores a new segment built from the argument's fields, not the argument instance itself.
	/// </summary>
	public void AddSegment(ChainSegment segment)
	{
		AddSegment(segment.GetX(), segment.GetY(), segment.GetBulge(), segment.GetCurve(), segment.IsMarked(), segment.GetStartData(), segment.GetEndData());
	}

	public uint GetSegmentCount()
	{
		return (uint)segments.Count;
	}

	/// <summary>
	/// Reads index Count-1, as GetTailSegment does, so on an empty contour the list indexer throws.
	/// </summary>
	public ChainSegment GetLastSegment()
	{
		return segments[segments.Count - 1];
	}

	public ChainSegment GetTailSegment()
	{
		return segments[segments.Count - 1];
	}

	public void SetLastSegment(ChainSegment segment)
	{
		segments[segments.Count - 1] = segment;
	}

	public void ReplaceLastSegment(ChainSegment segment)
	{
		segments[segments.Count - 1] = segment;
	}

	/// <summary>
	/// Callers that mutate the returned list change this contour; CopySegments gives a new list
	/// holding the same elements.
	/// </summary>
	public List<ChainSegment> GetSegments()
	{
		return segments;
	}

	public List<ChainSegment> CopySegments()
	{
		return new List<ChainSegment>(segments);
	}

	public void SetSegments(List<ChainSegment> value)
	{
		segments = value;
	}

	/// <summary>
	/// Sends each edge of this contour to the length callback, which reads its segments from
	/// contour; ComputeLength passes the same object for both.
	/// </summary>
	public void VisitPairs(ref double length, Contour contour)
	{
		// Nothing to visit without segments; a lone segment is only processed when the contour is
		// closed and its kind is 2, giving the pair (0, 0), so the single curve is measured as the
		// whole loop.
		if (segments.Count == 0 || (segments.Count == 1 && (!GetClosed() || segments[0].GetKind() != 2)))
			return;

		// Closed starts at (last, 0), open at (0, 1). For example 3 closed segments visit (2,0),
		// (0,1), (1,2), while 3 open ones visit (0,1), (1,2).
		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		// The walk ends early as soon as the callback returns false.
		while (current < segments.Count && ProcessSegmentPair(previous, current, ref length, contour))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// This overload has no degenerate-contour guard of its own; CountCrossings performs those
	/// checks before calling it.
	/// </summary>
	public void VisitPairs(Contour contour, ByteBuffer2 point, ref int crossings)
	{
		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && ProcessSegmentPair(contour, previous, current, point, ref crossings))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// ComputeArea passes this same contour as the argument, so the guard and the pairs refer to
	/// one segment list.
	/// </summary>
	public void VisitPairs(Contour contour, ref double area)
	{
		if (!contour.IsClosed() || contour.GetSegmentCount() == 0u || contour.GetSegmentCount() == 1u && contour[0].GetKind() != 2)
			return;

		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && ProcessSegmentPair(previous, current, contour, ref area))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// Widens bounds edge by edge; ComputeBounds seeds it with the first vertex before calling
	/// this.
	/// </summary>
	internal void VisitPairs(Contour contour, Extents bounds)
	{
		if (segments.Count == 0 || (segments.Count == 1 && (!GetClosed() || segments[0].GetKind() != 2)))
			return;

		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && ExpandBounds(previous, current, contour, bounds))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// Needs at least two segments; PointClassifier.ProcessPair receives each pair and can end the
	/// walk by returning false.
	/// </summary>
	public void VisitPairs(Contour contour, ByteBuffer2 point)
	{
		if (segments.Count < 2)
			return;

		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && PointClassifier.ProcessPair(previous, current, contour, point))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// Pairs come from this contour; each one goes, with both contours, the finder and the shared
	/// index lists and visited sets, to EdgeRef.CollectSegmentIntersections, which can end the walk
	/// by returning false.
	/// </summary>
	internal void VisitPairs(Contour first, Contour second, IntersectionFinder finder, List<uint> firstIndices, List<uint> secondIndices, List<EdgeRef> edgeRefs, List<Edge5> edges, HashSet<uint> firstVisited, HashSet<uint> secondVisited)
	{
		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && EdgeRef.CollectSegmentIntersections(first, second, finder, firstIndices, secondIndices, edgeRefs, edges, previous, current, firstVisited, secondVisited))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// Appends the discretized form of each edge to target; with fewer than two segments nothing is
	/// appended here.
	/// </summary>
	public void VisitPairs(Contour source, Contour target, double tolerance)
	{
		if (segments.Count < 2)
			return;

		uint current, previous;
		if (GetClosed())
		{
			current = 0u;
			previous = (uint)(segments.Count - 1);
		}
		else
		{
			current = 1u;
			previous = 0u;
		}

		while (current < segments.Count && ProcessSegmentPair(source, target, tolerance, previous, current))
		{
			previous = current;
			current++;
		}
	}

	/// <summary>
	/// The box covers arc bulges and curve shapes, not only the vertices.
	/// </summary>
	internal static Extents ComputeBounds(Contour contour)
	{
		// An empty contour yields an inverted box (min +∞, max −∞), which any Math.Min/Math.Max
		// union with a real box replaces completely.
		if (contour.GetSegmentCount() == 0u)
			return new Extents(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

		// Seeding with vertex 0 lets straight edges add only their end vertex, since every other
		// vertex is the end of some visited pair.
		Extents bounds = new Extents(contour.segments[0].GetX(), contour.segments[0].GetY(), contour.segments[0].GetX(), contour.segments[0].GetY());
		contour.VisitPairs(contour, bounds);
		return bounds;
	}

	/// <summary>
	/// Always returns true, so VisitPairs never stops early.
	/// </summary>
	internal static bool ExpandBounds(uint previous, uint current, Contour contour, Extents bounds)
	{
		ChainSegment start = contour.segments[(int)previous];
		ChainSegment end = contour.segments[(int)current];

		// Kind 0 is a straight edge whose box is spanned by its two vertices; only the end vertex
		// can be new.
		if (start.GetKind() == 0)
		{
			if (end.GetX() < bounds.MinX)
				bounds.MinX = end.GetX();
			else if (end.GetX() > bounds.MaxX)
				bounds.MaxX = end.GetX();

			if (end.GetY() < bounds.MinY)
				bounds.MinY = end.GetY();
			else if (end.GetY() > bounds.MaxY)
				bounds.MaxY = end.GetY();
		}
		else if (start.GetKind() == 1)
		{
			// The arc box starts as the chord's box and is then widened to each circle extreme
			// (center ± radius) that the arc passes.
			Extents arcBounds = new Extents();

			if (start.GetX() < end.GetX())
			{
				arcBounds.MinX = start.GetX();
				arcBounds.MaxX = end.GetX();
			}
			else
			{
				arcBounds.MinX = end.GetX();
				arcBounds.MaxX = start.GetX();
			}

			if (start.GetY() < end.GetY())
			{
				arcBounds.MinY = start.GetY();
				arcBounds.MaxY = end.GetY();
			}
			else
			{
				arcBounds.MinY = end.GetY();
				arcBounds.MaxY = start.GetY();
			}

			// GetCircle's Values is the center and Weight the radius; right and top are the
			// circle's rightmost and topmost points.
			ParameterSample circle = ArcFactory.GetCircle(start, end);
			ByteBuffer2 center = circle.Values;
			double radius = circle.Weight;
			ByteBuffer2 right = new ByteBuffer2(center.GetX() + radius, center.GetY());
			ByteBuffer2 top = new ByteBuffer2(center.GetX(), center.GetY() + radius);

			// Start vertex on the vertical through the center: the y order of the ends XOR the
			// clockwise flag chooses between the left extreme (cx − r) and the right one (cx + r).
			if (AngleMath.AreEqual(start.GetX(), center.GetX()))
			{
				if (start.GetY() > end.GetY() ^ start.IsClockwise())
					arcBounds.MinX = center.GetX() - radius;
				else
					arcBounds.MaxX = right.GetX();
			}
			else if (AngleMath.AreEqual(start.GetY(), center.GetY()))
			{
				// Start vertex on the horizontal through the center: the x order XOR the
				// counterclockwise flag chooses between the bottom extreme (cy − r) and the top
				// one (cy + r).
				if (start.GetX() > end.GetX() ^ start.IsCounterClockwise())
					arcBounds.MinY = center.GetY() - radius;
				else
					arcBounds.MaxY = top.GetY();
			}
			else
			{
				// Both ends get quadrants 1 to 4. Adjacent quadrants add the one extreme between
				// them, in either direction: 1/2 top, 2/3 left, 3/4 bottom, 4/1 right. Opposite
				// quadrants add two extremes, chosen by the clockwise flag. Ends in the same
				// quadrant add nothing.
				int startQuadrant = ClassifyPoint(start.GetPoint(), circle, right, top);
				int endQuadrant = ClassifyPoint(end.GetPoint(), circle, right, top);

				if (startQuadrant == 1)
				{
					if (endQuadrant == 2)
					{
						arcBounds.MaxY = top.GetY();
					}
					else if (endQuadrant == 3)
					{
						if (start.IsClockwise())
						{
							arcBounds.MaxX = right.GetX();
							arcBounds.MinY = center.GetY() - radius;
						}
						else
						{
							arcBounds.MaxY = top.GetY();
							arcBounds.MinX = center.GetX() - radius;
						}
					}
					else if (endQuadrant == 4)
					{
						arcBounds.MaxX = right.GetX();
					}
				}
				else if (startQuadrant == 2)
				{
					if (endQuadrant == 1)
					{
						arcBounds.MaxY = top.GetY();
					}
					else if (endQuadrant == 3)
					{
						arcBounds.MinX = center.GetX() - radius;
					}
					else if (endQuadrant == 4)
					{
						if (start.IsClockwise())
						{
							arcBounds.MaxY = top.GetY();
							arcBounds.MaxX = right.GetX();
						}
						else
						{
							arcBounds.MinX = center.GetX() - radius;
							arcBounds.MinY = center.GetY() - radius;
						}
					}
				}
				else if (startQuadrant == 3)
				{
					if (endQuadrant == 1)
					{
						if (start.IsClockwise())
						{
							arcBounds.MinX = center.GetX() - radius;
							arcBounds.MaxY = top.GetY();
						}
						else
						{
							arcBounds.MinY = center.GetY() - radius;
							arcBounds.MaxX = right.GetX();
						}
					}
					else if (endQuadrant == 2)
					{
						arcBounds.MinX = center.GetX() - radius;
					}
					else if (endQuadrant == 4)
					{
						arcBounds.MinY = center.GetY() - radius;
					}
				}
				else if (endQuadrant == 1)
				{
					arcBounds.MaxX = right.GetX();
				}
				else if (endQuadrant == 2)
				{
					if (start.IsClockwise())
					{
						arcBounds.MinY = center.GetY() - radius;
						arcBounds.MinX = center.GetX() - radius;
					}
					else
					{
						arcBounds.MaxX = right.GetX();
						arcBounds.MaxY = top.GetY();
					}
				}
				else if (endQuadrant == 3)
				{
					arcBounds.MinY = center.GetY() - radius;
				}
			}

			// Union the arc box into the running bounds.
			bounds.MinX = Math.Min(bounds.MinX, arcBounds.MinX);
			bounds.MinY = Math.Min(bounds.MinY, arcBounds.MinY);
			bounds.MaxX = Math.Max(bounds.MaxX, arcBounds.MaxX);
			bounds.MaxY = Math.Max(bounds.MaxY, arcBounds.MaxY);
		}
		else
		{
			// Other kinds take the tight box of the segment's NURBS curve.
			Point3D min, max;
			start.GetNurbsCurve().GetTightBBox(out min, out max);
			bounds.MinX = Math.Min(bounds.MinX, min.X);
			bounds.MinY = Math.Min(bounds.MinY, min.Y);
			bounds.MaxX = Math.Max(bounds.MaxX, max.X);
			bounds.MaxY = Math.Max(bounds.MaxY, max.Y);
		}

		return true;
	}

	/// <summary>
	/// Two side tests, against the line from the center to right and the line from the center to
	/// top, give 2, 1, 3 or 4. With the usual left-of test these are the quadrants counted
	/// counterclockwise from top-right.
	/// </summary>
	internal static int ClassifyPoint(ByteBuffer2 point, ParameterSample circle, ByteBuffer2 right, ByteBuffer2 top)
	{
		if (VectorMath2.IsLeft(circle.Values, right, point))
		{
			if (VectorMath2.IsLeft(circle.Values, top, point))
				return 2;

			return 1;
		}

		if (VectorMath2.IsLeft(circle.Values, top, point))
			return 3;

		return 4;
	}

	/// <summary>
	/// Sums +1 for each upward and −1 for each downward edge crossing of the rightward horizontal
	/// ray from point, giving a signed winding count.
	/// </summary>
	public static int CountCrossings(Contour contour, ByteBuffer2 point)
	{
		// Open contours and single non-curve contours enclose nothing, so the count is 0.
		if (!contour.IsClosed() || contour.GetSegmentCount() == 0u || contour.GetSegmentCount() == 1u && contour[0].GetKind() != 2)
			return 0;

		int crossings = 0;
		contour.VisitPairs(contour, point, ref crossings);
		return crossings;
	}

	/// <summary>
	/// Kind 0 takes the line test, kind 1 the arc test and any other kind the NURBS test; always
	/// returns true.
	/// </summary>
	public static bool ProcessSegmentPair(Contour contour, uint previous, uint current, ByteBuffer2 point, ref int crossings)
	{
		ChainSegment start = contour.segments[(int)previous];
		ChainSegment end = contour.segments[(int)current];

		if (start.GetKind() == 0)
			CountLineCrossing(point, start, end, ref crossings);
		else if (start.GetKind() == 1)
			CountSegmentCrossing(start, end, point, ref crossings);
		else
			CountCurveCrossing(start, end, point, ref crossings);

		return true;
	}

	/// <summary>
	/// Counts signed crossings of a curve edge with a rightward ray from point by intersecting the
	/// curve with a finite line that reaches past the curve's right side.
	/// </summary>
	private static void CountCurveCrossing(ChainSegment start, ChainSegment end, ByteBuffer2 point, ref int crossings)
	{
		// With positive weights a NURBS curve lies within its control hull, so a point right of
		// every control point has no crossing.
		double maxX = double.MinValue;
		foreach (Point4D controlPoint in start.GetNurbsCurve().WeightedControlPoints)
		{
			Point3D euclid = controlPoint.Euclid;
			if (euclid.X > maxX)
				maxX = euclid.X;
		}

		if (point.GetX() > maxX)
			return;

		// The ray ends 10% of |maxX| beyond maxX, so maxX 50 gives 55; a ray shorter than 1e-12 is
		// not tested.
		double rayEnd = maxX + 0.1 * Math.Abs(maxX);
		if (rayEnd - point.GetX() < 1e-12)
			return;

		devDept.Eyeshot.Entities.Line ray = new devDept.Eyeshot.Entities.Line(point.GetX(), point.GetY(), rayEnd, point.GetY());
		Curve curve = start.GetNurbsCurve();

		Point3D curveMin, curveMax;
		curve.ControlBoundingBox(out curveMin, out curveMax);

		Point3D rayMin, rayMax;
		ray.GetNurbsForm().ControlBoundingBox(out rayMin, out rayMax);

		double curveDiagonal = new Size3D(curveMin, curveMax).Diagonal;
		double rayDiagonal = new Size3D(rayMin, rayMax).Diagonal;
		// The smaller of the two control-box diagonals is passed as IntersectCurves' size
		// argument.
		double maxSize = Math.Min(curveDiagonal, rayDiagonal);

		Point3D[] hits = Utility.IntersectCurves(curve, ray.GetNurbsForm(), 1e-08, maxSize, true, 0d, null);

		double tolerance = 1e-06;
		bool touchesEnd = false;
		bool touchesStart = false;
		Vector3D[] tangents = new Vector3D[hits.Length];
		bool[] skipped = new bool[hits.Length];
		Point4D[] controlPoints = curve.ControlPoints;
		int last = controlPoints.Length - 1;
		bool boxPending = true;
		Point3D boxMin = null;
		Point3D boxMax = null;

		for (int i = 0; i < hits.Length; i++)
		{
			double t;
			curve.Project(hits[i], out t);

			// A hit counts only if projecting it onto the curve lands within squared distance 1e-6
			// of it.
			if (Point3D.DistanceSquared(hits[i], curve.PointAt(t)) > tolerance)
			{
				skipped[i] = true;
			}
			else
			{
				InterPoint hit = (InterPoint)hits[i];
				tangents[i] = curve.TangentAt(hit.u);
				// Records whether any hit lies at the height of the curve's first or last control
				// point, that is, where the ray meets an end of the curve.
				touchesStart |= Math.Abs(hit.Y - controlPoints[0].Euclid.Y) < tolerance;
				touchesEnd |= Math.Abs(hit.Y - controlPoints[last].Euclid.Y) < tolerance;

				// A tangent hit at the top or bottom of the curve's tight box only grazes the
				// curve and is dropped; the box is computed once, on the first tangent hit.
				if (hit.IsTangent)
				{
					if (boxPending)
					{
						boxPending = false;
						curve.GetTightBBox(out boxMin, out boxMax);
					}

					bool atBottom = boxMin.Y - hit.Y >= -1e-08;
					bool atTop = hit.Y - boxMax.Y >= -1e-08;
					if (atBottom | atTop)
						skipped[i] = true;
				}
			}
		}

		// When an open curve touches the ray at an end, its hits are not counted. The edge is
		// counted as an arc between its ends with CountSegmentCrossing instead.
		if (!curve.IsClosed && touchesStart | touchesEnd)
		{
			Plane plane;
			// A plane normal pointing to negative Z makes the replacement arc's bulge negative.
			curve.IsPlanar(0.0001, out plane);
			bool reversed = plane.AxisZ.Z < 0d;
			double toleranceSquared = AngleMath.Tolerance * AngleMath.Tolerance;

			bool startMatches = Point3D.DistanceSquared(new Point3D(start.GetPoint().GetX(), start.GetPoint().GetY()), controlPoints[0].Euclid) < toleranceSquared;
			bool endMatches = Point3D.DistanceSquared(new Point3D(end.GetPoint().GetX(), end.GetPoint().GetY()), controlPoints[last].Euclid) < toleranceSquared;

			// Uses the chain's vertices when they match the curve's end control points within
			// AngleMath.Tolerance, otherwise the control points themselves.
			ByteBuffer2 arcStart = startMatches ? start.GetPoint() : new ByteBuffer2(controlPoints[0].X, controlPoints[0].Y);
			ByteBuffer2 arcEnd = endMatches ? end.GetPoint() : new ByteBuffer2(controlPoints[last].X, controlPoints[last].Y);

			// Bulge 0.2 gives a fixed shallow sweep of 4·atan(0.2), about 0.79 rad.
			double bulge = 0.2;
			ChainSegment arcSegment = new ChainSegment(arcStart, reversed ? -bulge : bulge);
			ChainSegment endSegment = new ChainSegment(arcEnd, 0d);
			CountSegmentCrossing(arcSegment, endSegment, point, ref crossings);
			return;
		}

		// Each kept hit adds 1 when the curve rises through the ray (tangent Y > 0) and subtracts
		// 1 otherwise.
		for (int i = 0; i < hits.Length; i++)
		{
			if (!skipped[i])
			{
				if (tangents[i].Y > 0d)
					crossings++;
				else
					crossings--;
			}
		}
	}

	/// <summary>
	/// Winding test for a straight edge: an upward edge adds 1 when point is left of it, a downward
	/// edge subtracts 1 when point is right of it. The ≤ / &gt; split counts a vertex lying exactly
	/// at the ray's height for only one of its two edges.
	/// </summary>
	public static void CountLineCrossing(ByteBuffer2 point, ChainSegment start, ChainSegment end, ref int crossings)
	{
		if (start.GetY() <= point.GetY())
		{
			if (end.GetY() > point.GetY() && VectorMath2.IsLeft(start.GetPoint(), end.GetPoint(), point))
				crossings++;
		}
		else if (end.GetY() <= point.GetY() && !VectorMath2.IsLeft(start.GetPoint(), end.GetPoint(), point))
		{
			crossings--;
		}
	}

	/// <summary>
	/// Squared distances are compared, so a point exactly on the circle counts as outside.
	/// </summary>
	public static bool IsPointInsideArc(ChainSegment start, ChainSegment end, ByteBuffer2 point)
	{
		ParameterSample circle = ArcFactory.GetCircle(start, end);
		return VectorMath2.DistanceSquared(circle.Values, point) < circle.Weight * circle.Weight;
	}

	/// <summary>
	/// Extends the line test to a bulge arc. The chord side (onSide) together with whether point is
	/// inside the arc's circle decides whether the ray crosses the arc rather than the chord.
	/// Branches where both ends lie on one side of the ray's height handle arcs bulging across it,
	/// and use point's x between the ends.
	/// </summary>
	public static void CountSegmentCrossing(ChainSegment start, ChainSegment end, ByteBuffer2 point, ref int crossings)
	{
		bool counterClockwise = start.IsCounterClockwise();
		bool onSide = VectorMath2.IsLeft(start.GetPoint(), end.GetPoint(), point);

		if (start.GetY() <= point.GetY())
		{
			if (end.GetY() > point.GetY())
			{
				if (counterClockwise)
				{
					if (onSide)
						crossings++;
					else if (IsPointInsideArc(start, end, point))
						crossings++;
				}
				else if (onSide && !IsPointInsideArc(start, end, point))
				{
					crossings++;
				}
			}
			else if (counterClockwise && !onSide)
			{
				// Both ends at or below point's height: the arc counts only if it rises across the
				// ray, which needs point inside the circle with x between the ends.
				if (end.GetX() < point.GetX() && point.GetX() < start.GetX() && IsPointInsideArc(start, end, point))
					crossings++;
			}
			else if (!counterClockwise & onSide && start.GetX() < point.GetX() && point.GetX() < end.GetX() && IsPointInsideArc(start, end, point))
			{
				crossings--;
			}
		}
		else if (end.GetY() <= point.GetY())
		{
			if (counterClockwise)
			{
				if (!onSide && !IsPointInsideArc(start, end, point))
					crossings--;
			}
			else if (onSide)
			{
				if (IsPointInsideArc(start, end, point))
					crossings--;
			}
			else
			{
				crossings--;
			}
		}
		else if (counterClockwise && !onSide)
		{
			// Both ends above point's height: the arc counts only if it dips across the ray.
			if (start.GetX() < point.GetX() && point.GetX() < end.GetX() && IsPointInsideArc(start, end, point))
				crossings++;
		}
		else if (!counterClockwise & onSide && end.GetX() < point.GetX() && point.GetX() < start.GetX() && IsPointInsideArc(start, end, point))
		{
			crossings--;
		}
	}

	/// <summary>
	/// The single contour keeps its own closed flag.
	/// </summary>
	internal static IntersectionFinder BuildRegions(Contour contour)
	{
		return BuildRegions(new Contour[] { contour }, false)[0];
	}

	/// <summary>
	/// Builds one box index per contour, holding the ArcFactory bounds of each edge in edge order.
	/// With close set, every passed contour is first marked closed, which changes the caller's
	/// contours.
	/// </summary>
	internal static IntersectionFinder[] BuildRegions(IList<Contour> contours, bool close)
	{
		IntersectionFinder[] finders = new IntersectionFinder[contours.Count];

		for (int i = 0; i < contours.Count; i++)
		{
			Contour contour = contours[i];
			if (close)
				contour.SetClosed(true);

			// An open contour has one box fewer than it has segments; an empty one has none.
			uint count = (contour.IsClosed() || contour.GetSegmentCount() == 0u) ? contour.GetSegmentCount() : contour.GetSegmentCount() - 1u;
			finders[i] = new IntersectionFinder(count);

			for (uint j = 0u; j + 1u < contour.GetSegmentCount(); j++)
			{
				Extents bounds = ArcFactory.GetBounds(contour.segments[(int)j], contour.segments[(int)j + 1]);
				finders[i].AddBounds(bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY);
			}

			// The closing edge's box is added last, so 4 closed segments give 3 + 1 boxes,
			// matching count.
			if (contour.IsClosed() && contour.GetSegmentCount() > 0u)
			{
				Extents bounds = ArcFactory.GetBounds(contour.GetLastSegment(), contour.segments[0]);
				finders[i].AddBounds(bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY);
			}

			// Build runs only after every box of the contour is added.
			finders[i].Build();
		}

		return finders;
	}

	/// <summary>
	/// Returns the sum of per-edge doubled areas, halved; with the usual shoelace sign,
	/// counterclockwise contours come out positive.
	/// </summary>
	public static double ComputeArea(Contour contour)
	{
		if (!contour.IsClosed() || contour.GetSegmentCount() == 0u || contour.GetSegmentCount() == 1u && contour[0].GetKind() != 2)
			return 0d;

		double area = 0d;
		contour.VisitPairs(contour, ref area);
		return area / 2d;
	}

	/// <summary>
	/// Adds twice the signed area that one edge contributes, so ComputeArea's single halving
	/// applies to every term.
	/// </summary>
	public static bool ProcessSegmentPair(uint previous, uint current, Contour contour, ref double area)
	{
		ChainSegment start = contour.segments[(int)previous];
		ChainSegment end = contour.segments[(int)current];

		// Curve edges are flattened at Utility.ChordTolerance and their polyline's cross products
		// summed; Regen rebuilds the curve's vertices as a side effect.
		if (start.GetKind() == 2)
		{
			start.GetNurbsCurve().Regen(Utility.ChordTolerance);
			ByteBuffer2[] points = start.GetNurbsCurve().Vertices.Select(p => new ByteBuffer2(p.X, p.Y)).ToArray();

			for (int i = 1; i < points.Length; i++)
				area += Cross(points[i - 1].GetX(), points[i - 1].GetY(), points[i].GetX(), points[i].GetY());

			return true;
		}

		// Cross product of the two vertices, twice the signed triangle formed with the origin.
		double cross = start.GetX() * end.GetY() - start.GetY() * end.GetX();

		if (!start.IsStraight())
		{
			// With bulge b = tan(sweep/4): sweep = 4·atan(b), radius = chord·(b²+1)/(4b), sagitta
			// = b·chord/2, and sector − triangle is twice the segment between chord and arc.
			// Example: chord 2, b 1 gives sweep π, radius 1, apothem 0, segmentArea π, halved to
			// π/2. For b > 1 the apothem is negative, so the triangle term adds.
			double bulge = Math.Abs(start.GetBulge());
			double sweep = 4d * Math.Atan(bulge);
			double chord = ByteBuffer2.Length(ByteBuffer2.Subtract(end.GetPoint(), start.GetPoint()));
			double radius = chord * (bulge * bulge + 1d) / (4d * bulge);
			double sagitta = bulge * chord / 2d;
			double apothem = radius - sagitta;
			double sector = sweep * radius * radius;
			double triangle = chord * apothem;
			double segmentArea = sector - triangle;

			// A clockwise arc bows to the other side of its chord, so its segment is subtracted.
			if (start.IsClockwise())
				segmentArea = -segmentArea;

			cross += segmentArea;
		}

		area += cross;
		return true;
	}

	private static double Cross(double x1, double y1, double x2, double y2)
	{
		return x1 * y2 - x2 * y1;
	}

	/// <summary>
	/// Appends segment unless its vertex matches the last vertex within AngleMath.Tolerance. In
	/// that case the last vertex keeps its position and takes the new bulge, curve, mark and data,
	/// so no zero-length edge is created.
	/// </summary>
	public static void AppendSegment(Contour contour, ChainSegment segment)
	{
		double tolerance = AngleMath.Tolerance;

		if (contour.GetSegmentCount() == 0u)
		{
			contour.AddSegment(segment);
			return;
		}

		if (ByteBuffer2.AreEqual(contour.GetLastSegment().GetPoint(), segment.GetPoint(), tolerance))
		{
			contour.GetLastSegment().SetBulge(segment.GetBulge());
			contour.GetLastSegment().SetCurve(segment.GetCurve());
			contour.GetLastSegment().SetMarked(segment.IsMarked());
			contour.GetLastSegment().SetStartData(segment.GetStartData());
			contour.GetLastSegment().SetEndData(segment.GetEndData());
			return;
		}

		contour.AddSegment(segment);
	}

	/// <summary>
	/// Reverses the walking direction: vertex order, edge data ownership, bulge signs, curve
	/// directions and start/end data.
	/// </summary>
	public static void ReverseOrientation(Contour contour)
	{
		// Empty contours and single non-curve contours are left unchanged.
		if (contour.GetSegmentCount() == 0u || contour.GetSegmentCount() == 1u && contour[0].GetKind() != 2)
			return;

		List<ChainSegment> copy = contour.CopySegments();

		for (int i = 0; i < copy.Count; i++)
		{
			// Moves each mark from the first segment of a marked run to the first unmarked segment
			// after the run. The old holder's end data is set from its predecessor's start data,
			// and the for loop resumes after the newly marked segment.
			if (copy[i].IsMarked())
			{
				int previous = (i + copy.Count - 1) % copy.Count;
				copy[i].SetMarked(false);
				copy[i].SetEndData(copy[previous].GetStartData());

				do
				{
					i = (i + 1) % copy.Count;
				} while (copy[i].IsMarked() && i != 0);

				// Wrapping back to index 0 ends the pass: an open contour stops without placing
				// the mark, a closed one marks segment 0.
				if (i == 0)
				{
					if (!contour.GetClosed())
						break;

					copy[i].SetMarked(true);
					break;
				}

				copy[i].SetMarked(true);
			}
		}

		List<ChainSegment> segments = contour.GetSegments();
		// After this reversal each segment still holds the data of the edge that used to leave it
		// and now arrives at it.
		ListOps.Reverse(0, contour.CopySegments().Count, segments);
		contour.SetSegments(segments);

		// Edge data moves back one slot: the edge from new i−1 to i was the old edge owned by
		// segment i. Example A,B,C becomes C,B,A, where C takes −bulge(B), B takes −bulge(A), and
		// A takes the saved −bulge(C) for the closing edge. The first values are saved before the
		// loop overwrites them.
		double firstBulge = contour.segments[0].GetBulge();
		Curve firstCurve = contour.segments[0].GetCurve();

		for (uint i = 1u; i < contour.GetSegmentCount(); i++)
		{
			contour.segments[(int)i - 1].SetBulge(-contour.segments[(int)i].GetBulge());
			contour.segments[(int)i - 1].SetCurve(contour.segments[(int)i].GetCurve());

			if (contour.segments[(int)i - 1].GetCurve() != null)
				contour.segments[(int)i - 1].GetCurve().Reverse();
		}

		contour.GetLastSegment().SetBulge(-firstBulge);
		contour.GetLastSegment().SetCurve(firstCurve);

		if (firstCurve != null)
			firstCurve.Reverse();

		// Start and end data swap roles along with the direction.
		foreach (ChainSegment segment in contour.segments)
		{
			object data = segment.GetStartData();
			segment.SetStartData(segment.GetEndData());
			segment.SetEndData(data);
		}
	}

	/// <summary>
	/// Returns a new contour where arc edges become chords within tolerance. An open contour's last
	/// vertex is added afterwards because no pair starts at it.
	/// </summary>
	public static Contour Discretize(Contour contour, double tolerance)
	{
		Contour result = new Contour();
		result.SetClosed(contour.IsClosed());
		contour.VisitPairs(contour, result, tolerance);

		if (!contour.IsClosed())
			result.AddSegment(contour.GetLastSegment());

		return result;
	}

	public static bool ProcessSegmentPair(Contour source, Contour target, double tolerance, uint previous, uint current)
	{
		ChainSegment start = source.segments[(int)previous];
		ChainSegment end = source.segments[(int)current];

		if (start.IsStraight())
		{
			target.AddSegment(start);
		}
		else
		{
			ParameterSample circle = ArcFactory.GetCircle(start, end);
			// An arc whose radius is below tolerance + 1e-8 is kept as a single arc edge.
			if (circle.Weight < tolerance + 1e-08)
			{
				target.AddSegment(start);
				return true;
			}

			double startAngle = VectorMath2.Angle(circle.Values, start.GetPoint());
			double endAngle = VectorMath2.Angle(circle.Values, end.GetPoint());
			double sweep = Math.Abs(AngleMath.Delta(startAngle, endAngle));

			tolerance = Math.Abs(tolerance);
			// 2·acos(1 − tol/r) is the widest angle whose chord stays within tol of the arc.
			// Example r 10, tol 0.1: step ≈ 0.283 rad, so a quarter arc of 1.571 rad needs
			// ceil(5.55) = 6 chords and step becomes 0.262.
			double step = Math.Abs(2d * Math.Acos(1d - tolerance / circle.Weight));
			uint count = (uint)Math.Ceiling(sweep / step);
			step = sweep / count;

			if (start.IsClockwise())
				step = -step;

			// Emits the start vertex with bulge 0, then count−1 interior points. The arc's end
			// vertex comes from the next pair, or from Discretize's final add on an open contour.
			target.AddSegment(start.GetX(), start.GetY(), 0d, null, false, null, null);

			for (uint i = 1u; i < count; i++)
			{
				double angle = i * step + startAngle;
				target.AddSegment(circle.Weight * Math.Cos(angle) + circle.Values.GetX(), circle.Weight * Math.Sin(angle) + circle.Values.GetY(), 0d, null, false, null, null);
			}
		}

		return true;
	}

	/// <summary>
	/// Merges consecutive vertices within tolerance; the first vertex of each cluster keeps its
	/// position and takes the bulge of the last one merged.
	/// </summary>
	public static Contour SimplifyVertices(Contour contour, double tolerance)
	{
		Contour result = new Contour();
		result.SetClosed(contour.IsClosed());

		if (contour.GetSegmentCount() == 0u)
			return result;

		result.GetSegments().Capacity = (int)contour.GetSegmentCount();
		result.AddSegment(contour.segments[0]);

		for (uint i = 1u; i < contour.GetSegmentCount(); i++)
		{
			if (ByteBuffer2.AreEqual(result.GetLastSegment().GetPoint(), contour.segments[(int)i].GetPoint(), tolerance))
				result.GetLastSegment().SetBulge(contour.segments[(int)i].GetBulge());
			else
				result.AddSegment(contour.segments[(int)i]);
		}

		// On a closed result whose last vertex matches the first, the last is dropped, because the
		// closing edge would have zero length.
		if (result.IsClosed() && result.GetSegmentCount() > 1u && ByteBuffer2.AreEqual(result.GetLastSegment().GetPoint(), result.segments[0].GetPoint(), tolerance))
		{
			List<ChainSegment> segments = result.CopySegments();
			segments.RemoveAt(result.GetSegments().Count - 1);
			result.SetSegments(segments);
		}

		return result;
	}

	/// <summary>
	/// Sums ArcFactory.GetLength over the edges VisitPairs yields, including the closing edge when
	/// closed.
	/// </summary>
	public static double ComputeLength(Contour contour)
	{
		if (contour.GetSegmentCount() == 0u || contour.GetSegmentCount() == 1u && (!contour.IsClosed() || contour[0].GetKind() != 2))
			return 0d;

		double length = 0d;
		contour.VisitPairs(ref length, contour);
		return length;
	}

	public static bool ProcessSegmentPair(uint previous, uint current, ref double length, Contour contour)
	{
		length += ArcFactory.GetLength(contour.segments[(int)previous], contour.segments[(int)current]);
		return true;
	}

	/// <summary>
	/// Writes a header line when closed, then one formatted line per vertex with its coordinates
	/// and Data, using text from StringLookup.
	/// </summary>
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();

		if (GetClosed())
			builder.AppendLine(StringLookup.GetString(1159851422));

		foreach (ChainSegment segment in CopySegments())
			builder.AppendLine(string.Format(StringLookup.GetString(1159851411), segment.GetPoint().GetX(), segment.GetPoint().GetY(), segment.Data));

		return builder.ToString();
	}

	/// <summary>
	/// Rebuilds each segment through AddSegment into a new contour with the same closed flag;
	/// parent is not carried over.
	/// </summary>
	public object Clone()
	{
		Contour result = new Contour();
		result.SetClosed(GetClosed());

		for (int i = 0; i < segments.Count; i++)
			result.AddSegment(segments[i]);

		return result;
	}
}
