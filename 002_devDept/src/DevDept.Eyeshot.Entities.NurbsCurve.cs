/*
 * Changes a NURBS curve in place through its ControlPoints, qpo and qpn, or builds new ones. It
 * can raise the degree, split the curve into Bezier pieces, remove knots (a fixed number of times,
 * within a tolerance, or every removable one), build a conic arc from end points, end tangents and
 * a through point, and interpolate points. The in-place methods rebuild the control points and
 * knots together and finish with nir to set the new point count. BuildArc gets the middle point
 * and weight from SolveArcWeight, then calls SplitArcSegment once or three times.
 * InterpolatePoints makes parameters and knots, then hands them to FitPoints, which solves a
 * banded linear system.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Geometry;

internal partial class NurbsCurve
{
	/// <summary>
	/// Elevates the degree of an existing <see cref="NurbsCurve">NURBS curve</see>.
	/// </summary>
	/// <param name="t">Number of times the degree will be elevated.</param>
	/// <remarks>This method elevates the NURBS curve degree by the desired number of times.</remarks>
	public void ElevateDegree(int t)
	{
		// A zero or negative count leaves the curve untouched.
		if (t <= 0)
			return;

		// Compute Bezier degree elevation coefficients
		int p = qpn;
		int m = nne() + p + 1;
		int ph = p + t;
		int ph2 = ph / 2;

		// Row i holds the coefficients that mix old Bezier points j into new point i, for j from
		// max(0, i - t) to min(p, i) only.
		double[,] bezalfs = new double[ph + 1, p + 1];

		int i, j, k;

		// Ph holds the p + 1 points of the current Bezier piece, Pht its elevated ph + 1 points,
		// and nextPh the points that knot insertion carries over to the start of the next piece.
		Point4D[] Ph = new Point4D[p + 1];
		Point4D[] Pht = new Point4D[ph + 1];
		Point4D[] nextPh = new Point4D[p - 1];
		double[] alphas = new double[p - 1];

		bezalfs[ph, p] = 1.0;
		bezalfs[0, 0] = 1.0;

		for (i = 1; i <= ph2; i++)
		{
			double inv = 1.0 / qpx(ph, i);
			int mpi = Math.Min(p, i);

			for (j = Math.Max(0, i - t); j <= mpi; j++)
				bezalfs[i, j] = inv * qpx(p, j) * qpx(t, i - j);
		}

		// The second half of the table mirrors the first. With p = 2 and t = 1, ph = 3 and i = 2
		// gives bezalfs[2,1] = bezalfs[1,1] and bezalfs[2,2] = bezalfs[1,0].
		for (i = ph2 + 1; i < ph; i++)
		{
			int mpi = Math.Min(p, i);

			for (j = Math.Max(0, i - t); j <= mpi; j++)
				bezalfs[i, j] = bezalfs[ph - i, p - j];
		}

		NurbsCurve elevated = new NurbsCurve();
		elevated.niq(nnd() + nnd() * t, ph);

		// mh counts the highest knot index of the result, kind2 is the next free slot in Uh, cind
		// the next free slot in Qw, and a..b brackets the current knot span starting at value ua.
		int mh = ph;
		int kind2 = ph + 1;
		int r = -1;
		int a = p;
		int b = p + 1;
		int cind = 1;
		double ua = Domain.Low;

		Point4D[] Qw = elevated.ControlPoints;
		double[] Uh = elevated.qpo;

		Qw[0] = ControlPoints[0];

		// initialize 1st segment
		for (i = 0; i <= ph; i++)
			Uh[i] = ua;

		for (i = 0; i <= p; i++)
			Ph[i] = ControlPoints[i];

		// Each pass handles one distinct interior knot value, and so one Bezier piece.
		while (b < m)
		{
			i = b;

			// Skips over equal knot values, so b ends on the last copy and mul is the size of that
			// run.
			while (b < m && qpo[b + 1] == qpo[b])
				b++;

			int mul = b - i + 1;
			mh += mul + t;
			double ub = qpo[b];
			int oldr = r;
			// r is how many insertions are needed to bring this knot's run up to p. oldr keeps the
			// previous value, which decides how many knots must be removed again on the left.
			r = p - mul;

			// insert knot u(b) r times
			int lbz;
			// lbz and rbz bound the elevated points that get stored; the ends outside them are
			// replaced by knot removal on the next or previous piece.
			if (oldr > 0)
				lbz = (oldr + 2) / 2;
			else
				lbz = 1;

			int rbz;
			if (r > 0)
				rbz = ph - (r + 1) / 2;
			else
				rbz = ph;

			if (r > 0)
			{
				// insert knot to get Bezier segment
				double numer = ub - ua;

				for (k = p; k > mul; k--)
					alphas[k - mul - 1] = numer / (qpo[a + k] - ua);

				for (j = 1; j <= r; j++)
				{
					int save = r - j;
					int s = mul + j;

					// Runs from high k down, so Ph[k - 1] still holds its old value when Ph[k] is
					// combined.
					for (k = p; k >= s; k--)
						Ph[k] = alphas[k - s] * Ph[k] + (1d - alphas[k - s]) * Ph[k - 1];

					// The last point after each insertion becomes a leading point of the next
					// piece.
					nextPh[save] = Ph[p];
				}
			}

			// Pht is rebuilt by summation below, so the stored entries are reset first.
			for (i = lbz; i <= ph; i++)
				Pht[i] = new Point4D();

			for (i = lbz; i <= ph; i++)
			{
				int mpi = Math.Min(p, i);

				for (j = Math.Max(0, i - t); j <= mpi; j++)
					Pht[i] += bezalfs[i, j] * Ph[j];
			}

			// The previous knot was inserted oldr times. Removing it oldr - 1 times blends Qw on
			// the left and Pht on the right, so the shared knot keeps a lower multiplicity.
			if (oldr > 1)
			{
				// Must remove knot u = kind from left control points
				int first = kind2 - 2;
				int last = kind2;
				double den = ub - ua;
				double bet = (ub - Uh[kind2 - 1]) / den;

				for (int tr = 1; tr < oldr; tr++)
				{
					i = first;
					j = last;
					k = j - kind2 + 1;

					while (j - i > tr)
					{
						if (i < cind)
						{
							double alf = (ub - Uh[i]) / (ua - Uh[i]);
							Qw[i] = alf * Qw[i] + (1d - alf) * Qw[i - 1];
						}

						if (j >= lbz)
						{
							if (j - tr <= kind2 - ph + oldr)
							{
								double gam = (ub - Uh[j - tr]) / den;
								Pht[k] = gam * Pht[k] + (1d - gam) * Pht[k + 1];
							}
							else
								Pht[k] = bet * Pht[k] + (1d - bet) * Pht[k + 1];
						}

						i++;
						j--;
						k--;
					}

					first--;
					last++;
				}
			}

			// Skipped on the first piece, whose leading knots were already written as ph + 1
			// copies of ua.
			if (a != p)
				for (i = 0; i < (ph - oldr); i++)
				{
					Uh[kind2] = ua;
					kind2++;
				}

			for (j = lbz; j <= rbz; j++)
			{
				Qw[cind] = Pht[j];
				cind++;
			}

			// Loads the next piece: r points from nextPh, then the rest from the original control
			// points ending at index b.
			if (b < m)
			{
				for (j = 0; j < r; j++)
					Ph[j] = nextPh[j];

				for (j = r; j <= p; j++)
					Ph[j] = ControlPoints[b - p + j];

				a = b;
				b++;
				ua = ub;
			}
			else // end knot
			{
				// After the last knot, ph + 1 copies of the end value close the knot array.
				for (i = 0; i <= ph; i++)
					Uh[kind2 + i] = ub;
			}
		}

		// mh - ph is the final point count; the three fields are then taken from the elevated
		// curve.
		elevated.nir(mh - ph, ph);
		ControlPoints = elevated.ControlPoints;
		qpo = elevated.qpo;
		qpn = elevated.qpn;
	}

	/// <summary>
	/// Decomposes a <see cref="NurbsCurve">NURBS curve</see> into its Bezier segments.
	/// </summary>
	/// <returns>The Bezier segments of the curve.</returns>
	public NurbsCurve[] Decompose()
	{
		// When nnn() is true, the result is one clone of the whole curve.
		if (nnn())
			return new NurbsCurve[] { (NurbsCurve)Clone() };

		double[] alphas = new double[qpn + 1];
		int m = nnd() + qpn;
		int a = qpn;
		int b = qpn + 1;
		int nb = 0;
		int i, j, k;

		// m pieces are allocated up front, and any that are not filled are dropped before
		// returning.
		List<NurbsCurve> curves = new List<NurbsCurve>(m);
		for (i = 0; i < m; ++i)
		{
			NurbsCurve segment = new NurbsCurve();
			segment.niq(qpn + 1, qpn);
			segment.IsRational = IsRational;
			curves.Add(segment);
		}

		for (i = 0; i <= qpn; ++i)
			curves[nb].ControlPoints[i] = (Point4D)ControlPoints[i].Clone();

		while (b < m)
		{
			i = b;

			while (b < m && qpo[b + 1] == qpo[b])
				b++;

			int mult = b - i + 1;

			// A run shorter than qpn needs qpn - mult insertions to split the curve there. A run
			// of qpn or more needs none.
			if (mult < qpn)
			{
				double numer = qpo[b] - qpo[a];

				for (j = qpn; j > mult; j--)
					alphas[j - mult - 1] = numer / (qpo[a + j] - qpo[a]);

				int r = qpn - mult;

				for (j = 1; j <= r; j++)
				{
					int save = r - j;
					int s = mult + j;

					// Goes downward so each point is combined with the not yet updated point
					// before it.
					for (k = qpn; k >= s; k--)
					{
						double alpha = alphas[k - s];
						curves[nb].ControlPoints[k] = alpha * curves[nb].ControlPoints[k] + (1d - alpha) * curves[nb].ControlPoints[k - 1];
					}

					// Each new end point is also stored at index save of the next piece, filling
					// its leading slots.
					if (b < m)
						curves[nb + 1].ControlPoints[save] = curves[nb].ControlPoints[qpn];
				}
			}

			nb++;

			if (b < m)
			{
				// The remaining slots of the next piece, from qpn - mult on, come from the
				// original control points.
				for (i = qpn - mult; i <= qpn; i++)
					curves[nb].ControlPoints[i] = (Point4D)ControlPoints[b - qpn + i].Clone();

				a = b;
				b++;
			}
		}

		double startParameter = Domain.Low;
		double endParameter = 0d;
		double[] segmentKnots = new double[2 * (qpn + 1)];
		int endIndex = 0;

		// Finds the first knot value greater than the start, which ends piece 0.
		for (i = 1; i < qpo.Length; i++)
		{
			if (qpo[i] > qpo[i - 1])
			{
				endParameter = qpo[i];
				endIndex = i;
				break;
			}
		}

		// Each piece gets qpn + 1 copies of its start and end values. With qpn = 2 and knots
		// {0,0,0,1,2,2,2}, piece 0 ends at 1 and piece 1 spans 1 to 2 with {1,1,1,2,2,2}, if
		// Domain.Low is 0.
		for (j = 0; j < nb; j++)
		{
			for (i = 0; i < segmentKnots.Length / 2; i++)
				segmentKnots[i] = startParameter;

			for (i = segmentKnots.Length / 2; i < segmentKnots.Length; i++)
				segmentKnots[i] = endParameter;

			curves[j].qpo = (double[])segmentKnots.Clone();
			startParameter = endParameter;

			for (i = endIndex + 1; i < qpo.Length; i++)
			{
				if (qpo[i] > qpo[i - 1])
				{
					endParameter = qpo[i];
					endIndex = i;
					break;
				}
			}
		}

		curves.RemoveRange(nb, curves.Count - nb);
		return curves.ToArray();
	}

	/// <summary>
	/// Deletes one or more knots in a NURBS curve. See The NURBS Book 2nd ed. - A5.8 Removing a Knot from a NURBS Curve.
	/// </summary>
	/// <param name="removeSpan">Index of the knot to remove.</param>
	/// <param name="multiplicity">Multiplicity of the knot.</param>
	/// <param name="nRemovals">Number of knots to remove.</param>
	/// <returns>Number of knots actually removed.</returns>
	/// <remarks>This method deletes one or more knots in a NURBS curve without checking how much the curve changes.</remarks>
	public int RemoveKnot(int removeSpan, int multiplicity, int nRemovals)
	{
		// Check arguments
		if (removeSpan < qpn + 1 || removeSpan > nne())
			throw new EyeshotException("min_span error");

		// Example with qpn = 3, removeSpan = 5, multiplicity = 1: fout = (10 - 1 - 3) / 2 = 3,
		// last = 4, first = 2.
		int m = nnd() + qpn + 1;
		int ord = qpn + 1;
		int fout = (2 * removeSpan - multiplicity - qpn) / 2;
		int last = removeSpan - multiplicity;
		int first = removeSpan - qpn;
		Point4D[] tmp = new Point4D[2 * qpn + 1];
		double u = qpo[removeSpan];
		int i, j, k, t;

		for (t = 0; t < nRemovals; t++)
		{
			int off = first - 1;
			tmp[0] = (Point4D)ControlPoints[off].Clone();
			tmp[last + 1 - off] = (Point4D)ControlPoints[last + 1].Clone();
			i = first;
			j = last;
			int ii = 1;
			int jj = last - off;

			// New points are computed from both ends toward the middle: tmp[ii] from the left
			// neighbour and tmp[jj] from the right one, with off mapping control point indices
			// into tmp.
			while (j - i > t)
			{
				double alfi = (u - qpo[i]) / (qpo[i + ord + t] - qpo[i]);
				double alfj = (u - qpo[j - t]) / (qpo[j + ord] - qpo[j - t]);
				tmp[ii] = (ControlPoints[i] - (1d - alfi) * tmp[ii - 1]) / alfi;
				tmp[jj] = (ControlPoints[j] - alfj * tmp[jj + 1]) / (1d - alfj);

				i++;
				ii++;
				j--;
				jj--;
			}

			// Delete the knot
			i = first;
			j = last;
			// Writes the new points back symmetrically. The range widens by one on each side for
			// every further removal.
			for (; j - i > t; i++, j--)
			{
				ControlPoints[i] = (Point4D)tmp[i - off].Clone();
				ControlPoints[j] = (Point4D)tmp[j - off].Clone();
			}

			first--;
			last++;
		}

		// t is zero here only when nRemovals is zero or less, and then nothing is shifted or
		// resized.
		if (t == 0)
			return t;

		// Moves the knots after removeSpan down by t. With t = 2 and removeSpan = 5, qpo[6] goes
		// to qpo[4].
		for (k = removeSpan + 1; k < m; k++)
			qpo[k - t] = qpo[k];

		#region Move
		// Shift
		j = fout;
		i = j;
		// Works out the gap left in the control points: i steps right on odd k and j steps left on
		// even k. With t = 3, i = fout + 1 and j = fout - 1.
		for (k = 1; k < t; k++)
		{
			if (k % 2 == 1)
				i++;
			else
				j--;
		}

		for (k = i + 1; k < nnd(); k++)
			ControlPoints[j++] = ControlPoints[k];
		#endregion

		// The array is then shortened by the t removed points.
		nir(ControlPoints.Length - t, qpn);
		return t;
	}

	/// <summary>
	/// Deletes one or more knots in a NURBS curve. See The NURBS Book 2nd ed. - A5.8 Removing a Knot from a NURBS Curve.
	/// </summary>
	/// <param name="removeSpan">Index of the knot to remove.</param>
	/// <param name="multiplicity">Multiplicity of the knot.</param>
	/// <param name="nRemovals">Number of knots to remove.</param>
	/// <param name="toll">A point P0 = SC(parameter) of the curve is considered identical to a point P1 = SC(parameter) of another curve if the euclidean distance between P0 and P1 is less than or equal to toll.</param>
	/// <returns>Number of knots actually removed.</returns>
	/// <remarks>This method deletes one or more knots in a NURBS curve as many times as it is possible without modifying the curve shape by more than toll.</remarks>
	public int RemoveKnotWithinTolerance(int removeSpan, int multiplicity, int nRemovals, double toll)
	{
		// Check arguments
		if (removeSpan < qpn + 1 || removeSpan > nne())
			throw new EyeshotException("min_span error");

		// When nni() is true, toll is scaled by the smallest W (held in maxW) over 1 plus the
		// largest Euclid norm of the points.
		if (nni())
		{
			double maxW = double.MaxValue;
			double maxEuclid = double.MinValue;

			foreach (Point4D cPt in ControlPoints)
			{
				if (cPt.W < maxW)
					maxW = cPt.W;

				Point3D euclid = (Point3D)cPt.Euclid;
				double euclidNorm = Math.Sqrt(euclid.X * euclid.X + euclid.Y * euclid.Y + euclid.Z * euclid.Z);

				if (euclidNorm > maxEuclid)
					maxEuclid = euclidNorm;
			}

			toll = toll * maxW / (1d + maxEuclid);
		}

		int m = nnd() + qpn + 1;
		int ord = qpn + 1;
		int fout = (2 * removeSpan - multiplicity - qpn) / 2;
		int last = removeSpan - multiplicity;
		int first = removeSpan - qpn;
		Point4D[] tmp = new Point4D[2 * qpn + 1];
		double u = qpo[removeSpan];
		int i, j, k, t;

		for (t = 0; t < nRemovals; t++)
		{
			int off = first - 1;
			tmp[0] = (Point4D)ControlPoints[off].Clone();
			tmp[last + 1 - off] = (Point4D)ControlPoints[last + 1].Clone();
			i = first;
			j = last;
			int ii = 1;
			int jj = last - off;
			bool remFlag = false;

			while (j - i > t)
			{
				double alfi = (u - qpo[i]) / (qpo[i + ord + t] - qpo[i]);
				double alfj = (u - qpo[j - t]) / (qpo[j + ord] - qpo[j - t]);
				tmp[ii] = (ControlPoints[i] - (1d - alfi) * tmp[ii - 1]) / alfi;
				tmp[jj] = (ControlPoints[j] - alfj * tmp[jj + 1]) / (1d - alfj);

				i++;
				ii++;
				j--;
				jj--;
			}

			// If the two sweeps crossed, the two middle points must meet within toll. Otherwise
			// the middle control point must lie within toll of the blend of its neighbours.
			if (j - i < t)
			{
				if (Point4D.Distance(tmp[ii - 1], tmp[jj + 1]) <= toll)
					remFlag = true;
			}
			else
			{
				double alfi = (u - qpo[i]) / (qpo[i + ord + t] - qpo[i]);
				if (Point4D.Distance(ControlPoints[i], alfi * tmp[ii + t + 1] + (1d - alfi) * tmp[ii - 1]) <= toll)
					remFlag = true;
			}

			// Stops at the first removal that would move the curve more than toll, so t counts
			// only the removals done.
			if (remFlag == false)
				break;

			// Delete the knot
			i = first;
			j = last;
			for (; j - i > t; i++, j--)
			{
				ControlPoints[i] = (Point4D)tmp[i - off].Clone();
				ControlPoints[j] = (Point4D)tmp[j - off].Clone();
			}

			first--;
			last++;
		}

		if (t == 0)
			return t;

		for (k = removeSpan + 1; k < m; k++)
			qpo[k - t] = qpo[k];

		#region Move
		// Shift
		j = fout;
		i = j;
		for (k = 1; k < t; k++)
		{
			if (k % 2 == 1)
				i++;
			else
				j--;
		}

		for (k = i + 1; k < nnd(); k++)
			ControlPoints[j++] = ControlPoints[k];
		#endregion

		nir(ControlPoints.Length - t, qpn);
		return t;
	}

	/// <summary>
	/// Removes all the knots of a NURBS curve that can be removed without modifying the curve shape by more than toll.
	/// </summary>
	/// <param name="toll">A point P0 = SC(parameter) of the curve is considered identical to a point P1 = SC(parameter) of another curve if the euclidean distance between P0 and P1 is less than or equal to toll.</param>
	/// <returns>Number of knots actually removed.</returns>
	public int ReduceKnots(double toll)
	{
		Point4D[] Pw = ControlPoints;
		double[] knots = qpo;
		// high is the last knot index. Interior knots run from ord to hispan.
		int high = knots.Length - 1;

		if (nni())
		{
			double maxW = double.MaxValue;
			double maxEuclid = double.MinValue;

			foreach (Point4D cPt in ControlPoints)
			{
				if (cPt.W < maxW)
					maxW = cPt.W;

				Point3D euclid = (Point3D)cPt.Euclid;
				double euclidNorm = Math.Sqrt(euclid.X * euclid.X + euclid.Y * euclid.Y + euclid.Z * euclid.Z);

				if (euclidNorm > maxEuclid)
					maxEuclid = euclidNorm;
			}

			toll = toll * maxW / (1d + maxEuclid);
		}

		int ord = qpn + 1;
		int hispan = high - ord;
		// With no interior knot, nothing can be removed.
		if (hispan < ord)
			return 0;

		double hiu = knots[hispan];
		int gap = 0;
		double u = knots[ord];
		int r = ord;
		// With qpn = 2 and knots {0,0,0,1,1,2,2,2}: u = 1, r ends at 4, s = 2 and hiu = knots[4] =
		// 1, so this knot is the only one tried.
		while (u == knots[r + 1])
			r++;

		int s = r - qpn; // multiplicity of the knot u
		int fout = (2 * r - s - qpn) / 2;
		int last = r - s;
		int first = s;
		int bgap = r;
		int agap = bgap + 1;
		Point4D[] tmp = new Point4D[2 * qpn + 1];
		int i, j, k, t;

		while (true)
		{
			#region Remove all the occurrence of u
			for (t = 0; t < s; t++)
			{
				int off = first - 1;
				tmp[0] = (Point4D)Pw[off].Clone();
				tmp[last + 1 - off] = (Point4D)Pw[last + 1].Clone();
				i = first;
				j = last;
				// gap is the number of knots removed so far. The knot array is compacted only up
				// to r, so indices to its right are read shifted by gap.
				int ii = first - off;
				int jj = last - off;
				bool remFlag = false;

				while (j - i > t)
				{
					double alfi = (u - knots[i]) / (knots[i + ord + gap + t] - knots[i]);
					double alfj = (u - knots[j - t]) / (knots[j + ord + gap] - knots[j - t]);
					tmp[ii] = (Pw[i] - (1d - alfi) * tmp[ii - 1]) / alfi;
					tmp[jj] = (Pw[j] - alfj * tmp[jj + 1]) / (1d - alfj);

					i++;
					ii++;
					j--;
					jj--;
				}

				if (j - i < t)
				{
					if (Point4D.Distance(tmp[ii - 1], tmp[jj + 1]) <= toll)
						remFlag = true;
				}
				else
				{
					double alfi = (u - knots[i]) / (knots[i + ord + gap + t] - knots[i]);
					if (Point4D.Distance(Pw[i], alfi * tmp[ii + t + 1] + (1d - alfi) * tmp[ii - 1]) <= toll)
						remFlag = true;
				}

				if (remFlag == false)
					break;

				// Delete the knot
				i = first;
				j = last;
				for (; j - i > t; i++, j--)
				{
					Pw[i] = (Point4D)tmp[i - off].Clone();
					Pw[j] = (Point4D)tmp[j - off].Clone();
				}

				first--;
				last++;
			}
			#endregion

			#region Move
			// Shift
			if (t > 0)
			{
				j = fout;
				i = j;
				for (k = 1; k < t; k++)
				{
					if (k % 2 == 1)
						i++;
					else
						j--;
				}

				for (k = i + 1; k <= bgap; k++)
					Pw[j++] = Pw[k];
			}
			else
				j = bgap + 1;
			#endregion

			// The last interior value ends the pass; its removals are added to gap.
			if (u == hiu)
			{
				gap += t;
				break;
			}

			#region Go to the next knot
			// Copies the next run of equal knots left to close the gap. s becomes its length and r
			// its last index.
			int start = i = r - t + 1;
			k = r + gap + 1;
			u = knots[k];
			while (u == knots[k])
				knots[i++] = knots[k++];

			s = i - start;
			r = i - 1;
			gap += t;

			// Moves the s control points that follow the gap left with it.
			for (k = 0; k < s; k++)
				Pw[j++] = Pw[agap++];

			bgap = j - 1;
			fout = (2 * r - qpn - s) / 2;
			last = r - s;
			first = r - qpn;
			#endregion
		}

		#region Remove the unused part of the knot vector
		// Copies the ord trailing knots down by gap to finish the compacted knot array.
		i = hispan + 1;
		k = i - gap;
		for (j = 1; j <= ord; j++)
			knots[k++] = knots[i++];
		#endregion

		nir(ControlPoints.Length - gap, qpn);
		return gap;
	}

	/// <summary>
	/// Computes the middle control point and its weight of a conic arc.
	/// </summary>
	private void SolveArcWeight(Point3D p0, Vector3D t0, Point3D p2, Vector3D t2, Point3D p, out Point3D p1, ref double w1)
	{
		Vector3D chord = Vector3D.Subtract(p2, p0);
		double alf0, alf2, a, u, tangentParam, chordParam;
		Point3D intersection;

		// When the tangent lines meet (return value 0), p1 is their intersection. The weight comes
		// from where the line through p1 and p meets the chord.
		if (Utility.Intersect3DLines(p0, t0, p2, t2, out alf0, out alf2, out p1) == 0)
		{
			Vector3D v1p = Vector3D.Subtract(p, p1);
			Utility.Intersect3DLines(p1, v1p, p0, chord, out tangentParam, out chordParam, out intersection);
			// chordParam gives the split ratio a, and u = a / (1 + a) is the parameter at which
			// the arc passes through p.
			a = Math.Sqrt(chordParam / (1d - chordParam));
			u = a / (1d + a);
			double num = (1d - u) * (1d - u) * (Vector3D.Subtract(p, p0) * Vector3D.Subtract(p1, p)) + u * u * (Vector3D.Subtract(p, p2) * Vector3D.Subtract(p1, p));
			double den = 2d * u * (1d - u) * (Vector3D.Subtract(p1, p) * Vector3D.Subtract(p1, p));
			w1 = num / den;
			return;
		}

		// parallel tangents
		w1 = 0d;
		// Here w1 is 0, and p1 becomes a multiple of t0.
		Utility.Intersect3DLines(p, t0, p0, chord, out tangentParam, out chordParam, out intersection);
		a = Math.Sqrt(chordParam / (1d - chordParam));
		u = a / (1d + a);
		double b = 2d * u * (1d - u);
		b = -tangentParam * (1d - b) / b;
		p1 = b * t0.AsPoint;
	}

	/// <summary>
	/// Builds a conic arc from its end points, end tangents and a point on the arc.
	/// </summary>
	private void BuildArc(Point3D p0, Vector3D t0, Point3D p2, Vector3D t2, Point3D p)
	{
		double w1 = 0d;
		Point3D p1;

		SolveArcWeight(p0, t0, p2, t2, p, out p1, ref w1);

		// A weight of -1 or less leaves the curve unchanged.
		if (w1 <= -1d)
			return;

		int nsegs;
		// A weight of 1 or more stays one piece. Smaller weights choose one, two or four pieces by
		// the angle at p1 between the chords to p0 and p2.
		if (w1 >= 1d)
		{
			nsegs = 1;
		}
		else
		{
			Vector3D v0 = Vector3D.Subtract(p1, p0);
			Vector3D v2 = Vector3D.Subtract(p1, p2);
			v0.Normalize();
			v2.Normalize();
			double angle = Vector3D.AngleBetween(v0, v2);

			if (w1 > 1e-06 && angle > 1.0471975511965976)
				nsegs = 1;
			else if (w1 < -1e-06 && angle > 1.5707963267948966)
				nsegs = 4;
			else
				nsegs = 2;
		}

		int n = 2 * nsegs;
		int j = 2 * nsegs + 1;
		int i;

		// The knot array has 2 * nsegs + 4 entries. One piece gives {0,0,0,1,1,1}, two give
		// {0,0,0,0.5,0.5,1,1,1}, four add 0.25 and 0.75 pairs.
		qpn = 2;
		qpo = new double[j + 3];
		for (i = 0; i < 3; i++)
		{
			qpo[i] = 0d;
			qpo[i + j] = 1d;
		}

		ControlPoints = new Point4D[n + 1];
		ControlPoints[0] = new Point4D(p0.X, p0.Y, p0.Z);
		ControlPoints[n] = new Point4D(p2.X, p2.Y, p2.Z);

		if (nsegs == 1)
		{
			// Only the middle point carries w1. The end points are built from coordinates only.
			ControlPoints[1] = w1 * new Point4D(p1.X, p1.Y, p1.Z);
			return;
		}

		Point3D q1, s, r1;
		double wqr;
		// One split gives the midpoint s and the two new inner points q1 and r1, both sharing
		// weight wqr.
		SplitArcSegment(p0, p1, w1, p2, p, t0, t2, out q1, out s, out r1, out wqr);

		if (nsegs == 2)
		{
			ControlPoints[2] = new Point4D(s.X, s.Y, s.Z);
			ControlPoints[1] = wqr * new Point4D(q1.X, q1.Y, q1.Z);
			ControlPoints[3] = wqr * new Point4D(r1.X, r1.Y, r1.Z);
			qpo[3] = qpo[4] = 0.5;
			return;
		}

		// nsegs == 4
		ControlPoints[4] = new Point4D(s.X, s.Y, s.Z);
		// Each half is split again using the weight of the first split. The halves fill slots 1 to
		// 3 and 5 to 7 around s at slot 4.
		w1 = wqr;

		Point3D hq1, hs, hr1;
		SplitArcSegment(p0, q1, w1, s, p, t0, t2, out hq1, out hs, out hr1, out wqr);
		ControlPoints[2] = new Point4D(hs.X, hs.Y, hs.Z);
		ControlPoints[1] = wqr * new Point4D(hq1.X, hq1.Y, hq1.Z);
		ControlPoints[3] = wqr * new Point4D(hr1.X, hr1.Y, hr1.Z);

		SplitArcSegment(s, r1, w1, p2, p, t0, t2, out hq1, out hs, out hr1, out wqr);
		ControlPoints[6] = new Point4D(hs.X, hs.Y, hs.Z);
		ControlPoints[5] = wqr * new Point4D(hq1.X, hq1.Y, hq1.Z);
		ControlPoints[7] = wqr * new Point4D(hr1.X, hr1.Y, hr1.Z);

		for (i = 0; i < 2; i++)
		{
			qpo[i + 3] = 0.25;
			qpo[i + 5] = 0.5;
			qpo[i + 7] = 0.75;
		}
	}

	/// <summary>
	/// Splits a conic arc segment in two halves.
	/// </summary>
	private void SplitArcSegment(Point3D p0, Point3D p1, double w1, Point3D p2, Point3D p, Vector3D t0, Vector3D t2, out Point3D q1, out Point3D s, out Point3D r1, out double wqr)
	{
		double alf0, alf2, tangentParam, chordParam;
		Point3D intersection;

		if (Utility.Intersect3DLines(p0, t0, p2, t2, out alf0, out alf2, out intersection) == 0)
		{
			// q1 and r1 are the weighted averages of each end with p1, and s lies halfway between
			// them.
			q1 = (p0 + w1 * p1) / (1d + w1);
			r1 = (w1 * p1 + p2) / (1d + w1);
			s = 0.5 * (q1 + r1);
			// With w1 = 1, wqr = 1; with w1 = -1, wqr = 0.
			wqr = Math.Sqrt((1d + w1) / 2d);
			return;
		}

		// parallel tangents
		Vector3D chord = Vector3D.Subtract(p2, p0);
		// Same offset as in SolveArcWeight. Both inner points shift from their ends by b * t0.
		Utility.Intersect3DLines(p, t0, p0, chord, out tangentParam, out chordParam, out intersection);
		double a = Math.Sqrt(chordParam / (1d - chordParam));
		double u = a / (1d + a);
		double b = 2d * u * (1d - u);
		b = -tangentParam * (1d - b) / b;
		Vector3D offset = b * t0;
		q1 = p0 + offset;
		r1 = p2 + offset;
		s = 0.5 * (q1 + r1);
		wqr = 0.7071067811865476;
	}

	/// <summary>
	/// Generates a curve from an array of data points
	/// </summary>
	/// <param name="pts">Array of data points</param>
	/// <param name="degree">Desired output degree</param>
	/// <returns>Interpolated curve</returns>
	public static NurbsCurve InterpolatePoints(IList<Point3D> pts, int degree)
	{
		double[] parameters, knots;
		return InterpolatePoints(pts, degree, out parameters, out knots);
	}

	private static NurbsCurve InterpolatePoints(IList<Point3D> pts, int degree, out double[] parameters, out double[] knots)
	{
		if (degree <= 0)
			throw new ArgumentOutOfRangeException("degree", "It must be greater than 0");

		// Too high a degree is lowered to count - 1, so three points give at most degree 2.
		if (degree >= pts.Count)
			degree = pts.Count - 1;

		int n = pts.Count;

		// The knot count is n + degree + 1, using the degree after it has been lowered.
		knots = new double[n + degree + 1];
		CurveBase.qqb<Point3D>(pts, out parameters);
		CurveBase.qqd(parameters, degree, ref knots);

		return FitPoints(pts, parameters, knots, degree);
	}

	internal bool FitPoints(IList<Point3D> list, double[] prms, int degree)
	{
		int n = list.Count;
		// Unlike the static overload, this one throws when the degree is too high instead of
		// lowering it.
		if (degree >= n)
			throw new EyeshotException("degree has to be les than size of the point list");

		niq(n, degree);

		// Knots are built into this curve's own qpo before fitting. The fitted curve's fields then
		// replace this one's.
		CurveBase.qqd(prms, qpn, ref qpo);
		NurbsCurve nurbs = FitPoints(list, prms, qpo, degree);

		qpn = nurbs.qpn;
		qpo = nurbs.qpo;
		ControlPoints = nurbs.ControlPoints;
		return true;
	}

	internal static NurbsCurve FitPoints(IList<Point3D> list, double[] prms, double[] knots, int degree)
	{
		if (degree <= 0)
			throw new ArgumentOutOfRangeException("degree", "It must be greater than 0");

		if (degree >= list.Count)
			degree = list.Count - 1;

		int count = list.Count;
		int n = count - 1;

		int i, j;
		double[,] N;

		double[,] pntsMatrix;

		#region Compute N  ---------------------------------------

		// N stores only the band of the matrix. Each row has 2 * degree - 1 columns, and column
		// lowerBand is the diagonal; degree 3 gives 5 columns with the diagonal at 2.
		int lowerBand = degree - 1;
		int upperBand = degree - 1;
		int bandWidth = lowerBand + upperBand + 1;

		// Build banded matrix N
		N = new double[count, bandWidth];

		for (j = 1; j < count - 1; ++j)
		{
			// For each interior parameter, the degree + 1 basis values are placed so that basis i
			// lands at column k - j - degree + i relative to the diagonal. Values outside the band
			// are dropped.
			int k = BasisFunctions.spt(knots, n, degree, prms[j]);
			double[] basisValues = BasisFunctions.sqa(knots, k, prms[j], degree);

			for (i = 0; i <= degree; i++)
			{
				int cpp = k - j - degree + i; // column position of computed basis values
				if (lowerBand + cpp >= 0 && lowerBand + cpp < bandWidth)
					N[j, lowerBand + cpp] = basisValues[i];
			}
		}

		// The first and last rows have a single 1 on the diagonal, which makes the end control
		// points equal the end data points.
		N[0, lowerBand] = 1.0;
		N[count - 1, lowerBand] = 1.0;

		// build Matrix Pnts
		pntsMatrix = new double[count, 3];

		for (i = 0; i < count; ++i)
		{
			pntsMatrix[i, 0] = list[i].X;
			pntsMatrix[i, 1] = list[i].Y;
			pntsMatrix[i, 2] = list[i].Z;
		}
		#endregion

		// After qqw, each row of pntsMatrix is read back as a control point.
		CurveBase.qqw(N, ref pntsMatrix, lowerBand, upperBand);

		Point4D[] cPts = new Point4D[count];

		for (i = 0; i < count; ++i)
			cPts[i] = new Point4D(pntsMatrix[i, 0], pntsMatrix[i, 1], pntsMatrix[i, 2]);

		return new NurbsCurve(degree, knots, cPts, true);
	}

	/// <summary>
	/// Same fit as FitPoints, with W as a fourth column. This overload has no degree checks.
	/// </summary>
	internal static NurbsCurve FitWeightedPoints(IList<Point4D> list, double[] prms, double[] knots, int degree)
	{
		int count = list.Count;
		int n = count - 1;

		int i, j;
		double[,] N;

		double[,] pntsMatrix;

		#region Compute N  ---------------------------------------

		int lowerBand = degree - 1;
		int upperBand = degree - 1;
		int bandWidth = lowerBand + upperBand + 1;

		// Build banded matrix N
		N = new double[count, bandWidth];

		for (j = 1; j < count - 1; j++)
		{
			int k = BasisFunctions.spt(knots, n, degree, prms[j]);
			double[] basisValues = BasisFunctions.sqa(knots, k, prms[j], degree);

			for (i = 0; i <= degree; i++)
			{
				int cpp = k - j - degree + i; // column position of computed basis values
				if (lowerBand + cpp >= 0 && lowerBand + cpp < bandWidth)
					N[j, lowerBand + cpp] = basisValues[i];
			}
		}

		N[0, lowerBand] = 1.0;
		N[count - 1, lowerBand] = 1.0;

		// build Matrix Pnts
		pntsMatrix = new double[count, 4];

		for (i = 0; i < count; ++i)
		{
			pntsMatrix[i, 0] = list[i].X;
			pntsMatrix[i, 1] = list[i].Y;
			pntsMatrix[i, 2] = list[i].Z;
			pntsMatrix[i, 3] = list[i].W;
		}
		#endregion

		CurveBase.qqw(N, ref pntsMatrix, lowerBand, upperBand);

		Point4D[] cPts = new Point4D[count];

		for (i = 0; i < count; ++i)
			cPts[i] = new Point4D(pntsMatrix[i, 0], pntsMatrix[i, 1], pntsMatrix[i, 2], pntsMatrix[i, 3]);

		return new NurbsCurve(degree, knots, cPts, true);
	}
}
