/*
 * Converts 3D trimming curves of a surface into 2D curves in its UV parameter space and assembles
 * them into closed loops for tessellation. SplitCurves sends each piece through TryConvertToCurve,
 * which picks a projection by surface type, fixes seam and pole points and rebuilds a NURBS curve.
 * Static helpers clean, split and chain boundary curves by gap tolerance. IsSeamLoop and
 * BuildTrimmedContours close loops that stop at seams or domain sides by adding trims along the
 * domain border. SplitCurves raises referenceRadius, and the contour and meshing steps reuse it;
 * if no SplitCurves call came first, they see double.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Meshing;
using devDept.Geometry;

/// <summary>
/// Each instance is bound to one surface, whose UV domain, closure flags and side points drive
/// every projection and seam decision below.
/// </summary>
internal sealed class SurfaceTrimmer
{
	readonly Surface surface;
	/// <summary>
	/// Measures the UV extent of a set of curves; it is used only through ComputeMinRadius.
	/// </summary>
	SurfaceBoundsCalculator boundsCalculator;
	/// <summary>
	/// double.MinValue marks a radius not computed yet. SplitCurves replaces it with the largest
	/// minimum radius seen so far, and the contour methods pass it on as the distance tolerance for
	/// meshing and for connecting trims.
	/// </summary>
	double referenceRadius = double.MinValue;

	/// <summary> Initializes a new instance of the <see cref="SurfaceTrimmer" /> class. </summary>
	/// <param name="itsSurface">The its surface.</param>
	public SurfaceTrimmer(Surface itsSurface)
	{
		surface = itsSurface;
		boundsCalculator = new SurfaceBoundsCalculator(surface);
	}

	//remove useless trimmings
	public ICurve[] SplitCurves(ICurve crv, ref int padre)
	{
		// Composite curves are exploded, so each piece becomes its own trim curve.
		ICurve[] cs = crv.GetIndividualCurves();

		double minCurveRadius = referenceRadius;
		// The radius is recomputed on every call for a closed surface and on the first call for an
		// open one. Later calls on an open surface reuse the stored value.
		if (referenceRadius == double.MinValue || surface.IsClosedU || surface.IsClosedV)
		{
			//compute the radius from the size of the curves in the parameter space
			minCurveRadius = ComputeMinRadius(cs);
		}

		// referenceRadius only grows. For example, calls that yield 0.02 and then 0.01 leave it at
		// 0.02, while the second call still works with its own 0.01.
		if (minCurveRadius > referenceRadius) referenceRadius = minCurveRadius;

		List<ICurve> nl = new List<ICurve>();
		for (int i = 0; i < cs.Length; i++)
		{
			ICurve tempCurve0 = cs[i];

			// A piece is dropped when conversion fails or when its UV control polygon is at most
			// 1e-4 of referenceRadius. For example, a referenceRadius of 0.05 gives a cutoff of
			// 5e-6.
			if (!TryConvertToCurve(tempCurve0, minCurveRadius, out Curve tempCurve) || tempCurve == null || tempCurve.ControlLength() <= referenceRadius * 0.0001)
			{
				continue;
			}

			//skip trimmings lying on the poles of a sphere
			bool onPoleLine = surface is SphericalSurface && (tempCurve.IsLine || tempCurve.IsLinear(Utility.alsm, out _)) && IsHorizontal(tempCurve, Utility.alsn);

			// On a sphere, a piece that converts to a horizontal straight UV line is skipped when
			// it lies at the top or bottom of DomainV and the matching top or bottom point exists.
			// The two tests cover the two ends of DomainV.
			if (onPoleLine && surface.topEdge != null && Utility.AreRelativelyEqual(tempCurve.acdr[0].Y, surface.DomainV.High, surface.DomainV.Length))
			{
				continue;
			}

			if (onPoleLine && surface.bottomEdge != null && Utility.AreRelativelyEqual(tempCurve.acdr[0].Y, surface.DomainV.Low, surface.DomainV.Length))
			{
				continue;
			}

			// The translation ID of the 3D piece is carried onto the UV curve before the trim is
			// created from it.
			tempCurve.TranslationID = ((Entity)tempCurve0).TranslationID;

			// padre is passed to CreateTrimCurve and then raised once per kept piece, so the
			// caller's counter ends one past the last trim made here. Dropped pieces use no value.
			TrimCurve tc = tempCurve.CreateTrimCurve(tempCurve0, padre);
			tc.EdgeIndex = tempCurve0.EdgeIndex;
			nl.Add(tc);

			padre++;
		}

		return nl.ToArray();
	}

	/// <summary>
	/// Returns one hundredth of a UV length taken from the curves' extent. It uses the smaller
	/// side, or the larger one when the smaller is under 1e-4 of it, and caps it at the shorter
	/// domain side. Example: an extent of 0.5 by 10 in a 1 by 6.28 domain gives min(0.5, 1) / 100 =
	/// 0.005. An extent of 0 by 10 takes 10, which is capped to 1, giving 0.01.
	/// </summary>
	double ComputeMinRadius(ICurve[] crv)
	{
		Size2D sz = boundsCalculator.ComputeUvSize(crv);
		double minSideLength = sz.Min;
		if (minSideLength < sz.Max * 0.0001) minSideLength = sz.Max;
		if (minSideLength > Math.Min(surface.DomainU.Length, surface.DomainV.Length)) minSideLength = Math.Min(surface.DomainU.Length, surface.DomainV.Length);
		return minSideLength / 100;
	}

	/// <summary>
	/// Projects sample points of the curves onto the surface and returns the size of their UV
	/// bounding rectangle. A single curve contributes its first acdr entry and the entry before its
	/// last control index. Several curves contribute only the first acdr entry of each.
	/// </summary>
	static Size2D ComputeProjectedSize(Surface s, ICurve[] cs)
	{
		List<Point2D> pts = new List<Point2D>();
		//It works well with composite curves. In this case we need two points per curve.
		int count = cs.Length;

		if (count == 1)//this is the case of closed curves
		{
			Curve nurbsForm = cs[0].GetNurbsForm();
			//start point
			Point3D startPt = nurbsForm.acdr[0].Euclid;
			s.Project(startPt, double.MaxValue, false, out double xCoord, out double yCoord);
			pts.Add(new Point2D(xCoord, yCoord));

			//end point
			Point3D endPt = nurbsForm.acdr[nurbsForm.LastControlIndex() - 1].Euclid;
			s.Project(endPt, double.MaxValue, false, out xCoord, out yCoord);
			pts.Add(new Point2D(xCoord, yCoord));
		}
		else//composite curve
		{
			for (int j = 0; j < count; j++)
			{
				Point3D startPt = cs[j].GetNurbsForm().acdr[0].Euclid;
				s.Project(startPt, double.MaxValue, false, out double xCoord, out double yCoord);
				pts.Add(new Point2D(xCoord, yCoord));
			}
		}

		Utility.ComputeBoundingRect(pts, out Point2D min, out Point2D max);

		return new Size2D(min, max);
	}

	/// <summary> Tries to convert the ICurve into a Nurbs curve curve. </summary>
	/// <param name="crv">crv.</param>
	/// <param name="minRadius">The minimum radius.</param>
	/// <param name="tempCurve">The temporary curve.</param>
	/// <returns> A nurbs curve. </returns>
	public bool TryConvertToCurve(ICurve crv, double minRadius, out Curve tempCurve)
	{
		tempCurve = null;

		//tweak line tangents to prevent wrongful approximation when surface is not planar
		if (crv is Line l1)
		{
			// Every vertex of a Line is replaced by a PointTangent carrying the line's start
			// tangent, so later inversion steps have a tangent at each sample. This rewrites the
			// input entity's own vertex array.
			Vector3D tan = l1.StartTangent;
			for (int ii = 0; ii < l1.Vertices.Length; ii++)
			{
				Point3D pp = l1.Vertices[ii];
				l1.Vertices[ii] = new PointTangent(pp.X, pp.Y, pp.Z, tan.X, tan.Y, tan.Z);
			}
		}

		// Only circles on planar surfaces, or on tabulated surfaces with a straight directrix,
		// take the control-point path. The result of TryConvertCircle is returned as it is.
		if (surface is PlanarSurface || surface is TabulatedSurface l2 && l2.Directrix is Line)
		{
			if (crv is Circle)
			{
				return TryConvertCircle(crv, minRadius, out tempCurve, surface);
			}
		}

		// Projection fills v with one UV PointTangent per sample, and a failure ends the
		// conversion.
		if (!TryProjectCurve(crv, minRadius, out PointTangent[] v))
		{
			return false;
		}

		int k = v.Length;
		// Degree-1 inputs keep their UV points as a polyline with Z dropped. A path that collapses
		// to one control point is rejected. Regen(0) runs on the new curve before it is returned.
		if (crv is Curve nn && nn.Degree == 1)
		{
			Point3D[] dpts = new Point3D[k];
			for (int ii = 0; ii < k; ii++)
			{
				PointTangent pt = v[ii];
				dpts[ii] = new Point3D(pt.X, pt.Y);
			}
			crv = new LinearPath(dpts);
			tempCurve = crv.GetNurbsForm();
			if (tempCurve.ControlPointCount() == 1)
			{
				return false;
			}

			tempCurve.Regen(0);
			return true;
		}

		// A turn sharper than the HasNoSharpTurns limit triggers a second try, on open surfaces
		// only. Each original 3D vertex is inverted on its own, vertices whose inversion fails are
		// left out, and the new points must pass the same test. On closed surfaces the first
		// projection is kept even with sharp turns.
		if (!HasNoSharpTurns(v, k))
		{
			//approximate only if it's a closed surface
			if (!surface.IsClosedU && !surface.IsClosedV)
			{
				Point3D[] vertices = ((Entity)crv).Vertices;
				k = vertices.Length;
				List<PointTangent> tmp = new List<PointTangent>();

				for (int i = 0; i < k; i++)
				{
					if (surface.PointInversion(vertices[i], minRadius, out double u, out double w, out Vector2D tangent))
					{
						if (tangent != null)
						{
							tmp.Add(new PointTangent(u, w, 0, tangent.X, tangent.Y, 0));
						}
						else
						{
							tmp.Add(new PointTangent(u, w, 0));
						}
					}
				}

				v = tmp.ToArray();
				k = v.Length;
				if (!HasNoSharpTurns(v, k))
				{
					return false;
				}
			}
		}

		// k can reach zero when every retry inversion failed.
		if (k == 0)
		{
			return false;
		}

		// The end tangents decide whether a two-point result is straight: the same direction
		// within Utility.alsn makes it a line.
		Vector2D firstTan = new Vector2D(v[0].Tangent.X, v[0].Tangent.Y);
		firstTan.Normalize();
		Vector2D lastTan = new Vector2D(v[k - 1].Tangent.X, v[k - 1].Tangent.Y);
		lastTan.Normalize();

		// Two points with coincident tangents, or three or more collinear points, fall through to
		// the straight Line below. Two points with differing tangents, a single point, or a path
		// that is not collinear are approximated.
		if (k != 2 || !Vector2D.AreCoincident(firstTan, lastTan, Utility.alsn))
		{
			Point3D[] pathPoints = v;
			if (k <= 2 || !new LinearPath(pathPoints).IsLinear(Utility.alsn, out Segment3D _))
			{
				Utility.ComputeBoundingRect(v, out Point2D min, out Point2D max);
				// The approximation tolerance is 1e-5 of the UV bounding diagonal; for example, a
				// diagonal of 2 gives 2e-5.
				double tolerance = Point2D.Distance(min, max) * 0.00001;

				tempCurve = Curve.LocalApproximation(v, tolerance);
				if (tempCurve is null)
				{
					return false;
				}

				// The curve's Vertices are replaced by the k UV samples, so later steps read these
				// points and their tangents.
				tempCurve.Vertices = new Point3D[k];
				for (int f = 0; f < k; f++)
				{
					tempCurve.Vertices[f] = v[f];
				}

				return true;
			}
		}

		// In the straight case only the first and last samples define the line, while all k
		// samples still become its Vertices.
		tempCurve = new Line(v[0], v[k - 1]).GetNurbsForm();

		tempCurve.Vertices = new Point3D[k];
		for (int f = 0; f < k; f++)
		{
			tempCurve.Vertices[f] = v[f];
		}

		return true;
	}

	/// <summary>
	/// Checks each pair of consecutive UV segments and fails on the first angle above
	/// 2.356194490192345 radians. With fewer than three points there is no pair, and the result is
	/// true. Example: segments along (1,0) then (-1,0.1) turn by nearly pi and fail, while (1,0)
	/// then (0,1) turn by pi/2 and pass.
	/// </summary>
	bool HasNoSharpTurns(PointTangent[] uvPts, int pointsNum)
	{
		// speed-oriented approach to remove needless zigzagging
		for (int i = 0; i < pointsNum - 2; i++)
		{
			Vector2D firstTan = new Vector2D(uvPts[i], uvPts[i + 1]);
			firstTan.Normalize();
			Vector2D lastTan = new Vector2D(uvPts[i + 1], uvPts[i + 2]);
			lastTan.Normalize();
			// result is unreliable
			if (Vector2D.AngleBetween(firstTan, lastTan) > 2.356194490192345)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Keeps the circle's NURBS structure and replaces each acdr entry by the UV of its control
	/// point, multiplied by the weight W so the rational form stays homogeneous. The success flag
	/// and tangent of that inversion are not used here. The circle's Vertices are then inverted by
	/// InvertVertices, which may move seam points, and stored as the curve's Vertices.
	/// </summary>
	bool TryConvertCircle(ICurve crv, double minRadius, out Curve tempCurve, Surface srf)
	{
		tempCurve = crv.GetNurbsForm();

		//convert vertices to uv points
		for (int ii = 0; ii < tempCurve.ControlPoints.Length; ii++)
		{
			Point4D cp = tempCurve.ControlPoints[ii];
			surface.PointInversion(cp.Euclid, minRadius, out double u, out double v, out Vector2D _);
			tempCurve.acdr[ii] = new Point4D(u * cp.W, v * cp.W, 0, cp.W);
		}

		Point3D[] vertices = ((Entity)crv).Vertices;
		PointTangent[] pts = new PointTangent[vertices.Length];
		if (!InvertVertices(vertices, pts, crv, minRadius))
		{
			return false;
		}

		tempCurve.Vertices = new Point3D[pts.Length];
		for (int ii = 0; ii < pts.Length; ii++)
		{
			tempCurve.Vertices[ii] = pts[ii];
		}

		return true;
	}

	/// <summary>Joins the pieces of a trim curve across the surface seams.</summary>
	/// <param name="tcrv">The TRIM curve to join.</param>
	/// <param name="min1DLength">The minimum length for split pieces.</param>
	/// <returns>True if the ends of the TrimCurve meet across the seam.</returns>
	public bool IsSeamLoop(ICurve tcrv, double min1DLength)
	{
		// The pieces are cast to TrimCurve, so the input must consist of TrimCurve pieces, each
		// with at least two acdr entries.
		ICurve[] exp = tcrv.GetIndividualCurves();
		TrimCurve first = (TrimCurve)exp.First();
		TrimCurve last = (TrimCurve)exp.Last();

		Point4D firstPt = first.acdr.First();
		Point4D lastPt = last.acdr.Last();

		Segment2D s1 = new Segment2D(first.acdr[0], first.acdr[1]);
		Vector2D s1Tan = s1.Tan();

		Segment2D s2 = new Segment2D(last.acdr[last.LastControlIndex() - 1], last.acdr[last.LastControlIndex()]);
		Vector2D s2Tan = s2.Tan();

		// The list starts with the direct end-to-end distance; the else branch may add two more
		// candidates.
		List<double> distancesCP = new List<double>
			{
				firstPt.DistanceTo(lastPt)
			};

		//is it necessary to swap??
		bool swappingNecessary = false;
		// Parallel end segments on a multi-piece curve: both segment midpoints are projected onto
		// the line through firstPt along s1Tan. The ends are joined when they are less than half
		// the shorter domain side apart and the first segment's midpoint lies further along that
		// line than the last one's.
		if (Vector2D.AreCoincident(s1Tan, s2Tan, Utility.alsm) && exp.Length > 1)
		{
			Segment2D tangent = new Segment2D(firstPt, firstPt + s1Tan);
			double t1 = tangent.Project(s1.MidPoint);
			double t2 = tangent.Project(s2.MidPoint);

			double distance = firstPt.DistanceTo(lastPt);
			if (distance < Math.Min(surface.DomainU.Length, surface.DomainV.Length) / 2)
			{
				swappingNecessary = t1 > t2;
			}
		}
		else
		{
			//Case of partially trimmed surface
			if (Segment2D.IntersectionLine(s2, s1, out Point2D intersectPt))
			{
				// The lines of the end segments meet at intersectPt. The meeting counts only near
				// the end of s2 (t1 between 0.9 and 1.1) and near the start of s1 (t2 between -0.1
				// and 0.1). For example, t1 = 1.05 and t2 = -0.02 pass, and the distances from the
				// meeting point to each end join the candidates.
				double t1 = s2.Project(intersectPt);
				double t2 = s1.Project(intersectPt);

				if (t1 > 0.9 && t1 < 1.1 && t2 > -0.1 && t2 < 0.1)
				{
					Point2D intPt1 = s2.PointAt(t1);
					Point2D intPt2 = s1.PointAt(t2);

					distancesCP.Add(intPt1.DistanceTo(firstPt));
					distancesCP.Add(intPt2.DistanceTo(lastPt));
					distancesCP.Sort();
				}
			}

			// Joining is chosen when the smallest candidate distance, placed first by the sort
			// above, is below min1DLength.
			swappingNecessary = distancesCP.First() < min1DLength;
		}

		// Joined case: the last piece is linked to the first, then each piece to the next.
		if (swappingNecessary)
		{
			//join the curve ends through their control polygons
			JoinControlPolygons(last, first);

			for (int ii = 0; ii < exp.Length - 1; ii++)
			{
				JoinControlPolygons((TrimCurve)exp[ii], (TrimCurve)exp[ii + 1]);
			}
		}
		else
		{
			// Open case: each end moves to the nearest domain side that does not run along its end
			// tangent, and then the inner joints are linked.
			Point2D intPt1 = FindDomainBorderPoint(firstPt, s1Tan);
			SetFirstPoint(first, intPt1);

			Point2D intPt2 = FindDomainBorderPoint(lastPt, s2Tan);
			SetLastPoint(last, intPt2);

			for (int ii = 0; ii < exp.Length - 1; ii++)
			{
				JoinControlPolygons((TrimCurve)exp[ii], (TrimCurve)exp[ii + 1]);
			}
		}

		// After reshaping, any inner gap above min1DLength clears remove, which makes the method
		// return false even when the ends were joined.
		bool remove = true;

		for (int ii = 0; ii < exp.Length - 1; ii++)
		{
			TrimCurve prev = (TrimCurve)exp[ii];
			TrimCurve next = (TrimCurve)exp[ii + 1];

			if (prev.acdr.Last().DistanceTo(next.acdr.First()) > min1DLength)
			{
				remove = false;
				break;
			}
		}

		return swappingNecessary & remove;
	}

	/// <summary>Intersects two TRIM curves using their control polygons.</summary>
	static void JoinControlPolygons(TrimCurve c1, TrimCurve c2)
	{
		if (!c2.IsLine)
		{
			Transformation movement = new Translation(new Vector3D(c2.acdr.First(), c1.acdr.Last()));
			c2.acdr.First().TransformBy(movement);
			c2.Vertices.First().TransformBy(movement);
		}
		else if (!c1.IsLine)
		{
			Transformation movement = new Translation(new Vector3D(c1.acdr.Last(), c2.acdr.First()));
			c1.acdr.Last().TransformBy(movement);
			c1.Vertices.Last().TransformBy(movement);
		}
		else
		{
			// first is c2's starting direction and sec is c1's ending direction; only their
			// parallelism is tested here.
			Vector2D first = Vector2D.Subtract(c2.acdr[1], c2.acdr[0]);
			first.Normalize();
			Vector2D sec = Vector2D.Subtract(c1.acdr[c1.LastControlIndex()], c1.acdr[c1.LastControlIndex() - 1]);
			sec.Normalize();

			if (!Vector2D.AreParallel(first, sec, Utility.alsm))
			{
				// The intersection uses each line's first control segment, and its success flag is
				// discarded.
				_ = Segment2D.IntersectionLine(new Segment2D(c1.acdr[0], c1.acdr[1]), new Segment2D(c2.acdr[0], c2.acdr[1]), out Point2D intPt);
				// An axis-aligned direction routes the change through SetLastPoint or
				// SetFirstPoint, which move only the coordinate that keeps the segment
				// axis-aligned. A slanted direction gets both coordinates.
				if (sec.X == 0 || sec.Y == 0)
				{
					SetLastPoint(c1, intPt);
				}
				else
				{
					c1.acdr.Last().X = intPt.X;
					c1.acdr.Last().Y = intPt.Y;

					c1.Vertices.Last().X = intPt.X;
					c1.Vertices.Last().Y = intPt.Y;
				}

				if (first.X == 0 || first.Y == 0)
				{
					SetFirstPoint(c2, intPt);
				}
				else
				{
					c2.acdr.First().X = intPt.X;
					c2.acdr.First().Y = intPt.Y;

					c2.Vertices.First().X = intPt.X;
					c2.Vertices.First().Y = intPt.Y;
				}
			}
		}
	}

	/// <summary>Sets the last control point of the given TRIM curve.</summary>
	static void SetLastPoint(TrimCurve tc, Point2D intPt)
	{
		if (IsVertical(tc, 0))
		{
			tc.acdr.Last().Y = intPt.Y;
			tc.Vertices.Last().Y = intPt.Y;
		}
		else if (IsHorizontal(tc, 0))
		{
			tc.acdr.Last().X = intPt.X;
			tc.Vertices.Last().X = intPt.X;
		}
		else
		{
			tc.acdr.Last().X = intPt.X;
			tc.acdr.Last().Y = intPt.Y;

			tc.Vertices.Last().X = intPt.X;
			tc.Vertices.Last().Y = intPt.Y;
		}
	}

	/// <summary> TRIM curve is horizontal?. </summary>
	/// <param name="tc">The tc.</param>
	/// <param name="tolerance">The tolerance.</param>
	static bool IsHorizontal(Curve tc, double tolerance)
	{
		int pIndex = tc.acdr.Length;

		if (tolerance != 0)
		{
			return Utility.Compare(tolerance, tc.acdr[pIndex - 2].Y, tc.acdr[pIndex - 1].Y) == 0;
		}
		else
		{
			return tc.acdr[pIndex - 2].Y == tc.acdr[pIndex - 1].Y;
		}
	}

	/// <summary> TRIM curve is vertical?. </summary>
	/// <param name="tc">The TrimCurve.</param>
	/// <param name="tolerance">The tolerance.</param>
	static bool IsVertical(TrimCurve tc, double tolerance)
	{
		int pIndex = tc.acdr.Length;

		if (tolerance != 0)
		{
			return Utility.Compare(tolerance, tc.acdr[pIndex - 2].X, tc.acdr[pIndex - 1].X) == 0;
		}
		else
		{
			return tc.acdr[pIndex - 2].X == tc.acdr[pIndex - 1].X;
		}
	}

	/// <summary>Sets the first control point of the given TRIM curve.</summary>
	static void SetFirstPoint(TrimCurve tc, Point2D intPt)
	{
		if (tc.acdr[0].X == tc.acdr[1].X)
		{
			tc.acdr.First().Y = intPt.Y;
			tc.Vertices.First().Y = intPt.Y;
		}
		else if (tc.acdr[0].Y == tc.acdr[1].Y)
		{
			tc.acdr.First().X = intPt.X;
			tc.Vertices.First().X = intPt.X;
		}
		else
		{
			tc.acdr.First().X = intPt.X;
			tc.acdr.First().Y = intPt.Y;

			tc.Vertices.First().X = intPt.X;
			tc.Vertices.First().Y = intPt.Y;
		}
	}

	/// <summary>
	/// Finds the nearest point on the domain border that is not along the given direction.
	/// </summary>
	Point2D FindDomainBorderPoint(Point2D p, Vector2D dir)
	{
		Interval ui = surface.DomainU;
		double uLow = ui.Low;
		Interval vi = surface.DomainV;
		double vLow = vi.Low;
		Interval ui2 = surface.DomainU;
		double uHigh = ui2.High;
		Interval vi2 = surface.DomainV;
		double vHigh = vi2.High;
		Segment2D s1 = new Segment2D(uLow, vLow, uHigh, vLow);
		Segment2D s2 = new Segment2D(uHigh, vLow, uHigh, vHigh);
		Segment2D s3 = new Segment2D(uHigh, vHigh, uLow, vHigh);
		Segment2D s4 = new Segment2D(uLow, vHigh, uLow, vLow);
		Segment2D[] sArray = new Segment2D[] {s1, s2, s3, s4};

		double minDistance = double.MaxValue;
		Point2D pInt = null;
		foreach (Segment2D s in sArray)
		{
			if (Vector2D.AreCoincident(dir, s.Tan(), 1e-5))
			{
				continue;
			}

			double t = s.Project(p);
			Point2D pDomainBorder = s.PointAt(t);
			double distance = Point2D.DistanceSquared(p, pDomainBorder);

			if (distance < minDistance)
			{
				minDistance = distance;
				pInt = pDomainBorder;
			}
		}

		return pInt;
	}

	/// <summary>
	/// Walks the curves in order and cuts the sequence at branch points. When a curve ends within
	/// 1e-4 of a branch point, an odd visit to that point pushes the current list and starts a new
	/// one. An even visit stores the current list as a loop, if it is non-empty, and resumes the
	/// pushed list. Lists still on the stack at the end are returned as loops too.
	/// </summary>
	static List<List<ICurve>> SplitAtNearPoints(ICurve[] iCurves, Point3D[] arNear)
	{
		// Visit counts per branch point; their parity decides between opening and closing a
		// sub-loop.
		Dictionary<Point3D, int> nearCounter = new Dictionary<Point3D, int>(arNear.Length);
		foreach (Point3D pt in arNear)
		{
			nearCounter[pt] = 0;
		}

		List<ICurve> cur = new List<ICurve>();
		Stack<List<ICurve>> alreadyVisited = new Stack<List<ICurve>>(new[] { cur });

		List<List<ICurve>> loops = new List<List<ICurve>>();

		for (int j = 0; j < iCurves.Length; ++j)
		{
			ICurve curve = iCurves[j];
			cur.Add(curve);

			//find the branch point at the end of the curve
			Point3D chosenPt = null;
			foreach (Point3D point in arNear)
			{
				// When several branch points are within 1e-4 of the end, the last one in arNear is
				// used.
				if (point.DistanceTo(curve.EndPoint) < 1e-4)
				{
					chosenPt = point;
				}
			}

			if (chosenPt != null)
			{
				nearCounter[chosenPt]++;

				if (nearCounter[chosenPt] % 2 == 1)
				{
					alreadyVisited.Push(cur);
					cur = new List<ICurve>();
				}
				else//complete loop
				{
					//add only if actually done
					if (cur.Count > 0)
					{
						loops.Add(cur);
					}

					cur = alreadyVisited.Pop();
				}
			}
		}

		while (alreadyVisited.Count > 0)
		{
			loops.Add(alreadyVisited.Pop());
		}

		return loops;
	}

	/// <summary>
	/// Returns true as soon as any curve of one loop overlaps a curve of a later loop according to
	/// Curve.ComputeOverlap. Each pair of loops is checked once, so the cost grows with the product
	/// of their curve counts.
	/// </summary>
	static bool LoopsIntersect(List<List<ICurve>> loops)
	{
		for (int i = 0; i < loops.Count; i++)
		{
			foreach (ICurve l1 in loops[i])
			{
				Curve c1 = l1.GetNurbsForm();

				for (int j = i + 1; j < loops.Count; j++)
				{
					foreach (ICurve l2 in loops[j])
					{
						Curve c2 = l2.GetNurbsForm();
						if (Curve.ComputeOverlap(c1, c2, out Point3D _, out Point3D _, out bool _, 1) != 0)
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Removes useless trims leaving the tessellable loop
	/// </summary>
	public static ICurve[] BuildTrimmedCurves(Surface srf, IList<ICurve> boundaries, List<ICurve> trimCurves, out bool removalDone)
	{
		//all of the acceptable trims are inside newTrim
		List<ICurve> newTrim = new List<ICurve>();

		//here we put the loops of the trimming contour we are going to check
		List<List<ICurve>> loops = new List<List<ICurve>>();

		// Each boundary is exploded, cleared of curves already in trimCurves, and sorted by
		// endpoint topology. Without a branch point, meaning an endpoint cluster with more than
		// two curve ends within 1e-4, its pieces are pooled for chaining. With one, it is
		// rechecked at 1e-1 and, if still branched, split there and removalDone is set. Afterwards
		// every loop loses its seam pieces and is chained into single curves.
		removalDone = false;

		foreach (ICurve bb in boundaries)
		{
			//Explode if must
			ICurve[] bbIndVect = bb.GetIndividualCurves();

			// Curves already known to lie on a seam are removed before endpoints are counted.
			bbIndVect = Utility.CurvesExcept(bbIndVect, trimCurves);

			//Check the small gap tolerance
			if (HasBranchPoints(bbIndVect, 1e-4, out Dictionary<Point3D, int> tightGaps))
			{
				// A branch found at 1e-4 but gone at 1e-1 leaves the boundary whole as one loop.
				if (HasBranchPoints(bbIndVect, 1e-1, out Dictionary<Point3D, int> largeGaps))
				{
					removalDone = true;

					// The split points are the 1e-1 clusters reached by more than two curve ends.
					Point3D[] curDict = largeGaps.Where(x => x.Value > 2).Select(x => x.Key).ToArray();
					List<List<ICurve>> tmpLoops = SplitAtNearPoints(bbIndVect, curDict);

					//No closed loop find
					if (tmpLoops.Count == 0 || LoopsIntersect(tmpLoops))
					{
						// With no sub-loop, or with sub-loops that overlap each other, the split
						// is abandoned and the whole boundary is kept.
						loops.Add(bbIndVect.ToList());
					}
					else
					{
						//join extremes
						foreach (List<ICurve> tmpLoop in tmpLoops)
						{
							// Each sub-loop is chained by JoinLoops with a ceiling of 1e-1, and
							// every resulting chain becomes a loop.
							loops.AddRange(JoinLoops(tmpLoop, 1e-1, false));
						}
					}
				}
				else
				{
					loops.Add(bbIndVect.ToList());
				}
			}
			else
			{
				//joining near curves
				foreach (ICurve ccvv in bbIndVect)
				{
					// Branch-free boundaries are pooled and chained together below, so pieces of
					// different boundaries can join.
					newTrim.Add(ccvv);
				}
			}
		}

		//both empty means that the trimming was "unsuccessful"
		if (newTrim.Count == 0 && loops.Count == 0)
		{
			// An empty array is returned when every boundary piece was removed.
			return new ICurve[0];
		}

		//join tolerance
		if (newTrim.Count > 0)
		{
			// The pooled pieces are chained here, before newTrim is reused as a scratch list in
			// the loop below.
			loops.AddRange(JoinLoops(newTrim, 1e-1, false));
		}

		// Requires the surface's first trimming contour to hold at least four TrimCurve pieces.
		GetDomainEdges(srf, out Segment3D edge1, out Segment3D edge2, out Segment3D edge3, out Segment3D edge4);

		List<ICurve> tempNewTrim = new List<ICurve>();

		double tol = 0;
		for(int i = 0; i < loops.Count; i++)
		{
			List<ICurve> loop = loops[i];

			// Each loop uses its own largest gap, at least Utility.alsn, as the seam and
			// degeneracy tolerance. Chaining uses 10 percent more, so a gap equal to the largest
			// still joins.
			tol = GetGapTolerance(loop, true);
			newTrim.Clear();

			//loop control
			foreach (var crv in loop)
			{
				// IsOnSeam also appends the seam pieces it finds to the caller's trimCurves list.
				if(!IsOnSeam(crv, srf, tol, edge1, edge2, edge3, edge4, trimCurves))
				{
					newTrim.Add(crv);
				}
			}

			if (newTrim.Count > 0)
			{
				IList<List<ICurve>> loopResult = UtilityEx.ChainCurves(newTrim, tol * 1.1, true, false);
				foreach (List<ICurve> realClosedLoop in loopResult)
				{
					// SmartAdd merges each chain into one curve, so the output holds one curve per
					// chain.
					tempNewTrim.Add(UtilityEx.SmartAdd(realClosedLoop, false));
				}
			}
		}

		return tempNewTrim.ToArray();
	}

	/// <summary>
	/// True when any endpoint cluster is hit by more than two curve ends; in a clean chain each
	/// joint gets two. The counts come back through the out parameter whatever the outcome.
	/// </summary>
	static bool HasBranchPoints(ICurve[] loop, double tol, out Dictionary<Point3D, int> tightGaps)
	{
		tightGaps = CountEndPoints(loop, tol);
		if (tightGaps.Values.Any(d => d > 2))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Clusters the start and end points of the curves within tol and counts how many ends fall in
	/// each cluster. A point joins the first cluster key within tol, or else starts a new cluster
	/// keyed by itself. Curves shorter than tol are ignored. Example: three curves meeting at P
	/// give P a count of 3, while a closed chain gives 2 at every joint.
	/// </summary>
	static Dictionary<Point3D, int> CountEndPoints(ICurve[] loop, double tol)
	{
		Dictionary<Point3D, int> pointFrequency = new Dictionary<Point3D, int>();

		foreach (ICurve crv in loop)
		{
			if (crv.Length() < tol) continue;

			bool foundCoincident = false;

			foreach (KeyValuePair<Point3D, int> pts in pointFrequency)
			{
				double dist = pts.Key.DistanceTo(crv.StartPoint);

				if (dist < tol)//find coincident
				{
					pointFrequency[pts.Key]++;
					foundCoincident = true;
					// Breaking right after the increment stops the enumeration as soon as the
					// value changes.
					break;
				}
			}

			if (!foundCoincident)
			{
				pointFrequency.Add(crv.StartPoint, 1);
			}

			foundCoincident = false;

			foreach (KeyValuePair<Point3D, int> pts in pointFrequency)
			{
				double dist = pts.Key.DistanceTo(crv.EndPoint);

				if (dist < tol)//find coincident
				{
					pointFrequency[pts.Key]++;
					foundCoincident = true;
					break;
				}
			}

			if (!foundCoincident)
			{
				pointFrequency.Add(crv.EndPoint, 1);
			}
		}

		return pointFrequency;
	}

	/// <summary>
	/// Determines whether the specified curve is degenerated.
	/// </summary>
	/// <param name="curve">The curve.</param>
	/// <param name="tol">Value under which the segment is considered degenerate</param>
	/// <returns>True if the Line is degenerated and false if not.</returns>
	static bool IsDegenerate(ICurve curve, double tol)
	{
		return curve.StartPoint.DistanceTo(curve.EndPoint) < tol;
	}

	/// <summary>
	/// Decides whether a UV piece should be dropped as seam or degenerate geometry. Pieces shorter
	/// than tol count as seam and are not recorded. Others found on a seam or on a straight domain
	/// edge are appended to trimCurves before true is returned. The U and V tests match. A revolved
	/// surface asks IsOnSeamU or IsOnSeamV with zero tolerance. Other surfaces test linear pieces
	/// against the straight edges, and a surface of exactly the base Surface type also runs the
	/// seam test with 0.001 of the piece length.
	/// </summary>
	static bool IsOnSeam(ICurve crv, Surface srf, double tol, Segment3D edge1, Segment3D edge2, Segment3D edge3, Segment3D edge4, List<ICurve> trimCurves)
	{
		//degenerated
		if (crv.Length() < tol)
		{
			return true;
		}

		if (srf.IsClosedU)
		{
			if(srf is RevolvedSurface rs)
			{
				if (rs.IsOnSeamU(crv, 0))
				{
					//it's really on the seam
					trimCurves.Add(crv);
					return true;
				}
			}
			else if (crv.IsLinear(crv.Length() * Utility.alsn, out Segment3D _))
			{
				if(IsOnEdge(crv, edge1, edge2, edge3, edge4))
				{
					trimCurves.Add(crv);
					return true;
				}
			}

			if (srf.GetType() == typeof(Surface) && srf.IsOnSeamU(crv, crv.Length() * 0.001))
			{
				trimCurves.Add(crv);
				return true;
			}
		}

		if (srf.IsClosedV)
		{
			if(srf is RevolvedSurface rs)
			{
				if (rs.IsOnSeamV(crv, 0))
				{
					//it's really on the seam
					trimCurves.Add(crv);
					return true;
				}
			}
			else if (crv.IsLinear(crv.Length() * Utility.alsn, out Segment3D _))
			{
				if (IsOnEdge(crv, edge1, edge2, edge3, edge4))
				{
					trimCurves.Add(crv);
					return true;
				}
			}

			if (srf.GetType() == typeof(Surface) && srf.IsOnSeamV(crv, crv.Length() * 0.001))
			{
				trimCurves.Add(crv);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True when both ends lie within the piece length times Utility.alsm of the same edge segment;
	/// null edges are skipped. For example, a piece of length 2 gets a tolerance of 2 times
	/// Utility.alsm.
	/// </summary>
	static bool IsOnEdge(ICurve crv, Segment3D edge1, Segment3D edge2, Segment3D edge3, Segment3D edge4)
	{
		double tolerance = crv.Length() * Utility.alsm;

		if(edge1 != null && crv.StartPoint.DistanceTo(edge1) < tolerance && crv.EndPoint.DistanceTo(edge1) < tolerance)
			return true;
		if(edge2 != null && crv.StartPoint.DistanceTo(edge2) < tolerance && crv.EndPoint.DistanceTo(edge2) < tolerance)
			return true;
		if(edge3 != null && crv.StartPoint.DistanceTo(edge3) < tolerance && crv.EndPoint.DistanceTo(edge3) < tolerance)
			return true;
		if(edge4 != null && crv.StartPoint.DistanceTo(edge4) < tolerance && crv.EndPoint.DistanceTo(edge4) < tolerance)
			return true;

		return false;
	}

	/// <summary>
	/// Reads the Edge of the first four pieces of the surface's first trimming contour. Each edge
	/// is returned as a segment only when it is linear within its length times Utility.alsn. Curved
	/// edges come back null and are ignored by IsOnEdge. The casts require that contour to be a
	/// CompositeCurve whose first four pieces are TrimCurves.
	/// </summary>
	static void GetDomainEdges(Surface s, out Segment3D edge1, out Segment3D edge2, out Segment3D edge3, out Segment3D edge4)
	{
		ICurve edge1curve = ((TrimCurve)((CompositeCurve)s.Trimming.ContourList.First()).CurveList[0]).Edge;
		ICurve edge2curve = ((TrimCurve)((CompositeCurve)s.Trimming.ContourList.First()).CurveList[1]).Edge;
		ICurve edge3curve = ((TrimCurve)((CompositeCurve)s.Trimming.ContourList.First()).CurveList[2]).Edge;
		ICurve edge4curve = ((TrimCurve)((CompositeCurve)s.Trimming.ContourList.First()).CurveList[3]).Edge;

		edge1 = null;
		edge2 = null;
		edge3 = null;
		edge4 = null;

		double tolerance = Utility.alsn;

		if(edge1curve.IsLinear(edge1curve.Length() * tolerance, out Segment3D tempLine1))
		{
			edge1 = tempLine1;
		}

		if (edge2curve.IsLinear(edge2curve.Length() * tolerance, out Segment3D tempLine2))
		{
			edge2 = tempLine2;
		}

		if (edge3curve.IsLinear(edge3curve.Length() * tolerance, out Segment3D tempLine3))
		{
			edge3 = tempLine3;
		}

		if (edge4curve.IsLinear(edge4curve.Length() * tolerance, out Segment3D tempLine4))
		{
			edge4 = tempLine4;
		}
	}

	/// <summary>
	/// Sorts the boundaries by order. Possibly inverting the TrimCurves if necessary.
	/// </summary>
	/// <param name="boundaries">The input boundaries.</param>
	/// <param name="negativeBoundaries">Boundaries represent the tessellated boundaries of the surface</param>
	public List<List<ICurve>> SplitIntoLoops(ICurve[] boundaries, bool negativeBoundaries)
	{
		// A single boundary, or a surface open in both directions, yields one loop holding all
		// boundaries. Otherwise the pieces are chained by JoinLoops with a ceiling of half the
		// shortest control polygon length, at least Utility.alsm. For example, a shortest length
		// of 0.4 gives 0.2.
		if (boundaries.Length == 1 || (!surface.IsClosedU && !surface.IsClosedV))
		{
			if (negativeBoundaries)//external boundary - requires verse of the individual curves clockwise
			{
				// The first curve's start tangent is read before and after SortAndOrient. If the
				// two readings are opposite, both the array order and every curve are reversed.
				Vector3D temp = boundaries[0].StartTangent;

				//sort the boundaries by startpoint
				UtilityEx.SortAndOrient(boundaries, true, false, 0);
				Vector3D end = boundaries[0].StartTangent;

				//check if it was ccw and if so invert
				if (Vector3D.AreOpposite(temp, end))
				{
					Array.Reverse(boundaries);
					foreach (ICurve b in boundaries)
					{
						b.Reverse();
					}
				}
			}

			return new List<List<ICurve>> { new List<ICurve>(boundaries) };
		}

		//get the shortest single curve
		double minLength = double.MaxValue;
		for (int i = 0; i < boundaries.Length; ++i)
		{
			// Each boundary is cast to Curve, so every boundary must be a Curve on this path.
			double tmp = ((Curve)boundaries[i]).ControlLength();
			if (tmp < minLength)
				minLength = tmp;
		}

		//half on the smallest
		minLength = Math.Max(minLength / 2, Utility.alsm);

		return JoinLoops(boundaries, minLength, true);
	}

	/// <summary>Sorts, joins and concatenates curves using a given gap tolerance value.</summary>
	static List<List<ICurve>> JoinLoops(IList<ICurve> boundaries, double tol, bool joinFlag)
	{
		// Chains the curves at rising gap tolerances and keeps the result with the fewest chains,
		// ties going to the most closed chains. The first try uses Utility.alsn. After that the
		// exponent steps from -6 by 5/11: 1e-6, about 2.8e-6, about 8.1e-6 and so on. The loop
		// stops once the next value would exceed tol, so with tol 0.1 all 12 tries run and the
		// largest used is about 0.035. The first try always beats the int.MaxValue start, so the
		// result is never null.
		List<List<ICurve>> vals;

		//best solution found so far
		List<List<ICurve>> vals2 = null;

		int bestNumberOfLoops = int.MaxValue;

		int numberOfGood = 0;

		double currentTol = Utility.alsn;

		//tolerance exponents between -6 and -1
		double min = -6;
		double max = -1;

		const int tries = 12;
		for (int i = 0; i < tries; i++)
		{
			vals = UtilityEx.ChainCurves(boundaries, currentTol, true, joinFlag);

			int currentGood = 0;
			foreach (List<ICurve> sub in vals)
			{
				// Each chain is wrapped in a CompositeCurve only to test whether its ends meet.
				ICurve toClose = new CompositeCurve(sub, false);
				if (IsDegenerate(toClose, currentTol))
				{
					currentGood++;
				}
			}

			// Example: 3 chains beat 4. Between two results with 3 chains, the one with more
			// closed chains wins, and an equal count keeps the earlier result.
			if (vals.Count < bestNumberOfLoops || (vals.Count == bestNumberOfLoops && currentGood > numberOfGood))
			{
				vals2 = vals;
				bestNumberOfLoops = vals.Count;
				numberOfGood = currentGood;
			}

			//linear interpolation in log scale
			double temp = min + i * (max - min) / (tries - 1);
			currentTol = Math.Pow(10, temp);

			if (currentTol > tol)
			{
				break;
			}
		}

		return vals2;
	}

	/// <summary>
	/// Chooses the projection by surface type, tested in this order: torus, sphere, any surface
	/// closed in U or V or revolved, then everything else. Each variant tries
	/// TryIsoParametricProjection in some cases and falls back to inverting the curve's vertices.
	/// </summary>
	bool TryProjectCurve(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		if (surface is ToroidalSurface)
		{
			return TryProjectOnTorus(crv, minRadius, out uvPts);
		}

		if (surface is SphericalSurface)
		{
			return TryProjectOnSphere(crv, minRadius, out uvPts);
		}

		if (surface.IsClosedU || surface.IsClosedV || surface is RevolvedSurface)
		{
			return TryProjectOnRevolved(crv, minRadius, out uvPts);
		}

		return TryProjectOnGeneric(crv, minRadius, out uvPts);
	}

	/// <summary>
	/// Planar curves whose plane normal is parallel to the torus plane's Y axis, and circles or
	/// ellipses whose center is on the axis or on the major circle, are first tried as
	/// iso-parametric segments. Anything else, or a failed try, inverts the entity's own vertices.
	/// </summary>
	bool TryProjectOnTorus(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		if (crv is PlanarEntity planar)
		{
			if (Vector3D.AreParallel(planar.Plane.AxisZ, ((RevolvedSurface)surface).Plane.AxisY) || IsOnPrincipalCircle(crv))
			{
				if (TryIsoParametricProjection(crv, minRadius, out uvPts))
				{
					return true;
				}
			}
		}

		Entity entity = (Entity)crv;
		// _vertices is passed by ref so that RemoveCoincident can replace the entity's array with
		// a shorter one. uvPts is sized from the original length and shrinks in step with it.
		uvPts = new PointTangent[entity._vertices.Length];
		return TryInvertVertices(ref entity._vertices, crv, minRadius, ref uvPts);
	}

	/// <summary>
	/// On a sphere the iso-parametric shortcut is always tried first, with vertex inversion as the
	/// fallback.
	/// </summary>
	bool TryProjectOnSphere(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		if (TryIsoParametricProjection(crv, minRadius, out uvPts))
		{
			return true;
		}

		Entity entity = (Entity)crv;
		uvPts = new PointTangent[entity._vertices.Length];
		return TryInvertVertices(ref entity._vertices, crv, minRadius, ref uvPts);
	}

	bool TryProjectOnRevolved(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		// Circles around the axis and axial lines try the iso-parametric shortcut first. On a
		// revolved surface that is not cylindrical, IsAxialLine accepts every line.
		if (crv is Circle && IsCircleAroundAxis(crv) || UtilityEx.IsLine(crv) && IsAxialLine(crv))
		{
			if (TryIsoParametricProjection(crv, minRadius, out uvPts))
			{
				return true;
			}
		}

		// isLine is read before inversion, which may replace the vertex array.
		bool isLine = UtilityEx.IsLine(crv);
		Entity entity = (Entity)crv;
		uvPts = new PointTangent[entity.Vertices.Length];
		if (!TryInvertVertices(ref entity._vertices, crv, minRadius, ref uvPts))
		{
			return false;
		}

		// For a line, an end within minRadius of the pole point takes the other end's u. Its v is
		// snapped to DomainV.Low when it already equals Low per Utility.AreEqual, and to
		// DomainV.High otherwise. Only one end is moved, and topEdge is preferred as the pole when
		// both points exist.
		if (isLine)
		{
			//move the pole end of the line on the domain border
			Point3D pole = surface.topEdge != null ? surface.topEdge : surface.bottomEdge;
			if (pole != null)
			{
				if (entity._vertices[0].DistanceTo(pole) < minRadius)
				{
					uvPts[0].X = uvPts[1].X;
					uvPts[0].Y = Utility.AreEqual(uvPts[0].Y, surface.DomainV.Low, surface.DomainV.Length) ? surface.DomainV.Low : surface.DomainV.High;
				}
				else if (entity._vertices[1].DistanceTo(pole) < minRadius)
				{
					uvPts[1].X = uvPts[0].X;
					uvPts[1].Y = Utility.AreEqual(uvPts[1].Y, surface.DomainV.Low, surface.DomainV.Length) ? surface.DomainV.Low : surface.DomainV.High;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Same pattern as the sphere case, for surfaces that are neither closed nor revolved.
	/// </summary>
	bool TryProjectOnGeneric(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		if (TryIsoParametricProjection(crv, minRadius, out uvPts))
		{
			return true;
		}

		Entity entity = (Entity)crv;
		uvPts = new PointTangent[entity.Vertices.Length];
		return TryInvertVertices(ref entity._vertices, crv, minRadius, ref uvPts);
	}

	/// <summary>
	/// For a line on a cylinder, projects both ends onto the axis and compares the radial
	/// directions from the axis to each end. An end on the axis, or directions whose absolute
	/// cosine is within Utility.also of 1, put the line in a plane through the axis. Every other
	/// curve or surface returns true. Example: directions (1,0,0) and (0.6,0.8,0) give 1 - 0.6 =
	/// 0.4, which fails unless Utility.also is at least that.
	/// </summary>
	bool IsAxialLine(ICurve crv)
	{
		if (UtilityEx.IsLine(crv) && surface is CylindricalSurface cylinder)
		{
			Segment3D axis = new Segment3D(cylinder.Center, cylinder.Center + cylinder.Axis);
			Point3D start = crv.StartPoint;
			Point3D end = crv.EndPoint;
			Point3D startOnAxis = start.ProjectTo(axis);
			Point3D endOnAxis = end.ProjectTo(axis);
			Vector3D startDir = new Vector3D(startOnAxis, start);
			Vector3D endDir = new Vector3D(endOnAxis, end);

			if (startDir.IsZero || endDir.IsZero)
			{
				return true;
			}

			startDir.Normalize();
			endDir.Normalize();

			if (1 - Math.Abs(startDir * endDir) > Utility.also)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Casts crv to Circle, so callers must pass a Circle. Returns true when the circle's normal is
	/// parallel to the revolved axis or to the normalized sweep direction of a tabulated surface.
	/// </summary>
	bool IsCircleAroundAxis(ICurve crv)
	{
		Circle circle = (Circle)crv;

		if (surface is RevolvedSurface revolved && Vector3D.AreParallel(circle.Plane.AxisZ, revolved.Axis))
		{
			return true;
		}

		if (surface is TabulatedSurface tabulated)
		{
			Vector3D direction = (Vector3D)tabulated.Direction.Clone();
			direction.Normalize();
			if (Vector3D.AreParallel(circle.Plane.AxisZ, direction))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Measures the distance from the center of a circle or ellipse to the axis. It accepts the
	/// curve when that distance is near zero or near the major radius, within majorRadius times
	/// Utility.alsn. The major radius is the distance from the generatrix circle's center to the
	/// axis, so Generatrix must be a Circle. Other curves keep -1 and return false.
	/// </summary>
	bool IsOnPrincipalCircle(ICurve crv)
	{
		RevolvedSurface revolved = (RevolvedSurface)surface;
		Segment3D axis = new Segment3D(revolved.Center, revolved.Center + revolved.Axis);
		double centerDistance = -1;

		if (crv is Circle circle)
		{
			Point3D onAxis = circle.Center.ProjectTo(axis);
			centerDistance = circle.Center.DistanceTo(onAxis);
		}

		if (crv is Ellipse ellipse)
		{
			Point3D onAxis = ellipse.Center.ProjectTo(axis);
			centerDistance = ellipse.Center.DistanceTo(onAxis);
		}

		if (centerDistance > 0)
		{
			double majorRadius = ((Circle)revolved.Generatrix).Center.DistanceTo(axis);
			double tolerance = majorRadius * Utility.alsn;
			return centerDistance < tolerance || Math.Abs(centerDistance - majorRadius) < tolerance;
		}

		return false;
	}

	/// <summary>
	/// Turns the 3D vertices into UV points and then fixes them by count. Planar, revolved and
	/// tabulated surfaces invert each vertex on its own with seam-side choices; other surfaces seed
	/// each inversion from the previous result. Fewer than two points fail. A two-point result may
	/// gain two inner samples, and longer ones get pole, seam and duplicate fixes. Both arrays are
	/// passed by ref so these fixes can replace them.
	/// </summary>
	bool TryInvertVertices(ref Point3D[] vertices, ICurve crv, double minRadius, ref PointTangent[] uvPts)
	{
		if (surface is PlanarSurface || surface is RevolvedSurface || surface is TabulatedSurface)
		{
			if (!InvertVertices(vertices, uvPts, crv, minRadius))
			{
				return false;
			}
		}
		else if (!TryInvertIncremental(vertices, uvPts, minRadius))
		{
			return false;
		}

		int count = uvPts.Length;
		if (count < 2)
		{
			return false;
		}

		if (count == 2)
		{
			if (UtilityEx.IsLine(crv))
			{
				if (surface is RevolvedSurface revolved)
				{
					// A two-point line parallel to the revolved axis gets inner points at one and
					// two thirds of its v span at the same u, each with a tangent sign following
					// deltaV. For example, v from 0 to 3 adds points at v 1 and 2.
					if (Vector3D.AreParallel(crv.StartTangent, revolved.Axis, Utility.alsm))
					{
						//add two intermediate points along the axis direction
						PointTangent first = uvPts[0];
						PointTangent last = uvPts[1];
						double deltaV = last.Y - first.Y;
						uvPts = new PointTangent[]
						{
							first,
							new PointTangent(first.X, first.Y + deltaV / 3, 0, Math.Sign(deltaV)),
							new PointTangent(first.X, first.Y + 2 * deltaV / 3, 0, Math.Sign(deltaV)),
							last
						};
					}
				}
				else if (surface.GetType() == typeof(Surface) && surface.adkc > 2 && surface.aejd > 2 && (surface.IsClosedU || surface.IsClosedV))
				{
					// On closed surfaces of higher degree, a two-point line is sampled at 0.333
					// and 0.666 so the UV image follows the surface instead of a chord. The
					// samples are added only when both inversions succeed.
					Point3D firstThird = crv.PointAt(crv.Domain.ParameterAt(0.333));
					Point3D secondThird = crv.PointAt(crv.Domain.ParameterAt(0.666));
					if (TryInvertPoint(firstThird, minRadius, out PointTangent firstUv) && TryInvertPoint(secondThird, minRadius, out PointTangent secondUv))
					{
						Array.Resize(ref uvPts, 4);
						uvPts[3] = uvPts[1];
						uvPts[1] = firstUv;
						uvPts[2] = secondUv;
						AdjustSeamEnds(uvPts, 4);
					}
				}
			}
		}
		else
		{
			// Order matters: pole points are snapped first and seam ends moved next. Only then are
			// near-duplicates removed, with a tolerance of 1e-4 of the UV polyline length, for
			// example 5e-4 for a length of 5.
			AdjustPoleEdges(vertices, uvPts, count, minRadius);
			AdjustSeamEnds(uvPts, count);
			RemoveCoincident(ref uvPts, ref vertices, PolylineLength(uvPts) * 0.0001);
		}

		// Points with a zero tangent, such as inversions that returned none, borrow one from the
		// nearest neighbour that has it.
		for (int i = 0; i < uvPts.Length; i++)
		{
			if (uvPts[i].Tangent.IsZero)
			{
				FillZeroTangent(i, uvPts);
			}
		}

		return true;
	}

	/// <summary>
	/// Removes one point of each consecutive pair closer than tolerance, comparing squared
	/// distances, and removes the same index from vertices so the two arrays stay aligned. At the
	/// start the second point goes; elsewhere the earlier one goes, so both endpoints survive.
	/// Example: A, A', B drops A'; A, B, B' drops B and keeps the end B'. The index steps back
	/// after a removal so the new neighbour is compared too.
	/// </summary>
	void RemoveCoincident<T, E>(ref T[] points, ref E[] vertices, double tolerance) where T : Point2D where E : Point3D
	{
		tolerance *= tolerance;
		for (int i = 0; i < points.Length - 1; i++)
		{
			if (!(Point2D.DistanceSquared(points[i], points[i + 1]) > tolerance))
			{
				int index = i < 1 ? i + 1 : i;
				CollectionExtensions2.RemoveRange(ref points, index, 1);
				CollectionExtensions2.RemoveRange(ref vertices, index, 1);
				i--;
			}
		}
	}

	double PolylineLength<T>(T[] points) where T : Point2D
	{
		double length = 0;
		for (int i = 0; i < points.Length - 1; i++)
		{
			length += Point2D.Distance(points[i], points[i + 1]);
		}

		return length;
	}

	/// <summary>
	/// Looks for consecutive segments that turn back by more than 3.0915926535897933 radians and
	/// skips pairs where Normalize returns false. Only the first or last point can move: when its
	/// vertex lies on a side per LiesOnSide, its u goes to the opposite bound of DomainU.
	/// </summary>
	static void FixSeamReversal(Point3D[] vertices, PointTangent[] uvPts, Surface srf, double minRadius)
	{
		int count = uvPts.Length;
		for (int i = 0; i < count - 2; i++)
		{
			Vector2D firstDir = new Vector2D(uvPts[i], uvPts[i + 1]);
			bool firstValid = firstDir.Normalize();
			Vector2D secondDir = new Vector2D(uvPts[i + 1], uvPts[i + 2]);
			bool secondValid = secondDir.Normalize();

			//the polyline goes back: move the end on the other side of the seam
			if (firstValid && secondValid && Vector2D.AngleBetween(firstDir, secondDir) > 3.0915926535897933)
			{
				if (i == 0 && srf.LiesOnSide(vertices[i], minRadius, out Point2D _))
				{
					if (Utility.AreRelativelyEqual(uvPts[0].X, srf.DomainU.Low, srf.DomainU.Length))
						uvPts[0].X = srf.DomainU.High;
					else
						uvPts[0].X = srf.DomainU.Low;
				}
				else if (i == count - 3 && srf.LiesOnSide(vertices[count - 1], minRadius, out Point2D _))
				{
					if (Utility.AreRelativelyEqual(uvPts[count - 1].X, srf.DomainU.Low, srf.DomainU.Length))
						uvPts[count - 1].X = srf.DomainU.High;
					else
						uvPts[count - 1].X = srf.DomainU.Low;
				}
			}
		}
	}

	/// <summary>
	/// Seeds each inversion from the previous UV so the walk stays on one side of the seam. The
	/// last vertex is taken directly from LiesOnSide when that succeeds.
	/// </summary>
	bool TryInvertIncremental(Point3D[] vertices, PointTangent[] uvPts, double minRadius)
	{
		// The first vertex must invert or the whole walk fails. Later vertices never fail, because
		// ClosestPointTo is their fallback.
		if (surface.LiesOnSide(vertices[0], minRadius, out Point2D uv))
		{
			uvPts[0] = new PointTangent(uv.X, uv.Y, 0);
		}
		else if (!TryInvertPoint(vertices[0], minRadius, out uvPts[0]))
		{
			return false;
		}

		Vector2D previousDir = null;
		int count = vertices.Length;
		for (int i = 1; i < count; i++)
		{
			if (i == count - 1 && surface.LiesOnSide(vertices[i], minRadius, out uv))
			{
				uvPts[i] = new PointTangent(uv.X, uv.Y, 0);
				continue;
			}

			PointTangent previous = uvPts[i - 1];
			double u = previous.X;
			double v = previous.Y;

			bool found = surface.RefinePointInversion(vertices[i], ref u, ref v, false, out Vector3D offset, out Vector3D _, out Vector3D _, out Vector2D tangent);
			uv = new Point2D(u, v);
			bool reversed = false;
			Vector2D dir = null;

			if (found)
			{
				if (tangent != null)
				{
					tangent.Normalize();
				}

				dir = new Vector2D(previous, new Point2D(u, v));
				dir.Normalize();

				// On open surfaces the direction check runs from the third point on; on closed
				// ones it runs from the fourth point to the third-to-last. A zero step, or a dot
				// product below 0.6 with the previous step, counts as reversed. Example: previous
				// (1,0) and new (0.5,0.866) give 0.5, so the point is redone. previousDir is
				// always set here, since the check starts at i = 2.
				if (i > 1 && !surface.IsClosedU && !surface.IsClosedV || i > 2 && i < count - 2 && (surface.IsClosedU || surface.IsClosedV))
				{
					if (dir.IsZero || Vector2D.Dot(previousDir, dir) < 0.6)
					{
						reversed = true;
					}
				}
			}

			// Failed, reversed, or off-surface results (offset longer than minRadius) are replaced
			// by the closest surface point and lose their tangent. When found is false, the
			// short-circuit means offset is not read.
			if (!found || reversed || offset.Length > minRadius)
			{
				surface.ClosestPointTo(vertices[i], out u, out v);
				uv.X = u;
				uv.Y = v;
				tangent = null;
				dir = new Vector2D(previous, new Point2D(uv.X, uv.Y));
				dir.Normalize();
			}

			previousDir = dir;

			if (tangent != null)
			{
				uvPts[i] = new PointTangent(uv.X, uv.Y, 0, tangent.X, tangent.Y, 0);
			}
			else
			{
				uvPts[i] = new PointTangent(uv.X, uv.Y, 0);
			}
		}

		return true;
	}

	/// <summary>
	/// Wraps PointInversion and normalizes any tangent it returns; uvPt stays null on failure.
	/// </summary>
	bool TryInvertPoint(Point3D point, double minRadius, out PointTangent uvPt)
	{
		uvPt = null;

		if (surface.PointInversion(point, minRadius, out double u, out double v, out Vector2D tangent))
		{
			if (tangent != null)
			{
				tangent.Normalize();
				uvPt = new PointTangent(u, v, 0, tangent.X, tangent.Y, 0);
			}
			else
			{
				uvPt = new PointTangent(u, v, 0);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Inverts each vertex on its own. In a closed direction, a point landing on the Low bound
	/// moves to High when its reference lies in the upper half of the domain, keeping consecutive
	/// points on one side of the seam. The reference is the previous UV point, or the UV of the
	/// curve midpoint for a two-vertex curve that is not a line. The first point is never moved by
	/// this rule, and the method always returns true.
	/// </summary>
	bool InvertVertices(Point3D[] vertices, PointTangent[] uvPts, ICurve crv, double minRadius)
	{
		surface.PointInversion(vertices[0], minRadius, out double u, out double v, out Vector2D tangent);
		uvPts[0] = tangent == null ? new PointTangent(u, v, 0) : new PointTangent(u, v, tangent.X, tangent.Y);

		int count = vertices.Length;
		for (int i = 1; i < count; i++)
		{
			surface.PointInversion(vertices[i], minRadius, out u, out v, out tangent);
			uvPts[i] = tangent == null ? new PointTangent(u, v, 0) : new PointTangent(u, v, tangent.X, tangent.Y);

			//reference point used to choose the side of the seam
			Point2D reference;
			if (i == 1 && count == 2 && !UtilityEx.IsLine(crv))
			{
				Point3D mid = crv.PointAt(crv.Domain.ParameterAt(0.5));
				surface.PointInversion(mid, minRadius, out double midU, out double midV);
				reference = new Point2D(midU, midV);
			}
			else
			{
				reference = uvPts[i - 1];
			}

			if (surface.IsClosedV && surface.IsAtLimitV(v, surface.DomainV.Low) && reference.Y > surface.DomainV.Mid)
			{
				uvPts[i].Y = surface.DomainV.High;
			}

			if (surface.IsClosedU && surface.IsAtLimitU(u, surface.DomainU.Low) && reference.X > surface.DomainU.Mid)
			{
				uvPts[i].X = surface.DomainU.High;
			}
		}

		// For a two-point curve at constant v on a surface closed in U: if both tangents point to
		// decreasing u but u grows from start to end, a start at DomainU.Low moves to High. The
		// mirrored case moves an end at High to Low. Example: in domain [0,6.28], u from 0 to 5
		// with negative tangents becomes 6.28 to 5.
		if (uvPts.Length == 2 && surface.IsClosedU && Math.Abs(uvPts[0].Y - uvPts[1].Y) < 1e-12)
		{
			if (uvPts[0].Tx < 0 && uvPts[1].Tx < 0 && uvPts[0].X < uvPts[1].X)
			{
				if (surface.IsAtLimitU(uvPts[0].X, surface.DomainU.Low))
				{
					uvPts[0].X = surface.DomainU.High;
				}
			}
			else if (uvPts[0].Tx > 0 && uvPts[1].Tx > 0 && uvPts[0].X > uvPts[1].X)
			{
				if (surface.IsAtLimitU(uvPts[1].X, surface.DomainU.High))
				{
					uvPts[1].X = surface.DomainU.Low;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Inverts the curve points at one and two thirds of its domain and reports whether the change
	/// in v exceeds the change in u; the four coordinates are returned to the caller. On a torus, a
	/// circle whose normal is parallel to that of the plane built from the torus origin, X axis and
	/// Z axis gets both v values set equal. They take the minimum for a circle of outer radius and
	/// the maximum otherwise, so such circles always count as running along u.
	/// </summary>
	bool IsMostlyAlongV(ICurve crv, double minRadius, out double u1, out double v1, out double u2, out double v2)
	{
		Point3D firstThird = crv.PointAt(crv.Domain.ParameterAt(0.3333333333333333));
		Point3D secondThird = crv.PointAt(crv.Domain.ParameterAt(0.6666666666666666));
		surface.PointInversion(firstThird, minRadius, out u1, out v1);
		surface.PointInversion(secondThird, minRadius, out u2, out v2);

		if (crv is Circle circle && surface is ToroidalSurface torus)
		{
			Plane seamPlane = new Plane(torus.Plane.Origin, torus.Plane.AxisX, torus.Plane.AxisZ);
			if (Vector3D.AreParallel(seamPlane.AxisZ, circle.Plane.AxisZ))
			{
				double outerRadius = torus.MajorRadius + torus.MinorRadius;
				if (Utility.AreEqual(circle.Radius, outerRadius, outerRadius))
				{
					v1 = v2 = Math.Min(v1, v2);
				}
				else
				{
					v1 = v2 = Math.Max(v1, v2);
				}
			}
		}

		return Math.Abs(v1 - v2) > Math.Abs(u1 - u2);
	}

	/// <summary>
	/// Produces a two-point UV segment along one parameter direction without sampling. It covers
	/// three kinds of input: partial circular arcs, full circles or ellipses, and straight lines on
	/// closed surfaces. IsMostlyAlongV picks the direction, and the end inversions, adjusted at the
	/// seam, give the moving coordinate. Returns false when no case applies or a line is not
	/// iso-parametric.
	/// </summary>
	bool TryIsoParametricProjection(ICurve crv, double minRadius, out PointTangent[] uvPts)
	{
		uvPts = null;

		bool lineOnClosedSurface;
		// lineOnClosedSurface is always true on cylinders. On other closed surfaces it needs a
		// straight input with adkc or aejd equal to 1.
		if (surface is CylindricalSurface)
		{
			lineOnClosedSurface = true;
		}
		else if ((surface.IsClosedU || surface.IsClosedV) && UtilityEx.IsLine(crv))
		{
			lineOnClosedSurface = surface.adkc == 1 || surface.aejd == 1;
		}
		else
		{
			lineOnClosedSurface = false;
		}

		bool isCircular = false;
		// Circles and circular ellipses count as circular on revolved surfaces other than the
		// exact SphericalSurface type, and on tabulated surfaces with a circular directrix.
		if (surface.GetType() != typeof(SphericalSurface) && (surface is RevolvedSurface || surface is TabulatedSurface tabulated && tabulated.Directrix is Circle))
		{
			isCircular = crv is Circle || crv is Ellipse ellipse && ellipse.IsCircle;
		}

		// On a sphere, partial arcs count only when they are also Circles centered within
		// minRadius times Utility.alsm of the sphere center, with a normal parallel or orthogonal
		// to the sphere axis.
		if (!isCircular && surface is SphericalSurface sphere)
		{
			if (crv is Arc arc && !Utility.SpansFullTurn(arc.Domain) || crv is EllipticalArc ellipticalArc && ellipticalArc.IsCircle && !Utility.SpansFullTurn(ellipticalArc.Domain))
			{
				if (crv is Circle circle && sphere.Center.DistanceTo(circle.Center) < minRadius * Utility.alsm)
				{
					if (Vector3D.AreParallel(circle.Plane.AxisZ, sphere.Axis) || Vector3D.AreOrthogonal(circle.Plane.AxisZ, sphere.Axis))
					{
						isCircular = true;
					}
				}
			}
		}

		double u1, v1, u2, v2;

		//partial arcs
		if (isCircular && (crv is Arc partArc && !Utility.SpansFullTurn(partArc.Domain) || crv is EllipticalArc partEllipse && !Utility.SpansFullTurn(partEllipse.Domain)))
		{
			// Partial arc along v: u comes from the one-third sample and v from the end points. On
			// a closed V direction, AdjustSeamV moves one end to the far bound when the arc
			// crosses the seam. Both tangents point in the direction of travel.
			if (IsMostlyAlongV(crv, minRadius, out u1, out v1, out u2, out v2))
			{
				double u = u1;
				bool increasing = v1 < v2;
				surface.PointInversion(crv.StartPoint, minRadius, out u1, out v1);
				surface.PointInversion(crv.EndPoint, minRadius, out u2, out v2);

				if (surface.IsClosedV)
				{
					PointTangent start = new PointTangent(u1, v1, 0);
					PointTangent end = new PointTangent(u2, v2, 0);
					AdjustSeamV(increasing, start, end);
					v1 = start.Y;
					v2 = end.Y;
				}

				uvPts = new PointTangent[] { new PointTangent(u, v1, 0, increasing ? 1 : -1), new PointTangent(u, v2, 0, increasing ? 1 : -1) };
				return true;
			}

			// Partial arc along u: the mirror case, with v from the one-third sample and
			// AdjustSeamU applied on a closed U direction.
			double v = v1;
			bool uIncreasing = u1 < u2;
			surface.PointInversion(crv.StartPoint, minRadius, out u1, out v1);
			surface.PointInversion(crv.EndPoint, minRadius, out u2, out v2);

			if (surface.IsClosedU)
			{
				PointTangent start = new PointTangent(u1, v1, 0);
				PointTangent end = new PointTangent(u2, v2, 0);
				AdjustSeamU(uIncreasing, start, end);
				u1 = start.X;
				u2 = end.X;
			}

			uvPts = new PointTangent[] { new PointTangent(u1, v, uIncreasing ? 1 : -1, 0), new PointTangent(u2, v, uIncreasing ? 1 : -1, 0) };
			return true;
		}

		//full circles span the whole domain
		if (isCircular && (crv is Circle || crv is Ellipse fullEllipse && Utility.SpansFullTurn(fullEllipse.Domain)))
		{
			Interval domainU = surface.DomainU;
			Interval domainV = surface.DomainV;

			// A full circle spans the whole domain in its running direction: v from Low to High,
			// or High to Low, at the one-third sample's u; or the same in u at that sample's v.
			if (IsMostlyAlongV(crv, minRadius, out u1, out v1, out u2, out v2))
			{
				if (v1 < v2)
				{
					uvPts = new PointTangent[] { new PointTangent(u1, domainV.Low, 0, 0, 1, 0), new PointTangent(u1, domainV.High, 0, 0, 1, 0) };
				}
				else
				{
					uvPts = new PointTangent[] { new PointTangent(u1, domainV.High, 0, 0, -1, 0), new PointTangent(u1, domainV.Low, 0, 0, -1, 0) };
				}

				return true;
			}

			if (u1 < u2)
			{
				uvPts = new PointTangent[] { new PointTangent(domainU.Low, v1, 0, 1, 0, 0), new PointTangent(domainU.High, v1, 0, 1, 0, 0) };
			}
			else
			{
				uvPts = new PointTangent[] { new PointTangent(domainU.High, v1, 0, -1, 0, 0), new PointTangent(domainU.Low, v1, 0, -1, 0, 0) };
			}

			return true;
		}

		//iso-parametric lines
		if (lineOnClosedSurface && (crv is Line || crv is Curve lineCurve && lineCurve.IsLine))
		{
			// Only the returned sample coordinates matter here; the along-v result is not used.
			IsMostlyAlongV(crv, minRadius, out u1, out v1, out u2, out v2);
			// The iso test tolerance is Utility.also times the diagonal from DomainSize.
			double tolerance = surface.DomainSize().Diagonal * Utility.also;

			// A change in u below the tolerance makes a constant-u line at the one-third sample's
			// u, and a change in v below it makes a constant-v line. A line moving in both fails.
			if (Math.Abs(u1 - u2) < tolerance)
			{
				double uConst = u1;
				bool increasing = v1 < v2;
				surface.PointInversion(crv.StartPoint, minRadius, out u1, out v1);
				surface.PointInversion(crv.EndPoint, minRadius, out u2, out v2);
				uvPts = new PointTangent[] { new PointTangent(uConst, v1, 0, 0, increasing ? 1 : -1, 0), new PointTangent(uConst, v2, 0, 0, increasing ? 1 : -1, 0) };
				return true;
			}

			if (Math.Abs(v1 - v2) < tolerance)
			{
				double vConst = v1;
				bool increasing = u1 < u2;
				surface.PointInversion(crv.StartPoint, minRadius, out u1, out v1);
				surface.PointInversion(crv.EndPoint, minRadius, out u2, out v2);
				uvPts = new PointTangent[] { new PointTangent(u1, vConst, 0, increasing ? 1 : -1, 0, 0), new PointTangent(u2, vConst, 0, increasing ? 1 : -1, 0, 0) };
				return true;
			}

			return false;
		}

		return false;
	}

	/// <summary>
	/// Moves one end of an arc to the opposite bound so its u runs the right way across the seam.
	/// For increasing u, an end at Low with the start above it goes to High when it is nearer its
	/// bound than the start is to High; otherwise a start at High above the end goes to Low.
	/// Decreasing u is mirrored. Example: in domain [0,6.28], increasing from start 5 to end 0
	/// makes the end 6.28.
	/// </summary>
	void AdjustSeamU(bool increasing, PointTangent start, PointTangent end)
	{
		Interval domainU = surface.DomainU;

		if (increasing)
		{
			if (Math.Abs(end.X - domainU.Low) < Math.Abs(start.X - domainU.High))
			{
				if (Utility.AreRelativelyEqual(end.X, domainU.Low, domainU.Length) && start.X > end.X)
				{
					end.X = domainU.High;
				}
			}
			else if (Utility.AreRelativelyEqual(start.X, domainU.High, domainU.Length) && start.X > end.X)
			{
				start.X = domainU.Low;
			}
		}
		else if (Math.Abs(start.X - domainU.Low) < Math.Abs(end.X - domainU.High))
		{
			if (Utility.AreRelativelyEqual(start.X, domainU.Low, domainU.Length) && end.X > start.X)
			{
				start.X = domainU.High;
			}
		}
		else if (Utility.AreRelativelyEqual(end.X, domainU.High, domainU.Length) && end.X > start.X)
		{
			end.X = domainU.Low;
		}
	}

	/// <summary>
	/// Same rule as AdjustSeamU, applied to v and DomainV.
	/// </summary>
	void AdjustSeamV(bool increasing, PointTangent start, PointTangent end)
	{
		Interval domainV = surface.DomainV;

		if (increasing)
		{
			if (Math.Abs(end.Y - domainV.Low) < Math.Abs(start.Y - domainV.High))
			{
				if (Utility.AreRelativelyEqual(end.Y, domainV.Low, domainV.Length) && start.Y > end.Y)
				{
					end.Y = domainV.High;
				}
			}
			else if (Utility.AreRelativelyEqual(start.Y, domainV.High, domainV.Length) && start.Y > end.Y)
			{
				start.Y = domainV.Low;
			}
		}
		else if (Math.Abs(start.Y - domainV.Low) < Math.Abs(end.Y - domainV.High))
		{
			if (Utility.AreRelativelyEqual(start.Y, domainV.Low, domainV.Length) && end.Y > start.Y)
			{
				start.Y = domainV.High;
			}
		}
		else if (Utility.AreRelativelyEqual(end.Y, domainV.High, domainV.Length) && end.Y > start.Y)
		{
			end.Y = domainV.Low;
		}
	}

	/// <summary>
	/// Copies only Tx and Ty; Tz is left as it is.
	/// </summary>
	static void CopyTangent(PointTangent target, PointTangent source)
	{
		target.Tx = source.Tx;
		target.Ty = source.Ty;
	}

	/// <summary>
	/// bottomEdge, topEdge, leftEdge and rightEdge are used as points here. An end vertex within
	/// minRadius of the bottom or top point takes u and tangent from its neighbour; one near the
	/// left or right point takes v and tangent. The end segment then runs straight into that side.
	/// Only one end changes per point: the last end is tested first for bottom and left, the first
	/// end for top and right. count must be at least 2.
	/// </summary>
	void AdjustPoleEdges(Point3D[] vertices, PointTangent[] uvPts, int count, double minRadius)
	{
		int last = count - 1;

		if (surface.bottomEdge != null)
		{
			if (vertices[last].DistanceTo(surface.bottomEdge) < minRadius)
			{
				uvPts[last].X = uvPts[last - 1].X;
				CopyTangent(uvPts[last], uvPts[last - 1]);
			}
			else if (vertices[0].DistanceTo(surface.bottomEdge) < minRadius)
			{
				uvPts[0].X = uvPts[1].X;
				CopyTangent(uvPts[0], uvPts[1]);
			}
		}

		if (surface.topEdge != null)
		{
			if (vertices[0].DistanceTo(surface.topEdge) < minRadius)
			{
				uvPts[0].X = uvPts[1].X;
				CopyTangent(uvPts[0], uvPts[1]);
			}
			else if (vertices[last].DistanceTo(surface.topEdge) < minRadius)
			{
				uvPts[last].X = uvPts[last - 1].X;
				CopyTangent(uvPts[last], uvPts[last - 1]);
			}
		}

		if (surface.leftEdge != null)
		{
			if (vertices[last].DistanceTo(surface.leftEdge) < minRadius)
			{
				uvPts[last].Y = uvPts[last - 1].Y;
				CopyTangent(uvPts[last], uvPts[last - 1]);
			}
			else if (vertices[0].DistanceTo(surface.leftEdge) < minRadius)
			{
				uvPts[0].Y = uvPts[1].Y;
				CopyTangent(uvPts[0], uvPts[1]);
			}
		}

		if (surface.rightEdge != null)
		{
			if (vertices[0].DistanceTo(surface.rightEdge) < minRadius)
			{
				uvPts[0].Y = uvPts[1].Y;
				CopyTangent(uvPts[0], uvPts[1]);
			}
			else if (vertices[last].DistanceTo(surface.rightEdge) < minRadius)
			{
				uvPts[last].Y = uvPts[last - 1].Y;
				CopyTangent(uvPts[last], uvPts[last - 1]);
			}
		}

		FixSeamReversal(vertices, uvPts, surface, minRadius);
	}

	/// <summary>
	/// V is handled before U, and each moves only the two end points.
	/// </summary>
	void AdjustSeamEnds(PointTangent[] uvPts, int count)
	{
		if (surface.IsClosedV)
		{
			AdjustSeamEndsV(uvPts, count);
		}

		if (surface.IsClosedU)
		{
			AdjustSeamEndsU(uvPts, count);
		}
	}

	/// <summary>
	/// An end at one U bound moves to the other bound when its neighbour is within half the domain
	/// length of the mirrored position. Example: domain [0,10], first (0,3), second (9,3). (10,3)
	/// is 1 from the neighbour, below 5, so the first point becomes (10,3). The next test, from
	/// High back to Low, then measures 9 and leaves it.
	/// </summary>
	void AdjustSeamEndsU(PointTangent[] uvPts, int count)
	{
		Interval domainU = surface.DomainU;
		double halfLength = domainU.Length / 2;

		if (Utility.AreRelativelyEqual(uvPts[0].X, domainU.Low, domainU.Length) && Vector2D.Subtract(uvPts[1], new Point2D(domainU.High, uvPts[0].Y)).Length < halfLength)
		{
			uvPts[0].X = domainU.High;
		}

		if (Utility.AreRelativelyEqual(uvPts[0].X, domainU.High, domainU.Length) && Vector2D.Subtract(uvPts[1], new Point2D(domainU.Low, uvPts[0].Y)).Length < halfLength)
		{
			uvPts[0].X = domainU.Low;
		}

		int last = count - 1;

		if (Utility.AreRelativelyEqual(uvPts[last].X, domainU.Low, domainU.Length) && Vector2D.Subtract(uvPts[last - 1], new Point2D(domainU.High, uvPts[last].Y)).Length < halfLength)
		{
			uvPts[last].X = domainU.High;
		}

		if (Utility.AreRelativelyEqual(uvPts[last].X, domainU.High, domainU.Length) && Vector2D.Subtract(uvPts[last - 1], new Point2D(domainU.Low, uvPts[last].Y)).Length < halfLength)
		{
			uvPts[last].X = domainU.Low;
		}
	}

	/// <summary>
	/// Same rule as AdjustSeamEndsU, applied to v and DomainV.
	/// </summary>
	void AdjustSeamEndsV(PointTangent[] uvPts, int count)
	{
		Interval domainV = surface.DomainV;
		double halfLength = domainV.Length / 2;

		if (Utility.AreRelativelyEqual(uvPts[0].Y, domainV.Low, domainV.Length) && Vector2D.Subtract(uvPts[1], new Point2D(uvPts[0].X, domainV.High)).Length < halfLength)
		{
			uvPts[0].Y = domainV.High;
		}

		if (Utility.AreRelativelyEqual(uvPts[0].Y, domainV.High, domainV.Length) && Vector2D.Subtract(uvPts[1], new Point2D(uvPts[0].X, domainV.Low)).Length < halfLength)
		{
			uvPts[0].Y = domainV.Low;
		}

		int last = count - 1;

		if (Utility.AreRelativelyEqual(uvPts[last].Y, domainV.Low, domainV.Length) && Vector2D.Subtract(uvPts[last - 1], new Point2D(uvPts[last].X, domainV.High)).Length < halfLength)
		{
			uvPts[last].Y = domainV.High;
		}

		if (Utility.AreRelativelyEqual(uvPts[last].Y, domainV.High, domainV.Length) && Vector2D.Subtract(uvPts[last - 1], new Point2D(uvPts[last].X, domainV.Low)).Length < halfLength)
		{
			uvPts[last].Y = domainV.Low;
		}
	}

	/// <summary>
	/// Copies the tangent of the nearest earlier point that has a non-zero one, or else of the
	/// nearest later one. If all tangents are zero, the point is left unchanged.
	/// </summary>
	static void FillZeroTangent(int index, PointTangent[] uvPts)
	{
		for (int i = index - 1; i >= 0; i--)
		{
			if (!uvPts[i].Tangent.IsZero)
			{
				uvPts[index].Tx = uvPts[i].Tx;
				uvPts[index].Ty = uvPts[i].Ty;
				uvPts[index].Tz = uvPts[i].Tz;
				return;
			}
		}

		for (int i = index + 1; i < uvPts.Length; i++)
		{
			if (!uvPts[i].Tangent.IsZero)
			{
				uvPts[index].Tx = uvPts[i].Tx;
				uvPts[index].Ty = uvPts[i].Ty;
				uvPts[index].Tz = uvPts[i].Tz;
				return;
			}
		}
	}

	/// <summary>
	/// Closes the UV loops of a trimmed region into contours by adding trims along the domain
	/// border. Open surfaces without side points return nothing. With no loops, some closed
	/// revolved and toroidal surfaces get the whole domain rectangle. Otherwise loop ends on the
	/// sides are joined in pairs, with a closing attempt after each round. Later rounds add domain
	/// corners or pick a side by sample parity, and the loops' bounding rectangle is the last
	/// fallback. rejectedTrims can be null.
	/// </summary>
	public ICurve[] BuildTrimmedContours(List<List<ICurve>> loops, double chordalError, double angularTolerance, Dictionary<int, SizesOnCurve> meshSizes, double tol, IList<ICurve> holes, IList<ICurve> boundaries, out ICurve[] rejectedTrims, ref int trimCurvesCount)
	{
		if (IsOpenWithoutPoles())
		{
			rejectedTrims = new ICurve[0];
			return new ICurve[0];
		}

		ICurve[] contours;

		if (loops.Count == 0)
		{
			// The full rectangle is used for a revolved surface closed in U with top and bottom
			// points but no left or right ones, or for a torus closed in both directions that is
			// not of the lemon type. It also requires no holes, or a clockwise leftmost hole.
			if (surface is RevolvedSurface && surface.rightEdge == null && surface.leftEdge == null && surface.bottomEdge != null && surface.topEdge != null && surface.IsClosedU
				|| surface is ToroidalSurface && surface.IsClosedU && surface.IsClosedV)
			{
				if (!(surface is ToroidalSurface torus) || ToroidalSurface.IdentifyType(torus.MajorRadius, torus.MinorRadius) != torusType.Lemon)
				{
					if (holes.Count == 0 || IsLeftmostOriented(holes))
					{
						contours = surface.RectangleRegion(chordalError, angularTolerance).ContourList.ToArray();
						// The rectangle's own pieces are reported as rejected trims.
						rejectedTrims = ((CompositeCurve)contours.First()).CurveList.ToArray();

						// With mesh sizes, each rectangle side without a side point is rebuilt as
						// a connecting trim whose edge has no vertices, so MeshOpenEdges meshes it
						// with the requested sizes.
						if (meshSizes != null)
						{
							Interval domainU = surface.DomainU;
							Interval domainV = surface.DomainV;

							if (surface.bottomEdge == null)
							{
								ReplaceDomainEdge(0,
									new TrimSample(new Point3D(domainU.Low, domainV.Low), new Vector3D(1, 0)),
									new TrimSample(new Point3D(domainU.High, domainV.Low), new Vector3D(1, 0)),
									chordalError, angularTolerance, boundaries, contours);
							}

							if (surface.rightEdge == null)
							{
								ReplaceDomainEdge(1,
									new TrimSample(new Point3D(domainU.High, domainV.Low), new Vector3D(0, 1)),
									new TrimSample(new Point3D(domainU.High, domainV.High), new Vector3D(0, 1)),
									chordalError, angularTolerance, boundaries, contours);
							}

							if (surface.topEdge == null)
							{
								ReplaceDomainEdge(2,
									new TrimSample(new Point3D(domainU.High, domainV.High), new Vector3D(-1, 0)),
									new TrimSample(new Point3D(domainU.Low, domainV.High), new Vector3D(-1, 0)),
									chordalError, angularTolerance, boundaries, contours);
							}

							if (surface.leftEdge == null)
							{
								ReplaceDomainEdge(3,
									new TrimSample(new Point3D(domainU.Low, domainV.High), new Vector3D(0, -1)),
									new TrimSample(new Point3D(domainU.Low, domainV.Low), new Vector3D(0, -1)),
									chordalError, angularTolerance, boundaries, contours);
							}

							MeshOpenEdges(((CompositeCurve)contours.First()).CurveList.ToArray(), meshSizes, surface, referenceRadius);
						}

						// Hole trim indices are shifted by 4, one per rectangle side.
						foreach (ICurve hole in holes)
						{
							foreach (ICurve piece in hole.GetIndividualCurves())
							{
								((TrimCurve)piece).Index += 4;
							}
						}

						return contours;
					}
				}
			}

			// With no loops and no rectangle, the result is an empty set of contours and null
			// rejected trims.
			rejectedTrims = null;
			return new ICurve[0];
		}

		List<TrimSample> uLow = new List<TrimSample>();
		List<TrimSample> uHigh = new List<TrimSample>();
		List<TrimSample> vLow = new List<TrimSample>();
		List<TrimSample> vHigh = new List<TrimSample>();

		// The samples are loop ends lying exactly on a U side or a V side, together with their
		// tangents.
		CollectUSideSamples(loops, uLow, uHigh);
		CollectVSideSamples(loops, vLow, vHigh);

		List<ICurve> newTrim = new List<ICurve>();

		// U sides are connected first, then V sides. The close-enough flags tell the fallback
		// which direction to retry.
		AddConnectingTrims(loops, chordalError, angularTolerance, uLow, uHigh, false, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out bool uCloseEnough);
		AddConnectingTrims(loops, chordalError, angularTolerance, vLow, vHigh, true, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out bool vCloseEnough);

		if (surface is TabulatedSurface || surface is CylindricalSurface)
		{
			// On tabulated and cylindrical surfaces the U retry is never chosen.
			uCloseEnough = false;
		}

		// Snapshot of the trims added so far, later handed back in rejectedTrims.
		List<ICurve> rejected = new List<ICurve>(newTrim);

		// When it fails, TryCloseOrRebuild replaces loops with the joined pieces and refreshes
		// every sample list.
		if (TryCloseOrRebuild(loops, tol, newTrim, rejected, vLow, uHigh, vHigh, uLow, meshSizes, out contours, out rejectedTrims))
		{
			return contours;
		}

		Interval u = surface.DomainU;
		Interval v = surface.DomainV;

		// Retries with the corners of the bottom and top sides added as samples, so loops can be
		// joined along those full sides.
		if (vCloseEnough)
		{
			vLow.Add(new TrimSample(u.Low, v.Low));
			vLow.Add(new TrimSample(u.High, v.Low));
			vHigh.Add(new TrimSample(u.High, v.High));
			vHigh.Add(new TrimSample(u.Low, v.High));

			AddConnectingTrims(loops, chordalError, angularTolerance, vLow, vHigh, true, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out uCloseEnough);
			if (TryCloseOrRebuild(loops, tol, newTrim, rejected, vLow, uHigh, vHigh, uLow, meshSizes, out contours, out rejectedTrims))
			{
				return contours;
			}
		}
		else if (uCloseEnough)
		{
			// Same retry for the left and right sides, with the corners listed in each side's
			// order.
			uLow.Add(new TrimSample(u.Low, v.High));
			uLow.Add(new TrimSample(u.Low, v.Low));
			uHigh.Add(new TrimSample(u.High, v.Low));
			uHigh.Add(new TrimSample(u.High, v.High));

			AddConnectingTrims(loops, chordalError, angularTolerance, uLow, uHigh, false, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out uCloseEnough);
			if (TryCloseOrRebuild(loops, tol, newTrim, rejected, vLow, uHigh, vHigh, uLow, meshSizes, out contours, out rejectedTrims))
			{
				return contours;
			}
		}

		// Picks the direction whose side lists have a non-zero even count, V first, so every
		// sample can be paired. With none, the new trims are returned as rejected and no contours
		// are built.
		int direction = 0;
		if (vLow.Count > 0 && vLow.Count % 2 == 0 || vHigh.Count > 0 && vHigh.Count % 2 == 0)
		{
			direction = 1;
		}
		else if (uHigh.Count > 0 && uHigh.Count % 2 == 0 || uLow.Count > 0 && uLow.Count % 2 == 0)
		{
			direction = 2;
		}

		if (direction == 0)
		{
			rejectedTrims = newTrim.ToArray();
			return new ICurve[0];
		}

		switch (direction)
		{
			case 1:
				AddConnectingTrims(loops, chordalError, angularTolerance, vLow, vHigh, true, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out uCloseEnough);
				break;
			case 2:
				AddConnectingTrims(loops, chordalError, angularTolerance, uLow, uHigh, false, boundaries, newTrim, referenceRadius, ref trimCurvesCount, out vCloseEnough);
				break;
		}

		if (TryCloseContours(loops, tol, newTrim, rejected, meshSizes, out contours, out rejectedTrims))
		{
			return contours;
		}

		//fall back to the bounding rectangle of the loops
		List<Point2D> pts = new List<Point2D>();
		// All acdr points of every loop feed the bounding rectangle. For example, points spanning
		// u 0.2 to 0.8 and v 0.1 to 0.5 give that rectangle as the contour.
		foreach (List<ICurve> loop in loops)
		{
			foreach (ICurve crv in loop)
			{
				foreach (Point4D cp in ((TrimCurve)crv).acdr)
				{
					pts.Add(cp.Euclid);
				}
			}
		}

		Utility.ComputeBoundingRect(pts, out Point2D min, out Point2D max);
		contours = surface.RectangleRegion(min, max, chordalError, angularTolerance).ContourList.ToArray();
		rejectedTrims = new ICurve[0];
		return contours;
	}

	/// <summary>
	/// Builds one connecting trim from start to end and puts it in place of contour piece
	/// edgeIndex, keeping that piece's Index. Clearing the new edge's Vertices marks it for
	/// MeshOpenEdges.
	/// </summary>
	void ReplaceDomainEdge(int edgeIndex, TrimSample start, TrimSample end, double chordalError, double angularTolerance, IList<ICurve> boundaries, ICurve[] contours)
	{
		List<ICurve> newTrim = new List<ICurve>();
		int count = 0;
		AddConnectingTrim(chordalError, angularTolerance, start, end, newTrim, boundaries, referenceRadius, ref count, out bool _);

		TrimCurve trim = (TrimCurve)newTrim[0];
		((Entity)trim.Edge).Vertices = null;

		CompositeCurve contour = (CompositeCurve)contours[0];
		trim.Index = ((TrimCurve)contour.CurveList[edgeIndex]).Index;
		contour.CurveList[edgeIndex] = trim;
	}

	/// <summary>
	/// Joins the trimmings and checks whether the first resulting contour is closed.
	/// </summary>
	bool TryCloseContours(List<List<ICurve>> boundaries, double tol, List<ICurve> newTrim, List<ICurve> rejected, Dictionary<int, SizesOnCurve> meshSizes, out ICurve[] out0, out ICurve[] out1)
	{
		// Joins all loop pieces and newTrim with JoinContours at tol, and succeeds when the first
		// contour's ends meet within tol. newTrim is meshed first when sizes are given. rejected
		// is appended to newTrim whether or not the result closes, and on success out1 holds the
		// combined list.
		out1 = null;

		//put together boundaries and newTrim
		List<ICurve> allCurves = new List<ICurve>(boundaries.Count);
		foreach (List<ICurve> list in boundaries)
		{
			allCurves.AddRange(list);
		}

		if(meshSizes != null)
		{
			MeshOpenEdges(newTrim, meshSizes, surface, referenceRadius);
		}

		allCurves.AddRange(newTrim);

		//now we sort again the boundaries to avoid bad 2D intersections
		out0 = JoinContours(allCurves, tol);

		newTrim.AddRange(rejected);

		ICurve firstContour = out0.First();
		if (firstContour.StartPoint.DistanceTo(firstContour.EndPoint) < tol)
		{
			out1 = newTrim.ToArray();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Meshes the edge of every trim whose edge has no vertices and is not a point, using the start
	/// and end sizes stored for its EdgeIndex; data must hold that key. The UV at one and two
	/// thirds of the edge shows whether the edge runs backwards along its dominant UV direction,
	/// and if so the sizes are swapped. Example: sizes 1 and 3 with the dominant v going from 0.8
	/// to 0.2 give a mesher built with 3 and 1.
	/// </summary>
	internal static void MeshOpenEdges(IList<ICurve> newTrim, Dictionary<int, SizesOnCurve> data, Surface srf, double minLength)
	{
		for (int i = 0; i < newTrim.Count; i++)
		{
			TrimCurve trimi = (TrimCurve)newTrim[i];

			//if user did set sizes on the respective edge
			if (((Entity)trimi.Edge).Vertices == null && !trimi.Edge.IsPoint)
			{
				SizesOnCurve size = data[trimi.EdgeIndex];

				//these are needed to check if the curve is reversed
				srf.PointInversion(trimi.Edge.PointAt(trimi.Edge.Domain.ParameterAt(0.333)), minLength, out Point2D curveStartUV1);
				srf.PointInversion(trimi.Edge.PointAt(trimi.Edge.Domain.ParameterAt(0.666)), minLength, out Point2D curveStartUV2);
				CurveMesher curveMesher = new CurveMesher(trimi.Edge, size.StartSize, size.EndSize);

				if (size.StartSize != size.EndSize)
				{
					if(Math.Abs(curveStartUV1.X - curveStartUV2.X) < Math.Abs(curveStartUV1.Y - curveStartUV2.Y))
					{
						Interval range = new Interval(curveStartUV1.Y, curveStartUV2.Y);
						if (range.IsDecreasing)
						{
							curveMesher = new CurveMesher(trimi.Edge, size.EndSize, size.StartSize);
						}
					}
					else
					{
						Interval range = new Interval(curveStartUV1.X, curveStartUV2.X);
						if (range.IsDecreasing)
						{
							curveMesher = new CurveMesher(trimi.Edge, size.EndSize, size.StartSize);
						}
					}
				}

				curveMesher.DoWork();
				((Entity)trimi.Edge).Vertices = curveMesher.Result.Vertices;
			}
		}
	}

	/// <summary>
	/// On failure, loops are replaced by the pieces of each joined contour and the four sample
	/// lists are recomputed from them. This round's trims move to rejected and newTrim is cleared,
	/// so the next round starts from the partial result.
	/// </summary>
	bool TryCloseOrRebuild(List<List<ICurve>> boundaries, double tol, List<ICurve> newTrim, List<ICurve> rejected, List<TrimSample> vLowSamples, List<TrimSample> uHighSamples, List<TrimSample> vHighSamples, List<TrimSample> uLowSamples, Dictionary<int, SizesOnCurve> meshSizes, out ICurve[] out0, out ICurve[] out1)
	{
		if (TryCloseContours(boundaries, tol, newTrim, rejected, meshSizes, out out0, out out1))
		{
			return true;
		}

		boundaries.Clear();
		foreach (ICurve curve in out0)
		{
			if (curve is CompositeCurve cc)
			{
				boundaries.Add(new List<ICurve>(cc.CurveList));
			}
			else
			{
				boundaries.Add(new List<ICurve> { curve });
			}
		}

		vLowSamples.Clear();
		vHighSamples.Clear();

		CollectVSideSamples(boundaries, vLowSamples, vHighSamples);

		uLowSamples.Clear();
		uHighSamples.Clear();

		CollectUSideSamples(boundaries, uLowSamples, uHighSamples);

		rejected.AddRange(newTrim);

		newTrim.Clear();
		out1 = null;

		return false;
	}

	/// <summary>
	/// Picks the curve whose tight bounding box reaches furthest left in X and reports whether it
	/// is clockwise in the XY plane.
	/// </summary>
	static bool IsLeftmostOriented(IList<ICurve> loop)
	{
		int index = 0;
		double minX = double.MaxValue;

		for (int i = 0; i < loop.Count; i++)
		{
			loop[i].GetNurbsForm().GetTightBBox(out Point3D min, out _);

			if (min.X < minX)
			{
				minX = min.X;
				index = i;
			}
		}

		return Utility.IsLoopClockwise(loop[index], Plane.XY);
	}

	/// <summary>
	/// Check if global orientation is clockwise
	/// </summary>
	/// <param name="boundaries"></param>
	internal static bool IsClockwise(IList<ICurve> boundaries)
	{
		// Builds a polygon from points on each curve and uses the sign of its area. Curves with
		// Vertices give all but their last vertex. Others give floor(sqrt(n)) samples of their n
		// acdr entries at indices j times n divided by the sample count: at least 1 for degree 1,
		// 2 for open and 3 for closed higher-degree curves. Example: 9 entries give samples at 0,
		// 3 and 6. Every boundary must be a Curve.
		List<Point2D> ptsOnCurves = new List<Point2D>();

		//It works well with composite curves. In this case we need two points per curve.
		foreach (Curve ccvv in boundaries)
		{
			if (ccvv.Vertices != null)
			{
				for (int i = 0; i < ccvv.Vertices.Length - 1; i++)
				{
					ptsOnCurves.Add(new Point2D(ccvv.Vertices[i]));
				}
			}
			else
			{
				int yyy = (int)Math.Sqrt(ccvv.ControlPointCount());
				bool closed = ccvv.IsClosed;

				//we need to check also closed curve, they can produce problems when their points are called
				//when they are used to compute the sign of the area.
				if (ccvv.Degree == 1 && yyy < 1)
				{
					yyy = 1;
				}
				else if (ccvv.Degree > 1 && yyy < 2 && !closed)//closed has to be ignored
				{
					yyy = 2;
				}
				else if (ccvv.Degree > 1 && yyy < 3 && closed)
				{
					yyy = 3;
				}

				for (int j = 0; j < yyy; j++)
				{
					int pickings = (int)(j * ccvv.ControlPointCount()) / yyy;
					ptsOnCurves.Add(new Point2D(ccvv.acdr[pickings].Euclid));
				}
			}
		}

		// The first point is repeated to close the polygon.
		ptsOnCurves.Add(ptsOnCurves[0]);

		//the area will be positive if the points are in ccw order
		double area = Utility.PolygonArea(ptsOnCurves);
		return area < 0;
	}

	/// <summary>
	/// For each loop, the start of its first trim and the end of its last trim become samples when
	/// the tangent at 10 or 90 percent of their domain has a u component above Utility.alsm. Only
	/// points exactly at DomainU.Low or High count: Low goes to the first list and High to the
	/// second. Start samples are flagged IsTangentSample, which AddVirtualEnds reads.
	/// </summary>
	void CollectUSideSamples(List<List<ICurve>> loops, List<TrimSample> topBottomStart, List<TrimSample> topBottomEnd)
	{
		for (int i = 0; i < loops.Count; i++)
		{
			List<ICurve> l = loops[i];
			TrimCurve first = (TrimCurve)l[0];
			Vector3D startTan = first.TangentAt(first.Domain.ParameterAt(0.1));
			if (Math.Abs(startTan.X) > Utility.alsm)
			{
				TrimSample start = new TrimSample(first.acdr.First(), startTan);
				start.IsTangentSample = true;
				if (start.X == surface.DomainU.Low)
					topBottomStart.Add(start);
				else if (start.X == surface.DomainU.High)
					topBottomEnd.Add(start);
			}

			TrimCurve last = (TrimCurve)l[l.Count - 1];
			Vector3D endTan = last.TangentAt(last.Domain.ParameterAt(0.9));
			if (Math.Abs(endTan.X) > Utility.alsm)
			{
				TrimSample end = new TrimSample(last.acdr.Last(), endTan);
				if (end.X == surface.DomainU.High)
					topBottomEnd.Add(end);
				else if (end.X == surface.DomainU.Low)
					topBottomStart.Add(end);
			}
		}
	}

	/// <summary>
	/// Same as CollectUSideSamples, applied to v and DomainV.
	/// </summary>
	void CollectVSideSamples(List<List<ICurve>> loops, List<TrimSample> topBottomStart, List<TrimSample> topBottomEnd)
	{
		for (int i = 0; i < loops.Count; i++)
		{
			List<ICurve> l = loops[i];
			TrimCurve first = (TrimCurve)l[0];
			Vector3D startTan = first.TangentAt(first.Domain.ParameterAt(0.1));
			if (Math.Abs(startTan.Y) > Utility.alsm)
			{
				TrimSample start = new TrimSample(first.acdr.First(), startTan);
				start.IsTangentSample = true;
				if (start.Y == surface.DomainV.Low)
					topBottomStart.Add(start);
				else if (start.Y == surface.DomainV.High)
					topBottomEnd.Add(start);
			}

			TrimCurve last = (TrimCurve)l[l.Count - 1];
			Vector3D endTan = last.TangentAt(last.Domain.ParameterAt(0.9));

			if (Math.Abs(endTan.Y) > Utility.alsm)
			{
				TrimSample end = new TrimSample(last.acdr.Last(), endTan);
				if (end.Y == surface.DomainV.High)
					topBottomEnd.Add(end);
				else if (end.Y == surface.DomainV.Low)
					topBottomStart.Add(end);
			}
		}
	}

	/// <summary>
	/// Pairs the samples on each side and adds a connecting trim for each pair. Odd lists are
	/// padded by AddVirtualEnds, both lists are sorted, and pairs (0,1), (2,3) and so on are
	/// joined, end side first. The local list starts with every loop curve, so only the trims
	/// created here are copied to the caller's list at the end. closeEnough stops the method at
	/// once, and trims made before that are then not copied.
	/// </summary>
	void AddConnectingTrims(List<List<ICurve>> loops, double chordalError, double angularTolerance, List<TrimSample> topBSCoord, List<TrimSample> topBECoord, bool isVClosed, IList<ICurve> boundaries, List<ICurve> rejected, double tol, ref int trimCurvesCount, out bool closeEnough)
	{
		closeEnough = false;
		if (topBSCoord.Count == 0 && topBECoord.Count == 0)
			return;

		//Add virtual low and high if necessary
		AddVirtualEnds(topBSCoord, topBECoord, isVClosed);

		// Add the existing curves
		List<ICurve> newTrim = new List<ICurve>();
		foreach (List<ICurve> item in loops)
			newTrim.AddRange(item);
		int countBeforeAdd = newTrim.Count;

		if (isVClosed)//closed in v direction
		{
			topBECoord.Sort(new DescendingBoundComparer());
			topBECoord.Reverse();
		}
		else
		{
			topBECoord.Sort(new PointYComparer());
		}

		for (int i = 0; i < topBECoord.Count - 1; i += 2)
		{
			AddConnectingTrim(chordalError, angularTolerance, topBECoord[i], topBECoord[i + 1], newTrim, boundaries, tol, ref trimCurvesCount, out closeEnough);
			if (closeEnough)
			{
				return;
			}
		}

		if (isVClosed) // closed in v direction
		{
			topBSCoord.Sort(new DescendingBoundComparer());
		}
		else
		{
			topBSCoord.Sort(new PointYComparer());
			topBSCoord.Reverse();
		}

		for (int i = 0; i < topBSCoord.Count - 1; i += 2)
		{
			AddConnectingTrim(chordalError, angularTolerance, topBSCoord[i], topBSCoord[i + 1], newTrim, boundaries, tol, ref trimCurvesCount, out closeEnough);
			if (closeEnough)
			{
				return;
			}
		}

		// Add new trim curves to rejected.
		for (int i = countBeforeAdd; i < newTrim.Count; i++)
			rejected.Add(newTrim[i]);
	}

	/// <summary>
	/// Chains the curves at tol and merges each chain into one curve with SmartAdd.
	/// </summary>
	ICurve[] JoinContours(IList<ICurve> boundaries, double tol)
	{
		IList<List<ICurve>> t2 = UtilityEx.ChainCurves(boundaries, tol, true, false);
		List<ICurve> vals = new List<ICurve>();
		foreach (List<ICurve> a in t2)
		{
			vals.Add(UtilityEx.SmartAdd(a, false));
		}
		return vals.ToArray();
	}

	/// <summary>
	/// Adds u only when no stored coordinate compares equal to it within DomainU.Length times
	/// Utility.alsm; the flag is set on a match.
	/// </summary>
	void AddDistinctU(double u, IList<double> sideCoords)
	{
		bool distinct = false;
		foreach (double sideCoord in sideCoords)
		{
			int numberOfDigits = Utility.Compare(surface.DomainU.Length * Utility.alsm, sideCoord, u);
			if (numberOfDigits == 0)
			{
				distinct = true;
				break;
			}
		}

		if (!distinct)
			sideCoords.Add(u);
	}

	/// <summary>
	/// Same as AddDistinctU, applied to v with the same tolerance.
	/// </summary>
	void AddDistinctV(double v, IList<double> sideCoords)
	{
		bool distinct = false;
		foreach (double sideCoord in sideCoords)
		{
			int numberOfDigits = Utility.Compare(surface.DomainU.Length * Utility.alsm, sideCoord, v);
			if (numberOfDigits == 0)
			{
				distinct = true;
				break;
			}
		}

		if (!distinct)
			sideCoords.Add(v);
	}

	/// <summary>
	/// Builds the UV segment from bsc to bec, splits it where boundaries start, and turns each
	/// piece into a trim. Its 3D edge is either a matching boundary or the piece lifted onto the
	/// surface. If the segment turns against the start or end sample tangent beyond Utility.alsm in
	/// perp-dot terms, closeEnough is set and nothing is added.
	/// </summary>
	void AddConnectingTrim(double chordalError, double angularTolerance, TrimSample bsc, TrimSample bec, IList<ICurve> newTrim, IList<ICurve> boundaries, double tol, ref int trimCurvesCount, out bool closeEnough)
	{
		closeEnough = false;
		//This condition caused the random hang
		if (bsc.DistanceTo(bec) < 1e-12)
			return;

		Curve line = new Line(bsc, bec).GetNurbsForm();

		//the connecting line must not turn back against the sample tangents
		Vector2D startTan = bsc.Tangent;
		Vector2D lineTan = line.StartTangent;
		Vector2D endTan = bec.Tangent;
		if (Vector2D.PerpDotProduct(startTan, lineTan) < -Utility.alsm || Vector2D.PerpDotProduct(lineTan, endTan) < -Utility.alsm)
		{
			closeEnough = true;
			return;
		}

		Vector3D dir = new Vector3D(bsc, bec);
		dir.Normalize();
		// Both vertices carry the segment direction as their tangent.
		line.Vertices = new Point3D[] { new PointTangent(bsc.X, bsc.Y, 0, dir.X, dir.Y, 0), new PointTangent(bec.X, bec.Y, 0, dir.X, dir.Y, 0) };

		//find curves that intersect the temp line in the middle of it
		List<ICurve> splitLines = new List<ICurve> { line };
		SplitConnectingLine(bsc, bec, boundaries, dir, splitLines, tol);

		double toleranceSquared = tol * tol;
		foreach (Curve splitLine in splitLines)
		{
			int vv = newTrim.Count;
			foreach (ICurve boundary in boundaries)
			{
				if (boundary.IsPoint == true)
					continue;

				Surface srf = surface;

				//Check if boundary lies on a plane - possible planar boundary in a non-planar Surface
				Plane plane = null;
				if (boundary is PlanarEntity pe)
					plane = pe.Plane;
				else
					plane = Utility.FitPlane(((Entity)boundary).Vertices);

				bool revolvedSurf = false;
				// On a revolved surface, a constant-v connection is not matched against a boundary
				// whose plane normal is not parallel to the surface plane's Z axis.
				if (surface is RevolvedSurface rs && bsc.Y == bec.Y)
				{
					if (!Vector3D.AreParallel(rs.Plane.AxisZ, plane.AxisZ))
						revolvedSurf = true;
				}

				if (!revolvedSurf)
				{
					// A boundary matches a piece when the surface points at one and two thirds of
					// the piece project onto it after 1 percent and before 99 percent of its
					// domain, both within tol and in increasing parameter order. The first match
					// becomes the edge.
					Point3D uvA = splitLine.PointAt(splitLine.Domain.ParameterAt(0.3333333333333333d));
					Point3D onlyOnXY = srf.PointAt(uvA.X, uvA.Y);
					boundary.Project(onlyOnXY, out double a);

					Point3D uvB = splitLine.PointAt(splitLine.Domain.ParameterAt(0.6666666666666666d));
					Point3D y1 = srf.PointAt(uvB.X, uvB.Y);
					boundary.Project(y1, out double d);

					//param reading, ignore this intersection curve if it starts with a point
					if (boundary.Domain.ParameterAt(0.01) >= a)
					{
						continue;
					}

					//param reading, ignore this intersection curve if it ends with a point
					if (boundary.Domain.ParameterAt(0.99) <= d)
					{
						continue;
					}

					if (Point3D.DistanceSquared(boundary.PointAt(a), onlyOnXY) >= toleranceSquared)
					{
						continue;
					}

					if (Point3D.DistanceSquared(boundary.PointAt(d), y1) >= toleranceSquared)
					{
						continue;
					}

					if (a >= d)
					{
						continue;
					}

					TrimCurve toSimplify = CreateTrim(boundary, splitLine, ref trimCurvesCount);
					newTrim.Add(toSimplify);
					break;
				}
			}

			//control to verify that intersections is completed
			if (newTrim.Count <= vv)
			{
				// When no boundary matched, the piece is lifted to the surface within
				// chordalError, regenerated and used as the edge.
				ICurve red = surface.LiftCurve(splitLine, chordalError);
				((Entity)red).Regen(new RegenParams(chordalError, angularTolerance, null));
				TrimCurve toSimplify = CreateTrim(red, splitLine, ref trimCurvesCount);
				newTrim.Add(toSimplify);
			}
		}
	}

	/// <summary>
	/// Collects the u and v of boundary start points lying strictly between the segment ends,
	/// skipping near-duplicates, and cuts the segment at them. Example: ends at u 0 and 1 with a
	/// boundary start at u 0.4 give pieces 0 to 0.4 and 0.4 to 1 at bsc.Y. The original segment is
	/// removed only when it is horizontal for u cuts or vertical for v cuts; otherwise the pieces
	/// are added after it.
	/// </summary>
	void SplitConnectingLine(TrimSample bsc, TrimSample bec, IList<ICurve> boundaries, Vector3D dir, List<ICurve> splitLines, double tol)
	{
		List<double> uSideCoords = new List<double> { bsc.X, bec.X };
		List<double> vSideCoords = new List<double> { bsc.Y, bec.Y };

		foreach (ICurve boundary in boundaries)
		{
			surface.Project(boundary.StartPoint, tol, out Point2D uv);
			if ((uv.X > bsc.X && uv.X < bec.X) || (uv.X < bsc.X && uv.X > bec.X))
			{
				AddDistinctU(uv.X, uSideCoords);
			}

			if ((uv.Y > bsc.Y && uv.Y < bec.Y) || (uv.Y < bsc.Y && uv.Y > bec.Y))
			{
				AddDistinctV(uv.Y, vSideCoords);
			}
		}

		Curve curve = (Curve)splitLines.First();
		if (uSideCoords.Count > 2)
		{
			uSideCoords.Sort();
			// Coordinates are ordered in the segment's direction, so consecutive pairs follow it.
			if (curve.acdr[0].X - curve.acdr[1].X > 0)
				uSideCoords.Reverse();

			if (curve.acdr[0].Y == curve.acdr[1].Y)
				splitLines.Clear();
			for (int i = 0; i < uSideCoords.Count - 1; i++)
			{
				Curve curve1 = new Line(uSideCoords[i], bsc.Y, uSideCoords[i + 1], bsc.Y).GetNurbsForm();
				curve1.Vertices = new Point3D[] {
					new PointTangent(uSideCoords[i], bsc.Y, 0, dir.X, dir.Y, 0),
					new PointTangent(uSideCoords[i+1], bsc.Y, 0, dir.X, dir.Y, 0)
				};
				splitLines.Add(curve1);
			}
		}

		if (vSideCoords.Count > 2)
		{
			vSideCoords.Sort();
			if (curve.acdr[0].Y - curve.acdr[1].Y > 0)
				vSideCoords.Reverse();

			if (curve.acdr[0].X == curve.acdr[1].X)
				splitLines.Clear();
			for (int i = 0; i < vSideCoords.Count - 1; i++)
			{
				Curve curve2 = new Line(bsc.X, vSideCoords[i], bsc.X, vSideCoords[i + 1]).GetNurbsForm();
				curve2.Vertices = new Point3D[] {
					new PointTangent(bsc.X, vSideCoords[i], 0, dir.X, dir.Y, 0),
					new PointTangent(bsc.X, vSideCoords[i+1], 0, dir.X, dir.Y, 0)
				};
				splitLines.Add(curve2);
			}
		}
	}

	/// <summary>
	/// Makes an odd sample list even by adding one point on a domain side. For V sides the point is
	/// at DomainU.Low or High with the first sample's v; for U sides it is at DomainV.High or Low
	/// with the first sample's u. IsTangentSample decides which bound: of the first sample for the
	/// start list, and of the last sample for the end list.
	/// </summary>
	void AddVirtualEnds(List<TrimSample> topBSCoord, List<TrimSample> topBECoord, bool isVClosed)
	{
		if (isVClosed)
		{
			//add virtual top and/or bottom SideCoord
			if (topBSCoord.Count % 2 == 1)//add virtual ends if odd - only the odd one
			{
				if (topBSCoord[0].IsTangentSample)
					topBSCoord.Add(new TrimSample(surface.DomainU.Low, topBSCoord[0].Y));
				else
					topBSCoord.Add(new TrimSample(surface.DomainU.High, topBSCoord[0].Y));
			}

			//add virtual top and/or bottom EndCoord
			if (topBECoord.Count % 2 == 1)
			{
				if (topBECoord.Last().IsTangentSample)
					topBECoord.Add(new TrimSample(surface.DomainU.High, topBECoord[0].Y));
				else
					topBECoord.Add(new TrimSample(surface.DomainU.Low, topBECoord[0].Y));
			}
		}
		else// not closed in v direction
		{
			//add virtual left and/or right SideCoord
			if (topBSCoord.Count % 2 == 1)//add virtual ends if odd - only the odd one
			{
				if (topBSCoord[0].IsTangentSample)
					topBSCoord.Add(new TrimSample(topBSCoord[0].X, surface.DomainV.High));
				else
					topBSCoord.Add(new TrimSample(topBSCoord[0].X, surface.DomainV.Low));
			}

			//add virtual left and/or right EndCoord
			if (topBECoord.Count % 2 == 1)
			{
				if (topBECoord.Last().IsTangentSample)
					topBECoord.Add(new TrimSample(topBECoord[0].X, surface.DomainV.Low));
				else
					topBECoord.Add(new TrimSample(topBECoord[0].X, surface.DomainV.High));
			}
		}
	}

	/// <summary>
	/// Makes a trim from the UV piece with boundary as its edge, takes the next index from
	/// trimCurvesCount and copies the edge index.
	/// </summary>
	static TrimCurve CreateTrim(ICurve boundary, Curve splitLine, ref int trimCurvesCount)
	{
		ICurve boundaryCopy = boundary;
		int edgeIndex = boundary.EdgeIndex;
		TrimCurve toSimplify = splitLine.CreateTrimCurve(boundaryCopy);

		toSimplify.Index = trimCurvesCount++;
		toSimplify.EdgeIndex = edgeIndex;

		return toSimplify;
	}

	/// <summary>
	/// Gets the largest gap of the loop, not smaller than the minimum tolerance.
	/// </summary>
	public static double GetGapTolerance(IList<ICurve> loop, bool threeDim)
	{
		// The result is floored at Utility.alsn, so a perfectly closed loop still gets a positive
		// tolerance.
		double val = UtilityEx.GetMaxGap(loop, threeDim);

		if (val < Utility.alsn)
		{
			val = Utility.alsn;
		}

		return val;
	}

	//preparing trimming
	public bool IsClosedChain(IList<ICurve> boundaries)
	{
		// Open surfaces without side points always count as closed, and a single boundary answers
		// with its own IsClosed.
		if (IsOpenWithoutPoles())
		{
			return true;
		}

		//condition on closed boundaries
		if (boundaries.Count == 1)
		{
			return boundaries.First().IsClosed;
		}

		int knotsCount = boundaries.Count + 1;
		List<double> distances = new List<double>(knotsCount);
		ICurve currBoundary, nextBoundary;

		//check for seam crossing
		currBoundary = boundaries.Last();
		nextBoundary = boundaries.First();

		// The wrap joint from last to first fails when it jumps more than half the domain in a
		// closed direction, for example u from 0.1 to 6.2 on a domain of length 6.28.
		if (surface.IsClosedU && Math.Abs(currBoundary.EndPoint.X - nextBoundary.StartPoint.X) > surface.DomainU.Length / 2)
		{
			return false;
		}

		if (surface.IsClosedV && Math.Abs(currBoundary.EndPoint.Y - nextBoundary.StartPoint.Y) > surface.DomainV.Length / 2)
		{
			return false;
		}

		// The gaps are the wrap joint plus each consecutive joint.
		distances.Add(Point3D.Distance(nextBoundary.StartPoint, currBoundary.EndPoint));

		for (int index = 0; index < boundaries.Count - 1; index++)
		{
			currBoundary = boundaries[index];
			nextBoundary = boundaries[index + 1];
			distances.Add(Point3D.Distance(currBoundary.EndPoint, nextBoundary.StartPoint));
		}

		//get the whole surface size
		Size2D surfaceSize = Surface.BoundariesBoxSize(boundaries, out double _);

		//compare the spread of the gaps with the surface size
		return SampleStatistics.Variance(distances) < surfaceSize.Diagonal * 0.0001;
	}

	/// <summary>
	/// True for a surface closed in neither direction and with none of the four side points;
	/// callers then skip contour building.
	/// </summary>
	bool IsOpenWithoutPoles()
	{
		return !surface.IsClosedU && !surface.IsClosedV &&
			   surface.bottomEdge == null && surface.rightEdge == null &&
			   surface.topEdge == null && surface.leftEdge == null;
	}

	/// <summary>
	/// A UV point with tangent used as an end of a connecting trim; IsTangentSample marks samples
	/// taken from a loop's first trim.
	/// </summary>
	sealed class TrimSample : PointTangent
	{
		public bool IsTangentSample;

		/// <summary>
		/// Used for domain corners and padding ends, with no tangent.
		/// </summary>
		public TrimSample(double x, double y) : base(x, y, 0)
		{
		}

		public TrimSample(Point3D point, Vector3D tangent) : base(point.X, point.Y, point.Z, tangent.X, tangent.Y, tangent.Z)
		{
		}
	}
}
