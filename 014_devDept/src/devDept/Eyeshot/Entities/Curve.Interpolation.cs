/*
 * Builds and reshapes NURBS curves for the Curve class: it removes knots within a tolerance,
 * builds degree-2 rational conic arcs, and interpolates point lists either globally or locally.
 * The global path computes chord-length parameters and passes them to ojb together with the knot
 * array. It then fills a banded matrix of basis-function values and hands it to ois, which yields
 * the control points of a new curve. The local paths first derive one unit tangent per point from
 * the neighbouring chords. They then place two inner control points per cubic span and build
 * double interior knots from the span lengths. Several instance methods overwrite oij, oik and Pw
 * directly, so these three arrays and values must stay consistent with each other after every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	#region Curve

	public partial class Curve : NurbsBase, ICurve
	{
        #region Methods
        #region RemoveKnots

        /// <summary>
        /// Removes the interior knots as many times as the tolerance allows.
        /// </summary>
        /// <param name="tol">Maximum allowed deviation</param>
        /// <returns>The number of knots removed</returns>
        public int RemoveKnots(double tol)
        {
            // U and P alias the curve's own arrays, so knots and control points are rewritten in
            // place. Entries past the new counts stay stale until the final knot shift and the
            // call to ResizeKeep.
            double[] U = oik;
            Point4D[] P = Pw;
            int lastKnot = U.Length - 1;

            // For rational curves the tolerance shrinks by the smallest weight over one plus the
            // largest length of point.Euclid. For example, a weight of 0.5 and a largest length of
            // 3 turn tol into tol * 0.5 / 4 = tol / 8.
            if (IsRational)
            {
                double weightMin = double.MaxValue;
                double weightMax = double.MinValue;
                foreach (var point in Pw)
                {
                    if (point.W < weightMin) weightMin = point.W;
                    Point3D euclid = point.Euclid;
                    double length = Math.Sqrt(euclid.X * euclid.X + euclid.Y * euclid.Y + euclid.Z * euclid.Z);
                    if (length > weightMax)
                        weightMax = length;
                }

                tol = tol * weightMin / (1 + weightMax);
            }

            int order = oij + 1;
            // lastInterior indexes the last interior knot; if it falls below order there are no
            // interior knots and nothing is removed. Example: oij = 3 with knots
            // {0,0,0,0,0.5,1,1,1,1} gives lastKnot = 8, order = 4 and lastInterior = 4, so only
            // 0.5 is a candidate.
            int lastInterior = lastKnot - order;
            if (lastInterior < order)
                return 0;

            double lastValue = U[lastInterior];
            int removed = 0;
            // u starts at the first interior knot, and r is pushed to the last index holding that
            // value, so s = r - oij is the knot's multiplicity. In the example above u = 0.5, r =
            // 4, s = 1, fout = (8 - 1 - 3) / 2 = 2, first = 1 and last = 3.
            double u = U[order];
            int r = order;
            while (u == U[r + 1])
                r++;

            int s = r - oij;
            int fout = (2 * r - s - oij) / 2;
            int last = r - s;
            int first = s;
            int lastIndex = r;
            int srcIndex = lastIndex + 1;
            // temp holds the recomputed control points for one removal attempt. Slot 0 and slot
            // last + 1 - off carry the unchanged neighbours on either side of the affected range.
            Point4D[] temp = new Point4D[2 * oij + 1];

            while (true)
            {
                int t, i1, j1;

                // Each pass tries to remove one more copy of u and stops at the first failure, so
                // t ends as the number of copies actually removed, from 0 to s.
                for (t = 0; t < s; t++)
                {
                    int off = first - 1;
                    temp[0] = (Point4D)P[off].Clone();
                    temp[last + 1 - off] = (Point4D)P[last + 1].Clone();
                    i1 = first;
                    j1 = last;
                    int ii = first - off;
                    int jj = last - off;
                    bool removable = false;

                    // Points are rebuilt from both ends toward the middle, each one solved from
                    // the old point and its freshly rebuilt neighbour using the ratios alfi and
                    // alfj. The right-hand knot indices add removed + t because knots past the
                    // current one have not yet been shifted down.
                    while (j1 - i1 > t)
                    {
                        double alfi = (u - U[i1]) / (U[i1 + order + removed + t] - U[i1]);
                        double alfj = (u - U[j1 - t]) / (U[j1 + order + removed] - U[j1 - t]);
                        temp[ii] = (P[i1++] - (1 - alfi) * temp[ii - 1]) / alfi;
                        temp[jj] = (P[j1--] - alfj * temp[jj + 1]) / (1 - alfj);
                        ii++;
                        jj--;
                    }

                    // If the two fronts crossed, the removal is accepted when their meeting points
                    // agree within tol. Otherwise the single middle control point is compared with
                    // the blend of its two rebuilt neighbours.
                    if (j1 - i1 < t)
                    {
                        if (Point4D.Distance(temp[ii - 1], temp[jj + 1]) <= tol)
                            removable = true;
                    }
                    else
                    {
                        double alfi = (u - U[i1]) / (U[i1 + order + removed + t] - U[i1]);
                        if (Point4D.Distance(P[i1], alfi * temp[ii + t + 1] + (1 - alfi) * temp[ii - 1]) <= tol)
                            removable = true;
                    }

                    // A failed test leaves P untouched for this t, because rebuilt points are
                    // copied back only after the test passes.
                    if (!removable)
                        break;

                    for (i1 = first, j1 = last; j1 - i1 > t; i1++, j1--)
                    {
                        P[i1] = (Point4D)temp[i1 - off].Clone();
                        P[j1] = (Point4D)temp[j1 - off].Clone();
                    }

                    // Each further removal of the same knot affects one more control point on each
                    // side.
                    first--;
                    last++;
                }

                // After t removals the points after the gap, up to lastIndex, move down by t. i1
                // and j1 start at fout and step apart alternately to find the first kept point and
                // the write position.
                if (t > 0)
                {
                    i1 = j1 = fout;
                    for (int k = 1; k < t; k++)
                    {
                        if (k % 2 == 1)
                            i1++;
                        else
                            j1--;
                    }
                    for (int k = i1 + 1; k <= lastIndex; k++)
                        P[j1++] = P[k];
                }
                else
                {
                    // With nothing removed, writing simply continues after the last processed
                    // point.
                    j1 = lastIndex + 1;
                }

                // Reaching the last interior knot ends the scan. The trailing knots are shifted
                // once after the loop, so removed must be updated here before breaking.
                if (u == lastValue)
                {
                    removed += t;
                    break;
                }

                // The next distinct knot is read at its unshifted index r + removed + 1 and copied
                // down to close the gap, so s becomes its multiplicity and r its last shifted
                // index.
                int start = r - t + 1;
                i1 = start;
                int src = r + removed + 1;
                u = U[src];
                while (u == U[src])
                    U[i1++] = U[src++];

                s = i1 - start;
                r = i1 - 1;
                removed += t;

                // The next s control points are copied down as well, keeping P compact up to
                // lastIndex before the next knot is tried.
                for (int k = 0; k < s; k++)
                    P[j1++] = P[srcIndex++];

                lastIndex = j1 - 1;
                fout = (2 * r - oij - s) / 2;
                last = r - s;
                first = r - oij;
            }

            // The final order knots, which sit past the last interior knot, shift down by the
            // total removed, and the control-point count drops by the same amount.
            int fromIndex = lastInterior + 1;
            int toIndex = fromIndex - removed;
            for (int k = 1; k <= order; k++)
                U[toIndex++] = U[fromIndex++];

            ResizeKeep(Pw.Length - removed, oij);
            return removed;
        }
        #endregion

        /// <summary>
        /// Fits one degree-2 arc from p0 to p2 with end tangents t0 and t2 through p, returning the
        /// middle point p1 and its weight w1. When Intersect3DLines returns 0 for the tangent
        /// lines, p1 is its output point. The line from p1 through p meets the chord at fraction
        /// alf2, which gives the parameter u; for example alf2 = 0.5 gives a = 1 and u = 0.5. w1
        /// then comes from u and the vectors from p to p0, p2 and p1.
        /// </summary>
        private void MakeOneArc(Point3D p0, Vector3D t0, Point3D p2, Vector3D t2, Point3D p, out Point3D p1, ref double w1)
        {
            //  make a conic arc from endpoints, endtangents and a point on the arc
            Vector3D v02 = Vector3D.Subtract(p2, p0);
            double alf0, alf2;
            double a, u, b;
            Point3D dummy;

            if (Utility.Intersect3DLines(p0, t0, p2, t2, out alf0, out alf2, out p1) == 0)
            {
                Vector3D v1 = Vector3D.Subtract(p, p1);
                Utility.Intersect3DLines(p1, v1, p0, v02, out alf0, out alf2, out dummy);
                a = Math.Sqrt(alf2 / (1 - alf2));
                u = a / (1 + a);

                double num = (1 - u) * (1 - u) * (Vector3D.Subtract(p, p0) * Vector3D.Subtract(p1, p)) + u * u *
                    (Vector3D.Subtract(p, p2) * Vector3D.Subtract(p1, p));
                double den = 2 * u * (1 - u) * (Vector3D.Subtract(p1, p) * Vector3D.Subtract(p1, p));
                w1 = num / den;
                return;
            }

            // Otherwise w1 is 0 and p1 holds the offset b * t0 rather than a point. b is derived
            // from where the line through p along t0 meets the chord, using the same alf2-to-u
            // step as above.
            w1 = 0.0;
            Utility.Intersect3DLines(p, t0, p0, v02, out alf0, out alf2, out dummy);
            a = Math.Sqrt(alf2 / (1 - alf2));
            u = a / (1 + a);
            b = 2 * u * (1 - u);
            b = -alf0 * (1 - b) / b;
            p1 = b * t0;
        }

        /// <summary>
        /// Replaces the curve with a degree-2 curve made from MakeOneArc's arc, split into 1, 2 or
        /// 4 segments. A weight of -1 or less returns before oij, oik or Pw change.
        /// </summary>
        private void MakeOpenConic(Point3D p0, Vector3D t0, Point3D p2, Vector3D t2, Point3D p)
        {
            double w1 = 0.0;
            Point3D p1;
            MakeOneArc(p0, t0, p2, t2, p, out p1, ref w1);

            if (w1 <= -1.0)
                return;

            int segments;
            // A weight of 1 or more keeps a single segment. Below that, the count depends on the
            // angle at p1 between the legs toward p0 and p2: a positive weight with an angle above
            // 60 degrees keeps one segment, a negative weight with an angle above 90 degrees gives
            // four, and every other case gives two.
            if (w1 >= 1.0)
            {
                segments = 1;
            }
            else
            {
                Vector3D v0 = Vector3D.Subtract(p1, p0);
                Vector3D v2 = Vector3D.Subtract(p1, p2);
                v0.Normalize();
                v2.Normalize();
                double angle = Vector3D.AngleBetween(v0, v2);

                if (w1 > 1e-6 && angle > Math.PI / 3)
                    segments = 1;
                else if (w1 < -1e-6 && angle > Math.PI / 2)
                    segments = 4;
                else
                    segments = 2;
            }

            // Each segment adds two control points and one double interior knot. One segment gives
            // 3 points and knots {0,0,0,1,1,1}; two give 5 points with 0.5 doubled; four give 9
            // points with 0.25, 0.5 and 0.75 doubled.
            int n = 2 * segments;
            int j = 2 * segments + 1;

            oij = 2;
            oik = new double[j + 3];
            for (int i = 0; i < 3; i++)
            {
                oik[i] = 0.0;
                oik[i + j] = 1.0;
            }

            Pw = new Point4D[n + 1];
            // The end points are built from three coordinates only, while each middle point is the
            // Point4D multiplied by its weight.
            Pw[0] = new Point4D(p0.X, p0.Y, p0.Z);
            Pw[n] = new Point4D(p2.X, p2.Y, p2.Z);

            if (segments == 1)
            {
                Pw[1] = w1 * new Point4D(p1.X, p1.Y, p1.Z);
                return;
            }

            Point3D q1, s, r1;
            double wqr;
            // SplitArc halves the whole arc at s, giving the new middle points q1 and r1 with a
            // shared weight wqr.
            SplitArc(p0, p1, w1, p2, p, t0, t2, out q1, out s, out r1, out wqr);

            if (segments == 2)
            {
                Pw[2] = new Point4D(s.X, s.Y, s.Z);
                Pw[1] = wqr * new Point4D(q1.X, q1.Y, q1.Z);
                Pw[3] = wqr * new Point4D(r1.X, r1.Y, r1.Z);
                oik[3] = oik[4] = 0.5;
                return;
            }

            Pw[4] = new Point4D(s.X, s.Y, s.Z);
            // The half-arc weight is saved in w1 before the next SplitArc overwrites wqr, so both
            // quarter splits start from the same weight.
            w1 = wqr;

            Point3D hq1, hs, hr1;
            SplitArc(p0, q1, w1, s, p, t0, t2, out hq1, out hs, out hr1, out wqr);
            Pw[2] = new Point4D(hs.X, hs.Y, hs.Z);
            Pw[1] = wqr * new Point4D(hq1.X, hq1.Y, hq1.Z);
            Pw[3] = wqr * new Point4D(hr1.X, hr1.Y, hr1.Z);

            SplitArc(s, r1, w1, p2, p, t0, t2, out hq1, out hs, out hr1, out wqr);
            Pw[6] = new Point4D(hs.X, hs.Y, hs.Z);
            Pw[5] = wqr * new Point4D(hq1.X, hq1.Y, hq1.Z);
            Pw[7] = wqr * new Point4D(hr1.X, hr1.Y, hr1.Z);

            for (int i = 0; i < 2; i++)
            {
                oik[i + 3] = 0.25;
                oik[i + 5] = 0.5;
                oik[i + 7] = 0.75;
            }
        }

        /// <summary>
        /// Splits one arc with middle point p1 and weight w1 at its midpoint. When the tangent
        /// lines intersect, q1 and r1 are weighted averages of p1 with each end, s is their
        /// midpoint, and the new weight is sqrt((1 + w1) / 2). For example, w1 = 0.7071 gives wqr =
        /// 0.9239.
        /// </summary>
        private void SplitArc(Point3D p0, Point3D p1, double w1, Point3D p2, Point3D p, Vector3D t0, Vector3D t2, out Point3D q1, out Point3D s, out Point3D r1, out double wqr)
        {
            double alf0, alf2;
            Point3D dummy;

            if (Utility.Intersect3DLines(new Vector3D(p0.X, p0.Y, p0.Z), t0, new Vector3D(p2.X, p2.Y, p2.Z), t2, out alf0, out alf2, out dummy) == 0)
            {
                q1 = (p0 + w1 * p1) / (1 + w1);
                r1 = (w1 * p1 + p2) / (1 + w1);
                s = 0.5 * (q1 + r1);
                wqr = Math.Sqrt((1 + w1) / 2);
                return;
            }

            // Otherwise p1 is treated as the offset direction from MakeOneArc's second branch. q1
            // and r1 are both ends moved by the same offset along t0, and wqr equals the formula
            // above with w1 = 0.
            Vector3D v02 = Vector3D.Subtract(p2, p0);
            Utility.Intersect3DLines(p, t0, p0, v02, out alf0, out alf2, out dummy);
            double a = Math.Sqrt(alf2 / (1 - alf2));
            double u = a / (1 + a);
            double b = 2 * u * (1 - u);
            b = -alf0 * (1 - b) / b;
            Vector3D offset = b * t0;
            q1 = p0 + offset;
            r1 = p2 + offset;
            s = 0.5 * (q1 + r1);
            wqr = 0.7071067811865476;
        }

        /// <summary>
        /// Calculate the B-Spline curve that interpolates a set of points given parameters and degree.
        /// </summary>
        /// <param name="Q">Set of data points</param>
		/// <param name="deg">The degree</param>
        /// <returns>A Curve that interpolatess the set of points</returns>
        public static Curve GlobalInterpolation(IList<Geometry.Point3D> Q, int deg)
        {
            // The parameter values and knot vector computed by the private overload are discarded
            // here.
            double[] Uk, U;
            return GlobalInterpolation(Q, deg, out Uk, out U);
        }

        private static Curve GlobalInterpolation(IList<Geometry.Point3D> Q, int deg, out double[] Uk, out double[] U)
        {
            // The degree must be positive and is clamped to Q.Count - 1, so 5 points asked at
            // degree 7 give degree 4.
            if (deg <= 0)
                throw new ArgumentOutOfRangeException("deg", "Degree must be greater than 0.");

            if (deg >= Q.Count)
                deg = Q.Count - 1;

            int Ql = Q.Count;

            Curve res = new Curve();
            res.Resize(Ql, deg);

            // U is sized for Q.Count control points; Uk receives one chord-length parameter per
            // point, and both go to ojb before the solve.
            U = new double[Ql + deg + 1];

            NurbsBase.ChordLengthParametrization(Q, out Uk);

            ojb(Uk, deg, ref U);

            return GlobalInterpolation(Q, Uk, U, deg);
        }

        /// <summary>
        /// Unlike the static overloads, this one throws instead of clamping when deg is too high.
        /// It refreshes oik through ojb and then copies oij, oik and Pw from the solved curve.
        /// </summary>
        internal bool GlobalInterpolation(IList<Geometry.Point3D> Q, double[] Uk, int deg)
        {
            int n = Q.Count;
            if (deg >= n)
                throw new EyeshotException("Ndeg must be lower than Q count.");

            Resize(n, deg);

            ojb(Uk, base.oij, ref base.oik);

            Curve temp = GlobalInterpolation(Q, Uk, base.oik, deg);
            oij = temp.oij;
            oik = temp.oik;
            Pw = temp.Pw;
            return true;
        }

        /// <summary>
        /// Solves for Q.Count control points so that the degree-p curve passes through Q[k] at
        /// u_k[k]. C is stored as a band: each row keeps 2p - 1 entries with its diagonal in column
        /// p1 = p - 1, so p = 3 gives 5 columns with the diagonal in column 2.
        /// </summary>
        internal static Curve GlobalInterpolation(IList<Geometry.Point3D> Q, double[] u_k, double[] U, int p)
        {
            if (p <= 0)
                throw new ArgumentOutOfRangeException("deg", "Degree must be greater than 0.");

            if (p >= Q.Count)
                p = Q.Count - 1;

            // Coefficients of the interpolation linear system.
            int n = Q.Count - 1;
            int Ql = Q.Count;

            int pu = p - 1;
            int n1 = n + 1;         // number of rows in C
            int p1 = p - 1;
            int uq = p1 + pu + 1;   // columns in matrix C
            double[,] C = new double[n1, uq];

            // Coefficients of the interpolation linear system
            for (int k = 1; k <= n1 - 2; k++)
            {
                int span_l = KnotVectorExtender.FindSpan(U, n, p, u_k[k]);
                double[] v = KnotVectorExtender.BasisFuns(U, span_l, u_k[k], p);

                for (int l = 0; l <= p; l++)
                {
                    // Basis value l of row k belongs to the control point at offset j from the
                    // diagonal, and values outside the stored band are dropped. Example: p = 3, k
                    // = 2 and span_l = 4 give j = -1..2, which fills columns 1..4.
                    int j = span_l - k - p + l;
                    if (p1 + j >= 0 && p1 + j < uq)
                        C[k, p1 + j] = v[l];
                }
            }

            // The first and last rows are just 1 on the diagonal, which ties the end control
            // points to Q[0] and Q[n], as a clamped U requires.
            C[0, p1] = 1.0;
            C[n1 - 1, p1] = 1.0;

            double[,] R = new double[Ql, 3];
            for (int i = 0; i < Q.Count; i++)
            {
                R[i, 0] = Q[i].X;
                R[i, 1] = Q[i].Y;
                R[i, 2] = Q[i].Z;
            }

            // R has one column per coordinate; ois takes it by ref, and on return R is read back
            // as the control points.
            NurbsBase.ois(C, ref R, p1, pu);

            Point4D[] ctrl_l = new Point4D[Ql];
            for (int ii = 0; ii < Ql; ii++)
                ctrl_l[ii] = new Point4D(R[ii, 0], R[ii, 1], R[ii, 2]);

            return new Curve(p, U, ctrl_l, true);
        }

        /// <summary>
        /// Same banded solve, with W solved like X, Y and Z; unlike the Point3D overload, p is
        /// neither checked nor clamped here.
        /// </summary>
        internal static Curve GlobalInterpolation(IList<Geometry.Point4D> Q, double[] u_k, double[] U, int p)
        {
            // Coefficients of the interpolation linear system.
            int n = Q.Count - 1;
            int Ql = Q.Count;

            int pu = p - 1;
            int n1 = n + 1;         // number of rows in C
            int p1 = p - 1;
            int uq = p1 + pu + 1;   // columns in matrix C
            double[,] C = new double[n1, uq];

            // Coefficients of the interpolation linear system
            for (int k = 1; k <= n1 - 2; k++)
            {
                int span_l = KnotVectorExtender.FindSpan(U, n, p, u_k[k]);
                double[] v = KnotVectorExtender.BasisFuns(U, span_l, u_k[k], p);

                for (int l = 0; l <= p; l++)
                {
                    int j = span_l - k - p + l;
                    if (p1 + j >= 0 && p1 + j < uq)
                        C[k, p1 + j] = v[l];
                }
            }

            C[0, p1] = 1.0;
            C[n1 - 1, p1] = 1.0;

            double[,] R = new double[Ql, 4];
            for (int i = 0; i < Q.Count; i++)
            {
                R[i, 0] = Q[i].X;
                R[i, 1] = Q[i].Y;
                R[i, 2] = Q[i].Z;
                R[i, 3] = Q[i].W;
            }

            NurbsBase.ois(C, ref R, p1, pu);

            Point4D[] ctrl_l = new Point4D[Ql];
            for (int ii = 0; ii < Ql; ii++)
                ctrl_l[ii] = new Point4D(R[ii, 0], R[ii, 1], R[ii, 2], R[ii, 3]);

            return new Curve(p, U, ctrl_l, true);
        }

        /// <summary>
        /// Builds a curve of the given degree that passes through each Q point with the given
        /// derivative, solving a square system with 2 * Q.Count unknowns: one row per position and
        /// one per derivative. The value returned by ChordLengthParametrization, multiplied by
        /// scaleFactor when scale is set, scales the tangent rows. Returns false if oir fails.
        /// </summary>
        internal bool LocalInterpolationBiArc(IList<Point3D> Q, IList<Vector3D> tangents, int degree, bool scale, double scaleFactor)
        {
            base.oij = degree;
            int n = 2 * Q.Count;
            double[,] A;
            double[,] R;

            Resize(n, oij);

            double[] dist = new double[Q.Count];

            double C = NurbsBase.ChordLengthParametrization(Q, out dist);
            if (scale)
                C *= scaleFactor;

            // Degree 2 places each parameter followed by the midpoint to the next one, and degree
            // 3 places the two third-points between neighbouring parameters. The fixed assignments
            // then set the knots next to the ends midway between zero and dist[1], and between
            // dist[dist.Length - 2] and one. Other degrees pass the parameters, interleaved with
            // midpoints, to ojb.
            switch (oij)
            {
                case 2:
                    {
                        for (int j = 0; j <= oij; j++)
                        {
                            oik[j] = 0;
                            oik[oik.Length - 1 - j] = 1;
                        }
                        for (int i = 0; i < dist.Length - 1; i++)
                        {
                            oik[2 * i + 2] = dist[i];
                            oik[2 * i + 3] = (dist[i] + dist[i + 1]) / 2;
                        }
                        oik[3] = dist[1] / 2;
                        oik[oik.Length - 4] = (dist[dist.Length - 2] + 1) / 2;
                        break;
                    }
                case 3:
                    {
                        for (int i = 0; i <= oij; i++)
                        {
                            oik[i] = 0;
                            oik[oik.Length - 1 - i] = 1;
                        }
                        for (int i = 1; i < dist.Length - 1; i++)
                        {
                            oik[2 * i + 2] = (2 * dist[i] + dist[i + 1]) / 3;
                            oik[2 * i + 3] = (dist[i] + 2 * dist[i + 1]) / 3;
                        }
                        oik[4] = dist[1] / 2;
                        oik[oik.Length - 5] = (dist[dist.Length - 2] + 1) / 2;
                        break;
                    }
                default:
                    {
                        double[] temp = new double[2 * Q.Count];
                        for (int k = 0; k < dist.Length - 1; k++)
                        {
                            temp[2 * k] = dist[k];
                            temp[2 * k + 1] = (dist[k] + dist[k + 1]) / 2;
                        }
                        temp[temp.Length - 1] = dist[dist.Length - 1];
                        temp[temp.Length - 2] = (temp[temp.Length - 1] + temp[temp.Length - 3]) / 2;
                        ojb(temp, oij, ref oik);
                        break;
                    }
            }

            // For each interior point, row 2ii holds the basis values at dist[ii] and row 2ii + 1
            // the first derivatives there. This makes the curve hit Q[ii] with its derivative
            // equal to the tangent row.
            A = new double[n, n];
            for (int ii = 1; ii < Q.Count - 1; ii++)
            {
                int span_l = KnotVectorExtender.FindSpan(oik, n, oij, dist[ii]);
                double[] v = KnotVectorExtender.BasisFuns(oik, span_l, dist[ii], oij);
                double[,] derivatives = KnotVectorExtender.DersBasisFuns(oik, span_l, dist[ii], oij, 1);
                for (int l = 0; l <= oij; l++)
                {
                    A[2 * ii, span_l - oij + l] = v[l];
                    A[2 * ii + 1, span_l - oij + l] = derivatives[1, l];
                }
            }

            // The end rows use clamped-end relations instead. Row 0 fixes P0 = Q[0], and row 1
            // sets P1 - P0 = h * T0, because the start derivative is oij / oik[oij + 1] times P1 -
            // P0. Rows n - 2 and n - 1 do the same at the end with f.
            A[0, 0] = 1;
            A[1, 0] = -1;
            A[1, 1] = 1;
            A[n - 2, n - 2] = -1;
            A[n - 2, n - 1] = 1;
            A[n - 1, n - 1] = 1;

            R = new double[n, 3];

            for (int ii = 0; ii < Q.Count; ii++)
            {
                R[2 * ii, 0] = Q[ii].X;
                R[2 * ii, 1] = Q[ii].Y;
                R[2 * ii, 2] = Q[ii].Z;
                R[2 * ii + 1, 0] = tangents[ii].X;
                R[2 * ii + 1, 1] = tangents[ii].Y;
                R[2 * ii + 1, 2] = tangents[ii].Z;
                if (scale)
                {
                    R[2 * ii + 1, 0] *= C;
                    R[2 * ii + 1, 1] *= C;
                    R[2 * ii + 1, 2] *= C;
                }
            }

            // These end values overwrite the tangent rows the loop wrote at rows 1 and n - 2, and
            // they receive the same scaling by C.
            double h = oik[oij + 1] / oij;
            double f = (1 - oik[oik.Length - 1 - oij - 1]) / oij;
            R[1, 0] = h * tangents[0].X;
            R[1, 1] = h * tangents[0].Y;
            R[1, 2] = h * tangents[0].Z;
            R[n - 2, 0] = f * tangents[tangents.Count - 1].X;
            R[n - 2, 1] = f * tangents[tangents.Count - 1].Y;
            R[n - 2, 2] = f * tangents[tangents.Count - 1].Z;
            if (scale)
            {
                R[1, 0] *= C;
                R[1, 1] *= C;
                R[1, 2] *= C;
                R[n - 2, 0] *= C;
                R[n - 2, 1] *= C;
                R[n - 2, 2] *= C;
            }

            R[n - 1, 0] = Q[Q.Count - 1].X;
            R[n - 1, 1] = Q[Q.Count - 1].Y;
            R[n - 1, 2] = Q[Q.Count - 1].Z;

            // oir solves A against R in place; on failure, false is returned before Pw is written.
            if (!oir(A, ref R))
                return false;

            for (int ii = 0; ii < n; ii++)
                Pw[ii] = new Point4D(R[ii, 0], R[ii, 1], R[ii, 2]);

            // The end control points are taken straight from Q, replacing the solved values that
            // rows 0 and n - 1 already aim at.
            Pw[0] = new Point4D(Q[0]);                                       // force first ctrlpoint to B-S ctrlpoint
            Pw[Pw.Length - 1] = new Point4D(Q[Q.Count - 1]);        // force last ctrlpoint to B-S ctrlpoint

            return true;
        }

        /// <summary>
        /// Constructs a C2-continuous NURBS curve interpolating a sequence of Q points. 
        /// </summary>
        /// <param name="Q">Points to be approximated by the segmented Curve.</param>
        /// <param name="cornerFlag">"False" to force C2-continuity over curve. (Not all combinations of points with this entity are solvable, but look at the interpolation examples to pick the best point distributions). "True" to create a curve with a ruler-like G1 discontinuity at each point.</param>
        /// <param name="cornerEndFlag">For closed polycurves.  "True" to create a ruler-like C0 at closing point.</param>
        public static Curve LocalInterpolation(IList<Geometry.Point3D> Q, bool cornerFlag, bool cornerEndFlag = false)
        {
            // N is counted after RemoveDuplicates. Two points give a straight line in NURBS form,
            // while three or more give a cubic with 2 * N control points that follows the
            // estimated unit tangents.
            Q = Geometry.Utility.RemoveDuplicates(Q);

            int N = Q.Count;

            if (N < 2)
                throw new ArgumentException("Point list must contain at least 2 points", "Q");
            if (N == 2)
            {
                Line ln = new Line(Q[0], Q[1]);
                return ln.GetNurbsForm();
            }

            Vector3D[] tangents;
            // The first call returns one unit (or zero) tangent per point and fills tangents with
            // the padded chords; the second call uses both.
            Vector3D[] finalTangents = LocalInterpolationSpiroArc(Q, cornerFlag, out tangents, cornerEndFlag);

            Point4D[] Ctrlpts;
            double[] Uk;
            LocalInterpolationSpiroArc(Q, N, tangents, finalTangents, out Ctrlpts, out Uk);

            return new Curve(3, Uk, Ctrlpts, true);
        }

        /// <summary>
        /// Estimates a tangent at each of the n points. tangents[i + 1] is the chord from Q[i - 1]
        /// to Q[i] for i = 1..n - 1, padded with two chords at each end, so point i uses chords i
        /// to i + 3.
        /// </summary>
        internal static Vector3D[] LocalInterpolationSpiroArc<R>(IList<R> Q, bool cornerFlag, out Vector3D[] tangents, bool cornerEndFlag) where R : Point3D
        {
            int n = Q.Count;
            // A list whose first and last points are equal counts as closed. Unless cornerEndFlag
            // is set, the padding wraps round with chords from the other end so the closing point
            // is smooth. Q[n - 3] is read, so at least three points are needed.
            bool closed = (Point3D)Q[0] == (Point3D)Q[n - 1];
            tangents = new Vector3D[n + 3];

            if (closed && !cornerEndFlag)
            {
                tangents[0] = Vector3D.Subtract((Point3D)Q[n - 2], (Point3D)Q[n - 3]);
                tangents[1] = Vector3D.Subtract((Point3D)Q[n - 1], (Point3D)Q[n - 2]);
                for (int i = 1; i < n; i++)
                    tangents[i + 1] = Vector3D.Subtract((Point3D)Q[i], (Point3D)Q[i - 1]);
                tangents[n + 1] = Vector3D.Subtract((Point3D)Q[1], (Point3D)Q[0]);
                tangents[n + 2] = Vector3D.Subtract((Point3D)Q[2], (Point3D)Q[1]);
            }
            else
            {
                for (int i = 1; i < n; i++) tangents[i + 1] = Vector3D.Subtract((Point3D)(Q[i]), (Point3D)(Q[i-1]));
                // At an open end, if twice the first chord's squared length exceeds the next
                // chord's, the missing chords continue linearly as 2 * c2 - c3. Otherwise c2 is
                // first scaled by |c3| / |c2|. The far end mirrors this.
                if (2 * tangents[2].LengthSquared > tangents[3].LengthSquared)
                {
                    tangents[1] = 2 * tangents[2] - tangents[3];
                    tangents[0] = 2 * tangents[1] - tangents[2];
                }
                else
                {
                    double ratio = tangents[3].Length / tangents[2].Length;
                    tangents[1] = 2 * ratio * tangents[2] - tangents[3];
                    tangents[0] = 2 * tangents[1] - ratio * tangents[2];
                }

                if (2 * tangents[n].LengthSquared > tangents[n - 1].LengthSquared)
                {
                    tangents[n + 1] = 2 * tangents[n] - tangents[n - 1];
                    tangents[n + 2] = 2 * tangents[n + 1] - tangents[n];
                }
                else
                {
                    double ratio = tangents[n - 1].Length / tangents[n].Length;
                    tangents[n + 1] = 2 * ratio * tangents[n] - tangents[n - 1];
                    tangents[n + 2] = 2 * tangents[n + 1] - ratio * tangents[n];
                }
            }

            Vector3D[] finalTangents = new Vector3D[n];

            // Each tangent blends the incoming chord tangents[i + 1] with the outgoing chord
            // tangents[i + 2], weighting the outgoing one by la / (la + lb). Here la and lb are
            // the cross-product lengths of the chord pairs before and after. If the pair before is
            // collinear (la = 0) and the pair after is not, coef = 0 and the incoming chord is
            // used. When both pairs are straight, cornerFlag picks the outgoing chord; otherwise
            // the two chords are averaged.
            for (int i = 0; i < n; i++)
            {
                double la = Vector3D.Cross(tangents[i], tangents[i + 1]).Length;
                double lb = Vector3D.Cross(tangents[i + 2], tangents[i + 3]).Length;

                double coef;
                if (la + lb != 0)
                    coef = la / (la + lb);
                else
                    if (cornerFlag)
                    coef = 1;

                else
                    coef = 0.5;

                finalTangents[i] = (1 - coef) * tangents[i + 1] + coef * tangents[i + 2];
                // A blend that cannot be normalized, such as a zero sum, becomes the zero vector.
                if (!finalTangents[i].Normalize()) finalTangents[i].Zero();
            }
            return finalTangents;
        }
        /// <summary>
        /// Builds one cubic Bezier span per pair of neighbouring points. The inner control points
        /// are Q[i] + A * T_i and Q[i + 1] - A * T_i+1, where A solves a quadratic in the chord
        /// tangents[i + 2] and the sum of the two unit tangents.
        /// </summary>
        private static void LocalInterpolationSpiroArc(IList<Point3D> Q, int n, Vector3D[] tangents, Vector3D[] finalTangents, out Point4D[] Ctrlpts, out double[] Uk)
        {
            Uk = new double[n * 2 + 4];
            Uk[0] = Uk[1] = Uk[2] = Uk[3] = 0;
            int a = 4;
            Point3D[] ctrl = new Point3D[n * 2];
            ctrl[0] = Q[0];
            int j = 1;
            int i;

            for (i = 0; i < n - 1; i++)
            {
                Vector3D tg = finalTangents[i] + finalTangents[i + 1];

                double A;
                // Since each tangent is unit or zero, tg * tg is at most 4, so a4 is at least 12.
                // Because c4 is at most 0, the discriminant is at least b4 squared and the chosen
                // root is never negative. Dividing by 3 makes A the distance of each inner point
                // from its end.
                double a4 = 16 - tg * tg;
                double b4 = 12 * (tangents[i + 2] * tg);
                double c4 = -36 * tangents[i + 2].LengthSquared;
                A = (-b4 + Math.Sqrt(b4 * b4 - 4 * a4 * c4)) / (2 * a4) / 3;
                ctrl[j++] = Q[i] + A * finalTangents[i];
                ctrl[j++] = Q[i + 1] - A * finalTangents[i + 1];

                // The span's knot length is three times the distance from Q[i] to its inner point.
                // It is added to the running sum and written twice, which makes a double interior
                // knot.
                tg = Vector3D.Subtract(Q[i], ctrl[j - 2]);
                double l = tg.Length;
                A = Uk[a - 1] + 3 * l;
                Uk[a++] = A;
                Uk[a++] = A;
            }
            ctrl[j] = Q[n - 1];
            // a steps back to the last sum written, the total length. Interior knots are divided
            // by it, and the last pair plus the end knots become 1. Example: n = 3 with span
            // lengths L0 and L1 gives {0,0,0,0,s,s,1,1,1,1}, where s = L0 / (L0 + L1).
            a -= 2;

            double scale = 1 / Uk[a];
            for (int k = 4; k < a; k++)
                Uk[k] *= scale;

            Uk[a++] = 1;
            Uk[a++] = 1;
            Uk[a++] = 1;
            Uk[a] = 1;

            Ctrlpts = new Point4D[ctrl.Length];
            for (i = 0; i < Ctrlpts.Length; i++)
                Ctrlpts[i] = new Point4D(ctrl[i]);
        }
        /// <summary>
        /// Builds a single cubic span over [0, 1]. Placing the inner points a third of each tangent
        /// away from the ends makes the end derivatives equal t0 and t1.
        /// </summary>
        private static Curve CreateBezier(Point3D p0, Vector3D t0, Point3D p1, Vector3D t1)
        {
            double[] ukbez = new double[] { 0, 0, 0, 0, 1, 1, 1, 1 };
            Point3D[] ctrlPts = new Point3D[4];
            ctrlPts[0] = p0;
            ctrlPts[1] = p0 + t0 / 3;
            ctrlPts[2] = p1 - t1 / 3;
            ctrlPts[3] = p1;
            Point4D[] ctrlPts4 = new Point4D[ctrlPts.Length];
            for (int i = 0; i < ctrlPts4.Length; i++)
                ctrlPts4[i] = new Point4D(ctrlPts[i]);
            return new Curve(3, ukbez, ctrlPts4, true);
        }

        /// <summary>
		/// Creates a smooth curve that passes exactly through every point on an ordered list, given the tangent vector at each point. Tangent vectors need not have any consistent scaling. They need only point in the correct direction for each point.
		/// </summary>
		/// <param name="Q">List of points to be interpolated, with the tangent vector at each point.</param>
		/// <returns>The interpolating curve</returns>
        public static Curve LocalInterpolation(IList<Geometry.PointTangent> Q)
        {
            if (Q.Count < 2)
                throw new ArgumentException("Point list must contain at least 2 points", "Q");

            int n = Q.Count;

            // Tangents are normalized on the caller's own PointTangent objects, so the list passed
            // in keeps the unit tangents; curv2's quadratic depends on unit tangents.
            foreach (Geometry.PointTangent p in Q)
            {
                Vector3D v = new Vector3D(p.Tx, p.Ty, p.Tz);
                v.Normalize();
                p.Tx = v.X;
                p.Ty = v.Y;
                p.Tz = v.Z;
            }

            devDept.Geometry.Point4D[] Ctrlpts;
            double[] Uk;
            curv2(Q, n, out Ctrlpts, out Uk);
            return new Curve(3, Uk, Ctrlpts, true);
        }

        /// <summary>
        /// Same span and knot construction as the private LocalInterpolationSpiroArc, but it takes
        /// each point's own tangent and computes the chord pq directly from consecutive points.
        /// </summary>
        private static void curv2(IList<Geometry.PointTangent> Q, int n, out Point4D[] Ctrlpts, out double[] Uk)
        {
            Uk = new double[n * 2 + 4];

            Uk[0] = Uk[1] = Uk[2] = Uk[3] = 0;
            int a = 4;
            Point3D[] ctrl = new Point3D[n * 2];
            ctrl[0] = Q[0];
            int j = 1;
            int i;

            for (i = 0; i < n - 1; i++)
            {
                Geometry.Vector3D tg = Q[i].Tangent + Q[i + 1].Tangent;
                double A;

                double a4 = 16 - tg * tg;
                Geometry.Vector3D pq = Vector3D.Subtract((Point3D)Q[i + 1], (Point3D)Q[i]);

                double b4 = 12 * pq * tg;
                double c4 = -36 * pq.LengthSquared;
                A = (-b4 + Math.Sqrt(b4 * b4 - 4 * a4 * c4)) / (2 * a4) / 3;
                ctrl[j++] = Q[i] + A * Q[i].Tangent;
                ctrl[j++] = Q[i + 1] - A * Q[i + 1].Tangent;
                tg = Vector3D.Subtract((Point3D)Q[i], ctrl[j - 2]);
                A = Uk[a - 1] + 3 * tg.Length;
                Uk[a++] = A;
                Uk[a++] = A;
            }
            ctrl[j] = Q[n - 1];
            a -= 2;

            double scale = 1 / Uk[a];
            for (int k = 4; k < a; k++) Uk[k] *= scale;

            Uk[a++] = 1;
            Uk[a++] = 1;
            Uk[a++] = 1;
            Uk[a] = 1;

            Ctrlpts = new Point4D[ctrl.Length];
            for (i = 0; i < Ctrlpts.Length; i++)
                Ctrlpts[i] = new Point4D(ctrl[i]);
        }
        #endregion
    }
    #endregion
}
