/*
 * Clips lines and polylines against planar regions. ClipLineToRegion gathers the points where a
 * line crosses each contour curve, sorts them along the line and pairs them into pieces. A
 * crossing at a joint between two curves is counted once, through a chain of helpers that compare
 * tangents and normals on both sides. SplitSegmentByRegion cuts a 2D segment at contour crossings
 * and labels each piece inside or outside by testing its midpoint. ClipPolyline2D and
 * ClipPolyline3D use the same midpoint test to join the inside pieces of consecutive edges into
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class RegionLineSplitter
{
	public RegionLineSplitter()
	{
	}

	/// <summary>
	/// Clips a line against a region by gathering crossing points with every contour curve,
	/// ordering them along the line's direction and pairing them into segments.
	/// </summary>
	public static Line[] ClipLineToRegion(Line line, Region region)
	{
		List<Point3D> DoubleLineList = new List<Point3D>();
		foreach (ICurve loop in region.ContourList)
		{
			var iCurveArray = loop.GetIndividualCurves();
			for (int i = 0; i < iCurveArray.Length; i++)
			{
				// Helpers may advance i past curves they already handled, such as a run lying
				// along the line, so the loop resumes after them. After a wrap to the first curve,
				// i is set to the array length, which ends the loop.
				DoubleLineList.AddRange(CollectIntersectionPoints(region, line, iCurveArray[i], iCurveArray, ref i));
			}
		}

		// Points are paired in sorted order, first with second, third with fourth; with an odd
		// count the last point gets no line, so 5 points give 2 lines.
		Line[] lineArray = new Line[DoubleLineList.Count / 2];

		// Bubble sort on the projection onto the line's direction orders points along the line.
		Vector3D dir = line.StartTangent;
		for (int i = 0; i < DoubleLineList.Count - 1; i++)
		{
			for (int j = DoubleLineList.Count - 1; j > i; j--)
			{
				// Only X and Y enter the projection, so the ordering assumes the line lies in the
				// XY plane.
				if (DoubleLineList[j].X * dir.X + DoubleLineList[j].Y * dir.Y < DoubleLineList[j - 1].X * dir.X + DoubleLineList[j - 1].Y * dir.Y)
				{
					Point3D p = DoubleLineList[j];
					DoubleLineList[j] = DoubleLineList[j - 1];
					DoubleLineList[j - 1] = p;
				}
			}
		}
		for (int i = 0; i < DoubleLineList.Count - 1; i += 2)
		{
			var mline = new Line(DoubleLineList[i], DoubleLineList[i + 1]);

			lineArray[i / 2] = mline;
		}


		return lineArray.Where(x => x != null).ToArray();
	}

	private static Point3D[] CollectIntersectionPoints(Region polyRegion, Line line, ICurve curve, ICurve[] iCurvesArr, ref int i)
	{
		Segment3D segm;
		double offset = polyRegion.BoxSize.Diagonal;
		Segment2D currSegm;
		Point2D ptInt1, ptInt2;

		// A curve starting where the line starts and heading the same way is treated as
		// overlapping, and the overlap endpoints are returned directly, using the box diagonal as
		// the tolerance.
		if (line.StartPoint == curve.StartPoint && line.StartTangent == curve.StartTangent)
		{
			Segment2D lineSegment = new Segment2D(line.StartPoint, line.EndPoint);
			currSegm = new Segment2D(curve.StartPoint, curve.EndPoint);
			if (Segment2D.Intersection(lineSegment, currSegm, out ptInt1, out ptInt2, offset) == segmentIntersectionType.OverlapInSegment)
			{
				return new[] { new Point3D(ptInt1.X, ptInt1.Y), new Point3D(ptInt2.X, ptInt2.Y) };
			}
		}
		var previousNormal = curve.NormalAt(curve.Domain.High);
		// A curve whose end tangent is parallel to the line and whose normal there is zero yields
		// no points.
		if (Vector3D.AreParallel(line.Tangent, curve.EndTangent) && previousNormal.IsZero)
		{
			return new Point3D[0];
		}

		var ptList = new List<Point3D>();

		ICurve nextCurve = i >= iCurvesArr.Length - 1 ? iCurvesArr[0] : iCurvesArr[i + 1];

		var intElem = line.IntersectWith(iCurvesArr[i]);
		segm = new Segment3D(line.StartPoint, line.EndPoint);
		double t = segm.Project(iCurvesArr[i].EndPoint);
		// A curve end lying on the line, within 1e-9 times the box diagonal (10E-10), is a joint.
		// Both curves at the joint decide whether it counts, and a null answer is filtered out
		// below.
		if (Point3D.Distance(iCurvesArr[i].EndPoint, segm.PointAt(t)) <= Point3D.Distance(polyRegion.BoxMin, polyRegion.BoxMax) * 10E-10)
		{
			ptList.Add(isIntersectionWithOtherLoopCurves(line, curve, nextCurve, iCurvesArr, ref i));
		}

		foreach (Point3D ptInter in intElem)
		{
			double z;
			curve.Project(ptInter, out z);
			// Interior crossings are kept only if isPointIntersection accepts them; curve ends are
			// left to the joint test so that a joint is not counted twice.
			if (isPointIntersection(polyRegion, line, curve, ptInter, z))
				ptList.Add(ptInter);
		}
		return ptList.Where(x => x != null).ToArray();
	}

	private static Point3D isIntersectionAtCurveJoint(Line line, ICurve curCurve, ICurve nextCurve, ICurve[] curveArray, ref int i)
	{
		ICurve iCurve = curCurve;
		var previousNormal = iCurve.NormalAt(iCurve.Domain.High);
		ICurve nCurve = nextCurve;
		var currentNormal = nCurve.NormalAt(nCurve.Domain.Low);
		// When the following curve runs along the line, curves are skipped until one leaves it.
		if (Vector3D.AreParallel(line.Tangent, nextCurve.StartTangent) && currentNormal.IsZero)
		{
			return isIntersectionWithParallelSameDirectedCurves(line, curCurve, nextCurve, curveArray, ref i);
		}
		// Normals pointing opposite ways (angle within 1e-12 of pi) count the end point, and
		// normals pointing the same way return null. Otherwise the tangent-based test decides.
		if (!previousNormal.IsZero && !currentNormal.IsZero && Vector3D.AreParallel(previousNormal, currentNormal))
		{
			double angle = Vector3D.AngleBetween(currentNormal, previousNormal);
			if (angle > Math.PI - 1E-12 && angle < Math.PI + 1E-12)
				return curCurve.EndPoint;
		}
		else
			return isIntersectionWithNonParallelCurves(line, curCurve, nextCurve, previousNormal, currentNormal);
		return null;
	}

	private static Point3D isIntersectionWithParallelSameDirectedCurves(Line line, ICurve curCurve, ICurve nextCurve, ICurve[] curveArray, ref int i)
	{
		bool isnextCurveCounterZero = false;
		ICurve iCurve;
		Interval domain;
		Vector3D vector3D;
		do
		{
			i = i + 1;
			if (i == curveArray.Length)
			{
				i = 0;
				isnextCurveCounterZero = true;
			}
			nextCurve = i == curveArray.Length - 1 ? curveArray[0] : curveArray[i + 1];
			iCurve = nextCurve;
			domain = nextCurve.Domain;
			vector3D = iCurve.NormalAt(domain.Low);
		}
		while (Vector3D.AreParallel(line.Tangent, nextCurve.StartTangent) && vector3D.IsZero);

		Point3D pt = isIntersectionWithOtherLoopCurves(line, curCurve, nextCurve, curveArray, ref i);
		// After a wrap, i is set to the array length so that the caller's curve loop stops instead
		// of revisiting curves.
		if (isnextCurveCounterZero)
			i = curveArray.Length;
		return pt;
	}

	private static Point3D isIntersectionWithNonParallelCurves(Line line, ICurve curCurve, ICurve nextCurve, Vector3D previousNormal, Vector3D currentNormal)
	{
		// If the next curve starts along the line, the current curve's reversed end tangent stands
		// in for previousNormal; otherwise the next curve's start tangent replaces currentNormal.
		if (Vector3D.AreParallel(line.Tangent, nextCurve.StartTangent))
		{
			previousNormal = -1 * curCurve.EndTangent;
		}
		else
			currentNormal = nextCurve.StartTangent;

		double mcurrentAngle = Vector2D.SignedAngleBetween(new Vector2D(line.Tangent.X, line.Tangent.Y), new Vector2D(currentNormal.X, currentNormal.Y));
		double mpreviousAngle = Vector2D.SignedAngleBetween(new Vector2D(line.Tangent.X, line.Tangent.Y), new Vector2D(previousNormal.X, previousNormal.Y));
		double angle = mcurrentAngle * mpreviousAngle;

		mcurrentAngle = Math.Abs(mcurrentAngle);
		mpreviousAngle = Math.Abs(mpreviousAngle);
		if ((mcurrentAngle < Math.PI + 1E-12 && mcurrentAngle > Math.PI - 1E-12)
			|| (mpreviousAngle < Math.PI + 1E-12 && mpreviousAngle > Math.PI - 1E-12))
			angle = 0.0;

		// A negative product means the two directions lie on opposite sides of the line, and then
		// the joint counts; for example angles 0.4 and -0.7 give -0.28. An angle with magnitude pi
		// zeroes the product first.
		if (angle < -1E-12)
			return curCurve.EndPoint;
		return null;
	}

	private static Point3D isIntersectionWithOtherLoopCurves(Line line, ICurve curCurve, ICurve nextCurve, ICurve[] curveArray, ref int i)
	{
		if (i >= curveArray.Length)
			return null;
		// Signed angles from the line to the tangents on both sides of the joint. A positive
		// product, such as 0.5 times 0.3, means the contour passes through the line, so the joint
		// point is returned. A near-zero product goes to the joint analysis, and a negative one
		// returns null.
		double currentAngle = Vector2D.SignedAngleBetween(new Vector2D(line.Tangent.X, line.Tangent.Y), new Vector2D(nextCurve.StartTangent.X, nextCurve.StartTangent.Y));
		double previousAngle = Vector2D.SignedAngleBetween(new Vector2D(line.Tangent.X, line.Tangent.Y), new Vector2D(curCurve.EndTangent.X, curCurve.EndTangent.Y));
		double angle = currentAngle * previousAngle;
		if (Vector3D.AreParallel(line.Tangent, nextCurve.StartTangent) || Vector3D.AreParallel(line.Tangent, curCurve.EndTangent))
			angle = 0.0;
		if (angle > 1E-12)
			return curveArray[i].EndPoint;
		if (angle > -1E-12 && angle < 1E-12)
		{
			return isIntersectionAtCurveJoint(line, curCurve, nextCurve, curveArray, ref i);
		}
		return null;
	}

	private static bool isPointIntersection(Region polyRegion, Line line, ICurve curCurve, Point3D intPoint, double intPointParam)
	{
		// Rejects a point where the curve is tangent to the line, read at the parameter the
		// InterPoint carries. Points within the joint tolerance of either curve end are also
		// rejected.
		if (Vector3D.AreParallel(curCurve.TangentAt(((InterPoint)intPoint).s), line.Tangent))
			return false;
		if (Point3D.Distance(intPoint, curCurve.StartPoint) <= Point3D.Distance(polyRegion.BoxMin, polyRegion.BoxMax) * 10E-10)
			return false;
		if (Point3D.Distance(intPoint, curCurve.EndPoint) <= Point3D.Distance(polyRegion.BoxMin, polyRegion.BoxMax) * 10E-10)
			return false;
		return true;
	}

	public static Tuple<Segment2D, bool>[] SplitSegmentByRegion(Segment2D ln, PolyRegion2D pRegion, Comparison<Point2D> compare)
	{
		bool vl = false;
		List<Point2D> int_pts = new List<Point2D>();
		List<Tuple<Segment2D, bool>> vis = new List<Tuple<Segment2D, bool>>();

		foreach (Polygon2D p in pRegion.ContourList)
			int_pts.AddRange(p.IntersectWith(ln));
		// The segment's own endpoints join the crossings so that the pieces cover it from P0 to
		// P1, sorted by squared distance from P0 by default.
		int_pts.Add(ln.P0); int_pts.Add(ln.P1);
		if (int_pts.Count > 2)
		{
			if (compare == null)
				int_pts.Sort((Point2D a, Point2D b) => (a.AsVector - ln.P0.AsVector).LengthSquared.CompareTo((b.AsVector - ln.P0.AsVector).LengthSquared));
			else
				int_pts.Sort(compare);
		}

		Point2D plastpoint = int_pts[0];
		for (int i = 0; i < int_pts.Count - 1; i++)
		{
			if (int_pts[i].Equals(int_pts[i + 1])) continue;
			// Each interval is classed by whether its midpoint lies inside, and a piece closes
			// only when this flag changes. For example, P0 (0,0), P1 (10,0) and crossings at x 3
			// and 7 give the pieces 0-3 outside, 3-7 inside and 7-10 outside.
			var vl1 = pRegion.IsPointInside(int_pts[i] + (int_pts[i + 1] - int_pts[i]) / 2);
			if (i > 0 && vl != vl1)
			{
				vis.Add(new Tuple<Segment2D, bool>(
					new Segment2D(plastpoint, int_pts[i]),
					vl));
				plastpoint = int_pts[i];
			}
			vl = vl1;
		}
		if (plastpoint != null)
			vis.Add(new Tuple<Segment2D, bool>(
				new Segment2D(plastpoint, int_pts[int_pts.Count - 1]),
				vl));

		return vis.ToArray();
	}

	public static Point2D[][] ClipPolyline2D(Point2D[] pLine, PolyRegion2D pRegion)
	{
		List<Point2D> newLine = new List<Point2D>();
		List<Point2D[]> consPoints = new List<Point2D[]>();
		Point2D plastpoint = null;

		for (int i = 0; i < pLine.Length - 1; i++)
		{
			// An inside piece adds its start point and remembers its end; the first outside piece
			// after that closes the run with the remembered end.
			foreach (Tuple<Segment2D, bool> vis in SplitSegmentByRegion(new Segment2D(pLine[i], pLine[i + 1]), pRegion, null))
			{
				if (vis.Item2)
				{
					newLine.Add(vis.Item1.P0);
					plastpoint = vis.Item1.P1;
				}
				else if (newLine.Count > 0)
				{
					newLine.Add(plastpoint);
					consPoints.Add(newLine.ToArray());
					newLine.Clear();
				}
			}
		}

		if (newLine.Count > 0 && plastpoint != null)
		{
			// An open run that ends where the first run starts, as on a closed polyline, is
			// prepended to that run instead of being kept apart.
			if (consPoints.Count > 0 && plastpoint.Equals(consPoints[0][0]))
				consPoints[0] = newLine.Concat(consPoints[0]).ToArray();
			else
			{
				newLine.Add(plastpoint);
				consPoints.Add(newLine.ToArray());
			}
		}
		return consPoints.ToArray();
	}

	public static Point3D[][] ClipPolyline3D(Point3D[] pLine, Region pRegion)
	{
		List<Point3D> newLine = new List<Point3D>();
		List<Point3D[]> consPoints = new List<Point3D[]>();
		Point3D plastpoint = null;
		bool vl = false;

		for (int i = 0; i < pLine.Length - 1; i++)
		{
			// Each edge is rebuilt from X and Y only, so the Z values of the polyline are dropped.
			var ln = new Line(pLine[i].X, pLine[i].Y, pLine[i + 1].X, pLine[i + 1].Y);
			List<Point3D> int_pts = new List<Point3D>();
			foreach (ICurve p in pRegion.ContourList)
			{
				int_pts.AddRange(ln.IntersectWith(p));
			}
			int_pts.Add(ln.StartPoint); int_pts.Add(ln.EndPoint);
			if (int_pts.Count > 2)
				int_pts.Sort((Point3D a, Point3D b) => (a.AsVector - ln.StartPoint.AsVector).LengthSquared.CompareTo((b.AsVector - ln.StartPoint.AsVector).LengthSquared));

			for (int j = 0; j < int_pts.Count - 1; j++)
			{
				if (int_pts[j].Equals(int_pts[j + 1])) continue;
				var vl1 = pRegion.IsPointInside(int_pts[j] + (int_pts[j + 1] - int_pts[j]) / 2);
				// vl carries the last flag across edges, so a run can span several edges; it
				// closes at the first outside interval and ends at that interval's start point.
				if (vl1)
				{
					newLine.Add(int_pts[j]);
					plastpoint = int_pts[j + 1];
				}
				else if (vl)
				{
					newLine.Add(int_pts[j]);
					consPoints.Add(newLine.ToArray());
					newLine.Clear();
				}
				vl = vl1;
			}
		}

		if (newLine.Count > 0 && plastpoint != null)
		{
			if (consPoints.Count > 0 && plastpoint.Equals(consPoints[0][0]))
				consPoints[0] = newLine.Concat(consPoints[0]).ToArray();
			else
			{
				newLine.Add(plastpoint);
				consPoints.Add(newLine.ToArray());
			}
		}
		return consPoints.ToArray();
	}
}
