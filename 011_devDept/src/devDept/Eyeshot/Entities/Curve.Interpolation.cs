using System;
using System.Collections.Generic;

using devDept.Serialization;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Class representing a NURBS curve entity.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region Methods

		/// <summary>
		/// Method exposed for optimizing purposes, not designed for use on normal user code.
		/// </summary>
		/// <returns>The number of knots removed.</returns>
		/// <exclude />
		public int RemoveKnot(int r, int s, int num, double tol)
		{
			// r must index an interior knot: above the clamped start and no further than the last
			// control point index, or the span arithmetic below would read outside the knot and
			// control point arrays.
			if (r < adkc + 1 || r > LastControlIndex())
				throw new EyeshotException(StringResources.GetString(923173590));

			Point4D[] tpw;
			int fout, last, first, off;
			int remflag, j, m, t, ii, jj, size, i, k, q;
			Point3D pt;
			double alfi, alfj;

			// find tol
			if (IsRational)
			{
				// weights
				double minW = double.MaxValue, maxEucl = double.MinValue;
				foreach (Point4D p in acdr)
				{
					if (p.W < minW)
						minW = p.W;

					pt = p.Euclid;
					double d = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y + pt.Z * pt.Z);
					if (d > maxEucl)
						maxEucl = d;
				}
				// For rational curves the tolerance is scaled down by the smallest weight and the
				// largest distance from the origin, so a homogeneous-space test stays within tol
				// in Euclidean space. Example: tol 0.01, minW 0.5, maxEucl 9 gives 0.01 * 0.5 / 10
				// = 0.0005.
				tol = tol * minW / (1 + maxEucl);
			}

			m = ControlPointCount() + adkc + 1;
			t = 0;
			q = adkc + 1;
			// Integer division centres the offset on the removed span; the control point shift
			// after the loop starts from here.
			off = (2 * r - s - adkc) / 2;	// global offset
			first = r - s;
			last = r - adkc;
			tpw = new Point4D[2 * adkc + 1];  // temporal control point array

			double u = adkd[r];

			// Each pass tries to remove one more occurrence of knot u. The loop stops at the first
			// failure, so t ends as the count actually removed, between 0 and num.
			for (; t < num; t++)
			{
				// save alpha's for later computations
				// and compute first new temporal point
				i = last - 1;						// first control point
				tpw[0] = (Point4D)acdr[i].Clone();
				tpw[first + 1 - i] = (Point4D)acdr[first + 1].Clone();

				ii = last;
				jj = first;
				fout = 1;
				size = first - i;

				remflag = 0;
				while (jj - ii > t)
				{
					alfi = (u - adkd[ii]) / (adkd[ii + q + t] - adkd[ii]);
					alfj = (u - adkd[jj - t]) / (adkd[jj + q] - adkd[jj - t]);

					// Solves from both ends toward the middle: tpw[fout] from the left neighbour
					// and tpw[size] from the right. A zero alfi or alfj divides by zero, so u must
					// lie strictly inside the spans used.
					tpw[fout] = (acdr[ii] - (1 - alfi) * tpw[fout - 1]) / alfi;
					tpw[size] = (acdr[jj] - alfj * tpw[size + 1]) / (1 - alfj);

					ii++;
					fout++;
					jj--;
					size--;
				}

				// When the two sweeps have crossed, the two middle candidates must agree within
				// tol; otherwise the one remaining original point is compared with a blend of its
				// neighbours.
				if (jj - ii < t)
				{
					// check if it can be removed
					if (Point4D.Distance(tpw[fout - 1], tpw[size + 1]) <= tol)
						remflag = 1;
				}
				else
				{
					alfi = (u - adkd[ii]) / (adkd[ii + q + t] - adkd[ii]);
					if (Point4D.Distance(acdr[ii], (alfi * tpw[fout + t + 1] + (1 - alfi) * tpw[fout - 1])) <= tol)
						remflag = 1; // can be removed
				}

				if (remflag == 0)
					// cannot be removed
					break;

				// successful removal. save new control points
				ii = last;
				jj = first;
				while (jj - ii > t)
				{
					acdr[ii] = (Point4D)tpw[ii - i].Clone();
					acdr[jj] = (Point4D)tpw[jj - i].Clone();
					ii++;
					jj--;
				}

				// Each removal widens the affected range by one on each side for the next pass.
				--last;
				++first;
			} // end for

			// Nothing was removed, so knots, control points and regen state stay as they were.
			if (t == 0)
				return t;

			// shift knots
			for (k = r + 1; k < m; ++k)
				adkd[k - t] = adkd[k];

			// shift control points
			j = off;

			ii = j;
			jj = ii;
			// Alternating steps split the t removed points between the two sides of off, matching
			// the symmetric sweep above.
			for (k = 1; k < t; k++)
			{
				if (k % 2 == 1)
					jj++;
				else
					ii--;
			}
			for (k = jj + 1; k < ControlPointCount(); k++)
				acdr[ii++] = acdr[k];

			// replace old control points array with a new one
			ResizeKeep(acdr.Length - t, adkc);

			RegenMode = regenType.RegenAndCompile;

			return t;
		}

		/// <summary>
		/// Removes the maximum number of removable knots within specified tolerance.
		/// </summary>
		/// <returns>The number of knots removed.</returns>
		public int RemoveKnots(double tol)
		{
			int first, last;
			double[] bigU;
			int r, s;
			Point4D[] bigP;
			Point4D[] tpw;

			int fout, l;
			int k, p, ii, jj;
			int order, num;

			bigP = acdr;
			bigU = adkd;

			Point3D pt;
			double alfi, alfj;
			int remflag;
			double u;
			int off;
			int t;
			int size;
			int ktemp;
			int next;
			int lastKnot;
			double lastValue;
			double minW, maxEucl;

			// Index of the last knot.
			int m_p = bigU.Length - 1;
			// find tol
			if (IsRational)
			{
				// weights
				minW = double.MaxValue;
				maxEucl = double.MinValue;
				foreach (Point4D p1 in acdr)
				{
					if (p1.W < minW)
						minW = p1.W;

					pt = p1.Euclid;
					double d = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y + pt.Z * pt.Z);

					if (d > maxEucl)
						maxEucl = d;
				}
				tol = tol * minW / (1 + maxEucl);
			}

			order = adkc + 1;

			// check if knot removal could be interesting at all
			lastKnot = m_p - order;
			// With fewer knots than two clamped ends need, there is no interior knot to try.
			if (lastKnot < order)
				return 0;

			lastValue = bigU[lastKnot];

			// removal loop
			num = 0;
			// The scan starts at the first interior knot. The inner for loop moves r to the last
			// copy of u, so [r - s + 1, r] is the range holding that knot.
			u = bigU[order];

			// multiple knot found: [r, s] range
			for (r = order; u == bigU[r + 1]; ++r) ;
			s = r - adkc;

			off = (2 * r - s - adkc) / 2;  // global offset
			last = r - s;
			first = s;
			t = r;
			next = t + 1;
			tpw = new Point4D[2 * adkc + 1];	// temporal control point

			while (true)
			{
				// Tries to remove each copy of the current knot in turn. k ends as how many copies
				// were removed, and num collects the total for all knots.
				for (k = 0; k < s; k++)
				{
					// for each knot occurrence compute new control points
					p = first - 1;										// first control point
					tpw[0] = (Point4D)bigP[p].Clone();
					tpw[last + 1 - p] = (Point4D)bigP[last + 1].Clone();

					ii = first;
					jj = last;
					fout = first - p;
					size = last - p;

					remflag = 0;
					while (jj - ii > k)
					{
						// order + num + k accounts for the knots already slid down by earlier
						// removals, because bigU is compacted in place while the loop runs.
						alfi = (u - bigU[ii]) / (bigU[ii + order + num + k] - bigU[ii]);
						alfj = (u - bigU[jj - k]) / (bigU[jj + order + num] - bigU[jj - k]);

						tpw[fout] = (bigP[ii++] - (1.0 - alfi) * tpw[fout - 1]) / alfi;
						tpw[size] = (bigP[jj--] - alfj * tpw[size + 1]) / (1.0 - alfj);

						fout = fout + 1;
						size = size - 1;
					}

					// test if knot u can be removed

					if (jj - ii < k)
					{
						// check if it can be removed
						if (Point4D.Distance(tpw[fout - 1], tpw[size + 1]) <= tol)
							remflag = 1;
					}
					else
					{
						// check if it can be removed
						alfi = (u - bigU[ii]) / (bigU[ii + order + num + k] - bigU[ii]);
						if (Point4D.Distance(bigP[ii], alfi * tpw[fout + k + 1] + (1.0 - alfi) * tpw[fout - 1]) <= tol)
							remflag = 1;
					}

					if (remflag == 0)
						// cannot be removed
						break;

					// successful removal. save new control points
					ii = first;
					jj = last;
					while (jj - ii > k)
					{
						bigP[ii] = (Point4D)tpw[ii - p].Clone();
						bigP[jj] = (Point4D)tpw[jj - p].Clone();
						++ii;
						--jj;
					}

					// update indexes
					--first;
					++last;

				} // end for

				// Compacts the control points around the removed range. With nothing removed, jj
				// is simply set to follow the last kept point.
				if (k > 0)
				{
					// shift control points
					jj = off;
					ii = jj;
					for (l = 1; l < k; l++)
					{
						if (l % 2 == 1)
							ii++;
						else
							jj--;
					}
					for (l = ii + 1; l <= t; l++)
						bigP[jj++] = bigP[l];
				}
				else
				{
					jj = t + 1;
				}

				// The last interior knot has been processed; add its removals and leave the loop.
				if (u == lastValue)
				{
					num += k;
					break;
				}

				// Copies the next distinct knot and its repeats down over the gap left by
				// removals. s becomes its multiplicity and r its last index after the slide.
				ktemp = ii = r - k + 1;
				l = r + num + 1;
				u = bigU[l];
				while (u == bigU[l])
				{
					// slide knots
					bigU[ii++] = bigU[l++];
				}
				s = ii - ktemp;
				r = ii - 1;
				num += k;

				// Carries the s control points that follow the processed knot into the compacted
				// array, so bigP stays in step with bigU.
				for (l = 0; l < s; ++l)
				{
					bigP[jj++] = bigP[next++];
				}
				t = jj - 1;

				off = (2 * r - adkc - s) / 2;  // global offset
				last = r - s;
				first = r - adkc;
			}

			// shift remaining knots
			ii = lastKnot + 1;
			l = ii - num;
			for (jj = 1; jj <= order; jj++)
				bigU[l++] = bigU[ii++];

			// resize knot and control points array
			ResizeKeep(acdr.Length - num, adkc);

			RegenMode = regenType.RegenAndCompile;

			// return number of knots removed
			return num;
		}

		private void ComputeArcWeight(Point3D pt1, Vector3D dir1, Point3D pt3, Vector3D dir3, Point3D pt5, out Point3D pt6, ref double d3)
		{
			double d1, d2, d5;
			double r;

			Vector3D diff3m1 = Vector3D.Subtract(pt3, pt1);

			// Intersect3DLines returning 0 is the branch where the two end tangent lines meet at
			// pt6, which serves as the middle control point. The other branch handles parallel
			// tangents, where d3 becomes 0 and pt6 is placed along dir1.
			if (Utility.Intersect3DLines(pt1, dir1, pt3, dir3, out d5, out d2, out pt6) == 0)
			{
				Vector3D dr = Vector3D.Subtract(pt5, pt6);

				double d2b;
				Point3D xp;
				Utility.Intersect3DLines(pt6, dr, pt1, diff3m1, out d1, out d2b, out xp);

				// Converts the line parameter d2b into a parameter-space ratio g; the weight d3
				// comes from how far pt5 lies from pt6 as a blend of the two ends.
				double d2c = Math.Sqrt(d2b / (1.0 - d2b));

				double g = d2c / (1.0 + d2c);

				double a = (1.0 - g) * (1.0 - g) * (Vector3D.Subtract(pt5, pt1) * Vector3D.Subtract(pt6, pt5)) +
					g * g * (Vector3D.Subtract(pt5, pt3) * Vector3D.Subtract(pt6, pt5));
				double b = 2.0 * g * (1.0 - g) * (Vector3D.Subtract(pt6, pt5) * Vector3D.Subtract(pt6, pt5));
				d3 = a / b;
			}
			else
			{
				d3 = 0.0;

				Point3D xp1;
				Utility.Intersect3DLines(pt5, dir1, pt1, diff3m1, out d2, out d1, out xp1);

				double n5 = Math.Sqrt(d1 / (1.0 - d1));
				double f1 = n5 / (1.0 + n5);

				r = 2.0 * f1 * (1.0 - f1);
				r = -d2 * (1.0 - r) / r;
				pt6 = r * dir1.AsPoint;
			}
		}
		
		private void BuildConicArc(Point3D pt1, Vector3D dir1, Point3D pt3, Vector3D dir3, Point3D pt5)
		{
			double d3 = 0.0;
			int add;
			Point3D pt6;
			Point3D p1, p3, p4;
			double ww;

			ComputeArcWeight(pt1, dir1, pt3, dir3, pt5, out pt6, ref d3);

			// A weight at or below -1 gives no usable conic, so the curve is left unchanged.
			if (d3 <= -1.0)
			{
				return;
			}
			else if (d3 >= 1.0)
			{
				// line
				add = 1;
			}
			else
			{
				Vector3D v1 = Vector3D.Subtract(pt6, pt1);
				Vector3D v3 = Vector3D.Subtract(pt6, pt3);
				v1.Normalize();
				v3.Normalize();

				double angle = Vector3D.AngleBetween(v1, v3);
				double maxTangentAngle = Math.PI / 3.0;

				// A positive weight with a wide angle at pt6 stays one segment; a negative weight
				// with an angle over 90 degrees is split into four; everything else becomes two
				// segments.
				if (d3 > Utility.alsn && angle > maxTangentAngle)
				{
					add = 1;
				}
				else if (d3 < -Utility.alsn && angle > Math.PI / 2.0)
				{
					add = 4;
				}
				else
				{
					add = 2;
				}
			}

			// add segments of degree 2 need 2*add + 1 control points and 2*add + 4 knots, with
			// each end clamped three times. Example: add 2 gives 5 points and knots
			// 0,0,0,.5,.5,1,1,1.
			int nump = 2 * add;
			int nkts = 2 * add + 1;

			adkc = 2;
			adkd = new double[nkts + 3];

			for (int i = 0; i < 3; ++i)
			{
				adkd[i] = 0.0;
				adkd[i + nkts] = 1.0;
			}

			acdr = new Point4D[nump + 1];
			acdr[0] = new Point4D(pt1.X, pt1.Y, pt1.Z);
			acdr[nump] = new Point4D(pt3.X, pt3.Y, pt3.Z);

			if (add == 1)
			{
				// Control points are stored in homogeneous form, so the middle point is
				// premultiplied by its weight.
				acdr[1] = d3 * new Point4D(pt6.X, pt6.Y, pt6.Z);
				return;
			}

			SubdivideConicSegment(pt1, pt6, d3, pt3, pt5, dir1, dir3, out p1, out p3, out p4, out ww);

			if (add == 2)
			{
				acdr[2] = new Point4D(p3.X, p3.Y, p3.Z);
				acdr[1] = ww * new Point4D(p1.X, p1.Y, p1.Z);
				acdr[3] = ww * new Point4D(p4.X, p4.Y, p4.Z);
				adkd[3] = adkd[4] = 0.5;

				return;
			}
			else
			{
				acdr[4] = new Point4D(p3.X, p3.Y, p3.Z);
				// Each half is split again with the weight from the first split, giving four
				// segments joined at 0.25, 0.5 and 0.75, each knot doubled.
				d3 = ww;

				Point3D p3m = new Point3D();
				Point3D p6 = new Point3D();
				Point3D p7 = new Point3D();

				SubdivideConicSegment(pt1, p1, d3, p3, pt5, dir1, dir3, out p3m, out p6, out p7, out ww);

				acdr[2] = new Point4D(p6.X, p6.Y, p6.Z);
				acdr[1] = ww * new Point4D(p3m.X, p3m.Y, p3m.Z);
				acdr[3] = ww * new Point4D(p7.X, p7.Y, p7.Z);

				SubdivideConicSegment(p3, p4, d3, pt3, pt5, dir1, dir3, out p3m, out p6, out p7, out ww);

				acdr[6] = new Point4D(p6.X, p6.Y, p6.Z);
				acdr[5] = ww * new Point4D(p3m.X, p3m.Y, p3m.Z);
				acdr[7] = ww * new Point4D(p7.X, p7.Y, p7.Z);

				for (int i = 0; i < 2; ++i)
				{
					adkd[i + 3] = 0.25;
					adkd[i + 5] = 0.5;
					adkd[i + 7] = 0.75;
				}
			}

			return;
		}

		private void SubdivideConicSegment(
			Point3D pt1, Point3D pt3, double wt, Point3D pt5, Point3D pt1d,
			Vector3D dir1, Vector3D dir3,
			out Point3D _pt3m, out Point3D _p1, out Point3D _p4, out double _w2)
		{
			double d1, d2, d3;
			Vector3D diff5m1;
			Point3D line3Pt;
			double n2, f1, r;

			if (Utility.Intersect3DLines(pt1, dir1, pt5, dir3, out d3, out d2, out line3Pt) == 0)
			{
				// Splitting a degree-2 rational segment at its midpoint: the new middle weight is
				// sqrt((1 + w) / 2). Example: w = 0 gives 0.7071, the constant used in the
				// parallel-tangent branch.
				_pt3m = (pt1 + wt * pt3) / (1.0 + wt);
				_p4 = (wt * pt3 + pt5) / (1.0 + wt);
				_p1 = 0.5 * (_pt3m + _p4);
				_w2 = Math.Sqrt((1.0 + wt) / 2.0);
			}
			else
			{
				diff5m1 = Vector3D.Subtract(pt5, pt1);

				Utility.Intersect3DLines(pt1d, dir1, pt1, diff5m1, out d1, out d2, out line3Pt);

				n2 = Math.Sqrt(d2 / (1.0 - d2));
				f1 = n2 / (1.0 + n2);

				r = 2.0 * f1 * (1.0 - f1);
				r = -d1 * (1.0 - r) / r;

				Vector3D diff1rn = r * dir1;
				_pt3m = pt1 + diff1rn;
				_p4 = pt5 + diff1rn;
				_p1 = 0.5 * (_pt3m + _p4);
				_w2 = 0.7071067811865476;
			}
		}

		/// <summary>Removes from the NURBS curve all pairs of adjacent control points, at the beginning and at the end, that are distant less than a small fraction of the control polyline length.</summary>
		public void RemoveStartEndNearbyControlPoints()
		{
			// The threshold is relative to the control polygon length, so the test does not depend
			// on scale.
			double zeroApprox = Utility.TOL6 * ControlLength();

			// Remove from the NURBS curve the pairs of adjacent control points, at the end, that are too close.
			int cmax;
			// The end is trimmed first, so the indices scanned at the start are not shifted by
			// these removals.
			for (cmax = acdr.Length - 1; cmax > 1; --cmax)
			{
				if (acdr[cmax].Euclid.DistanceTo(acdr[cmax - 1].Euclid) >= zeroApprox)
					break;

				RemoveControlPoint(cmax);
			}

			int vm1 = -1;
			// Find the pairs of adjacent control points, at the beginning, that are too close.
			int cmin;
			for (cmin = 0; cmin < acdr.Length - 2; ++cmin)
			{
				if (acdr[cmin].Euclid.DistanceTo(acdr[cmin + 1].Euclid) >= zeroApprox)
					break;

				vm1 = cmin;
			}

			// Remove them.
			for (int i = vm1; i >= 0; --i)
			{
				RemoveControlPoint(i);
			}
		}

		/// <summary>
		/// Removes a control point where at provided index.
		/// </summary>
		public void RemoveControlPoint(int i)
		{
			// Never goes below two control points.
			if (acdr.Length < 3)
				return;

			CollectionExtensions2.RemoveRange<Point4D>(ref acdr, i, 1);
			// When there are exactly 2*(degree+1) knots, one knot is taken from each clamped end
			// and the degree drops by one, since the point count no longer supports it.
			if (adkd.Length == (adkc + 1) * 2)
			{
				CollectionExtensions2.RemoveRange<double>(ref adkd, adkc, 2);

				--adkc;
			}
			else
			{
				// Keeps the removed knot inside the interior range, so both clamped ends stay
				// intact.
				var knotIndex = Math.Max(adkc + 1, Math.Min(adkc + i, adkd.Length - adkc - 2));
				CollectionExtensions2.RemoveRange<double>(ref adkd, knotIndex, 1);
			}

			// control points removed, regen to update graphics representation
			RegenMode = regenType.RegenAndCompile;

		}

		#endregion

		#region Methods interpolation

		/// <summary>
		/// Generates a curve interpolating the input points using global interpolation.
		/// Points are interpolated in the same order as they appear in the list.
		/// </summary>
		/// <param name="Q">A list of points to interpolate.</param>
		/// <param name="deg">Degree of generated curve.</param>
		/// <returns>A curve passing through the input points.</returns>
		public static Curve GlobalInterpolation(IList<Point3D> Q, int deg)
		{
			double[] uk, knot;
			return InterpolateChordLength(Q, deg, out uk, out knot);
		}

		/// <summary>
		/// Generates a curve interpolating the input points (using chord length parameterization)
		/// </summary>
		/// <param name="Q">A list of points to interpolate</param>
		/// <param name="deg">Degree of generated curve</param>
		/// <param name="uk"></param>
		/// <param name="knot"></param>
		/// <returns>A curve passing through the input points</returns>
		private static Curve InterpolateChordLength(IList<Point3D> Q, int deg, out double[] uk, out double[] knot)
		{
			if (deg <= 0)
				throw new ArgumentOutOfRangeException(StringResources.GetString(923173549), StringResources.GetString(923173538));

			// The degree is capped at point count minus one, because n points cannot define a
			// higher degree curve.
			if (deg >= Q.Count)
				deg = Q.Count - 1;

			int n = Q.Count;

			Curve output = new Curve();
			output.Resize(n, deg);

			knot = new double[n + deg + 1];

			NurbsBase.ChordLengthParametrization<Point3D>(Q, out uk, false);
			NurbsBase.AveragedKnots(uk, deg, ref knot);

			return InterpolatePoints(Q, uk, knot, deg);
		}

		private static Curve InterpolateWithKnotVector(IList<Point3D> Q, double[] uk, int deg)
		{
			var n = Q.Count;

			// Unlike the chord-length path, a degree that is too high is rejected here rather than
			// lowered.
			if (deg >= n)
				throw new EyeshotException(StringResources.GetString(923173505));

			Curve output = new Curve();
			output.Resize(n, deg);

			var knot = new double[n + deg + 1];

			NurbsBase.AveragedKnots(uk, deg, ref knot);

			return InterpolatePoints(Q, uk, knot, deg);
		}

		internal static Curve InterpolatePoints(IList<Point3D> Q, double[] uk, double[] knot, int deg)
		{
			if (deg <= 0)
				throw new ArgumentOutOfRangeException(StringResources.GetString(923173428), StringResources.GetString(923173538));

			if (deg >= Q.Count)
				deg = Q.Count - 1;

			int n = Q.Count;
			int i, r, j, v;
			double[,] A;
			int span, p;
			double[,] P;
			int row;
			int m;
			int nn;
			Point4D[] CP;

			// --------------------------------------------------------------------------
			// Solve for the control points
			// --------------------------------------------------------------------------

			row = n - 1;
			// A is stored banded: column p is the diagonal, and columns p + v are offsets v from
			// it. Bandwidth p on each side gives m = 2*deg - 1 columns.
			p = deg - 1;
			nn = deg - 1;
			m = p + nn + 1;

			// Coefficient Matrix
			A = new double[n, m];

			for (r = 1; r < n - 1; r++)
			{
				span = KnotVectorExtender.FindSpan(knot, row, deg, uk[r]);
				var NN = KnotVectorExtender.BasisFuns(knot, span, uk[r], deg);
				for (i = 0; i <= deg; ++i)
				{
					v = span - r - deg + i;
					if (p + v >= 0 && p + v < m)
						A[r, p + v] = NN[i];
				}
			}

			// The end rows pin the first and last control points to the first and last data
			// points, since a clamped curve passes through its end control points.
			A[0, p] = 1.0;
			A[n - 1, p] = 1.0;

			// P Dependents
			P = new double[n, 3];
			for (i = 0; i < n; ++i)
			{
				P[i, 0] = Q[i].X;
				P[i, 1] = Q[i].Y;
				P[i, 2] = Q[i].Z;
			}

			NurbsBase.SolveBandSystem(A, ref P, p, nn);

			CP = new Point4D[n];
			for (j = 0; j < n; ++j)
				CP[j] = new Point4D(P[j, 0], P[j, 1], P[j, 2]);

			return new Curve(deg, knot, CP, true);
		}

		internal static Curve InterpolateRationalPoints(IList<Point4D> Q, double[] uk, double[] knot, int deg)
		{
			int n = Q.Count;
			int i, r, j, v;
			double[,] A;
			int span, p;
			double[,] P;
			int nn;
			Point4D[] CP;
			int m;
			int row;

			// --------------------------------------------------------------------------
			// Solve for the control points
			// --------------------------------------------------------------------------

			row = n - 1;
			p = deg - 1;
			nn = deg - 1;
			m = p + nn + 1;

			// Coefficient Matrix
			A = new double[n, m];

			for (r = 1; r < n - 1; r++)
			{
				span = KnotVectorExtender.FindSpan(knot, row, deg, uk[r]);
				var NN = KnotVectorExtender.BasisFuns(knot, span, uk[r], deg);
				for (i = 0; i <= deg; ++i)
				{
					v = span - r - deg + i;
					if (p + v >= 0 && p + v < m)
						A[r, p + v] = NN[i];
				}
			}

			A[0, p] = 1.0;
			A[n - 1, p] = 1.0;

			// P Dependents
			P = new double[n, 4];
			for (i = 0; i < n; ++i)
			{
				P[i, 0] = Q[i].X;
				P[i, 1] = Q[i].Y;
				P[i, 2] = Q[i].Z;
				P[i, 3] = Q[i].W;
			}

			NurbsBase.SolveBandSystem(A, ref P, p, nn);

			CP = new Point4D[n];
			for (j = 0; j < n; ++j)
				CP[j] = new Point4D(P[j, 0], P[j, 1], P[j, 2], P[j, 3]);

			return new Curve(deg, knot, CP, true);
		}

		internal bool FitInterpolatedCurve(IList<Point3D> Q, IList<Vector3D> T, int deg, bool adjustPointTangentWeight, double tangentMag)
		{
			adkc = deg;

			double[,] mD;
			double[,] A;

			int i, j;
			// Each point adds one position equation and one derivative equation, so there are two
			// unknown control points per point.
			int num_unknowns = 2 * Q.Count;

			Resize(num_unknowns, adkc);

			// Parameter Estimation of the data points
			var uk = new double[Q.Count];
			var chordLength = NurbsBase.ChordLengthParametrization<Point3D>(Q, out uk, false);

			if (adjustPointTangentWeight)
				chordLength *= tangentMag;

			// Knot Generation
			switch (adkc)
			{
				case 2:
					// For degrees 2 and 3 the knots are placed so that each parameter span holds
					// two control points. Other degrees average a doubled parameter list.
					for (i = 0; i <= adkc; ++i)
					{
						adkd[i] = 0.0;
						adkd[adkd.Length - 1 - i] = 1.0;
					}

					for (i = 0; i < (uk.Length - 1); ++i)
					{
						adkd[(2 * i) + adkc] = uk[i];
						adkd[(2 * i) + adkc + 1] = (uk[i] + uk[i + 1]) / 2.0;
					}

					adkd[3] = uk[1] / 2.0;
					adkd[adkd.Length - 2 - adkc] = (uk[uk.Length - 2] + 1.0) / 2.0;
					break;

				case 3:
					for (i = 0; i <= adkc; ++i)
					{
						adkd[i] = 0.0;
						adkd[adkd.Length - 1 - i] = 1.0;
					}

					for (i = 1; i < (uk.Length - 1); ++i)
					{
						adkd[adkc + (2 * i) - 1] = (2.0 * uk[i] + uk[i + 1]) / 3.0;
						adkd[adkc + (2 * i)] = (uk[i] + 2.0 * uk[i + 1]) / 3.0;
					}

					adkd[4] = uk[1] / 2.0;
					adkd[adkd.Length - 2 - adkc] = (uk[uk.Length - 2] + 1.0) / 2.0;
					break;

				default:
					var uk2 = new double[2 * Q.Count];

					for (i = 0; i < (uk.Length - 1); ++i)
					{
						uk2[2 * i] = uk[i];
						uk2[(2 * i) + 1] = (uk[i] + uk[i + 1]) / 2.0;
					}

					uk2[uk2.Length - 1] = uk[uk.Length - 1];
					uk2[uk2.Length - 2] = (uk2[uk2.Length - 1] + uk2[uk2.Length - 3]) / 2.0;

					NurbsBase.AveragedKnots(uk2, adkc, ref adkd);
					break;
			}

			A = new double[num_unknowns, num_unknowns];

			int row, col;
			row = 1;

			for (; row < Q.Count - 1; ++row)
			{
				// Find the span [ui, ui+1) Corresponding to u¯k

				int span = KnotVectorExtender.FindSpan(adkd, num_unknowns, adkc, uk[row]);

				// Compute the non-vanishing basis functions

				var NN = KnotVectorExtender.BasisFuns(adkd, span, uk[row], adkc);
				var dersNN = KnotVectorExtender.DersBasisFuns(adkd, span, uk[row], adkc, 1);

				// Load this into the Coeff Matrix in the appropriate row. The column in the coeff matrix is dependent
				// on the knot span

				for (col = 0; col <= adkc; ++col)
				{
					A[row * 2, span - adkc + col] = NN[col];
					A[row * 2 + 1, span - adkc + col] = dersNN[1, col]; //a tangent vector at each point.
				}
			}
			// The second row and the row before last set P1 - P0 and Pn - Pn-1 to the end
			// tangents. For a clamped curve, C'(0) = deg / u[deg+1] * (P1 - P0), which gives the
			// scale x below.
			A[0, 0] = 1.0;
			A[1, 0] = -1.0;
			A[1, 1] = 1.0;
			A[num_unknowns - 2, num_unknowns - 2] = -1.0;
			A[num_unknowns - 2, num_unknowns - 1] = 1.0;
			A[num_unknowns - 1, num_unknowns - 1] = 1.0;

			mD = new double[num_unknowns, 3];

			for (i = 0; i < Q.Count; ++i)
			{
				mD[i * 2, 0] = Q[i].X;
				mD[i * 2, 1] = Q[i].Y;
				mD[i * 2, 2] = Q[i].Z;

				mD[i * 2 + 1, 0] = T[i].X;
				mD[i * 2 + 1, 1] = T[i].Y;
				mD[i * 2 + 1, 2] = T[i].Z;

				if (adjustPointTangentWeight)
				{
					mD[i * 2 + 1, 0] *= chordLength;
					mD[i * 2 + 1, 1] *= chordLength;
					mD[i * 2 + 1, 2] *= chordLength;
				}
			}

			double x = adkd[adkc + 1] / (double)adkc;
			double y = (1.0 - adkd[adkd.Length - 2 - adkc]) / (double)adkc;

			mD[1, 0] = x * T[0].X;
			mD[1, 1] = x * T[0].Y;
			mD[1, 2] = x * T[0].Z;

			mD[num_unknowns - 2, 0] = y * T[T.Count - 1].X;
			mD[num_unknowns - 2, 1] = y * T[T.Count - 1].Y;
			mD[num_unknowns - 2, 2] = y * T[T.Count - 1].Z;

			if (adjustPointTangentWeight)
			{
				mD[1, 0] *= chordLength;
				mD[1, 1] *= chordLength;
				mD[1, 2] *= chordLength;

				mD[num_unknowns - 2, 0] *= chordLength;
				mD[num_unknowns - 2, 1] *= chordLength;
				mD[num_unknowns - 2, 2] *= chordLength;
			}

			mD[num_unknowns - 1, 0] = Q[Q.Count - 1].X;
			mD[num_unknowns - 1, 1] = Q[Q.Count - 1].Y;
			mD[num_unknowns - 1, 2] = Q[Q.Count - 1].Z;

			// If the system cannot be solved, the method returns false; the curve has already been
			// resized and has new knots.
			if (!NurbsBase.LinearSystemSolve(A, ref mD))
				return false;

			for (j = 0; j < num_unknowns; ++j)
			{
				acdr[j] = new Point4D(mD[j, 0], mD[j, 1], mD[j, 2]);
			}

			// The end points are set exactly, which removes solver rounding there.
			acdr[0] = new Point4D(Q[0]);
			acdr[acdr.Length - 1] = new Point4D(Q[Q.Count - 1]);

			return true;
		}

		/// <summary>
		/// Generates a curve interpolating the input points avoiding oscillations.
		/// </summary>
		/// <param name="Q">A list of points to interpolate.</param>
		/// <param name="cornerFlag">True if corners areallowed in curve, false otherwise.</param>
		/// <param name="cornerEndFlag">True if also the first and last segments should allow corners, false otherwise.</param>
		/// <returns>A curve passing through the input points.</returns>
		public static Curve LocalInterpolation(IList<Point3D> Q, bool cornerFlag, bool cornerEndFlag = false)
		{
			/*
			 * First derivative matching only
			 * 
			 * Avoids oscillations
			 * 
			 * Calculate new tangents and use them to build the curve
			*/

			Q = Utility.RemoveDuplicates<Point3D>(Q);
			var num_data_points = Q.Count;

			if (num_data_points < 2)
				throw new ArgumentException(StringResources.GetString(923173417), StringResources.GetString(923173379));

			if (num_data_points == 2)
			{
				var l = new Line(Q[0], Q[1]);
				return l.GetNurbsForm();
			}

			Vector3D[] edge;
			Vector3D[] Td = EstimateTangents<Point3D>(Q, cornerFlag, out edge, cornerEndFlag);

			Point4D[] p;
			double[] knots;
			ComputeLocalInterpolationData(Q, num_data_points, edge, Td, out p, out knots);

			return new Curve(3, knots, p, true);
		}

		internal static Vector3D[] EstimateTangents<R>(IList<R> Q, bool cornerFlag, out Vector3D[] edge, bool cornerEndFlag) where R : Point3D
		{
			int n = Q.Count;
			// A curve counts as closed only when the first and last points are exactly equal;
			// closed curves wrap the edge vectors around instead of extrapolating them.
			bool closed = (Point3D)Q[0] == (Point3D)Q[n - 1];

			// The points need +2 at the start and +1 at the end: u[-2],...,u[n-1]
			edge = new Vector3D[n + 3];

			int counter;
			var Td = new Vector3D[n];
			double alpha, area1, area2;

			// Calculate end derivatives
			if (closed && !cornerEndFlag)
			{
				// Closed Curve
				edge[0] = Vector3D.Subtract(Q[n - 2], Q[n - 3]);
				edge[1] = Vector3D.Subtract(Q[n - 1], Q[n - 2]);
				for (counter = 1; counter < n; ++counter)
					edge[counter + 1] = Vector3D.Subtract(Q[counter], Q[counter - 1]);
				edge[n + 1] = Vector3D.Subtract(Q[1], Q[0]);
				edge[n + 2] = Vector3D.Subtract(Q[2], Q[1]);
			}
			else
			{
				// Open Curve: Compute edge derivatives
				for (counter = 1; counter < n; ++counter)
					edge[counter + 1] = Vector3D.Subtract(Q[counter], Q[counter - 1]);

				// Open ends add two phantom edges by extrapolation. When the first edge is much
				// shorter than the second, the ratio r scales it so the phantom edges do not turn
				// back sharply.
				if (2.0 * edge[2].LengthSquared > edge[3].LengthSquared)
				{
					edge[1] = 2.0 * edge[2] - edge[3];
					edge[0] = 2.0 * edge[1] - edge[2];
				}
				else
				{
					var r = edge[3].Length / edge[2].Length;
					edge[1] = 2.0 * r * edge[2] - edge[3];
					edge[0] = 2.0 * edge[1] - r * edge[2];
				}

				if (2.0 * edge[n].LengthSquared > edge[n - 1].LengthSquared)
				{
					edge[n + 1] = 2.0 * edge[n] - edge[n - 1];
					edge[n + 2] = 2.0 * edge[n + 1] - edge[n];
				}
				else
				{
					var r = edge[n - 1].Length / edge[n].Length;
					edge[n + 1] = 2.0 * r * edge[n] - edge[n - 1];
					edge[n + 2] = 2.0 * edge[n + 1] - r * edge[n];
				}
			}

			// Compute first derivatives
			for (counter = 0; counter < n; ++counter)
			{
				area1 = Vector3D.Cross(edge[counter], edge[counter + 1]).Length;
				area2 = Vector3D.Cross(edge[counter + 2], edge[counter + 3]).Length;

				// Handle the case where the two areas tend to zero
				if (area1 + area2 != 0.0)
				{
					// Area-weighted blend of the neighbouring edges. Example: areas 1 and 3 give
					// alpha 0.25, weighting the incoming edge 0.75. When both areas are 0, corner
					// mode takes the outgoing edge and otherwise the two are averaged.
					alpha = area1 / (area1 + area2);
				}
				else
				{
					if (cornerFlag)
					{
						alpha = 1.0;
					}
					else
					{
						alpha = 0.5;
					}
				}

				Td[counter] = (1.0 - alpha) * edge[(counter + 1)] + alpha * edge[(counter + 2)];

				// A tangent that cannot be normalized is set to zero rather than left degenerate.
				if (!Td[counter].Normalize())
					Td[counter].Zero();
			}

			return Td;
		}

		/// <summary>
		/// Builds the control points and knots of a cubic curve passing through the given points with the given tangents.
		/// </summary>
		private static void ComputeHermiteBezierPoints(IList<PointTangent> Q, int num_data_points, out Point4D[] p, out double[] knots)
		{
			int k;
			int i;

			knots = new double[num_data_points * 2 + 4];
			knots[0] = knots[1] = knots[2] = knots[3] = 0.0;
			int nk = 4;

			var F = new Point3D[num_data_points * 2];
			F[0] = Q[0];

			int ii = 1;

			for (i = 0; i < num_data_points - 1; ++i)
			{
				Vector3D diff1m0 = Q[i].Tangent + Q[i + 1].Tangent;

				// Solves a quadratic for the inner point distance a so that the cubic has equal
				// speed across the segment. The knot step 3a makes the parameter follow an
				// estimate of arc length.
				var d1 = 16.0 - diff1m0 * diff1m0;
				double d2;
				Vector3D diff2m0 = Vector3D.Subtract(Q[i + 1], Q[i]);
				d2 = (12.0 * diff2m0 * diff1m0);
				var d3 = -36.0 * diff2m0.LengthSquared;
				double a;
				a = (-d2 + Math.Sqrt(d2 * d2 - 4.0 * d1 * d3)) / (2.0 * d1) / 3.0;
				F[ii++] = (Point3D)Q[i] + a * Q[i].Tangent;
				F[ii++] = (Point3D)Q[i + 1] - a * Q[i + 1].Tangent;

				diff1m0 = Vector3D.Subtract(Q[i], F[ii - 2]);

				var tk = knots[nk - 1] + (3 * diff1m0.Length);

				knots[nk++] = tk;
				knots[nk++] = tk;
			}

			F[ii] = Q[num_data_points - 1];

			// Each segment added a doubled knot; nk is pulled back so knots[nk] is the last
			// interior value, which is used for scaling and then overwritten by the four clamped
			// end knots.
			nk -= 2;

			// Rescale knot vector from 0 to 1
			var s = 1.0 / knots[nk];
			for (i = 4; i < nk; ++i)
				knots[i] *= s;

			// Add the final Discontinuity Multiplicities
			knots[nk++] = 1.0;
			knots[nk++] = 1.0;
			knots[nk++] = 1.0;
			knots[nk] = 1.0;

			p = new Point4D[F.Length];
			for (k = 0; k < p.Length; ++k)
			{
				p[k] = new Point4D(F[k]);
			}
		}

		#endregion
	}
}
