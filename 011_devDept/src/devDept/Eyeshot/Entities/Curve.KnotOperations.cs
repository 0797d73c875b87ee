/*
 * Builds chamfers between two curves and edits a Curve's NURBS data in place: knot insertion,
 * refinement and removal, degree elevation and reduction, Bezier decomposition and rebuilding by
 * interpolation. The knot routines read and replace the instance arrays adkd (knots) and acdr
 * (weighted control points), using adkc where the degree is needed, and several of them end by
 * setting RegenMode to RegenAndCompile so the entity is rebuilt. Chamfer goes through ChamferCore,
 * which gets an arc from FilletCore and joins its two ends with a line. FindCommonNormal and
 * CrossTangentNormal derive a plane normal from the curves when the caller gives none.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		/// <summary>
		/// Finds an arc of the given radius tangent to two lines. Each line is offset by radius
		/// inside the plane, the offsets are intersected in 2D plane coordinates to get the centre,
		/// and the centre is projected back onto the lines for the tangent points. Returns false if
		/// the lines are parallel (when the normal is derived here), a tangent point falls off its
		/// line, or the centre coincides with a tangent point. The caller's l1_ and l2_ are trimmed
		/// in place; a failed trim only sets the matching arcTooBig flag.
		/// </summary>
		static bool BuildChamferArc(Line l1_, Line l2_, Vector3D planeNormal, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet, out bool arcTooBig_1, out bool arcTooBig_2)
		{
			fillet = null;
			arcTooBig_1 = arcTooBig_2 = false;

			// Only a missing normal is derived, from the cross product of the line tangents;
			// parallel lines end the call with false.
			if (planeNormal == null)
			{
				if (!CrossTangentNormal(l1_, l2_, out planeNormal))
					return false;
			}

			Line l1, l2;
			Point3D c, t1, t2;
			Plane pl;
			// The negated normal is built on a clone, so planeNormal itself is not negated here.
			Vector3D n = (Vector3D)planeNormal.Clone();
			n.Negate();

			// Reverse is applied only to the clones l1 and l2; the later trimming acts on l1_ and
			// l2_.
			l1 = (Line)l1_.Clone();
			l2 = (Line)l2_.Clone();

			Vector3D dir1, dir2;

			//Reversing the lines to match the projection plane
			if (flip1)
				l1.Reverse();
			if (flip2)
				l2.Reverse();

			dir1 = l1.StartTangent;
			dir2 = l2.StartTangent;
			// The plane serves only as a 2D frame for the offset-line intersection; its origin is
			// the start of the unflipped l1_.
			pl = new Plane(l1_.StartPoint, n);

			//Step 1
			Vector3D vstar1 = Vector3D.Cross(dir1, n);
			vstar1.Normalize();
			Vector3D vstar2 = Vector3D.Cross(dir2, n);
			vstar2.Normalize();
			// The points pa-pb and pc-pd span copies of the two lines shifted by radius along the
			// in-plane perpendiculars vstar1 and vstar2. Their crossing lies at distance radius
			// from both lines, which makes it the arc centre.
			Point3D pa = l1.StartPoint + radius * vstar1;
			Point3D pb = l1.EndPoint + radius * vstar1;
			Point3D pc = l2.StartPoint + radius * vstar2;
			Point3D pd = l2.EndPoint + radius * vstar2;
			double[] pm = new double[3];
			pl.Project(pa, out double pa_pl_u, out double pa_pl_d);
			pl.Project(pb, out double pb_pl_u, out double pb_pl_d);
			pl.Project(pc, out double pc_pl_u, out double pc_pl_d);
			pl.Project(pd, out double pd_pl_u, out double pd_pl_d);
			// IntersectLines writes its result into pm, and only pm[1] and pm[2] are read back, as
			// plane coordinates.
			ChamferSolver.IntersectLines(pa_pl_u, pa_pl_d, pb_pl_u, pb_pl_d, pc_pl_u, pc_pl_d, pd_pl_u, pd_pl_d, ref pm);
			c = pl.PointAt(pm[1], pm[2]);

			//Project C on the lines and have t1, t2

			l1.Project(c, out double tparam);
			t1 = l1.PointAt(tparam);

			// If the foot of the centre falls outside the segment within Utility.alsn, no tangent
			// arc exists on this segment.
			if (!t1.IsOnCurve(l1, Utility.alsn))
				return false;

			l2.Project(c, out double tparam_);
			t2 = l2.PointAt(tparam_);

			if (!t2.IsOnCurve(l2, Utility.alsn))
				return false;

			// A centre equal to a tangent point means a zero radius, which would give a degenerate
			// arc.
			if (c == t1 || c == t2)
				return false;

			fillet = new Arc(c, t1, t2);

			// dir1 and dir2 came from the flipped clones; negating them again restores the
			// directions of l1_ and l2_ for the trim tests.
			if (flip1)
				dir1.Negate();
			if (flip2)
				dir2.Negate();

			// The sign of each dot product between a line direction and the arc tangent picks the
			// bool passed to TrimBy, which decides which side of the tangent point is cut.
			if (dir1 * fillet.StartTangent >= 0.0)
			{
				if (trim1)
				{
					if (!l1_.TrimBy(t1, false))
						arcTooBig_1 = true;
				}
				if (trim2)
				{
					if (dir2 * fillet.EndTangent >= 0.0)
					{
						if (!l2_.TrimBy(t2, true))
							arcTooBig_2 = true;
					}
					else
					{
						if (!l2_.TrimBy(t2, false))
							arcTooBig_2 = true;
					}
				}
			}
			else
			{
				fillet.Reverse();

				if (trim1)
				{
					if (!l1_.TrimBy(t1, true))
						arcTooBig_1 = true;
				}
				if (trim2)
				{
					if (dir2 * fillet.StartTangent >= 0.0)
					{
						if (!l2_.TrimBy(t2, false))
							arcTooBig_2 = true;
					}
					else
					{
						if (!l2_.TrimBy(t2, true))
							arcTooBig_2 = true;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Computes plane normal when not provided. If needed it computes a plane where the two curves isPlanar() and are part of it.
		/// </summary>
		static bool FindCommonNormal(ICurve C1, ICurve C2, double distanceTolerance, out Vector3D planeNormal)
		{
			// Checks in a fixed order: C1 planar, then C2 planar, then the first planar member of
			// either composite. The first match wins, and its plane's Z axis is returned without
			// normalization.
			if (C1 is PlanarEntity)
			{
				planeNormal = ((PlanarEntity)C1).Plane.AxisZ;
				return true;
			}

			if (C2 is PlanarEntity)
			{
				planeNormal = ((PlanarEntity)C2).Plane.AxisZ;
				return true;
			}

			if (C1 is CompositeCurve)
			{
				foreach (ICurve e in ((CompositeCurve)C1).CurveList)
				{
					if (e is PlanarEntity)
					{
						planeNormal = ((PlanarEntity)e).Plane.AxisZ;
						return true;
					}
				}
			}

			if (C2 is CompositeCurve)
			{
				foreach (ICurve e in ((CompositeCurve)C2).CurveList)
				{
					if (e is PlanarEntity)
					{
						planeNormal = ((PlanarEntity)e).Plane.AxisZ;
						return true;
					}
				}
			}

			// Falls back to the cross product of the start tangents. Parallel or collinear
			// tangents give a vector whose squared length AreEqual treats as zero within 1.0.
			planeNormal = Vector3D.Cross(C1.StartTangent, C2.StartTangent);

			// Uses the first three control points of the NURBS form; the first curve with more
			// than two points is used. If neither has more, the method returns false.
			if (Utility.AreEqual(planeNormal.LengthSquared, 0.0, 1.0))
			{
				Curve c1 = C1 is Curve ? (Curve)C1 : C1.GetNurbsForm();
				Curve c2 = C2 is Curve ? (Curve)C2 : C2.GetNurbsForm();

				if (c1.ControlPoints.Length > 2)
				{
					Vector3D A = new Vector3D(c1.ControlPoints[0].Euclid, c1.ControlPoints[1].Euclid);
					Vector3D B = new Vector3D(c1.ControlPoints[1].Euclid, c1.ControlPoints[2].Euclid);

					planeNormal = Vector3D.Cross(A, B);
				}
				else if (c2.ControlPoints.Length > 2)
				{
					Vector3D A = new Vector3D(c2.ControlPoints[0].Euclid, c2.ControlPoints[1].Euclid);
					Vector3D B = new Vector3D(c2.ControlPoints[1].Euclid, c2.ControlPoints[2].Euclid);

					planeNormal = Vector3D.Cross(A, B);
				}
				else
					return false;

				// If the control polygon is also degenerate, a true plane is taken from IsPlanar,
				// but only if the other curve lies in that plane within distanceTolerance.
				if (Utility.AreEqual(planeNormal.LengthSquared, 0.0, 1.0))
				{
					if (C1.IsPlanar(distanceTolerance, out Plane pl) && C2.IsInPlane(pl, distanceTolerance))
					{
						planeNormal = pl.AxisZ;
						return true;
					}

					if (C2.IsPlanar(distanceTolerance, out pl) && C1.IsInPlane(pl, distanceTolerance))
					{
						planeNormal = pl.AxisZ;
						return true;
					}
				}
			}

			planeNormal.Normalize();
			return true;
		}

		/// <summary>
		/// Parallel tangents return false and leave planeNormal null; otherwise the normalized
		/// cross product of the two start tangents is returned.
		/// </summary>
		static bool CrossTangentNormal(Line C1, Line C2, out Vector3D planeNormal)
		{
			//Case: Parallel lines

			Vector3D tan1 = C1.StartTangent;
			Vector3D tan2 = C2.StartTangent;

			if (Vector3D.AreParallel(tan1, tan2))
			{
				planeNormal = null;
				return false;
			}

			planeNormal = Vector3D.Cross(tan1, tan2);
			planeNormal.Normalize();

			return true;
		}

		/// <summary>
		/// Computes the chamfer between the two curves.
		/// </summary>
		public static bool Chamfer(ICurve C1, ICurve C2, double distance, bool flip1, bool flip2, bool trim1, bool trim2, out Line chamfer)
		{
			// A null normal makes ChamferCore derive one from the curves.
			return Chamfer(C1, C2, null, distance, flip1, flip2, trim1, trim2, out chamfer);
		}

		/// <summary>
		/// Computes the chamfer between the two curves.
		/// </summary>
		public static bool Chamfer(ICurve C1, ICurve C2, Vector3D planeNormal, double distance, bool flip1, bool flip2, bool trim1, bool trim2, out Line chamfer)
		{
			bool b1, b2;

			// The arcTooBig flags are dropped; only ChamferCore's internal callers receive them.
			return ChamferCore(C1, C2, planeNormal, distance, flip1, flip2, trim1, trim2, out chamfer, out b1, out b2);
		}

		/// <summary>
		/// Runs the fillet routine with distance passed on unchanged, then replaces the arc with
		/// the straight line between its start and end points. The trimming flags are handled
		/// inside FilletCore, so the input curves are already trimmed when the chamfer is built.
		/// </summary>
		internal static bool ChamferCore(ICurve C1, ICurve C2, Vector3D planeNormal, double distance, bool flip1, bool flip2, bool trim1, bool trim2, out Line chamfer, out bool arcTooBig_1, out bool arcTooBig_2)
		{
			chamfer = null;

			Arc fillet;
			bool success = FilletCore(C1, C2, planeNormal, distance, flip1, flip2, trim1, trim2, out fillet, out arcTooBig_1, out arcTooBig_2);
			if (success)
			{
				chamfer = new Line(fillet.StartPoint, fillet.EndPoint);
			}

			return success;
		}

		/// <summary>
		/// Inserts the knot value u up to r times, never raising its multiplicity above the degree;
		/// the shape of the curve does not change. Returns how many copies were inserted.
		/// </summary>
		internal int InsertKnot(double u, int r)
		{
			int p = adkc;
			// k is the span index holding u and s is the multiplicity u already has in adkd.
			KnotVectorExtender.FindSpanMult(adkd, u, p, out int k, out int s);
			// The multiplicity may not exceed p. For example, with p = 3, s = 1 and r = 5, only 2
			// copies are inserted; when s = p, nothing is done and 0 is returned.
			r = Math.Min(r, p - s);
			if (r <= 0)
				return 0;

			int np = acdr.Length - 1;
			double[] UQ = new double[adkd.Length + r];
			Point4D[] Qw = new Point4D[acdr.Length + r];

			// The new knot vector is the old one with r copies of u placed right after index k.
			for (int i = 0; i <= k; i++) UQ[i] = adkd[i];
			for (int i = 1; i <= r; i++) UQ[k + i] = u;
			for (int i = k + 1; i < adkd.Length; i++) UQ[i + r] = adkd[i];

			// The control points before k - p and from k - s onward are unaffected by the
			// insertion and only shift right by r.
			for (int i = 0; i <= k - p; i++) Qw[i] = acdr[i];
			for (int i = k - s; i <= np; i++) Qw[i + r] = acdr[i];

			// Rw holds the p - s + 1 points that the insertion changes. They are blended in place,
			// shrinking by one valid point for each pass.
			Point4D[] Rw = new Point4D[p - s + 1];
			for (int i = 0; i <= p - s; i++) Rw[i] = acdr[k - p + i];

			int L = 0;
			for (int j = 1; j <= r; j++)
			{
				L = k - p + j;
				for (int i = 0; i <= p - j - s; i++)
				{
					// Example: knots 0,0,0,0,1,1,1,1 with p = 3 and u = 0.5 give k = 3 and s = 0.
					// In pass 1, for i = 0, L = 1 and alpha = (0.5 - 0) / (1 - 0) = 0.5.
					double alpha = (u - adkd[L + i]) / (adkd[i + k + 1] - adkd[L + i]);
					Rw[i] = alpha * Rw[i + 1] + (1.0 - alpha) * Rw[i];
				}
				Qw[L] = Rw[0];
				// Each pass fixes one new point at each end of the affected range; the loop after
				// it fills the points still in between.
				Qw[k + r - j - s] = Rw[p - j - s];
			}
			for (int i = L + 1; i < k - s; i++) Qw[i] = Rw[i - L];

			// Only the two arrays are replaced here; RegenMode is left to the callers.
			adkd = UQ;
			acdr = Qw;
			return r;
		}

		/// <summary>
		/// Inserts a knot value that is not included in the current knot vector and returns the knot vector index
		/// where the value is inserted. The new curve has a control point more than the original one.
		/// </summary>
		/// <param name="ctrlPoint">Inserts the knot value that corresponds to the projection of ctrlPoint to the curve.</param>
		/// <param name="r">Number of times to insert the knot value.</param>
		/// <returns>It returns true if insertion is successful, otherwise false.</returns>		
		public bool InsertKnot(Point3D ctrlPoint, int r)
		{
			double u;
			// The point is turned into a parameter by projection, then adjusted by Clamp against
			// adkd and Domain.Length. The result is true only if at least one copy is inserted, so
			// a knot already at full multiplicity gives false.
			if (ProjectPointFast(ctrlPoint, false, out u))
			{
				NurbsBase.Clamp(ref u, adkd, Domain.Length);
				if (InsertKnot(u, r) != 0)
					return true;
			}

			RegenMode = regenType.RegenAndCompile;

			return false;
		}

		/// <summary>
		/// Inserts one knot so that a new control point appears near ctrlPoint. It picks the
		/// nearest control-polygon leg onto which the point projects, with 1e-9 slack at the ends,
		/// and skips legs shorter than the bounding-box diagonal times AddControlPointKnotInterval.
		/// </summary>
		public bool AddControlPoint(Point3D ctrlPoint)
		{
			double radiusRes = ControlBoundingBox().Diagonal * Utility.AddControlPointKnotInterval;
			Point3D segProj = null;
			double minDist = double.MaxValue;
			int segInd = -1;

			for (int i = 1; i < ControlPoints.Length; i++)
			{
				Segment3D seg = new Segment3D(ControlPoints[i - 1].Euclid, ControlPoints[i].Euclid);

				if (seg.Length > radiusRes)
				{
					double u = seg.Project(ctrlPoint);

					double dist = ctrlPoint.DistanceTo(seg);

					// Include punti agli estremi
					if (u > -1e-9 && u < 1 + 1e-9 && dist < minDist)
					{
						minDist = dist;
						segProj = seg.PointAt(u);
						segInd = i;
					}
				}
			}

			// Returns false when no leg qualifies, for example when every leg is too short or the
			// point projects beyond each leg.
			if (segInd == -1)
				return false;

			Point4D found = ControlPoints[segInd - 1];
			Point3D p1 = found.Euclid;
			Point4D cand = ControlPoints[segInd];

			// alfa is the weighted position of the projection along the leg. With both weights 1
			// and distances 1 and 3, alfa = 1/4; with early = 0 and adkd[segInd + adkc] = 1, kval
			// is 0.25.
			double alfa = found.W * p1.DistanceTo(segProj) /
					(found.W * p1.DistanceTo(segProj) + cand.W * cand.Euclid.DistanceTo(segProj));

			double early = adkd[segInd];
			double kval = early + alfa * (adkd[segInd + adkc] - early);

			NurbsBase.Clamp(ref kval, adkd, Domain.Length);

			if (InsertKnot(kval, 1) != 0)
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Inserts every value of X in one pass. X[0] and X[m] bound the affected spans, so X must
		/// be in ascending order. The control points grow by X.Length while pp, a clone, is read as
		/// the old curve.
		/// </summary>
		public void RefineKnotVector(double[] X)
		{
			int i;
			Curve pp = (Curve)Clone();

			int n = LastControlIndex();

			int x2 = LastControlIndex() + adkc + 1;

			int m = X.Length - 1;

			// Resize gives room for m + 1 more control points; the arrays are then filled in place
			// through newControlPoints and newKnots.
			Resize(m + 1 + n + 1, adkc);

			int r = KnotVectorExtender.FindSpan(pp.adkd, n, adkc, X[0]);

			int spanEnd = KnotVectorExtender.FindSpan(pp.adkd, n, adkc, X[m]);
			spanEnd++;

			Point4D[] newControlPoints = acdr;
			double[] newKnots = adkd;

			// Control points and knots outside the spans touched by X are copied unchanged.
			for (i = 0; i <= r - adkc; i++)
				newControlPoints[i] = (Point4D)pp.acdr[i].Clone();

			for (int j = spanEnd - 1; j <= n; j++)
				newControlPoints[j + m + 1] = (Point4D)pp.acdr[j].Clone();

			for (int j = 0; j <= r; j++)
				newKnots[j] = pp.adkd[j];

			for (int j = spanEnd + adkc; j <= x2; j++)
				newKnots[j + m + 1] = pp.adkd[j];

			int temIndPp = spanEnd + adkc - 1;
			int temIndNp = spanEnd + adkc + m;
			int index = m;

			// Works from the last value of X toward the first, moving old points and knots to the
			// right until each new knot's place is found, then blending adkc points for it.
			while (index >= 0)
			{
				while (X[index] <= pp.adkd[temIndPp] && temIndPp > r)
				{
					newControlPoints[temIndNp - adkc - 1] = pp.acdr[temIndPp - adkc - 1];
					newKnots[temIndNp] = pp.adkd[temIndPp];
					temIndNp--;
					temIndPp--;
				}

				newControlPoints[temIndNp - adkc - 1] = newControlPoints[temIndNp - adkc];

				for (int j = 1; j <= adkc; j++)
				{
					int index1 = temIndNp - adkc + j;
					double alfa = newKnots[temIndNp + j] - X[index];
					// A zero alfa means the new knot equals an existing one, so the point is
					// copied rather than divided by zero.
					if (Math.Abs(alfa) == 0)
						newControlPoints[index1 - 1] = (Point4D)newControlPoints[index1].Clone();
					else
					{
						alfa /= newKnots[temIndNp + j] - pp.adkd[temIndPp - adkc + j];
						newControlPoints[index1 - 1] = alfa * newControlPoints[index1 - 1] + (1 - alfa) * (newControlPoints[index1]);
					}
				}
				newKnots[temIndNp] = X[index];
				temIndNp--;
				index--;
			}
			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Raises the degree by t without changing the shape. Each knot span is split off as a
		/// Bezier segment by knot insertion, that segment is elevated, and the inserted knots are
		/// then removed again. A t of zero or less does nothing.
		/// </summary>
		public void DegreeElevate(int t)
		{
			if (t <= 0)
				return;

			int i, j;
			Point4D[] ctrlPts;
			int b, m;
			Point4D[] buffCtrlPts;
			int vpi;
			Curve curve;

			int n = LastControlIndex() + adkc + 1;
			int kind = adkc + t;
			int bezDegree = kind / 2;

			double[,] bezAlfa = new double[adkc + t + 1, adkc + 1];
			buffCtrlPts = new Point4D[adkc + 1];
			ctrlPts = new Point4D[adkc + t + 1];
			Point4D[] nextBezierPoints = new Point4D[adkc - 1];
			double[] alfs = new double[adkc - 1];
			double[,] bezoutPtr = bezAlfa;

			bezAlfa[kind, adkc] = 1;
			bezoutPtr[0, 0] = 1;

			double tempf;
			for (i = 1; i <= bezDegree; ++i)
			{
				// bezAlfa[i, j] = C(adkc, j) C(t, i - j) / C(adkc + t, i). For adkc = 2 and t = 1
				// this gives bezAlfa[1,0] = 1/3 and bezAlfa[1,1] = 2/3. The second half is filled
				// by symmetry.
				tempf = 1.0 / NurbsBase.Binomial(kind, i);
				m = Math.Min(adkc, i);
				for (j = Math.Max(0, i - t); j <= m; ++j)
					bezAlfa[i, j] = tempf * NurbsBase.Binomial(adkc, j) * NurbsBase.Binomial(t, i - j);
			}

			for (i = bezDegree + 1; i < kind; ++i)
			{
				m = Math.Min(adkc, i);
				for (j = Math.Max(0, i - t); j <= m; ++j)
					bezAlfa[i, j] = bezAlfa[kind - i, adkc - j];
			}
			curve = new Curve();
			// Capacity is the control point count times 1 + t, an upper bound; ResizeKeep later
			// trims it to mh - kind.
			curve.Resize(ControlPointCount() + ControlPointCount() * t, kind);
			int mh = kind;
			int ub = kind + 1;
			int oldr = -1;
			int previousDegree = adkc;
			int pi = adkc + 1;
			vpi = 1;
			double a = Domain.Low;

			Point4D[] controlPoints = curve.acdr;
			double[] knots = curve.adkd;

			controlPoints[0] = acdr[0];

			for (i = 0; i <= kind; ++i)
				knots[i] = a;

			for (i = 0; i <= adkc; ++i)
				buffCtrlPts[i] = acdr[i];

			while (pi < n)
			{
				j = pi;
				// Runs of equal knots are skipped so that numMults holds the multiplicity of ua.
				while ((pi < n) && (adkd[pi] == adkd[pi + 1]))
					++pi;

				int numMults = pi - j + 1;
				mh += numMults + t;
				double ua = adkd[pi];

				var oldr2 = oldr;
				oldr = adkc - numMults;
				int lbz;
				if (oldr2 > 0)
					lbz = ((oldr2 + 2) / 2);
				else
					lbz = 1;

				int rbz;
				if (oldr > 0)
					rbz = kind - ((oldr + 1) / 2);
				else
					rbz = kind;
				// Inserting ua oldr times isolates the current Bezier segment. The points pushed
				// out are kept in nextBezierPoints as the start of the next segment.
				if (oldr > 0)
				{
					double num = ua - a;
					for (b = adkc; b > numMults; --b)
						alfs[b - numMults - 1] = num / (adkd[previousDegree + b] - a);

					for (j = 1; j <= oldr; ++j)
					{
						int save = oldr - j;
						int s = numMults + j;

						for (b = adkc; b >= s; --b)
							buffCtrlPts[b] = alfs[b - s] * buffCtrlPts[b] + (1 - alfs[b - s]) * buffCtrlPts[b - 1];

						nextBezierPoints[save] = buffCtrlPts[adkc];
					}
				}
				for (i = lbz; i <= kind; ++i)
				{
					ctrlPts[i] = new Point4D();
					m = Math.Min(adkc, i);
					for (b = Math.Max(0, i - t); b <= m; ++b)
						ctrlPts[i] += bezAlfa[i, b] * buffCtrlPts[b];
				}
				// new control points for degree elevated bezier segment ctrlPts[i], i in [lbz, kind]

				if (oldr2 > 1)
				{
					// Removes the knot a that was inserted for the previous segment, up to oldr2 -
					// 1 times, by blending from both ends of the affected range.
					int first = ub - 2;
					int last = ub;
					double den = ua - a;
					double bet = (ua - knots[ub - 1]) / den;

					for (int tr = 1; tr < oldr2; ++tr)
					{
						i = first;
						j = last;
						int kj = j - ub + 1;

						while (j - i > tr)
						{
							if (i < vpi)
							{
								double alf = (ua - knots[i]) / (a - knots[i]);
								controlPoints[i] = alf * controlPoints[i] + (1 - alf) * (controlPoints[i - 1]);
							}

							if (j >= lbz)
							{
								if (j - tr <= ub - kind + oldr2)
								{
									double gam = (ua - knots[j - tr]) / den;
									ctrlPts[kj] = gam * ctrlPts[kj] + (1 - gam) * (ctrlPts[kj + 1]);
								}
								else
									ctrlPts[kj] = bet * ctrlPts[kj] + (1 - bet) * (ctrlPts[kj + 1]);
							}
							++i;
							--j;
							--kj;
						}
						--first;
						++last;
					}
				}

				if (previousDegree != adkc)
					for (i = 0; i < (kind - oldr2); ++i)
					{
						knots[ub] = a;
						++ub;
					}
				for (j = lbz; j <= rbz; ++j)
				{
					controlPoints[vpi] = ctrlPts[j];
					++vpi;
				}

				// Sets up the next segment from the leftover points and the untouched original
				// points. At the last knot, the end knots are written instead.
				if (pi < n)
				{
					for (i = 0; i < oldr; ++i)
						buffCtrlPts[i] = nextBezierPoints[i];

					for (j = oldr; j <= adkc; ++j)
						buffCtrlPts[j] = acdr[pi - adkc + j];

					previousDegree = pi;
					++pi;
					a = ua;
				}

				else
					for (i = 0; i <= kind; ++i)
					{
						knots[ub + i] = ua;
					}
			}
			curve.ResizeKeep(mh - kind, kind);

			acdr = curve.acdr;
			adkd = curve.adkd;
			adkc = curve.adkc;

			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Lowers the degree t times, one degree per pass. Each pass splits the curve into Bezier
		/// segments, reduces each with SolveControlPoints, and removes the inserted knots again
		/// while accumulating an error bound for each knot index. maxError is the largest bound
		/// over all passes, not their sum. Throws when adkc - t is 1 or less.
		/// </summary>
		public void DegreeReduction(int t, out double maxError)
		{
			if (adkc - t <= 1)
				throw new Exception(StringResources.GetString(923173635));

			maxError = 0;

			for (int loop = 0; loop < t; loop++)
			{
				int newDegree = adkc - 1;
				int knotIndex = newDegree + 1;
				int oldr = -1;
				int start = adkc;
				int index = adkc + 1;
				int cind = 1;
				int m = LastControlIndex() + adkc + 1;
				int knotCount = m - NurbsBase.KnotLength(adkd) + 1;

				double[] newKnots = new double[knotCount];
				Point4D[] newControlPoints = new Point4D[knotCount - newDegree - 1];
				Point4D[] bezPts = new Point4D[adkc + 1];
				double[] errors = new double[m];

				newControlPoints[0] = acdr[0];

				for (int j = 0; j <= newDegree; j++)
					newKnots[j] = adkd[0];

				for (int j = 0; j <= adkc; j++)
					bezPts[j] = acdr[j];

				for (int j = 0; j < m; j++)
					errors[j] = 0.0;

				while (index < m)
				{
					int i = index;
					// Knots that differ by less than 1e-12 are treated as one knot with
					// multiplicity.
					while (index < m && Math.Abs(adkd[index] - adkd[index + 1]) < 1e-12)
						++index;

					int numMults = index - i + 1;
					int oldr2 = oldr;
					oldr = adkc - numMults;
					int lbz;
					if (oldr2 > 0)
						lbz = (oldr2 + 2) / 2;
					else
						lbz = 1;

					// Degree reduce Bezier Segments endpoints

					Point4D[] nextBezierPoints = new Point4D[adkc - 1];
					if (oldr > 0)
					{
						double num = adkd[index] - adkd[start];
						double[] alfs = new double[adkc - 1];
						for (int b = adkc; b > numMults; --b)
							alfs[b - numMults - 1] = num / (adkd[start + b] - adkd[start]);

						for (int j = 1; j <= oldr; ++j)
						{
							int save = oldr - j;
							int s = numMults + j;

							for (int b = adkc; b >= s; --b)
								bezPts[b] = alfs[b - s] * bezPts[b] + (1 - alfs[b - s]) * bezPts[b - 1];

							nextBezierPoints[save] = bezPts[adkc];
						}
					}

					// The error of the segment reduction is charged to the knot index where the
					// segment starts.
					Point4D[] bpts1 = SolveControlPoints(bezPts, out double bezError);
					errors[start] += bezError;

					if (oldr2 > 0)
					{
						int first = knotIndex;
						int last = knotIndex;
						int ii = first;

						for (int tr = 0; tr < oldr2; tr++)
						{
							ii = first;
							int jj = last;
							int kj = jj - knotIndex;

							while (jj - ii > tr)
							{
								double alfa = (adkd[start] - newKnots[ii - 1]) / (adkd[index] - newKnots[ii - 1]);
								double alfaR = (adkd[start] - newKnots[jj - tr - 1]) / (adkd[index] - newKnots[jj - tr - 1]);
								newControlPoints[ii - 1] = (newControlPoints[ii - 1] - (1 - alfa) * newControlPoints[ii - 2]) / alfa;
								bpts1[kj] = (bpts1[kj] - alfaR * bpts1[kj + 1]) / (1 - alfaR);
								++ii;
								--jj;
								--kj;
							}

							// bndErr measures how far the left and right solutions of the knot
							// removal disagree, and is added to every knot index in the affected
							// range.
							double bndErr;
							if (jj - ii < tr)
								bndErr = Point4D.Distance(newControlPoints[ii - 2], bpts1[kj + 1]);
							else
							{
								double delta = (adkd[start] - newKnots[ii - 1]) / (adkd[index] - newKnots[ii - 1]);
								Point4D blended = delta * bpts1[kj + 1] + (1 - delta) * newControlPoints[ii - 2];
								bndErr = Point4D.Distance(newControlPoints[ii - 1], blended);
							}

							int fout = start + oldr2 - tr;
							int halfSpan = (2 * adkc - tr + 1) / 2;
							for (int k = fout - halfSpan; k <= start; k++)
								errors[k] += bndErr;

							--first;
							++last;
						}
						cind = ii - 1;
					}

					if (start != adkc)
						for (int j = 0; j < newDegree - oldr2; j++)
						{
							newKnots[knotIndex] = adkd[start];
							++knotIndex;
						}

					for (int j = lbz; j <= newDegree; j++)
					{
						newControlPoints[cind] = bpts1[j];
						++cind;
					}

					if (index < m)
					{
						for (int j = 0; j < oldr; j++)
							bezPts[j] = nextBezierPoints[j];

						for (int j = oldr; j <= adkc; j++)
							bezPts[j] = acdr[index - adkc + j];

						start = index;
						++index;
					}

					else
						for (int j = 0; j <= newDegree; j++)
							newKnots[knotIndex + j] = adkd[index];
				}

				// The reduced arrays replace the current ones before the next pass, so every pass
				// works on the result of the one before.
				adkc = newDegree;
				adkd = newKnots;
				acdr = newControlPoints;

				double maxErr = errors.Max();

				if (maxErr > maxError)
					maxError = maxErr;
			}
		}

		/// <summary>
		/// Reduces one Bezier segment by one degree, solving from both ends toward the middle. For
		/// degree 4: d = 1, bpts1[1] = (a[1] - 0.25 a[0]) / 0.75, bpts1[3] = a[4], and bpts1[2] =
		/// (a[3] - 0.25 bpts1[3]) / 0.75. The error is the distance from a[2] to the midpoint of
		/// bpts1[1] and bpts1[2].
		/// </summary>
		static Point4D[] SolveControlPoints(Point4D[] a, out double maxErr)
		{
			int degree = a.Length - 1;
			int d = (degree - 1) / 2;
			Point4D[] bpts1 = new Point4D[degree];

			if (degree % 2 == 0)  //if Even
			{
				bpts1[0] = a[0];
				for (int i = 1; i <= d; ++i)
				{
					double alf = (double)i / (double)degree;
					bpts1[i] = (a[i] - alf * bpts1[i - 1]) / (1 - alf);
				}

				bpts1[degree - 1] = a[degree];
				for (int i = degree - 2; i >= (d + 1); --i)
				{
					double alf = (i + 1) / (double)(degree);
					bpts1[i] = (a[i + 1] - (1 - alf) * bpts1[i + 1]) / alf;
				}

				maxErr = Point4D.Distance(a[d + 1], (bpts1[d] + bpts1[d + 1]) / 2);
			}
			else     //if Odd
			{
				bpts1[0] = a[0];
				for (int i = 1; i <= d - 1; ++i)
				{
					double alf = (double)i / (double)degree;
					bpts1[i] = (a[i] - alf * bpts1[i - 1]) / (1 - alf);
				}

				bpts1[degree - 1] = a[degree];
				for (int i = (degree - 2); i >= (d + 1); --i)
				{
					double alf = (i + 1) / (double)degree;
					bpts1[i] = (a[i + 1] - (1 - alf) * bpts1[i + 1]) / alf;
				}
				// For odd degree, the middle point is solved from both sides and the two results
				// are averaged; their distance is reported as the error.
				double alfm = (double)(d) / (double)(degree);
				double alfmm = (d + 1) / (double)degree;
				Point4D bpts1m = (a[d] - alfm * bpts1[d - 1]) / (1 - alfm);
				Point4D bpts1mm = (a[d + 1] - (1 - alfmm) * bpts1[d + 1]) / alfmm;
				bpts1[d] = (bpts1m + bpts1mm) / 2;

				maxErr = Point4D.Distance(bpts1m, bpts1mm);
			}

			return bpts1;
		}

		public void Rebuild(int pointCount)
		{
			// Keeps the current adkc and resamples with pointCount points.
			Rebuild(adkc, pointCount);
		}

		public void Rebuild(int d, int n)
		{
			// Samples n points at even parameters. For n = 5, U is 0, 0.25, 0.5, 0.75 and 1, and
			// each value is mapped onto the domain as Domain.Low + U · Domain.Length. n must be at
			// least 2 to avoid dividing by zero.
			double delta = 1.0 / (n - 1);
			double[] U = new double[n];
			Point3D[] P = new Point3D[n];

			for (int i = 0; i < n; i++)
			{
				U[i] = delta * i;
				P[i] = PointAt(U[i] * Domain.Length + Domain.Low);
			}

			InterpolateWithKnotVector(P, U, d);
		}

		public Curve[] Decompose()
		{
			// A line comes back as a single clone; any other curve is split into Bezier segments,
			// one for each span with nonzero length.
			if (IsLine)
				return new Curve[] { (Curve)Clone() };
			else
			{
				int i, j, ii, k, sa1;
				List<Curve> res;
				int numSeg, mult, ui, j2, i2, s;
				double[] auxKts;
				int first;
				double ua, ub;
				Curve curve;
				int index;

				double[] alfs = new double[adkc + 1];
				// numSeg preallocates more segments than can be filled; the unused ones are
				// removed at the end.
				numSeg = ControlPointCount() + adkc;
				first = adkc;
				i = adkc + 1;
				s = 0;
				res = new List<Curve>(numSeg);

				for (ii = 0; ii < numSeg; ii++)
				{
					curve = new Curve();
					curve.Resize(adkc + 1, adkc);
					curve.HasRationalWeights = HasRationalWeights;
					res.Add(curve);
				}

				for (ii = 0; ii <= adkc; ii++)
				{
					res[s].acdr[ii] = (Point4D)acdr[ii].Clone();
				}

				while (i < numSeg)
				{
					j = i;
					while (i < numSeg && adkd[i + 1] == adkd[i])
						++i;

					mult = i - j + 1;

					// Each interior knot is raised to multiplicity adkc by in-place insertion. The
					// tail of segment s becomes the first points of segment s + 1.
					if (mult < adkc)
					{
						double numer = adkd[i] - adkd[first];
						for (k = adkc; k > mult; --k)
							alfs[k - mult - 1] = numer / (double)(adkd[first + k] - adkd[first]);

						sa1 = adkc - mult;
						for (j = 1; j <= sa1; ++j)
						{
							int save = sa1 - j;
							for (ui = adkc; ui >= mult + j; --ui)
							{
								int alf = ui - (mult + j);
								res[s].acdr[ui] = alfs[alf] * res[s].acdr[ui] + (1.0 - alfs[alf]) * (res[s].acdr[ui - 1]);
							}
							if (i < numSeg)
								res[s + 1].acdr[save] = res[s].acdr[adkc];
						}
					}

					++s;
					if (i < numSeg)
					{
						for (index = adkc - mult; index <= adkc; ++index)
							res[s].acdr[index] = (Point4D)acdr[i - adkc + index].Clone();

						first = i;
						++i;
					}
				}

				// Each segment gets adkc + 1 copies of its low knot and adkc + 1 copies of its
				// high knot. Both values are read by walking the distinct values in adkd, with the
				// first low value taken from Domain.Low.
				ub = Domain.Low;
				ua = 0;
				auxKts = new double[2 * (adkc + 1)];

				j = 0;
				for (i = 1; i < adkd.Length; ++i)
				{
					if (adkd[i] > adkd[i - 1])
					{
						ua = (double)adkd[i];
						j = i;
						break;
					}
				}

				for (i2 = 0; i2 < s; ++i2)
				{
					for (j2 = 0; j2 < (auxKts.Length / 2); ++j2)
						auxKts[j2] = ub;

					for (j2 = (auxKts.Length / 2); j2 < auxKts.Length; ++j2)
						auxKts[j2] = ua;

					res[i2].adkd = (double[])auxKts.Clone();
					ub = ua;

					for (i = j + 1; i < adkd.Length; ++i)
					{
						if (adkd[i] > adkd[i - 1])
						{
							ua = (double)adkd[i];
							j = i;
							break;
						}
					}
				}
				res.RemoveRange(s, res.Count - s);
				return res.ToArray();
			}
		}

		/// <summary>
		/// Removes the knot at index r, which has multiplicity s, num times. Each pass solves the
		/// affected control points from both ends, then knots and control points are shifted left.
		/// The return value is num when num is positive and 0 otherwise. Throws if r is outside
		/// adkc + 1 to LastControlIndex().
		/// </summary>
		public int RemoveKnot(int r, int s, int num)
		{
			if (r < adkc + 1 || r > LastControlIndex())
				throw new EyeshotException(StringResources.GetString(923173590));

			int m = ControlPointCount() + adkc + 1;
			int ord = adkc + 1;
			// Example: r = 5, s = 1 and adkc = 3 give fout = 3, first = 2 and last = 4. The range
			// widens by one on each side every pass.
			int fout = (2 * r - s - adkc) / 2;
			int first = r - adkc;
			int last = r - s;

			int t, off, i, j, k;

			Point4D[] temp = new Point4D[2 * adkc + 1];

			double u = adkd[r];

			for (t = 0; t < num; t++)
			{
				off = first - 1;
				temp[0] = (Point4D)acdr[off].Clone();

				temp[last + 1 - off] = (Point4D)acdr[last + 1].Clone();

				i = first;
				j = last;
				int ii = 1;
				int jj = last - off;

				// temp[0] and the last slot are anchored on the unchanged neighbours. Interior
				// points are solved inward from both sides until the two fronts meet.
				while (j - i > t)
				{
					double alfi = (u - adkd[i]) / (adkd[i + ord + t] - adkd[i]);
					double alfj = (u - adkd[j - t]) / (adkd[j + ord] - adkd[j - t]);
					temp[ii] = (acdr[i] - (1.0 - alfi) * temp[ii - 1]) / alfi;
					temp[jj] = (acdr[j] - alfj * temp[jj + 1]) / (1.0 - alfj);
					++i;
					++ii;
					--j;
					--jj;
				}
				i = first;
				j = last;

				while (j - i > t)
				{
					acdr[i] = (Point4D)temp[i - off].Clone();
					acdr[j] = (Point4D)temp[j - off].Clone();
					++i;
					--j;
				}

				first--;
				last++;
			}

			if (t == 0)
				return t;

			// Knots after r move left by t, dropping the t removed copies of u.
			for (k = r + 1; k < m; ++k)
			{
				adkd[k - t] = adkd[k];
			}
			j = fout;
			i = j;

			// i and j alternate outward from fout to mark the t control points to drop; the points
			// after i are then shifted down to j.
			for (k = 1; k < t; k++)
			{
				if (k % 2 == 1)
					i++;
				else
					j--;
			}

			for (k = i + 1; k < ControlPointCount(); ++k)
			{
				acdr[j++] = acdr[k];
			}

			ResizeKeep(acdr.Length - t, adkc);
			RegenMode = regenType.RegenAndCompile;
			return t;
		}
	}
}
