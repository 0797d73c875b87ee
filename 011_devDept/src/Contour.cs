/*
 * Stores a 2D outline as an ordered list of BulgedSegment vertices, where each vertex's bulge or
 * attached curve shapes the segment running to the next vertex, and on a closed contour the last
 * vertex's data shapes a segment back to the first. The ApplySegments overloads share one walk
 * over consecutive index pairs: it starts at the closing pair (last, 0) for closed contours and at
 * (0, 1) otherwise, and it hands each pair to a static per-segment routine that adds into a ref
 * value, a Bounds4, an output contour or lists. Static entry points such as Length, Area,
 * CountCrossings, GetBounds and Offset guard against degenerate input, set up the accumulator and
 * call the matching overload with the contour as both receiver and argument. The bounds and
 * crossing routines treat segment kind 0 as a straight chord, kind 1 as a circular arc built by
 * ComputeArcCenter, and any other kind as a flat NURBS curve.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class Contour : ICloneable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool closed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Contour source;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<BulgedSegment> vertices = new List<BulgedSegment>();

	public Contour()
	{
		SetClosed(a: false);
		vertices = new List<BulgedSegment>();
	}

	public Contour(Contour a)
	{
		source = a;
	}

	public Contour(bool a, List<BulgedSegment> b)
	{
		SetClosed(a);
		// The caller's list is stored by reference, so later changes made through either reference
		// affect this contour.
		vertices = b;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BulgedSegment this[int a]
	{
		get
		{
			return vertices[a];
		}
		set
		{
			vertices[a] = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BulgedSegment this[uint a]
	{
		get
		{
			return vertices[(int)a];
		}
		set
		{
			vertices[(int)a] = value;
		}
	}

	public bool IsClosed()
	{
		return closed;
	}

	public void SetClosed(bool a)
	{
		closed = a;
	}

	public bool IsLoop()
	{
		return IsClosed();
	}

	public void AddVertex(double a, double b, double c, Curve d, bool e, object f, object g)
	{
		// A new segment is built from the argument's fields, so the stored vertex is not the same
		// object as any segment passed to the other overload.
		BulgedSegment segment = new BulgedSegment(a, b, c);
		segment.SetCurve(d);
		segment.SetClosed(e);
		segment.SetStartAnchor(f);
		segment.SetEndAnchor(g);
		vertices.Add(segment);
	}

	public void AddVertex(BulgedSegment a)
	{
		AddVertex(a.GetOriginX(), a.GetOriginY(), a.GetBulge(), a.GetCurve(), a.IsClosed(), a.GetStartAnchor(), a.GetEndAnchor());
	}

	public uint VertexCount()
	{
		return (uint)vertices.Count;
	}

	public BulgedSegment TailVertex()
	{
		// Throws ArgumentOutOfRangeException on an empty contour, because index Count - 1 is -1;
		// LastVertex and SetLastVertex behave the same way.
		return vertices[vertices.Count - 1];
	}

	public BulgedSegment LastVertex()
	{
		return vertices[vertices.Count - 1];
	}

	public void SetLastVertex(BulgedSegment a)
	{
		vertices[vertices.Count - 1] = a;
	}

	public void SetTailVertex(BulgedSegment a)
	{
		SetLastVertex(a);
	}

	public List<BulgedSegment> Vertices()
	{
		// Returns the live list, so edits made through it change this contour.
		return vertices;
	}

	public List<BulgedSegment> VerticesCopy()
	{
		// Only the list is new; it holds the same BulgedSegment objects, so setters called on its
		// items still change this contour.
		return new List<BulgedSegment>(vertices);
	}

	public void SetVertices(List<BulgedSegment> a)
	{
		vertices = a;
	}

	public void ApplySegments(ref double a, Contour b)
	{
		// There is no segment to walk when the contour is empty or has a single vertex, unless
		// that vertex is a kind 2 curve on a closed contour, where it forms one segment from
		// vertex 0 back to itself.
		if (vertices.Count == 0 || (vertices.Count == 1 && (!IsLoop() || vertices[0].GetSegmentKind() != 2)))
		{
			return;
		}
		uint currentIndex;
		uint previousIndex;
		// With three vertices, a closed contour visits pairs (2,0), (0,1) and (1,2); an open one
		// visits (0,1) and (1,2). The indices come from this contour, but the callback reads the
		// vertices of b, so callers pass the same contour.
		if (IsLoop())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		// The walk stops at the first pair for which the callback returns false; the shown
		// accumulators always return true.
		while ((long)currentIndex < vertices.Count && AccumulateLength(previousIndex, currentIndex, ref a, b))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}
	}

	/// <summary>
	/// This overload has no guard: on an empty closed contour previousIndex wraps to uint.MaxValue,
	/// but the loop test 0 &lt; 0 fails before it is used.
	/// </summary>
	public void ApplySegments(Contour a, Vector2 b, ref int c)
	{
		uint currentIndex;
		uint previousIndex;
		if (IsLoop())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		while ((long)currentIndex < vertices.Count && AccumulateWinding(a, previousIndex, currentIndex, b, ref c))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}
	}

	public void ApplySegments(Contour a, ref double b)
	{
		// The guard checks a's closed flag rather than this one's; Area passes the same contour
		// for both, and open outlines yield no area.
		if (!a.IsLoop() || a.VertexCount() == 0 || (a.VertexCount() == 1 && a[0].GetSegmentKind() != 2))
		{
			return;
		}
		uint currentIndex;
		uint previousIndex;
		if (IsLoop())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		while ((long)currentIndex < vertices.Count && AccumulateArea(previousIndex, currentIndex, a, ref b))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}
	}

	internal void ApplySegments(Contour a, Bounds4 b)
	{
		if (vertices.Count == 0 || (vertices.Count == 1 && (!IsLoop() || vertices[0].GetSegmentKind() != 2))) return;

		// Here start plays the role of currentIndex and end that of previousIndex, so ExpandBounds
		// receives (previous, current) like the other callbacks.
		uint start, end;
		if (this.IsLoop())
		{
			start = 0;
			end = (uint)this.vertices.Count - 1;
		}
		else
		{
			start = 1;
			end = 0;
		}
		while (start < this.vertices.Count && ExpandBounds(end, start, a, b))
		{
			end = start;
			start++;
		}

	}

	public void ApplySegments(Contour a, Vector2 b)
	{
		// Unlike the length, area and bounds walks, this overload skips any contour with fewer
		// than two vertices, including a single closed curve.
		if (vertices.Count < 2)
		{
			return;
		}
		uint currentIndex;
		uint previousIndex;
		if (IsLoop())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		while ((long)currentIndex < vertices.Count && CrossingMath.TryCandidate(previousIndex, currentIndex, a, b))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}

	}

	internal void ApplySegments(Contour a, Contour b, BoundaryPath c, List<uint> d, List<uint> e, List<Link2> f, List<Arc2> g, HashSet<uint> h, HashSet<uint> i)
	{
		uint currentIndex;
		uint previousIndex;
		// IsClosed and IsLoop return the same flag. No degenerate guard is applied here, so an
		// open contour with one vertex simply visits no pairs.
		if (IsClosed())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		while ((long)currentIndex < vertices.Count && Link2.CollectIntersections(a, b, c, d, e, f, g, previousIndex, currentIndex, h, i))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}

	}

	/// <summary>
	/// Used by Offset: each visited segment appends its sampled points to b, with c as the allowed
	/// deviation.
	/// </summary>
	public void ApplySegments(Contour a, Contour b, double c)
	{
		if (vertices.Count < 2)
		{
			return;
		}
		uint currentIndex;
		uint previousIndex;
		if (IsLoop())
		{
			currentIndex = 0u;
			previousIndex = (uint)(vertices.Count - 1);
		}
		else
		{
			currentIndex = 1u;
			previousIndex = 0u;
		}
		while ((long)currentIndex < vertices.Count && SampleOffset(a, b, c, previousIndex, currentIndex))
		{
			previousIndex = currentIndex;
			currentIndex++;
		}
	}

	internal static Bounds4 GetBounds(Contour a)
	{
		// An empty contour gets an inverted box (min +infinity, max -infinity), so any later
		// Math.Min/Math.Max merge replaces it with real values.
		if (a.VertexCount() == 0)
		{
			return new Bounds4(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
		}
		// The box starts as the single point at vertex 0, and ExpandBounds widens b in place as
		// each segment is visited.
		Bounds4 b = new Bounds4(a.vertices[0].GetOriginX(), a.vertices[0].GetOriginY(), a.vertices[0].GetOriginX(), a.vertices[0].GetOriginY());
		a.ApplySegments(a, b);
		return b;
	}

	/// <summary>
	/// Widens d by the segment from vertex a to vertex b. Only the end point and any interior
	/// extremes are added, because the start point was already added as vertex 0 or as the previous
	/// segment's end.
	/// </summary>
	internal static bool ExpandBounds(uint a, uint b, Contour c, Bounds4 d)
	{
		BulgedSegment current = c.vertices[(int)a];
		BulgedSegment next = c.vertices[(int)b];
		// For a straight segment, only the end vertex can enlarge the box. The else-if pairs are
		// enough because a value below MinX cannot also be above MaxX while MinX <= MaxX.
		if (current.GetSegmentKind() == 0)
		{
			if (next.GetOriginX() < d.MinX)
			{
				d.MinX = next.GetOriginX();
			}
			else if (next.GetOriginX() > d.MaxX)
			{
				d.MaxX = next.GetOriginX();
			}
			if (next.GetOriginY() < d.MinY)
			{
				d.MinY = next.GetOriginY();
			}
			else if (next.GetOriginY() > d.MaxY)
			{
				d.MaxY = next.GetOriginY();
			}
		}
		else if (current.GetSegmentKind() == 1)
		{
			// For an arc, this starts from the chord's box and then pushes out to each circle
			// extreme (center plus or minus radius on either axis) that the arc passes through.
			Bounds4 box = new Bounds4();
			if (current.GetOriginX() < next.GetOriginX())
			{
				box.MinX = current.GetOriginX();
				box.MaxX = next.GetOriginX();
			}
			else
			{
				box.MinX = next.GetOriginX();
				box.MaxX = current.GetOriginX();
			}
			if (current.GetOriginY() < next.GetOriginY())
			{
				box.MinY = current.GetOriginY();
				box.MaxY = next.GetOriginY();
			}
			else
			{
				box.MinY = next.GetOriginY();
				box.MaxY = current.GetOriginY();
			}
			ArcGeometry arc = CurveGeometry.ComputeArcCenter(current, next);
			// right and top are the circle's points at +X and +Y from the center; the -X and -Y
			// extremes are computed inline as center minus radius.
			Vector2 right = new Vector2(arc.Center.GetX() + arc.Radius, arc.Center.GetY());
			Vector2 top = new Vector2(arc.Center.GetX(), arc.Center.GetY() + arc.Radius);
			// When the start lies on the vertical through the center, only one horizontal extreme
			// is added; the XOR of the downward direction and the clockwise flag picks the left or
			// the right one.
			if (AngleMath.AreEqual(current.GetOriginX(), arc.Center.GetX()))
			{
				if ((current.GetOriginY() > next.GetOriginY()) ^ current.IsClockwise())
				{
					box.MinX = arc.Center.GetX() - arc.Radius;
				}
				else
				{
					box.MaxX = right.GetX();
				}
			}
			else if (AngleMath.AreEqual(current.GetOriginY(), arc.Center.GetY()))
			{
				if ((current.GetOriginX() > next.GetOriginX()) ^ current.IsCounterClockwise())
				{
					box.MinY = arc.Center.GetY() - arc.Radius;
				}
				else
				{
					box.MaxY = top.GetY();
				}
			}
			else
			{
				int startQuadrant = ClassifyPoint(current.GetOrigin(), arc, right, top);
				int endQuadrant = ClassifyPoint(next.GetOrigin(), arc, right, top);
				// Between neighbouring quadrants, the single extreme that separates them is added.
				// Between opposite quadrants, the direction picks which two extremes are crossed:
				// for example, from 1 to 3 clockwise adds +X and -Y, and counter-clockwise adds +Y
				// and -X. When both points are in the same quadrant, nothing beyond the chord box
				// is added.
				if (startQuadrant == 1)
				{
					if (endQuadrant == 2)
					{
						box.MaxY = top.GetY();
					}
					else if (endQuadrant == 3)
					{
						if (current.IsClockwise())
						{
							box.MaxX = right.GetX();
							box.MinY = arc.Center.GetY() - arc.Radius;
						}
						else
						{
							box.MaxY = top.GetY();
							box.MinX = arc.Center.GetX() - arc.Radius;
						}
					}
					else if (endQuadrant == 4)
					{
						box.MaxX = right.GetX();
					}
				}
				else if (startQuadrant == 2)
				{
					if (endQuadrant == 1)
					{
						box.MaxY = top.GetY();
					}
					else if (endQuadrant == 3)
					{
						box.MinX = arc.Center.GetX() - arc.Radius;
					}
					else if (endQuadrant == 4)
					{
						if (current.IsClockwise())
						{
							box.MaxY = top.GetY();
							box.MaxX = right.GetX();
						}
						else
						{
							box.MinX = arc.Center.GetX() - arc.Radius;
							box.MinY = arc.Center.GetY() - arc.Radius;
						}
					}
				}
				else if (startQuadrant == 3)
				{
					if (endQuadrant == 1)
					{
						if (current.IsClockwise())
						{
							box.MinX = arc.Center.GetX() - arc.Radius;
							box.MaxY = top.GetY();
						}
						else
						{
							box.MinY = arc.Center.GetY() - arc.Radius;
							box.MaxX = right.GetX();
						}
					}
					else if (endQuadrant == 2)
					{
						box.MinX = arc.Center.GetX() - arc.Radius;
					}
					else if (endQuadrant == 4)
					{
						box.MinY = arc.Center.GetY() - arc.Radius;
					}
				}
				else if (endQuadrant == 1)
				{
					box.MaxX = right.GetX();
				}
				else if (endQuadrant == 2)
				{
					if (current.IsClockwise())
					{
						box.MinY = arc.Center.GetY() - arc.Radius;
						box.MinX = arc.Center.GetX() - arc.Radius;
					}
					else
					{
						box.MaxX = right.GetX();
						box.MaxY = top.GetY();
					}
				}
				else if (endQuadrant == 3)
				{
					box.MinY = arc.Center.GetY() - arc.Radius;
				}
			}
			d.MinX = Math.Min(d.MinX, box.MinX);
			d.MinY = Math.Min(d.MinY, box.MinY);
			d.MaxX = Math.Max(d.MaxX, box.MaxX);
			d.MaxY = Math.Max(d.MaxY, box.MaxY);
		}
		else
		{
			// The curve's own box is merged into d, keeping bounds collected from earlier segments.
			current.GetFlatCurve().GetTightBBox(out Point3D min, out Point3D max);
			d.MinX = Math.Min(d.MinX, min.X);
			d.MinY = Math.Min(d.MinY, min.Y);
			d.MaxX = Math.Max(d.MaxX, max.X);
			d.MaxY = Math.Max(d.MaxY, max.Y);
		}
		return true;
	}

	/// <summary>
	/// Returns one of four codes from two side tests against the lines from the center through c
	/// and through d: 2 when both tests pass, 1 when only the first passes, 3 when only the second
	/// passes, and 4 when neither passes.
	/// </summary>
	internal static int ClassifyPoint
	(
		Vector2 a,
		ArcGeometry b,
		Vector2 c,
		Vector2 d
	)
	{
		AngleMath.AreEqual(a.GetX(), b.Center.GetX());
		AngleMath.AreEqual(a.GetY(), b.Center.GetY());
		if (PlanarOps.IsLeftOf(b.Center, c, a))
		{
			if (PlanarOps.IsLeftOf(b.Center, d, a))
			{
				return 2;
			}
			return 1;
		}
		if (PlanarOps.IsLeftOf(b.Center, d, a))
		{
			return 3;
		}
		return 4;
	}

	/// <summary>
	/// Returns the signed sum of crossings for point b over all segments, which is 0 for open or
	/// degenerate contours.
	/// </summary>
	public static int CountCrossings(Contour a, Vector2 b)
	{
		if (!a.IsLoop() || a.VertexCount() == 0 || (a.VertexCount() == 1 && a[0].GetSegmentKind() != 2))
		{
			return 0;
		}
		int c = 0;
		a.ApplySegments(a, b, ref c);
		return c;
	}

	/// <summary>
	/// Picks the crossing rule from the start vertex's segment kind and adds that segment's signed
	/// contribution for point d into e.
	/// </summary>
	public static bool AccumulateWinding
	(
		Contour a,
		uint b,
		uint c,
		Vector2 d,
		ref int e
	)
	{
		BulgedSegment p = a.vertices[(int)b];
		BulgedSegment p2 = a.vertices[(int)c];
		if (p.GetSegmentKind() == 0)
		{
			CountLineCrossing(d, p, p2, ref e);
		}
		else if (p.GetSegmentKind() == 1)
		{
			CountSegmentCrossing(p, p2, d, ref e);
		}
		else
		{
			CountCurveCrossing(p, p2, d, ref e);
		}
		return true;
	}

	private static void CountCurveCrossing
	(
		BulgedSegment a,
		BulgedSegment b,
		Vector2 c,
		ref int d
	)
	{
		// A NURBS curve lies inside the hull of its control points, so a point to the right of
		// every control point cannot be hit by a rightward ray.
		double maxX = double.MinValue;
		foreach (Point4D item in a.GetFlatCurve().ControlPoints)
		{
			Point3D euclid = item.Euclid;
			if (euclid.X > maxX)
			{
				maxX = euclid.X;
			}
		}
		if (c.GetX() > maxX)
		{
			return;
		}
		// The ray runs to 10% past the largest control X: maxX = 10 gives endX = 11. When maxX is
		// 0, endX is also 0, and a point at x = 0 returns here through the 1E-12 check.
		double endX = maxX + 0.1 * Math.Abs(maxX);
		if (endX - c.GetX() < 1E-12)
		{
			return;
		}
		Line line = new Line(c.GetX(), c.GetY(), endX, c.GetY());
		Curve curve = a.GetFlatCurve();
		curve.ControlBoundingBox(out Point3D min, out Point3D max);
		line.GetNurbsForm().ControlBoundingBox(out Point3D lineMin, out Point3D lineMax);
		double curveDiagonal = new Size3D(min, max).Diagonal;
		double lineDiagonal = new Size3D(lineMin, lineMax).Diagonal;
		double diagonal = Math.Min(curveDiagonal, lineDiagonal);
		Point3D[] intersections = Utility.SearchIntersections(curve, line.GetNurbsForm(), 1E-08, diagonal, true, 0.0, null);
		double tolerance = 1E-06;
		bool atEnd = false;
		bool atStart = false;
		Vector3D[] tangents = new Vector3D[intersections.Length];
		bool[] skipped = new bool[intersections.Length];
		Point4D[] controlPoints = curve.ControlPoints;
		int last = controlPoints.Length - 1;
		bool needsBox = true;
		Point3D boxMin = null;
		Point3D boxMax = null;
		Interval domain = curve.Domain;
		double domainTolerance = domain.Length * 0.0001;
		for (int i = 0; i < intersections.Length; i++)
		{
			curve.Project(intersections[i], out double u);
			// Hits farther than 1E-06 (squared) from their projection onto the curve are marked
			// skipped and add nothing.
			if (Point3D.DistanceSquared(intersections[i], curve.PointAt(u)) > tolerance)
			{
				skipped[i] = true;
				continue;
			}
			// The cast requires SearchIntersections to return InterPoint instances; it throws
			// InvalidCastException otherwise.
			InterPoint interPoint = (InterPoint)intersections[i];
			tangents[i] = curve.TangentAt(interPoint.u);
			// This flags hits at the curve's ends: the y must match the end control point, and u
			// must lie within 0.01% of the domain length of that end.
			if (Math.Abs(interPoint.Y - controlPoints[0].Euclid.Y) < tolerance)
			{
				atStart |= Math.Abs(interPoint.u - domain.Low) < domainTolerance;
			}
			if (Math.Abs(interPoint.Y - controlPoints[last].Euclid.Y) < tolerance)
			{
				atEnd |= Math.Abs(interPoint.u - domain.High) < domainTolerance;
			}
			// A tangent touch at the curve's lowest or highest y, within -1E-08, is only a graze
			// of the ray, so it is skipped rather than counted.
			if (interPoint.IsTangent)
			{
				if (needsBox)
				{
					needsBox = false;
					curve.GetTightBBox(out boxMin, out boxMax);
				}
				bool belowMin = boxMin.Y - interPoint.Y >= -1E-08;
				bool aboveMax = interPoint.Y - boxMax.Y >= -1E-08;
				if (belowMin | aboveMax)
				{
					skipped[i] = true;
				}
			}
		}
		// For an open curve hit at an end point, the tangents are not used. The curve is replaced
		// by an arc of bulge 0.2, negated when the curve's plane normal points to -Z, between its
		// ends (snapped to the vertex origins when they lie within LinearTolerance), and that arc
		// is counted instead.
		if (!curve.IsClosed && (atStart | atEnd))
		{
			curve.IsPlanar(0.0001, out Plane plane);
			bool flipped = plane.AxisZ.Z < 0.0;
			double squaredTolerance = AngleMath.LinearTolerance * AngleMath.LinearTolerance;
			bool startMatches = Point3D.DistanceSquared(new Point3D(a.GetOrigin().GetX(), a.GetOrigin().GetY()), controlPoints[0].Euclid) < squaredTolerance;
			bool endMatches = Point3D.DistanceSquared(new Point3D(b.GetOrigin().GetX(), b.GetOrigin().GetY()), controlPoints[last].Euclid) < squaredTolerance;
			Vector2 start = startMatches ? a.GetOrigin() : new Vector2(controlPoints[0].X, controlPoints[0].Y);
			Vector2 end = endMatches ? b.GetOrigin() : new Vector2(controlPoints[last].X, controlPoints[last].Y);
			double bulge = 0.2;
			BulgedSegment chordStart = new BulgedSegment(start, flipped ? -bulge : bulge);
			BulgedSegment chordEnd = new BulgedSegment(end, 0.0);
			CountSegmentCrossing(chordStart, chordEnd, c, ref d);
			return;
		}
		// Each kept hit adds +1 when the curve's tangent there points upward (Y > 0) and -1
		// otherwise, matching the sign convention of the straight-line rule.
		for (int k = 0; k < intersections.Length; k++)
		{
			if (!skipped[k])
			{
				if (tangents[k].Y > 0.0)
				{
					d++;
				}
				else
				{
					d--;
				}
			}
		}
	}

	public static void CountLineCrossing
	(
		Vector2 a,
		BulgedSegment b,
		BulgedSegment c,
		ref int d
	)
	{
		// The y test is half-open, so the start vertex counts as at-or-below and the end as
		// strictly above. For a point at y = 1, the edge 0→1 is not counted (1 > 1 fails) but the
		// edge 1→2 is, so a shared vertex is counted once.
		if (b.GetOriginY() <= a.GetY())
		{
			if (c.GetOriginY() > a.GetY() && PlanarOps.IsLeftOf(b.GetOrigin(), c.GetOrigin(), a))
			{
				d++;
			}
		}
		else if (c.GetOriginY() <= a.GetY() && !PlanarOps.IsLeftOf(b.GetOrigin(), c.GetOrigin(), a))
		{
			d--;
		}
	}

	public static bool IsPointWithinArc
	(
		BulgedSegment a,
		BulgedSegment b,
		Vector2 c
	)
	{
		ArcGeometry arc = CurveGeometry.ComputeArcCenter(a, b);
		// Tests for being strictly inside the arc's full circle, not only inside the arc's segment
		// region.
		return PlanarOps.SquaredDistance(arc.Center, c) < arc.Radius * arc.Radius;
	}

	public static void CountSegmentCrossing
	(
		BulgedSegment a,
		BulgedSegment b,
		Vector2 c,
		ref int d
	)
	{
		// This applies the chord rule of CountLineCrossing and corrects it for the bulge. A point
		// on the bulge side of the chord is counted by whether it is inside the arc's circle. When
		// both ends are above or both are below the point, the bulge can still cross its y, which
		// the x-range checks catch. The left test includes points on the chord only for clockwise
		// arcs.
		bool counterClockwise = a.IsCounterClockwise();
		bool pointIsLeft = (!counterClockwise) ? PlanarOps.IsLeftOrOn(a.GetOrigin(), b.GetOrigin(), c) : PlanarOps.IsLeftOf(a.GetOrigin(), b.GetOrigin(), c);
		if (a.GetOriginY() <= c.GetY())
		{
			if (b.GetOriginY() > c.GetY())
			{
				if (counterClockwise)
				{
					if (pointIsLeft)
					{
						d++;
					}
					else if (IsPointWithinArc(a, b, c))
					{
						d++;
					}
				}
				else if (pointIsLeft && !IsPointWithinArc(a, b, c))
				{
					d++;
				}
			}
			else if (counterClockwise && !pointIsLeft)
			{
				if (b.GetOriginX() < c.GetX() && c.GetX() < a.GetOriginX() && IsPointWithinArc(a, b, c))
				{
					d++;
				}
			}
			else if (!counterClockwise && pointIsLeft && a.GetOriginX() < c.GetX() && c.GetX() < b.GetOriginX() && IsPointWithinArc(a, b, c))
			{
				d--;
			}
		}
		else if (b.GetOriginY() <= c.GetY())
		{
			if (counterClockwise)
			{
				if (!pointIsLeft && !IsPointWithinArc(a, b, c))
				{
					d--;
				}
			}
			else if (pointIsLeft)
			{
				if (IsPointWithinArc(a, b, c))
				{
					d--;
				}
			}
			else
			{
				d--;
			}
		}
		else if (counterClockwise && !pointIsLeft)
		{
			if (a.GetOriginX() < c.GetX() && c.GetX() < b.GetOriginX() && IsPointWithinArc(a, b, c))
			{
				d++;
			}
		}
		else if (!counterClockwise && pointIsLeft && b.GetOriginX() < c.GetX() && c.GetX() < a.GetOriginX() && IsPointWithinArc(a, b, c))
		{
			d--;
		}
	}

	internal static BoundaryPath ToCurveBoundary(Contour a)
	{
		return ToCurveBoundaries(new Contour[1] { a }, false)[0];
	}

	/// <summary>
	/// Builds one BoundaryPath per contour, holding one box per segment. When b is true, each input
	/// contour is marked closed first, which changes the caller's objects.
	/// </summary>
	internal static BoundaryPath[] ToCurveBoundaries(IList<Contour> a, bool b)
	{
		BoundaryPath[] boundaries = new BoundaryPath[a.Count];
		int firstIndex = 0;
		int lastIndex = a.Count - 1;
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			Contour contour = a[i];
			if (b)
			{
				contour.SetClosed(a: true);
			}
			// An open outline has one box fewer than it has vertices; an empty one has none.
			uint capacity = (contour.IsLoop() || contour.VertexCount() == 0) ? contour.VertexCount() : contour.VertexCount() - 1u;
			boundaries[i] = new BoundaryPath(capacity);
			// The j + 1 < count test avoids computing VertexCount() - 1, which would wrap to
			// uint.MaxValue on an empty contour.
			for (uint j = 0u; j + 1u < contour.VertexCount(); j++)
			{
				Bounds4 box = CurveGeometry.ComputeBoundingBox(contour.vertices[(int)j], contour.vertices[(int)j + 1]);
				boundaries[i].AddBox(box.MinX, box.MinY, box.MaxX, box.MaxY);
			}
			// The closing box spans the tail to vertex 0; for a single-vertex loop, that is vertex
			// 0 to itself.
			if (contour.IsLoop() && contour.VertexCount() > 0)
			{
				Bounds4 box2 = CurveGeometry.ComputeBoundingBox(contour.TailVertex(), contour.vertices[0]);
				boundaries[i].AddBox(box2.MinX, box2.MinY, box2.MaxX, box2.MaxY);
			}
			// Build runs once, after every box of this contour has been added.
			boundaries[i].Build();
		}
		return boundaries;
	}

	/// <summary>
	/// Returns the signed area, half the summed cross terms, so its sign follows the winding
	/// direction. For the closed square (0,0),(1,0),(1,1),(0,1) with zero bulges, the pair terms
	/// are 0, 0, 1 and 1, so the result is 2 / 2 = 1.
	/// </summary>
	public static double Area(Contour a)
	{
		if (!a.IsLoop() || a.VertexCount() == 0 || (a.VertexCount() == 1 && a[0].GetSegmentKind() != 2))
		{
			return 0.0;
		}
		double a2 = 0.0;
		a.ApplySegments(a, ref a2);
		return a2 / 2.0;
	}

	public static bool AccumulateArea
	(
		uint a,
		uint b,
		Contour c,
		ref double d
	)
	{
		// A curve segment is tessellated with Regen, and the cross products of consecutive
		// tessellation points are added in place of the chord term.
		if (c.vertices[(int)a].GetSegmentKind() == 2)
		{
			c.vertices[(int)a].GetFlatCurve().Regen(Utility.RegenTolerance);
			Vector2[] curvePoints = c.vertices[(int)a].GetFlatCurve().Vertices.Select(o => new Vector2(o.X, o.Y)).ToArray();
			for (int j = 1; j < curvePoints.Length; j++)
			{
				d += Cross(curvePoints[j - 1].GetX(), curvePoints[j - 1].GetY(), curvePoints[j].GetX(), curvePoints[j].GetY());
			}
			return true;
		}
		double chordTerm = c.vertices[(int)a].GetOriginX() * c.vertices[(int)b].GetOriginY() - c.vertices[(int)a].GetOriginY() * c.vertices[(int)b].GetOriginX();
		if (!c.vertices[(int)a].IsStraight())
		{
			// Adds twice the circular segment between chord and arc: the sweep is 4·atan(bulge),
			// and the doubled sector θr² minus the doubled triangle chord·(r - sagitta). With
			// bulge 1 and chord 2, θ = π, r = 1 and sagitta = 1, so the term is π, twice a
			// semicircle's area of π/2.
			double bulge = Math.Abs(c.vertices[(int)a].GetBulge());
			double sweepAngle = 4.0 * Math.Atan(bulge);
			double chordLength = Vector2.Magnitude(Vector2.Subtract(c.vertices[(int)b].GetOrigin(), c.vertices[(int)a].GetOrigin()));
			double radius = chordLength * (bulge * bulge + 1.0) / (4.0 * bulge);
			double sagitta = bulge * chordLength / 2.0;
			double apothem = radius - sagitta;
			double sectorTerm = sweepAngle * radius * radius;
			double triangleTerm = chordLength * apothem;
			double segmentTerm = sectorTerm - triangleTerm;
			if (c.vertices[(int)a].IsClockwise())
			{
				segmentTerm = 0.0 - segmentTerm;
			}
			chordTerm += segmentTerm;
		}
		d += chordTerm;
		return true;
	}

	private static double Cross(double a, double b, double c, double d)
	{
		// This is the 2D cross product of (a, b) and (c, d); a shoelace term counts twice the
		// signed triangle area with the origin.
		return (a)*(d)-(c)*(b);
	}

	public static void AppendPoint
	(
		Contour a,
		BulgedSegment b
	)
	{
		// A point within LinearTolerance of the tail adds no zero-length segment. Instead, it
		// overwrites the tail's bulge, curve, flag and anchors while keeping the tail's origin.
		double tolerance = AngleMath.LinearTolerance;
		if (a.VertexCount() == 0)
		{
			a.AddVertex(b);
		}
		else if (Vector2.AreEqualWithTolerance(a.TailVertex().GetOrigin(), b.GetOrigin(), tolerance))
		{
			a.TailVertex().SetBulge(b.GetBulge());
			a.TailVertex().SetCurve(b.GetCurve());
			a.TailVertex().SetClosed(b.IsClosed());
			a.TailVertex().SetStartAnchor(b.GetStartAnchor());
			a.TailVertex().SetEndAnchor(b.GetEndAnchor());
		}
		else
		{
			a.AddVertex(b);
		}
	}

	public static void Reverse2
	(
		Contour a
	)
	{
		if (a.VertexCount() == 0 || (a.VertexCount() == 1 && a[0].GetSegmentKind() != 2))
		{
			return;
		}
		// VerticesCopy shares the segment objects, so SetClosed on its items changes the contour.
		// Each run of closed-flagged vertices is shifted one position forward; when the scan wraps
		// to index 0, vertex 0 is flagged only if the contour itself is closed, and the scan ends.
		for (int i = 0; i < a.VerticesCopy().Count; i++)
		{
			if (a.VerticesCopy()[i].IsClosed())
			{
				int previousIndex = (i + a.VerticesCopy().Count - 1) % a.VerticesCopy().Count;
				a.VerticesCopy()[i].SetClosed(false);
				a.VerticesCopy()[i].SetEndAnchor(a.VerticesCopy()[previousIndex].GetStartAnchor());
				do
				{
					i = (i + 1) % a.VerticesCopy().Count;
				}
				while (a.VerticesCopy()[i].IsClosed() && i != 0);
				if (i != 0)
				{
					a.VerticesCopy()[i].SetClosed(true);
					continue;
				}
				if (a.IsClosed())
				{
					a.VerticesCopy()[i].SetClosed(true);
				}
				break;
			}
		}
		List<BulgedSegment> segments = a.Vertices();
		ListHelpers.RotateSwap(0, a.VerticesCopy().Count, segments);
		a.SetVertices(segments);
		// After the reorder, segment data shifts back by one with negated bulges and reversed
		// curves, because each segment is now traversed the other way. Bulges [p, q, r] become
		// [-q, -r, -p].
		double firstBulge = a.vertices[0].GetBulge();
		Curve firstCurve = a.vertices[0].GetCurve();
		for (uint j = 1u; j < a.VertexCount(); j++)
		{
			a.vertices[(int)j - 1].SetBulge(0.0 - a.vertices[(int)j].GetBulge());
			a.vertices[(int)j - 1].SetCurve(a.vertices[(int)j].GetCurve());
			if (a.vertices[(int)j - 1].GetCurve() != null)
			{
				a.vertices[(int)j - 1].GetCurve().Reverse();
			}
		}
		a.TailVertex().SetBulge(0.0 - firstBulge);
		a.TailVertex().SetCurve(firstCurve);
		if (firstCurve != null)
		{
			firstCurve.Reverse();
		}
		// Start and end anchors are swapped on every vertex to match the reversed direction.
		foreach (BulgedSegment item in a.vertices)
		{
			object startAnchor = item.GetStartAnchor();
			item.SetStartAnchor(item.GetEndAnchor());
			item.SetEndAnchor(startAnchor);
		}
	}

	/// <summary>
	/// Returns a new contour that follows a, with arcs flattened into chords whose deviation from
	/// the arc stays within b. An open contour gets its tail vertex added at the end, because no
	/// segment ends there.
	/// </summary>
	public static Contour Offset
	(
		Contour a,
		double b
	)
	{
		Contour contour = new Contour();
		contour.SetClosed(a.IsLoop());
		a.ApplySegments(a, contour, b);
		if (!a.IsLoop())
		{
			contour.AddVertex(a.TailVertex());
		}
		return contour;
	}

	public static bool SampleOffset
	(
		Contour a,
		Contour b,
		double c,
		uint d,
		uint e
	)
	{
		BulgedSegment p = a.vertices[(int)d];
		BulgedSegment p2 = a.vertices[(int)e];
		if (p.IsStraight())
		{
			b.AddVertex(p);
			return true;
		}
		ArcGeometry arc = CurveGeometry.ComputeArcCenter(p, p2);
		// Arcs with a radius below the tolerance cannot be sampled this way, so their start vertex
		// is copied with its bulge kept.
		if (arc.Radius < c + 1E-08)
		{
			b.AddVertex(p);
			return true;
		}
		double startAngle = PlanarOps.DirectionAngle(arc.Center, p.GetOrigin());
		double endAngle = PlanarOps.DirectionAngle(arc.Center, p2.GetOrigin());
		double sweepAngle = Math.Abs(AngleMath.AngleDelta(startAngle, endAngle));
		c = Math.Abs(c);
		// A chord with sagitta c subtends 2·acos(1 - c/r). With r = 10 and c = 0.1 that is about
		// 0.283 rad, so a quarter arc takes 6 steps, which are then evened to 15° each.
		double stepAngle = Math.Abs(2.0 * Math.Acos(1.0 - c / arc.Radius));
		uint stepCount = (uint)Math.Ceiling(sweepAngle / stepAngle);
		stepAngle = sweepAngle / (double)stepCount;
		// The step is negated for clockwise arcs, so sampled angles run from the start point in
		// the arc's own direction.
		if (p.IsClockwise())
		{
			stepAngle = 0.0 - stepAngle;
		}
		b.AddVertex(p.GetOriginX(), p.GetOriginY(), 0.0, null, false, null, null);
		// The arc's end point is not added here; it arrives as the next segment's start vertex, or
		// as the tail added by Offset.
		for (uint i = 1u; i < stepCount; i++)
		{
			double angle = (double)i * stepAngle + startAngle;
			b.AddVertex(arc.Radius * Math.Cos(angle) + arc.Center.GetX(), arc.Radius * Math.Sin(angle) + arc.Center.GetY(), 0.0, null, false, null, null);
		}
		return true;
	}

	public static Contour Simplify
	(
		Contour a,
		double b
	)
	{
		Contour contour = new Contour();
		contour.SetClosed(a.IsLoop());
		if (a.VertexCount() == 0)
		{
			return contour;
		}
		contour.Vertices().Capacity = (int)a.VertexCount();
		contour.AddVertex(a.vertices[0]);
		uint index = 1u;
		uint lastIndex = a.VertexCount() - 1;
		// Each vertex within tolerance b of the kept tail is merged into it, keeping only the
		// later bulge. For tolerance 0.01, (0,0),(0,0.001),(1,0) becomes (0,0) with the second
		// bulge, then (1,0).
		while (index <= lastIndex)
		{
			if (Vector2.AreEqualWithTolerance(contour.TailVertex().GetOrigin(), a.vertices[(int)index].GetOrigin(), b))
			{
				contour.TailVertex().SetBulge(a.vertices[(int)index].GetBulge());
			}
			else
			{
				contour.AddVertex(a.vertices[(int)index]);
			}
			index++;
		}
		// On a closed contour, a tail that coincides with vertex 0 would form a zero-length
		// closing segment, so it is dropped.
		if (contour.IsLoop() && contour.VertexCount() > 1 && Vector2.AreEqualWithTolerance(contour.TailVertex().GetOrigin(), contour.vertices[0].GetOrigin(), b))
		{
			List<BulgedSegment> trimmedVertices = contour.VerticesCopy();
			trimmedVertices.RemoveAt(contour.Vertices().Count - 1);
			contour.SetVertices(trimmedVertices);
		}
		return contour;
	}

	public static double Length(Contour a)
	{
		if (a.VertexCount() == 0 || (a.VertexCount() == 1 && (!a.IsLoop() || a[0].GetSegmentKind() != 2)))
		{
			return 0.0;
		}
		double totalLength = 0.0;
		a.ApplySegments(ref totalLength, a);
		return totalLength;
	}

	public static bool AccumulateLength
	(
		uint a,
		uint b,
		ref double c,
		Contour d
	)
	{
		// Adds the length of the segment from vertex a to vertex b, however its kind is measured
		// by ComputeLength.
		c += CurveGeometry.ComputeLength(d.vertices[(int)a], d.vertices[(int)b]);
		return true;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// A header line is written only for closed contours, followed by one line per vertex with
		// x, y and bulge.
		if (IsClosed())
		{
			stringBuilder.AppendLine(StringResources.GetString(923196289));
		}
		foreach (BulgedSegment item in VerticesCopy())
		{
			stringBuilder.Append(StringResources.GetString(923163388))
				.Append(item.GetOrigin().GetX())
				.Append(StringResources.GetString(923167762))
				.Append(item.GetOrigin().GetY())
				.Append(StringResources.GetString(923167762))
				.Append(item.bulge)
				.AppendLine(StringResources.GetString(923163380));
		}
		return stringBuilder.ToString();
	}

	public object Clone()
	{
		Contour contour = new Contour();
		contour.SetClosed(IsClosed());
		int firstIndex = 0;
		int lastIndex = vertices.Count - 1;
		// Each vertex is re-added through AddVertex, so the clone holds new segment objects, and
		// source is not carried over.
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			contour.AddVertex(vertices[i]);
		}
		return contour;
	}
}
