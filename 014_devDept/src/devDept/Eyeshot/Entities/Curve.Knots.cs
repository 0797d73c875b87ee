/*
 * Refines and reshapes NURBS curves: it revolves the curve about an axis into a surface, inserts,
 * refines and removes knots, raises the degree and splits the curve into Bezier pieces. Every edit
 * works on the shared fields Pw (weighted control points), oik (knots) and oij, and most
 * operations build their result in a sized temporary Curve before swapping those fields in. The
 * revolution path starts in the nqn overloads, which break a curve into pieces, and goes through
 * nql for each piece. nql uses MefTangent to pick a plane through the axis, and a profile lying in
 * that plane becomes a specialised ruled surface.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve
	{

		#region Methods

		#region Offset/Sweep

		/// <summary>
		/// Builds a rational surface of revolution: each control point of Pw becomes a column of
		/// Pw2 made of n circular arcs (degree 2 in the angular direction), all turned by the start
		/// angle. The surface type depends on whether the profile lies in a plane through the axis.
		/// Returns null if the construction lines are parallel or no radial direction can be found.
		/// </summary>
		internal Surface nql(double a, double b, Vector3D axis, Point3D origin, ICurve thickenCurve, bool twoDProfile)
		{

			// A zero sweep has no arcs to build and would give a zero dtheta, so it is rejected
			// before any work is done.
			if (Math.Abs(b) < 1.0E-06)
				throw new ArgumentOutOfRangeException("b", "Angle value must be different from zero");

			// FixRevAngle gives the start angle t0 and the signed sweep Length used for every
			// later step.
			Interval FixRevAngle = Utility.FixRevAngle(a, b);

			Vector3D axis2 = axis;

			// With twoDProfile set, the axis is cloned first so that the Normalize below acts on
			// the copy rather than the caller's vector.
			if(twoDProfile)
				axis2 = (Vector3D)axis.Clone();

			axis2.Normalize();

			// Picks the number of arcs from the sweep, using thresholds that grow by π/2 and then
			// a third fixed limit, so no arc spans more than a quarter turn. For example, a sweep
			// of π gives n = 2.
			int n = 0;
			if (Math.Abs(FixRevAngle.Length) <= Math.PI / 2.0)
				n = 1;
			else if (Math.Abs(FixRevAngle.Length) <= Math.PI)
				n = 2;
			else if (Math.Abs(FixRevAngle.Length) <= 4.71238898038469)
				n = 3;
			else
				n = 4;

			double dtheta = FixRevAngle.Length / n;
			int m = 2 * n;
			// wm is the weight of each arc's middle control point. With a sweep of π, dtheta = π/2
			// and wm = cos(π/4) ≈ 0.7071.
			double wm = Math.Cos(dtheta / 2.0);
			double angle = 0.0;

			// Index 0 is left unused; entries 1..n hold the cosine and sine of the end angle of
			// each arc, measured from the start of the sweep.
			double[] cosines = new double[n + 1];
			double[] sines = new double[n + 1];

			for (int j = 1; j <= n; j++)
			{
				angle += dtheta;
				cosines[j] = Math.Cos(angle);
				sines[j] = Math.Sin(angle);
			}

			Point3D P0 = new Point3D();
			Point3D P2;
			Vector3D T2;
			// Rows 0..2n are the angular control points (arc ends at even rows, middle points at
			// odd rows), and there is one column per profile control point.
			Point4D[,] Pw2 = new Point4D[m + 1, Pw.Length];

			Segment3D axisLine = new Segment3D(origin, origin + axis2);

			int knotIndex = 0;
			Vector3D zzTangent;
			Point3D zzNormal;
			Vector3D nextBinormal;
			Vector3D binormal;
			double radial;
			double weight = 0;
			// Each profile control point is dehomogenised, split into its foot on the axis and a
			// radial unit direction, and then swept through the n arcs.
			for (; knotIndex < Pw.Length; knotIndex++)
			{
				weight = Pw[knotIndex].W;
				P0.X = Pw[knotIndex].X / weight;
				P0.Y = Pw[knotIndex].Y / weight;
				P0.Z = Pw[knotIndex].Z / weight;

				Point3D projectionPoint;
				projectionPoint = P0.ProjectTo(axisLine);
				zzTangent = Vector3D.Subtract(P0, projectionPoint);
				// The radius is the distance to the axis. A point on the axis gets a zero
				// direction, so all of its arc points fall on the same spot.
				radial = zzTangent.Length;

				binormal = new Vector3D();
				if (radial > 0.0)
				{
					zzTangent.Normalize();
				}
				else
				{
					zzTangent = new Vector3D();
				}
				// binormal is perpendicular to both the axis and the radial direction, which gives
				// the second in-plane direction of the circle.
				binormal = Vector3D.Cross(axis2, zzTangent);

				// Row 0 is the original point turned to the start angle t0. The later rows are
				// built from angle zero and then turned by the same rotation.
				Pw2[0, knotIndex] = (Point4D)Pw[knotIndex].Clone();
				Transformation revTransform = new Rotation(FixRevAngle.t0, axis2, origin);

				Pw2[0, knotIndex].TransformBy(revTransform);
				nextBinormal = binormal;
				int i2 = 0;
				for (int i1 = 1; i1 <= n; i1++)
				{
					// End point of arc i1 on the circle: projectionPoint + radial·(cos·zzTangent +
					// sin·binormal).
					P2 = new Point3D(projectionPoint.X + radial * cosines[i1] * zzTangent.X + radial * sines[i1] * binormal.X,
									 projectionPoint.Y + radial * cosines[i1] * zzTangent.Y + radial * sines[i1] * binormal.Y,
									 projectionPoint.Z + radial * cosines[i1] * zzTangent.Z + radial * sines[i1] * binormal.Z);

					// Arc end points keep the profile weight, so the homogeneous coordinates are
					// weight times the Euclidean point.
					Pw2[i2 + 2, knotIndex] = new Point4D(weight * P2.X, weight * P2.Y, weight * P2.Z, weight);
					Pw2[i2 + 2, knotIndex].TransformBy(revTransform);

					// T2 is the circle's tangent at P2. The middle control point is the meeting
					// point of the tangents at the two arc ends.
					T2 = Vector3D.Add(-sines[i1] * zzTangent, cosines[i1] * binormal);
					// A point on the axis makes P0 equal P2. The intersection would then be
					// undefined, so the middle point collapses to P0.
					if (P0 != P2)
					{
						double t1, t2;
						int status = Utility.Intersect3DLines(P0, nextBinormal, P2, T2, out t1, out t2, out zzNormal);

						if (status == 1)
						{
							// Linee parallele
							return null;
						}
					}
					else
					{
						zzNormal = P0;
					}
					// Middle points carry weight·wm, which makes the rational quadratic segment an
					// exact circular arc.
					Pw2[i2 + 1, knotIndex] = new Point4D(wm * weight * zzNormal.X, wm * weight * zzNormal.Y, wm * weight * zzNormal.Z, wm * weight);
					Pw2[i2 + 1, knotIndex].TransformBy(revTransform);
					i2 += 2;
					// The next arc starts where this one ended, with the tangent at that end.
					// After the last arc nothing needs chaining.
					if (i1 < n)
					{
						P0 = P2;
						nextBinormal = T2;
					}
				}
			}

			Line myLine;
			// radial is reused here as the largest sampled distance of the curve from the axis,
			// and zzTan as the direction towards that sample.
			Vector3D zzTan = MefTangent(axisLine, out radial);
			if (radial == double.MinValue)
				throw new EyeshotException("Tangent calculation failed.");

			int ii;
			ii = 2 * n + 1; // index of first knot value equal to 2 * PI radians

			// Clamped angular knot vector of length m + 4. For n = 2 and amplitude A it becomes
			// [0,0,0,A/2,A/2,A,A,A]; for n = 1 it is [0,0,0,A,A,A].
			double[] intervals = new double[m + 4];
			double angleAmplitude = Math.Abs(FixRevAngle.Length);

			for (int k = 0; k < 3; k++)
			{
				intervals[k] = 0.0;
				intervals[k + ii] = angleAmplitude;
			}

			// Inner knots are doubled at each arc joint so that each arc stays an independent
			// quadratic piece; n = 1 needs none.
			switch (n)
			{
				case 2:
					intervals[3] = intervals[4] = 0.5 * angleAmplitude;
					break;
				case 3:
					intervals[3] = intervals[4] = angleAmplitude / 3.0;
					intervals[5] = intervals[6] = 2.0 * angleAmplitude / 3.0;
					break;
				case 4:
					intervals[3] = intervals[4] = angleAmplitude / 4.0;
					intervals[5] = intervals[6] = angleAmplitude / 2.0;
					intervals[7] = intervals[8] = 3.0 * angleAmplitude / 4.0;
					break;
			}

			// Shifts the knots so that the angular parameter starts at t0 rather than zero.
			KnotVectorExtender.Offset(intervals, FixRevAngle.t0);

			if (zzTan.IsZero)
				return null;

			// Plane through the origin spanned by the radial direction of the farthest sample and
			// the axis, i.e. a half-plane containing the axis.
			Plane p = new Plane(origin, zzTan, axis2);

			double tmpD = 0;
			// Control-polygon length, so the planarity tolerance scales with both the profile size
			// and the radius.
			for (int i = 0; i < Pw.Length - 1; i++)
				tmpD += Pw[i].Euclid.DistanceTo(Pw[i + 1].Euclid);
			double maxLen = Math.Max(radial, tmpD);
			
			double isInPlaneTol = maxLen * 1.0E-06;

			// A profile outside that plane gets a general Surface. A planar profile can be given a
			// specialised type that keeps the profile and plane for later use.
			bool isInPlane = IsInPlane(p, isInPlaneTol);
			if (!isInPlane)
			{
				Surface tempNurbsSurface = new Surface(2, intervals, oij, (double[])oik.Clone(), Pw2);

				tempNurbsSurface.ColorMethod = ColorMethod;
				tempNurbsSurface.Color = Color;
				tempNurbsSurface.LayerName = LayerName;

				return tempNurbsSurface;
			}
			else
			{
				Surface ruledSurface;

				double[] tmp = (double[])oik.Clone();

				// With twoDProfile set, the surface keeps a clone of the profile, not the caller's
				// curve.
				ICurve rev = thickenCurve;

				if(twoDProfile)
					rev = (ICurve)((Entity)thickenCurve).Clone();

				if (thickenCurve is Line)
				{
					myLine = (Line)thickenCurve;

					Point2D zzSeg2DNurbs1 = p.Project(myLine.StartPoint);
					Point2D zzSeg2DNurbs2 = p.Project(myLine.EndPoint);

					Vector2D zzVeD = new Vector2D(zzSeg2DNurbs1, zzSeg2DNurbs2);
					// Angle of the projected line measured against the plane's second coordinate.
					// A value near 0 or π means the line runs parallel to that direction and gives
					// a cylinder; anything else gives a cone.
					double zzIncAngle = Math.Atan2(zzVeD.X, zzVeD.Y);
					double zzMinY = p.Project(thickenCurve.StartPoint).X;
					double zzMaxY = p.Project(thickenCurve.EndPoint).X;

					p.Origin = thickenCurve.StartPoint.ProjectTo(axisLine);

					if (Math.Abs(zzIncAngle) < 1.0E-06 || (Math.PI - Math.Abs(zzIncAngle)) < 1.0E-06)
					{
						ruledSurface = new CylindricalSurface(2, intervals, oij, tmp, Pw2, rev, zzMinY, p);
					}
					else
					{
						Point3D zzInt1;
						double zzInt2;
						double zzInt3;
						// The cone apex is taken as the intersection of the axis line with the
						// profile line.
						Utility.Intersect3DLines(origin, axis, myLine.StartPoint, myLine.Tangent, out zzInt2, out zzInt3, out zzInt1);

						// The plane origin moves to the axis foot of whichever end lies farther in
						// the first plane coordinate, the same end whose coordinate is passed as
						// the cone's size.
						if (zzMaxY > zzMinY)
							p.Origin = thickenCurve.EndPoint.ProjectTo(axisLine);

						ruledSurface = new ConicalSurface(2, intervals, oij, tmp, Pw2, rev, Math.Max(zzMinY, zzMaxY), p, zzIncAngle, zzInt1);
					}
				}
				else if (thickenCurve is Circle)
				{
					Circle zzCer = (Circle)thickenCurve;

					p.Origin = zzCer.Center.ProjectTo(axisLine);
					Point2D Point = p.Project(zzCer.Center);

					// A circle centred on the axis, within 1e-9 of its diameter, sweeps a sphere.
					// Otherwise the distance of the centre from the axis becomes the torus's major
					// radius.
					if (Math.Abs(Point.X) < zzCer.Diameter * 1.0E-09)
					{
						ruledSurface = new SphericalSurface(2, intervals, oij, tmp, Pw2, rev, zzCer.Radius, p);
					}
					else
					{
						// A full circle is replaced by a 0..2π Arc centred at the plane origin in
						// the circle's plane, so the torus always stores an Arc.
						if (!(zzCer is Arc))
							rev = new Arc(zzCer.Plane, Point2D.Origin, zzCer.Radius, 0.0, 2.0 * Math.PI);

						ruledSurface = new ToroidalSurface(2, intervals, oij, tmp, Pw2, rev, Point.X, zzCer.Radius, p);
					}
				}
				else
				{
					// Any other planar profile gets the generic RevolvedSurface, which still
					// carries the profile and plane.
					ruledSurface = new RevolvedSurface(2, intervals, oij, tmp, Pw2, rev, p);
				}


				ruledSurface.ColorMethod = ColorMethod;
				ruledSurface.Color = Color;
				ruledSurface.LayerName = LayerName;

				return ruledSurface;
			}
		}
		
		/// <summary>
		/// Gets the tangent to the segment contained in the given line on the plane of the Segment optimized for the segment and a point normal to the line
		/// </summary>
		/// <param name="axis">Vector3D for axis.</param>
		/// <param name="dist">Maximum distance of the control points from the axis (maximum radius for revolved surface)</param>
		/// <returns></returns>
		internal Vector3D MefTangent(Segment3D axis, out double dist)
		{
			// Samples the curve at five evenly spaced parameters: Low, the quarters, and High. For
			// a domain [0,1] these are 0, 0.25, 0.5, 0.75 and 1. Returns the unit direction from
			// the axis to the farthest sample and that distance in dist.
			dist = Double.MinValue;
			int i;
			Vector3D ret = new Vector3D();

			Vector3D zzVe;
			double zzDi;
			Interval dom = Domain;
			double dd = dom.Length / 4;
			for (i = 0; i < 5; i++)
			{
				dom = Domain;
				Point3D tmpPoint;
				Point3D projectionPoint;
				tmpPoint = PointAt(dom.Low + i * dd);
				projectionPoint = tmpPoint.ProjectTo(axis);
				zzVe = Vector3D.Subtract(tmpPoint, projectionPoint);
				zzDi = zzVe.Length;

				// Strictly greater, so when two samples tie, the earlier one keeps the direction.
				if (zzDi > dist)
				{
					dist = zzDi;
					zzVe.Normalize();
					ret = (Vector3D)zzVe.Clone();
				}
			}
			return ret;
		}
		#endregion

		#region Nurbs form

		/// <summary>
		/// Revolves each individual curve of thisCurve by angle a. Any piece whose revolution
		/// throws is left out, so the array may be shorter than the piece count.
		/// </summary>
		private static Surface[] nqn(Curve thisCurve, double a, Vector3D axis, Point3D origin)
		{
			ICurve[] curves = thisCurve.GetIndividualCurves();

			List<Surface> surfs = new List<Surface>(curves.Length);

			for (int i = 0; i < curves.Length; i++)
			{
				Curve nurbs = (Curve)curves[i];
				try
				{
					surfs.Add(nurbs.nql(a, axis, origin, nurbs));
				}
				catch (Exception)
				{

				}
			}

			return surfs.ToArray();
		}

		/// <summary>
		/// Splits at discontinuities, converts each piece to NURBS form and revolves it between t1
		/// and t2. Null results (parallel construction lines or no radial direction) are skipped.
		/// </summary>
		private static Surface[] nqn(Curve thisCurve, double t1, double t2, Vector3D axis, Point3D origin)
		{
			ICurve[] curves = thisCurve.SplitAtDiscontinuities(true);

			List<Surface> surfs = new List<Surface>(curves.Length);

			for (int i = 0; i < curves.Length; i++)
			{
				Curve nurbs = curves[i].GetNurbsForm();
				Surface surf = nurbs.nql(t1, t2, axis, origin, nurbs);
				if (surf != null)
				{
					surfs.Add(surf);
				}
			}

			return surfs.ToArray();
		}

		/// <summary>
		/// Sweeps thickenCurve along this curve with rotation-minimizing frames.
		/// </summary>
		private Surface[] nqo(ICurve thickenCurve, double a)
		{
			return SweepAsSurface(thickenCurve, a, sweepMethodType.RotationMinimizingFrames);
		}
		
		#endregion

		#region Insert/Remove Knot

		/// <summary>
		/// Insert knots in representation.
		/// </summary>
		/// <param name="u">Knot to be inserted.</param>
		/// <param name="r">Insertions number of times.</param>
		/// <returns>If 0, no inserction occurred.</returns>
		public int InsertKnot(double u, int r)
		{
			int k, s, p, q, nl;
			// k is the span containing u and s is the multiplicity u already has.
			KnotVectorExtender.FindSpanMult(oik, u, oij, out k, out s);
			// The total multiplicity is capped at oij. For example, with oij = 3, s = 1 and r = 5,
			// only 2 insertions are made. Returns 0 when none are possible.
			if ((r + s) > oij)
				r = oij - s;

			if (r <= 0)
				return 0;

			// The result is built in a new curve with r extra control points, and its arrays are
			// swapped in at the end.
			Curve clonedCurve = new Curve();
			clonedCurve.Resize(nsf() + r, oij);

			Point4D[] PwClon = clonedCurve.Pw;
			double alpha;
			Point4D[] mp;
			int j, I, M, kkt, nH;
			double[] argH = clonedCurve.oik;
			int C = nsf();
			int G = C + oij + 1;

			// New knots: the knots up to k, then u repeated r times, then the rest shifted up by
			// r.
			for (j = 0; j <= k; j++)
				argH[j] = oik[j];

			for (nl = 1; nl <= r; nl++)
				argH[k + nl] = u;

			for (I = k + 1; I < G; I++)
				argH[I + r] = oik[I];

			mp = new Point4D[oij + 1];

			// Control points outside the affected range are copied unchanged: those before k−oij
			// stay in place, and those from k−s on move up by r.
			for (M = 0; M <= k - oij; M++)
				PwClon[M] = (Point4D)Pw[M].Clone();

			for (kkt = k - s; kkt < C; kkt++)
				PwClon[kkt + r] = (Point4D)Pw[kkt].Clone();

			// mp holds the oij−s+1 points that each insertion blends.
			for (M = 0; M <= oij - s; M++)
				mp[M] = (Point4D)Pw[k - oij + M].Clone();
			nH = 0;

			for (p = 1; p <= r; p++)
			{
				nH = k - oij + p;
				for (q = 0; q <= oij - p - s; q++)
				{
					// Each pass replaces mp[q] by a blend of neighbours, with the ratio taken from
					// u's position between two knots. One pass is made per inserted copy, and the
					// first and last results are stored.
					alpha = (u - oik[nH + q]) / (oik[q + k + 1] - oik[nH + q]);
					mp[q] = alpha * mp[q + 1] + (1.0 - alpha) * mp[q];
				}
				PwClon[nH] = (Point4D)mp[0].Clone();
				if (oij - p - s > 0)
					PwClon[k + r - p - s] = (Point4D)mp[oij - p - s].Clone();
			}
			// Fills the points left between the two ends written by the last pass.
			for (I = nH + 1; I < k - s; I++)
				PwClon[I] = (Point4D)mp[I - nH].Clone();


			oij = clonedCurve.oij;
			oik = clonedCurve.oik;
			Pw = clonedCurve.Pw;

			// Marks the entity for regeneration, since its geometry arrays have been replaced.
			RegenMode = regenType.RegenAndCompile;

			return r;
		}

		/// <summary>
		/// Inserts knots in the representation of a curve based on a control point, with tolerance 1.0E-09.
		/// </summary>
		/// <param name="ctrlPoint">Control point.</param>
		/// <param name="r">Insertions number of times.</param>
		/// <returns>True if successful, false otherwise.</returns>
		/// <remarks>If the control point is, e.g., p0, with parameter u0, it will be u0 = u1 = u2= ... = ur (with r = number of insertions).</remarks>
		public bool InsertKnot(Point3D ctrlPoint, int r)
		{
			double u;
			// nrp finds the parameter u of ctrlPoint. If that fails, nothing is inserted and false
			// is returned.
			if (nrp(ctrlPoint, false, out u))
			{
				// u is passed through oix against the knots and domain length before insertion.
				NurbsBase.oix(ref u, oik, this.Domain.Length);

				// InsertKnot(...) Returns the number of performed insertions.
				// If control point not found on curve, no insert occurred, so the function will return false.

				if (InsertKnot(u, r) != 0)
					return true;
				else
					return false;
			}
			else
				return false;
		}

		#endregion

		#region Expert methods

		/// <summary>
		/// Adds one control point near ctrlPoint by inserting a single knot. The knot is placed
		/// according to where ctrlPoint projects onto the nearest leg of the control polygon.
		/// Returns false if no leg has a projection inside it.
		/// </summary>
		public bool AddControlPoint(Point3D ctrlPoint)
		{
			// The tolerance is relative to the control box, so legs whose length is below it are
			// skipped.
			double tol = this.ControlBoundingBox().Diagonal * 1e-9;

			Point3D projPoint = null;
			double u0 = double.MaxValue;

			Point4D point;
			Point4D nextPoint;
			double parU;
			double distU;
			int mPCpt = -1;

			for (int cpt = 1; cpt < ControlPoints.Length; cpt++)
			{
				Segment3D segmFtmp = new Segment3D(ControlPoints[cpt - 1].Euclid, ControlPoints[cpt].Euclid);
				if (segmFtmp.Length > tol)
				{
					parU = segmFtmp.Project(ctrlPoint);
					distU = ctrlPoint.DistanceTo(segmFtmp);
					// Only projections within the leg's 0..1 range count, with a 1e-9 margin, and
					// the closest such leg wins.
					if (((parU > -1.0E-9) && (parU < 1.000000001))
						&& distU < u0)
					{
						u0 = distU;
						projPoint = segmFtmp.PointAt(parU);
						mPCpt = cpt;
					}
				}
			}

			if (mPCpt == -1)
				return false;

			point = ControlPoints[mPCpt - 1];
			Point3D tmpC1 = point.Euclid;
			nextPoint = ControlPoints[mPCpt];
			double ws = point.W;
			double wp = nextPoint.W;
			// weight referred to control point lengths ( like angles between straight lines)
			double knot_adim = ((ws * tmpC1.DistanceTo(projPoint)) / ((ws * tmpC1.DistanceTo(projPoint))
				+ (wp * (nextPoint.Euclid.DistanceTo(projPoint)))));
			// knot_adim is the weighted share of the distance from the leg start: ws·d1 / (ws·d1 +
			// wp·d2). For example, with ws = wp = 1, d1 = 1 and d2 = 3, it gives 0.25. It is then
			// mapped into the knots from oik[mPCpt] to oik[mPCpt+oij].
			double knotMin = oik[mPCpt];
			double newKnot = knotMin + (knot_adim * (oik[mPCpt + oij] - knotMin));

			// The new knot is passed through oix before insertion.
			NurbsBase.oix(ref newKnot, this.oik, this.Domain.Length);

			// Number of inserted knots is r = 1.
			// Every time a knot insertion occurred, 
			// the number returned by InsertKnot(...) will be greater than zero.
			// InsertKnot(...) returns the number of inserted knots.
			// If InsertKnot fails number of insertions will be = zero

			if (InsertKnot(newKnot, 1) != 0) 
				return true;
			else
				return false;
		}

		/// <summary>
		/// Refine Nurbs form.
		/// </summary>
		/// <param name="X">Double values to be included.</param>
		public void RefineKnotVector(double[] X)
		{
			// Inserts all values of X at once. X must not be empty, and the loops assume it is
			// ascending, since X[0] and X[k] bound the affected spans.
			int j = nsg();
			int i, ind, inU;
			Curve TmpCurve;

			double alpha;
			int k;
			int m = j + oij + 1;

			k = X.Length - 1;
			// The curve is cloned before the resize so that the original points and knots can be
			// read from TmpCurve while this curve's arrays are rewritten.
			TmpCurve = (Curve)Clone();
			this.Resize(k + 1 + j + 1, oij);
			// IUL and IUH bound the spans touched by X. Points and knots outside them are copied
			// directly, with those above shifted by X.Length.
			int IUL = KnotVectorExtender.FindSpan(TmpCurve.oik, j, oij, X[0]);
			int IUH = KnotVectorExtender.FindSpan(TmpCurve.oik, j, oij, X[k]);
			IUH++;

			Point4D[] Pw = this.Pw;
			double[] U = oik;

			for (i = 0; i <= IUL - oij; i++)
			{
				Pw[i] = (Point4D)TmpCurve.Pw[i].Clone();
			}
			for (i = IUH - 1; i <= j; i++)
			{
				Pw[i + k + 1] = (Point4D)TmpCurve.Pw[i].Clone();
			}
			for (i = 0; i <= IUL; i++)
			{
				U[i] = TmpCurve.oik[i];
			}

			for (i = IUH + oij; i <= m; i++)
			{
				U[i + k + 1] = TmpCurve.oik[i];
			}

			inU = IUH + oij - 1;
			ind = IUH + oij + k;
			i = k;

			while (i >= 0)
			{
				// Working from the top down, original knots greater than or equal to X[i] are
				// moved into place with their points until X[i] fits.
				while (X[i] <= TmpCurve.oik[inU] && inU > IUL)
				{
					Pw[ind - oij - 1] = TmpCurve.Pw[inU - oij - 1]; U[ind] = TmpCurve.oik[inU]; ind = ind - 1; inU = inU - 1;
				}
				Pw[ind - oij - 1] = Pw[ind - oij];
				for (int l = 1; l <= oij; l++)
				{
					int indL = ind - oij + l;
					alpha = U[ind + l] - X[i];

					// When the new value equals the knot it is blended against, the point is
					// copied instead, which avoids a zero-length blend.
					if (System.Math.Abs(alpha) == 0.0)
					{
						Pw[indL - 1] = (Point4D)Pw[indL].Clone();
					}
					else
					{
						alpha = alpha / (U[ind + l] - TmpCurve.oik[inU - oij + l]);
						Pw[indL - 1] = alpha * Pw[indL - 1] + (1.0 - alpha) * Pw[indL];
					}
				}
				// Writes X[i] into its slot and moves to the next lower value.
				U[ind] = X[i]; ind = ind - 1; i = i - 1;
			}
		}

		/// <summary>
		/// Given nonnegative integer t (16 maximum), this method will perform Degree elevations.
		/// </summary>
		/// <param name="t">Number of degree elevations to perform.</param>
		public void DegreeElevate(int t)
		{
			// Raises the degree by t; a t of zero or less leaves the curve unchanged. Each Bezier
			// segment is extracted in turn, raised with fixed coefficients, and the excess knots
			// between segments are removed.
			if (t <= 0)
				return;

			int i, j, q, s, m;
			Point4D[] Qw;
			int ph, Q4, N4, oh, Q3;
			Point4D[] newCtrl;
			int jInd;
			Curve tmpNurbs;
			double ua = 0;
			double[] Oik;
			double nL;
			double[,] bezalfs;
			int mult, kind, cind, last0, r, b;
			double min0, min1;

			// N1 bounds the walk over the original knots; m is the new degree oij + t.
			int N1 = nsg() + oij + 1;
			m = oij + t;
			double[] nextKnotsInterval;

			int mh = m / 2;
			// bezalfs[i,j] combines oiy products for the raised coefficients. Only the first half
			// is computed; the rest mirrors it via bezalfs[i,j] = bezalfs[m−i, oij−j].
			bezalfs = new double[oij + t + 1, oij + 1];
			newCtrl = new Point4D[oij + 1];
			Qw = new Point4D[oij + t + 1];
			Point4D[] Pbwtmp = new Point4D[oij - 1];
			nextKnotsInterval = new double[oij - 1];

			bezalfs[0, 0] = bezalfs[m, oij] = 1.0;
			for (i = 1; i <= mh; i++)
			{
				double inv = 1.0 / (oiy(m, i));
				r = Math.Min(oij, i);
				for (j = Math.Max(0, i - t); j <= r; j++)
					bezalfs[i, j] = inv * oiy(oij, j) * oiy(t, i - j);
			}
			for (i = mh + 1; i < m; i++)
			{
				r = Math.Min(oij, i);
				for (j = Math.Max(0, i - t); j <= r; j++)
					bezalfs[i, j] = bezalfs[m - i, oij - j];
			}

			tmpNurbs = new Curve();
			// Sized for the largest possible result and trimmed by ResizeKeep at the end.
			tmpNurbs.Resize(nsf() + nsf() * t, m);
			
			int ic = m;
			int mp = m + 1;
			int ah = -1;
			int b_1 = oij;
			j = oij + 1;
			int kj = 1;
			double UaPeek = Domain.Low;

			Point4D[] nPw = tmpNurbs.Pw;
			Oik = tmpNurbs.oik;

			nPw[0] = Pw[0];
			for (i = 0; i <= m; i++)
				Oik[i] = UaPeek;
			for (i = 0; i <= oij; i++)
				newCtrl[i] = Pw[i];

			// Each pass handles one distinct interior knot value of multiplicity mult. It turns
			// the current segment into Bezier form, elevates it into Qw, removes knots against the
			// previous segment, and appends points and knots.
			while (j < N1)
			{
				i = j;
				// Counts how often the knot value repeats, which is used as mult.
				while (j < N1 && oik[j] == oik[j + 1])
					j = j + 1;
				mult = j - i + 1;
				ic = ic + mult + t;
				nL = oik[j];
				oh = ah;
				ah = oij - mult;
				if (oh > 0)
					last0 = (oh + 2) / 2;
				else
					last0 = 1;
				if (ah > 0)
					Q3 = m - ((ah + 1) / 2);
				else
					Q3 = m;
				// When mult is below oij, the segment is split to Bezier form by inserting the
				// knot ah times, and the leftover points are kept in Pbwtmp for the next segment.
				if (ah > 0)
				{
					ua = nL - UaPeek;
					b = oij;
					while (b > mult)
					{
						nextKnotsInterval[b - mult - 1] = ua / (oik[b_1 + b] - UaPeek);
						b--;
					}
					for (ph = 1; ph <= ah; ph++)
					{
						kind = ah - ph;
						cind = mult + ph;
						b = oij;
						while (b >= cind)
						{
							newCtrl[b] = nextKnotsInterval[b - cind] * newCtrl[b] + (1.0 - nextKnotsInterval[b - cind]) * newCtrl[b - 1];
							b--;
						}
						Pbwtmp[kind] = newCtrl[oij];
					}
				}
				// Elevated Bezier points for this segment are the bezalfs-weighted sums of
				// newCtrl.
				for (i = last0; i <= m; i++)
				{
					Qw[i] = new Point4D();
					r = Math.Min(oij, i);
					for (s = Math.Max(0, i - t); s <= r; s++)
						Qw[i] += bezalfs[i, s] * newCtrl[s];
				}
				// Removes the knot shared with the previous segment oh−1 times, updating the
				// written points nPw and the new segment's Qw at the same time.
				if (oh > 1)
				{
					Q4 = mp - 2;
					N4 = mp;
					ua = nL - UaPeek;
					double ul = (nL - Oik[mp - 1]) / ua;
					for (q = 1; q < oh; q++)
					{
						i = Q4;
						s = N4;
						jInd = s - mp + 1;
						while (s - i > q)
						{
							if (i < kj)
							{
								min0 = (nL - Oik[i]) / (UaPeek - Oik[i]);
								nPw[i] = min0 * nPw[i] + (1.0 - min0) * nPw[i - 1];
							}
							if (s >= last0)
							{
								if (s - q <= mp - m + oh)
								{
									min1 = (nL - Oik[s - q]) / ua;
									Qw[jInd] = min1 * Qw[jInd] + (1.0 - min1) * Qw[jInd + 1];
								}
								else
								{
									Qw[jInd] = ul * Qw[jInd] + (1.0 - ul) * Qw[jInd + 1];
								}
							}
							i = i + 1;
							s = s - 1;
							jInd = jInd - 1;
						}
						Q4 = Q4 - 1;
						N4 = N4 + 1;
					}
				}
				// The previous knot value is appended m−oh times, except on the first pass.
				if (b_1 != oij)
					for (i = 0; i < (m - oh); i++)
					{
						Oik[mp] = UaPeek; mp++;
					}
				for (i = last0; i <= Q3; i++)
				{
					nPw[kj] = Qw[i];
					kj++;
				}
				// Prepares the next segment from the Pbwtmp leftovers and the next original
				// points. After the last one, the end knot is written m+1 times to clamp the
				// curve.
				if (j < N1)
				{
					for (i = 0; i < ah; i++)
						newCtrl[i] = Pbwtmp[i];
					for (i = ah; i <= oij; i++)
						newCtrl[i] = Pw[j - oij + i];
					b_1 = j;
					j++;
					UaPeek = nL;
				}
				else
				{
					for (i = 0; i <= m; i++)
						Oik[mp + i] = nL;

				}
			}

			// The actual point count is ic − m.
			tmpNurbs.ResizeKeep(ic - m, m);


			Pw = tmpNurbs.Pw;
			oik = tmpNurbs.oik;
			oij = tmpNurbs.oij;
		}

		/// <summary>
		/// Decomposes the curve in a set of Bezier curves.
		/// </summary>
		/// <returns>An array containig the Bezier curves.</returns>
		public Curve[] Decompose()
		{
			// A line is returned whole as a single clone.
			if (IsLine)
				return new Curve[] { (Curve)Clone() };

			int tmp, i, b, ph, oh, N1;
			int ic;
			double alphas;
			double deltaOik;
			Curve nTmp;
			int last;
			int mh;

			// nUpm1 holds the insertion ratios for the current knot value.
			double[] nUpm1 = new double[oij + 1];
			N1 = nsf() + oij;
			ic = oij;
			tmp = oij + 1;
			int kj = 0;

			List<Curve> crvs = new List<Curve>(N1);
			// Pieces are preallocated, one per possible segment, with oij+1 points each; unused
			// pieces are dropped before returning.
			for (i = 0; i < N1; ++i)
			{
				nTmp = new Curve();
				nTmp.Resize(oij + 1, oij);
				nTmp.npj = npj;
				crvs.Add(nTmp);
			}

			for (i = 0; i <= oij; i++)
				crvs[kj].Pw[i] = (Point4D)Pw[i].Clone();

			// For each distinct interior knot value, the knot is inserted until its multiplicity
			// reaches oij. This splits off the current piece, and the points from the end of each
			// insertion start the next piece.
			while (tmp < N1)
			{
				i = tmp;
				while (tmp < N1 && oik[tmp + 1] == oik[tmp])
					tmp++;

				mh = tmp - i + 1;
				if (mh < oij)
				{
					deltaOik = oik[tmp] - oik[ic];
					for (b = oij; b > mh; b--)
						nUpm1[b - mh - 1] = deltaOik / (oik[ic + b] - oik[ic]);
					oh = oij - mh;
					for (b = 1; b <= oh; b++)
					{
						last = oh - b;
						for (ph = oij; ph >= mh + b; ph--)
						{
							alphas = nUpm1[ph - mh - b];
							crvs[kj].Pw[ph] = alphas * crvs[kj].Pw[ph] + (1.0 - alphas) * crvs[kj].Pw[ph - 1];
						}
						// The last point produced by each insertion pass becomes an early point of
						// the following piece.
						if (tmp < N1)
							crvs[kj + 1].Pw[last] = (Point4D)crvs[kj].Pw[oij].Clone();
					}
				}
				kj++;
				if (tmp < N1)
				{
					for (i = oij - mh; i <= oij; i++)
						crvs[kj].Pw[i] = (Point4D)Pw[tmp - oij + i].Clone();
					ic = tmp++;
				}
			}

			double Ua = 0;
			double ua = Domain.Low;
			double[] kT = new double[2 * (oij + 1)];

			// Each piece's knots run over consecutive distinct knot values. With oij = 2, the
			// first piece gets [ua,ua,ua,Ua,Ua,Ua], for example [0,0,0,1,1,1].
			int lm = 0; // index of first knot greater than the previous one
			for (i = 1; i < oik.Length; i++)
			{
				if (oik[i] > oik[i - 1])
				{
					lm = i;
					Ua = oik[i];
					break;
				}
			}

			for (tmp = 0; tmp < kj; tmp++)
			{
				for (i = 0; i < kT.Length / 2; i++)
					kT[i] = ua;
				for (i = kT.Length / 2; i < kT.Length; i++)
					kT[i] = Ua;
				crvs[tmp].oik = (double[])kT.Clone();
				ua = Ua;
				for (i = lm + 1; i < oik.Length; i++)
				{
					if (oik[i] > oik[i - 1])
					{
						Ua = oik[i]; lm = i;
						break;
					}
				}

			}

			// Drops the preallocated pieces beyond the kj actually filled.
			crvs.RemoveRange(kj, crvs.Count - kj);
			return crvs.ToArray();
		}

		/// <summary>
		/// Tries to remove the knot at position <i>r</i> of the knot vector to 
		/// produce an identical curve. 
		/// </summary>
		/// <param name="r">Position in the knot vector of the knot to be removed.</param>
		/// <param name="s">Number of times the knot is to be removed. Changing this parameter lets you perform multiple removal at once.</param>
		/// <param name="num">Multiplicity of the knot at position <i>r</i>. The number of multiple knots at the location. </param>
		/// <returns>The total number of removions performed.</returns>
		public int RemoveKnot(int r, int s, int num)
		{
			// r must lie between oij+1 and nsg(); otherwise an exception is thrown.
			if (r < oij + 1 || r > nsg())
				throw new EyeshotException("Invalid knot vector index");

			int p = nsf() + oij + 1;
			int ord = oij + 1;
			// fout is the first point position used to compact the point array after removal.
			int fout = (2 * r - s - oij) / 2;
			int first = r - s;
			int last = r - oij;
			Point4D[] tmp = new Point4D[2 * oij + 1];
			double u = oik[r];
			int i;
			int j;
			int t;
			int m;
			// Each of the num passes solves for new points from both ends of the affected range
			// into tmp and writes them back, with no tolerance check, so all passes run.
			for (t = 0; t < num; t++)
			{
				int off = last - 1;
				tmp[0] = (Point4D)Pw[off].Clone();
				tmp[first + 1 - off] = (Point4D)Pw[first + 1].Clone();
				i = last;
				j = first;
				int k = 1;
				int l = first - off;
				while (j - i > t)
				{
					double alphai = (u - oik[i]) / (oik[i + ord + t] - oik[i]);
					double alphaj = (u - oik[j - t]) / (oik[j + ord] - oik[j - t]);
					tmp[k] = (Pw[i] - (1 - alphai) * tmp[k - 1]) / alphai;
					tmp[l] = (Pw[j] - alphaj * tmp[l + 1]) / (1.0 - alphaj);
					i++;
					k++;
					j--;
					l--;
				}
				// The solved points are written back only after the solving loop, so that loop
				// reads unmodified Pw.
				i = last;
				j = first;
				while (j - i > t)
				{
					Pw[i] = (Point4D)tmp[i - off].Clone();
					Pw[j] = (Point4D)tmp[j - off].Clone();
					i++;
					j--;
				}
				last--;
				first++;
			}
			// When no removal happens, the knots and points are left as they are.
			if (t == 0)
				return t;
			// Shifts the knots above r down by t to close the gap.
			for (m = r + 1; m < p; m++)
				oik[m - t] = oik[m];
			j = fout;
			i = j;
			// Decides which slots the compaction overwrites by moving i and j apart in turn, once
			// for each removal after the first.
			for (m = 1; m < t; m++)
			{
				if (m % 2 == 1)
					i++;
				else
					j--;
			}
			for (m = i + 1; m < nsf(); m++)
			{
				Pw[j++] = Pw[m];
			}

			// The array shrinks by t, one point per removal.
			ResizeKeep(Pw.Length - t, oij);
			return t;
		}

		/// <summary>
		/// Tries to remove the knot at position <i>r</i> of the knot vector to 
		/// produce an identical curve. 
		/// </summary>
		/// <param name="r">Position in the knot vector of the knot to be removed.</param>
		/// <param name="s">Number of times the knot is to be removed. Changing this parameter lets you perform multiple removal at once.</param>
		/// <param name="num">Multiplicity of the knot at position <i>r</i>. The number of multiple knots at the location. </param>
		/// <param name="tol">Max tolerance distance for computationsDerives Tolerance value for use in RemoveKnot.</param>
		/// <returns>The total number of removions performed.</returns>
		public int RemoveKnot(int r, int s, int num, double tol)
		{
			if (r < oij + 1 || r > nsg())
				throw new EyeshotException("Invalid knot vector index");

			int i, j, k, first, last, fout, t;
			// The weight values are considered in order to compute the new tolerance value.
			if (IsRational)
			{
				// For rational curves, tol is scaled by the smallest weight divided by one plus
				// the largest Euclidean distance from the origin.
				double currMaxZ = double.MaxValue;
				double maxZ = double.MinValue;
				foreach (Point4D p in Pw)
				{
					if (p.W < currMaxZ)
						currMaxZ = p.W;
				 
					Point3D np = p.Euclid;
					double zzCurrentZ = Math.Sqrt((np.X * np.X) + (np.Y * np.Y) + (np.Z * np.Z));
					if (zzCurrentZ > maxZ)
						maxZ = zzCurrentZ;
				}

				tol = (tol * currMaxZ) / (1 + maxZ);
			}

			int knotCount = nsf() + oij + 1;
			int ord = oij + 1;
			fout = (2 * r - s - oij) / 2;
			first = r - s;
			last = r - oij;
			Point4D[] tmp = new Point4D[2 * oij + 1];
			double u = oik[r];
			for (t = 0; t < num; t++)
			{
				int off = last - 1;
				tmp[0] = (Point4D)Pw[off].Clone();
				tmp[first + 1 - off] = (Point4D)Pw[first + 1].Clone();
				i = last;
				j = first;
				int l = 1;
				k = first - off;
				bool isOk = false;
				// The points are solved from both ends, as in the untoleranced overload.
				while (j - i > t)
				{
					double alphai = (u - oik[i]) / (oik[i + ord + t] - oik[i]);
					double alphaj = (u - oik[j - t]) / (oik[j + ord] - oik[j - t]);
					tmp[l] = (Pw[i] - (1 - alphai) * tmp[l - 1]) / alphai;
					tmp[k] = (Pw[j] - alphaj * tmp[k + 1]) / (1.0 - alphaj);
					i++;
					l++;
					j--;
					k--;
				}
				// When the two ends cross, the removal is accepted if the two solved points
				// meeting in the middle lie within tol. Otherwise Pw[i] is compared with a blend
				// of its solved neighbours.
				if (j - i < t)
				{
					if (Point4D.Distance(tmp[l - 1], tmp[k + 1]) <= tol)
						isOk = true;
				}
				else
				{
					double alphai = (u - oik[i]) / (oik[i + ord + t] - oik[i]);
					if (Point4D.Distance(Pw[i], alphai * tmp[l + t + 1] + (1 - alphai) * tmp[l - 1]) <= tol)
						isOk = true;
				}
				// The first pass that fails the check stops the loop, so t counts only the
				// removals that passed.
				if (!isOk)
					break;

				i = last;
				j = first;
				while (j - i > t)
				{
					Pw[i] = (Point4D)tmp[i - off].Clone();
					Pw[j] = (Point4D)tmp[j - off].Clone();
					i++;
					j--;
				}
				last--;
				first++;
			}
			// If nothing could be removed, the knots and points are returned unchanged.
			if (t == 0)
				return t;
			for (i = r + 1; i < knotCount; i++)
				oik[i - t] = oik[i];
			j = fout;
			i = j;
			for (k = 1; k < t; k++)
			{
				if (k % 2 == 1)
					i++;
				else
					j--;
			}
			for (k = i + 1; k < nsf(); k++)
				Pw[j++] = Pw[k];

			ResizeKeep(Pw.Length - t, oij);
			return t;
		}
		#endregion

		#endregion
	}
}
