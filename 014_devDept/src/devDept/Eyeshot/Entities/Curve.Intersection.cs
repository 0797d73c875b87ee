/*
 * Builds cubic spline curves through point lists and finds the points where two curves meet.
 * Interpolation computes a clamped chord-length knot vector, fixes the two end control points from
 * end tangents, then solves a tridiagonal system for the interior control points. The public
 * Intersection overloads first try analytic intersection of simple curves; otherwise they convert
 * to NURBS, skip pairs whose control-point boxes do not overlap, and call IntersectNurbs.
 * IntersectNurbs splits both curves at knot intervals and runs the iterative
 * FindOffsetIntersection solver from interval midpoints, and also from interval ends when the
 * curves are nearly tangent. Results are InterPoint objects that carry the parameters u and s on
 * the two curves, collected through UtilityEx.waf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Curve : NurbsBase, ICurve
    {
        #region Methods

        #region CubicSplineInterpolation

        /// <summary>
        /// Cubic spline interpolation through points.
        /// </summary>
        /// <param name="Q">List of the points to be interpolated.</param>
        /// <param name="cornerEnd">True to enable corner ends (piecewise first order derivative discontinuity), false for C2 continuity (default continuity) between the first and last segment of the spline curve. </param>
        /// <returns>The spline curve that interpolates the points.</returns>
        public static Curve CubicSplineInterpolation<R>(IList<R> Q, bool cornerEnd = false) where R : Point3D
        {
            // remove duplicated points
            Q = devDept.Geometry.Utility.RemoveDuplicates(Q);

            // Count is taken after duplicate removal. The solver below needs n = count - 1 of at
            // least 3, so two or three points go to LocalInterpolation and fewer than two throw.
            int count = Q.Count;
            if (count < 4)
            {
                if (count < 2)
                    throw new ArgumentException("It should be at least one distinct point", nameof(Q));

                return Entities.Curve.LocalInterpolation(Q.Cast<Point3D>().ToList(), false, false);
            }

            // uk is the clamped cubic knot vector: three zeros, then the chord-length parameters
            // in uk[3..count+2], then three ones. totalChordLen is used to scale the end tangents.
            double[] uk = SpecialFirstAndThirdComponentOfUk(Q, count, out double totalChordLen);
            // EstimateTangents returns the tangents used here, and cornerEnd is passed straight
            // through to it. Only the first and last entries are read.
            Vector3D[] T = EstimateTangents(Q, false, out Vector3D[] D, cornerEnd);
            // Daa and Dbb estimate the first derivative at each end as the end tangent times the
            // total chord length.
            Vector3D Daa = totalChordLen * T[0];
            Vector3D Dbb = totalChordLen * T[count - 1];

            // There are count + 2 control points. For example, with count = 5, entries 0 and 6 are
            // Q[0] and Q[4], entries 1 and 5 come from the end derivatives, and entries 2..4
            // temporarily hold Q[1]..Q[3] until the solver overwrites them.
            Point3D[] controlPoints = new Point3D[count + 2];
            controlPoints[0] = (Point3D)Q[0];
            // For a clamped cubic the start derivative is 3 (P1 - P0) / uk[4], because the first
            // four knots are zero. That gives P1 = P0 + (uk[4] / 3) Daa, where uk[4] is the second
            // chord-length parameter.
            controlPoints[1] = controlPoints[0] + (uk[4] / 3.0) * Daa;
            for (int i = 1; i < count - 1; ++i)
                controlPoints[i + 1] = (Point3D)Q[i];
            // This mirrors the start: the end derivative is 3 (P[last] - P[count]) / (1 - uk[count
            // + 1]), with 1 as the end knot and uk[count + 1] as the second-to-last parameter.
            // That gives P[count] = Q[last] - (1 - uk[count + 1]) / 3 · Dbb.
            controlPoints[count] = (1.0 - uk[count + 1]) / 3.0 * -Dbb + (Point3D)Q[count - 1];
            controlPoints[count + 1] = (Point3D)Q[count - 1];

            return CubicSplineInterpolation_Resolve(Q, count, controlPoints, uk);
        }

        /// <summary>
        /// Cubic spline interpolation through points imposing the tangents at the first and last point.
        /// </summary>
        /// <param name="Q">List of points.</param>
        /// <param name="startTang">Imposed tangent at the first point.</param>
        /// <param name="endTang">Imposed tangent at the last point.</param>
        /// <returns>The cubic spline curve.</returns>
        public static Curve CubicSplineInterpolation(IList<Point3D> Q, Vector3D startTang, Vector3D endTang)
        {
            // This overload does not remove duplicates, so count is the raw list size.
            int count = Q.Count;
            double[] uk;

            if (count < 2)
                throw new ArgumentException("It should be at least two distinct points", nameof(Q));

            // Two points become a single Hermite segment built from the two given tangents.
            if (count == 2)
                return Curve.CubicHermite(Q[0], startTang, Q[1], endTang);
            else if (count == 3)
            {
                // Three points go to local interpolation with the given end tangents and an
                // estimated middle tangent, taken from index 1 of the array EstimateTangents
                // returns.
                PointTangent[] pointsAndTangents = new PointTangent[3];
                Vector3D[] D = EstimateTangents(Q, false, out Vector3D[] T, false);
                pointsAndTangents[0] = new PointTangent(Q[0].X, Q[0].Y, Q[0].Z, startTang.X, startTang.Y, startTang.Z);
                pointsAndTangents[2] = new PointTangent(Q[2].X, Q[2].Y, Q[2].Z, endTang.X, endTang.Y, endTang.Z);
                pointsAndTangents[1] = new PointTangent(Q[1].X, Q[1].Y, Q[1].Z, D[1].X, D[1].Y, D[1].Z);
                return LocalInterpolation(pointsAndTangents);
            }

            Point3D[] controlPoints = new Point3D[count + 2];
            controlPoints[0] = Q[0];
            // Here startTang and endTang are used as-is as offsets to the second and
            // second-to-last control points. Their lengths therefore shape the ends directly, with
            // no uk / 3 scaling as in the other overload.
            controlPoints[1] = Q[0] + startTang;
            for (int i = 1; i < count - 1; ++i)
                controlPoints[i + 1] = Q[i];
            controlPoints[count] = Q[count - 1] - endTang;
            controlPoints[count + 1] = Q[count - 1];
            // The knot vector is the same as in the other overload; totalChordLen is discarded
            // because the end tangents are given.
            uk = SpecialFirstAndThirdComponentOfUk(Q, count, out _);

            return CubicSplineInterpolation_Resolve(Q, count, controlPoints, uk);
        }

        /// <summary>
        /// Returns a knot vector of length count + 6, which fits count + 2 cubic control points.
        /// Example: count = 4 with parameters {0, 0.3, 0.7, 1} gives {0, 0, 0, 0, 0.3, 0.7, 1, 1,
        /// 1, 1}.
        /// </summary>
        static double[] SpecialFirstAndThirdComponentOfUk<T>(IList<T> Q, int count, out double totalChordLen) where T : Point3D
        {
            totalChordLen = ChordLengthParametrization(Q, out double[] paramsU);
            // The first three entries keep the array default of zero; together with the copied
            // first parameter they form the clamped start.
            double[] uk = new double[count + 3 + 3];
            Array.Copy(paramsU, 0, uk, 3, paramsU.Length);

            for (int i = count + 3; i < count + 3 + 3; i++)
                uk[i] = 1;

            return uk;
        }

        /// <summary>
        /// Wraps the control points as Point4D, lets the tridiagonal solver overwrite
        /// Pw[2..count-1] in place, then builds the degree-3 curve on uk.
        /// </summary>
        static Curve CubicSplineInterpolation_Resolve<T>(IList<T> Q, int count, Point3D[] controlPoints, double[] uk) where T : Point3D
        {
            int degree = 3;
            Point4D[] controlPointsFinal = new Point4D[controlPoints.Length];
            for (int i = 0; i < controlPoints.Length; i++)
                controlPointsFinal[i] = new Point4D(controlPoints[i]);

            CubicSplineInterpolation_InternalControPointsFromTangents(count - 1, Q, uk, controlPointsFinal);
            return new Curve(degree, uk, controlPointsFinal, true);
        }

        /// <summary>
        /// Tridiagonal (Thomas) solve for the interior control points; n = count - 1 is the index
        /// of the last data point. Each Q[k] (k = 1..n-1) is evaluated at its own parameter
        /// uk[k+3], the left end of span k+3. There only Ni[0..2] are nonzero, so Q[k] = Ni[0]
        /// Pw[k] + Ni[1] Pw[k+1] + Ni[2] Pw[k+2]. Pw[1] and Pw[n+1] are already fixed and go to the
        /// right-hand side.
        /// </summary>
        static void CubicSplineInterpolation_InternalControPointsFromTangents<T>(int n, IList<T> Q, double[] uk, Point4D[] Pw) where T : Point3D
        {
            int degree = 3;
            double[] Ni;
            int i, j;
            double m;
            double[] gamma;

            // Only R[3..n-1] are filled, holding Q[2]..Q[n-2]. The lower entries stay unused
            // because the first and last rows read Q directly.
            Point4D[] R = new Point4D[n];
            for (i = 3; i < n; i++)
            {
                R[i] = new Point4D(Q[i - 1]);
            }

            // First row, for Q[1] at uk[4]: Pw[1] is known, so Pw[2] gets a provisional value that
            // back substitution later corrects.
            Ni = KnotVectorExtender.BasisFuns(uk, 4, uk[4], degree);
            m = Ni[1];
            Pw[2] = (new Point4D(Q[1]) - Ni[0] * Pw[1]) / m;
            // gamma[i] holds the eliminated super-diagonal coefficient divided by the pivot; back
            // substitution reuses it.
            gamma = new double[n + 1];

            // Forward elimination removes the Pw[i-1] term using the previous row, with pivot m =
            // Ni[1] - Ni[0] · gamma[i]. For count = 5 (n = 4) this loop runs only for i = 3, the
            // row for Q[2].
            for (i = 3; i < n; i++)
            {
                gamma[i] = Ni[2] / m;
                Ni = KnotVectorExtender.BasisFuns(uk, i + 2, uk[i + 2], degree);
                m = Ni[1] - Ni[0] * gamma[i];
                Pw[i] = (R[i] - Ni[0] * Pw[i - 1]) / m;
            }
            // The last row, for Q[n-1], also subtracts the known Ni[2] · Pw[n+1] term, where
            // Pw[n+1] is Q[n].
            gamma[n] = Ni[2] / m;
            Ni = KnotVectorExtender.BasisFuns(uk, n + 2, uk[n + 2], degree);
            m = Ni[1] - Ni[0] * gamma[n];
            Pw[n] = (new Point4D(Q[n - 1]) - Ni[2] * Pw[n + 1] - Ni[0] * Pw[n - 1]) / m;
            // Back substitution from Pw[n-1] down to Pw[2]; Pw[n] is already final after the last
            // row.
            for (j = n - 1; j >= 2; j--)
            {
                Pw[j] = Pw[j] - gamma[j + 1] * Pw[j + 1];
            }
        }

        #endregion

        #region Intersection, Relational operators and other Utilities

        /// <summary>
        /// A plain intersection is an offset intersection with zero distance. The normal is only
        /// read when dist is nonzero, so null is accepted here.
        /// </summary>
        internal static bool FindIntersection(Curve ncrv1, Curve ncrv2, double knot1, double knot2, out InterPoint pt, double tol, double angTol)
        {
            return FindOffsetIntersection(ncrv1, ncrv2, 0, knot1, knot2, null, out pt, tol, angTol);
        }

        /// <summary>
        /// Iterative search from the given start parameters. Each pass evaluates both points and
        /// first derivatives and tests whether the points coincide. Otherwise it solves a
        /// least-squares step along both tangents, turns the step into parameter changes, and wraps
        /// or clamps them to the domains. It returns true with cPt holding the point and the two
        /// parameters. It returns false on a degenerate derivative, a solver exception, or after 32
        /// passes.
        /// </summary>
        static bool FindOffsetIntersection(Curve ncrv1, Curve ncrv2, double dist, double initialKnot1, double initialKnot2, Vector3D normal, out InterPoint cPt, double tol, double angTolerance)
        {
            const int maxIter = 32;

            double prevKnot1 = initialKnot1;
            double prevKnot2 = initialKnot2;
            // These counters index NurbsBase.RestartFactors for restarts on each curve; increase
            // advances them.
            int backCount1 = 0;
            int backCount2 = 0;

            bool crv1IsClosed = ncrv1.IsClosed;

            Interval dom1 = ncrv1.Domain;
            double intFrom1 = dom1.Low;
            double intTo1 = dom1.High;

            bool crv2IsClosed = ncrv2.IsClosed;

            Interval dom4 = ncrv2.Domain;
            double intFrom2 = dom4.Low;
            double intTo2 = dom4.High;

            // cPt is assigned up front so the out value is set even on a false return.
            cPt = new InterPoint(0, 0, 0, 0, 0, 0, 0);

            for (int j = 0; j < maxIter; ++j)
            {
                Vector3D P0, P1, Q0, Q1;

                // When EntityData is set (the maxGap Intersection overload stores the original
                // curve there), the point and first derivative come from it instead of the NURBS
                // form.
                if (ncrv1.EntityData != null)
                {
                    Vector3D[] bzSurf = (ncrv1.EntityData as IEvaluable).Evaluate(initialKnot1, 1);
                    P0 = bzSurf[0];
                    P1 = bzSurf[1];
                }
                else
                {
                    Vector3D[] localSurf = ncrv1.Evaluate(initialKnot1, 1);
                    P0 = localSurf[0];
                    P1 = localSurf[1];
                }

                if (ncrv2.EntityData != null)
                {
                    Vector3D[] bzSurf = (ncrv2.EntityData as IEvaluable).Evaluate(initialKnot2, 1);
                    Q0 = bzSurf[0];
                    Q1 = bzSurf[1];
                }
                else
                {
                    Vector3D[] localSurf = ncrv2.Evaluate(initialKnot2, 1);
                    Q0 = localSurf[0];
                    Q1 = localSurf[1];
                }


                double vLen = P1.Length;
                // 2.220446049250313E-16 is the double machine epsilon. A zero, NaN or infinite
                // derivative gives no tangent direction, so the search stops.
                if (Double.IsNaN(vLen) || Double.IsInfinity(vLen) || vLen < 2.220446049250313E-16)
                    return false;

                double vLen1 = Q1.Length;
                if (Double.IsNaN(vLen1) || Double.IsInfinity(vLen1) || vLen1 < 2.220446049250313E-16)
                    return false;

                Vector3D v = P1;
                Vector3D v1 = Q1;

                Vector3D centNorm = new Vector3D();
                Vector3D centNorm1 = new Vector3D();

                // In offset mode each point moves by dist along normal × derivative, and the
                // tangent becomes the offset curve's derivative, so the iteration works on the two
                // offset curves. vLen and vLen1 are updated to match.
                if (dist != 0)
                {
                    // Distance from curves.
                    centNorm = Vector3D.Cross(normal, P1);
                    centNorm1 = Vector3D.Cross(normal, Q1);
                    centNorm.Normalize();
                    centNorm1.Normalize();

                    ncrv1.OffsetDerivativeAt(initialKnot1, dist, normal, out v);
                    ncrv2.OffsetDerivativeAt(initialKnot2, dist, normal, out v1);

                    vLen = v.Length;
                    vLen1 = v1.Length;

                    P0 += centNorm * dist;
                    Q0 += centNorm1 * dist;
                }

                v.Normalize();
                v1.Normalize();

                // On the final pass the tolerance is loosened tenfold so that a near miss is still
                // accepted.
                if (j == (maxIter - 1))
                    tol *= 10.0;

                // Convergence by distance: the result sits at P0, offset when dist is nonzero.
                // IsTangent is set when the unit tangents are parallel or opposite within 1e-06.
                // pDist is also read by the step-size test below.
                if (devDept.Geometry.Utility.PointCoincidence(P0, Q0, tol, out Vector3D pVec, out double pDist))
                {
                    cPt = new InterPoint(P0.X, P0.Y, P0.Z, initialKnot1, 0, initialKnot2, 0);

                    if (devDept.Geometry.Utility.AreEqual(Math.Abs(v * v1), 1, 1.0E-06))
                        cPt.IsTangent = true;

                    return true;
                }

                // The system solves x0 · v - x1 · v1 = Q0 - P0, the distances to walk along each
                // unit tangent so the tangent lines meet. Three equations in two unknowns are
                // solved in least squares. Row 3 stays zero unless offsetting, where A[3,0] and
                // b[3] add a condition along the cross of the two offset directions.
                double[,] A = new double[4, 2];
                A[0, 0] = v.X;
                A[1, 0] = v.Y;
                A[2, 0] = v.Z;
                A[0, 1] = -v1.X;
                A[1, 1] = -v1.Y;
                A[2, 1] = -v1.Z;

                double[] b = new double[4];
                b[0] = Q0.X - P0.X;
                b[1] = Q0.Y - P0.Y;
                b[2] = Q0.Z - P0.Z;
                if (dist != 0)
                {
                    Vector3D cross = Vector3D.Cross(centNorm, centNorm1);
                    cross.Normalize();
                    A[3, 0] = cross * v;
                    b[3] = 0.5 * cross * Vector3D.Subtract(Q0, P0);
                }

                double alpha, beta;
                try
                {
                    // Dividing a distance by the derivative length turns it into a first-order
                    // parameter step. Example: x[0] = 0.02 with a derivative length of 4 moves the
                    // parameter by 0.005.
                    double[] x = NurbsBase.SolveLeastSquares(A, b);
                    alpha = initialKnot1 + x[0] / vLen;
                    beta = initialKnot2 + x[1] / vLen1;

                    // Since v is a unit vector, len1 equals |x[0]| / vLen, the parameter change
                    // itself; len2 is the same for curve 2.
                    double len1 = ((alpha - initialKnot1) * v).Length;
                    double len2 = ((beta - initialKnot2) * v1).Length;

                    bool paramCHangeNotSignifCrv1 = devDept.Geometry.Utility.ParametersDontChangeSignificantly(len1, tol);
                    bool paramCHangeNotSignifCrv2 = devDept.Geometry.Utility.ParametersDontChangeSignificantly(len2, tol);

                    // Convergence by step size: both parameter changes are negligible under tol,
                    // and the current gap pDist is no larger than angTolerance. The result is the
                    // midpoint of P0 and Q0 at the current parameters, not the new ones.
                    if (paramCHangeNotSignifCrv1 && paramCHangeNotSignifCrv2 && pDist <= angTolerance)
                    {
                        Point3D pp = (P0 + Q0) / 2.0;
                        cPt = new InterPoint(pp.X, pp.Y, pp.Z, initialKnot1, 0, initialKnot2, 0);
                        return true;
                    }
                }
                catch(Exception) {
                    // Any exception from the least-squares solve ends the search as no
                    // intersection.
                    return false;
                }

                // On a closed curve the overshoot wraps around by the same amount. Example: domain
                // [0, 1] and alpha = -0.1 gives 0.9.
                if (crv1IsClosed)
                {
                    if (alpha < intFrom1)
                        alpha = intTo1 - (intFrom1 - alpha);
                    else if (alpha > intTo1)
                        alpha = intFrom1 + (alpha - intTo1);
                }
                else if (alpha < intFrom1)
                {
                    // On an open curve past the low end the parameter is clamped to the end. After
                    // the third pass, if the previous pass already sat at that end and the
                    // overshoot exceeds 0.1% of the domain length, the search restarts elsewhere
                    // through increase.
                    if ((j > 2) && ((intFrom1 == prevKnot1) && ((intFrom1 - alpha) > dom1.Length * 1E-3)))
                        alpha = increase(ncrv1, ncrv2, alpha, ref beta, ref backCount1, ref backCount2);
                    else
                        alpha = intFrom1;
                }
                else if (alpha > intTo1)
                {
                    if ((j > 2) && ((intTo1 == prevKnot1) && ((alpha - intTo1) > dom1.Length * 1E-3)))
                        alpha = increase(ncrv1, ncrv2, alpha, ref beta, ref backCount1, ref backCount2);
                    else
                        alpha = intTo1;
                }

                // prevKnot1 keeps the parameter evaluated in this pass; the next pass compares it
                // with the domain ends.
                prevKnot1 = initialKnot1;
                initialKnot1 = alpha;

                if (crv2IsClosed)
                {
                    if (beta < intFrom2)
                        beta = intTo2 - (intFrom2 - beta);
                    else if (beta > intTo2)
                        beta = intFrom2 + (beta - intTo2);
                }
                else if (beta < intFrom2)
                {
                    // Curve 2 uses the same rule with the roles swapped. The ref argument is
                    // initialKnot1, already replaced by alpha above, so a restart can also move
                    // curve 1.
                    if ((j > 2) && ((intFrom2 == prevKnot2) && ((intFrom2 - beta) > dom4.Length * 1E-3)))
                        beta = increase(ncrv2, ncrv1, beta, ref initialKnot1, ref backCount2, ref backCount1);
                    else
                        beta = intFrom2;
                }
                else if (beta > intTo2)
                {
                    if ((j > 2) && ((intTo2 == prevKnot2) && ((beta - intTo2) > dom4.Length * 1E-3)))
                        beta = increase(ncrv2, ncrv1, beta, ref initialKnot1, ref backCount2, ref backCount1);
                    else
                        beta = intTo2;
                }

                prevKnot2 = initialKnot2;
                initialKnot2 = beta;
            }

            return false;
        }

        /// <summary>
        /// Ignores the incoming v1 and returns the parameter at RestartFactors[n1] of c1's domain,
        /// then advances n1. Once n1 runs more than two ahead of n2, it also moves v2 to
        /// RestartFactors[n2] of c2's domain and advances n2.
        /// </summary>
        static double increase(Curve c1, Curve c2, double v1, ref double v2, ref int n1, ref int n2)
        {

            v1 = c1.Domain.ParameterAt(NurbsBase.RestartFactors[n1]);
            ++n1;

            if (n1 > (n2 + 2))
            {
                v2 = c2.Domain.ParameterAt(NurbsBase.RestartFactors[n2]);
                ++n2;
            }

            return v1;
        }

        /// <summary>
        /// Calculates the intersection points of two curves.
        /// </summary>
        /// <param name="C1">First curve.</param>
        /// <param name="C2">Second curve.</param>
        /// <returns>The point(s) where the two curves intersect. Point3D will be of type InterPoint and contain the parameters of the two curves at the intersection.</returns>
        public static Point3D[] Intersection(ICurve C1, ICurve C2)
        {
            // Collects results from every pair of pieces; only points that UtilityEx.waf accepts
            // are added.
            List<Point3D> intersPoints = new List<Point3D>();

            // Manages composites by splitting them into their parts.
            List<ICurve> c1s = new List<ICurve>();
            List<ICurve> c2s = new List<ICurve>();

            // LinearPath splits into lines and CompositeCurve into lines and arcs, so most piece
            // pairs can be handled by the analytic test.
            if (C1 is LinearPath)
                c1s.AddRange((C1 as LinearPath).ConvertToLines());
            else if (C1 is CompositeCurve)
                c1s.AddRange((C1 as CompositeCurve).SplitToLineAndArc());
            else
                c1s.Add(C1);

            if (C2 is LinearPath)
                c2s.AddRange((C2 as LinearPath).ConvertToLines());
            else if (C2 is CompositeCurve)
                c2s.AddRange((C2 as CompositeCurve).SplitToLineAndArc());
            else
                c2s.Add(C2);

            foreach (ICurve curve1 in c1s)
            {
                foreach (ICurve curve2 in c2s)
                {
                    // IntersectSimpleCurves with a zero gap adds its own results and returns true
                    // when it handled the pair; otherwise the pair falls through to the NURBS
                    // path.
                    if (Line.IntersectSimpleCurves(curve1, curve2, intersPoints, 0))
                        continue;
                    // convert to nurbs for intersection
                    ICurve[] nufc = new ICurve[] { };
                    ICurve[] nuec = new ICurve[] { };
                    // An existing Curve is cloned; any other curve type is converted with
                    // GetNurbsForm.
                    Curve n1 = (curve1 is Entities.Curve) ? (Entities.Curve)((Entity)curve1).Clone() : curve1.GetNurbsForm();
                    Curve n2 = (curve2 is Entities.Curve) ? (Entities.Curve)((Entity)curve2).Clone() : curve2.GetNurbsForm();
                    // A degree-1 NURBS with more than four knots has more than one segment, since
                    // a single clamped line has four knots, so it is split at its corners.
                    if (n1.Degree == 1 && n1.KnotVector.Length > 2 * 2)
                        nufc = n1.SplitAtDiscontinuities(false);
                    else
                        nufc = new ICurve[] { n1 };
                    if (n2.Degree == 1 && n2.KnotVector.Length > 2 * 2)
                        nuec = n2.SplitAtDiscontinuities(false);
                    else
                        nuec = new ICurve[] { n2 };

                    foreach (ICurve nufCurve in nufc)
                    {
                        foreach (ICurve nuecCurve in nuec)
                        {

                            (nufCurve as Entities.Curve).ControlBoundingBox(out Point3D min1, out Point3D max1);
                            (nuecCurve as Entities.Curve).ControlBoundingBox(out Point3D min2, out Point3D max2);

                            // Only pairs whose control-point boxes overlap or touch are searched.
                            if (devDept.Geometry.Utility.DoOverlapOrTouch(min1, max1, min2, max2))
                            {
                                double len1 = new Size3D(min1, max1).Diagonal;
                                double len2 = new Size3D(min2, max2).Diagonal;
                                // tol, the smaller box diagonal, becomes the distance tolerance d
                                // in IntersectNurbs and the tolerance given to waf.
                                double tol = Math.Min(len1, len2);

                                foreach (InterPoint intPt in IntersectNurbs(nufCurve as Entities.Curve, nuecCurve as Entities.Curve, 0, tol))
                                {
                                    InterPoint cr = intPt;
                                    // A found point's parameters refer to the piece searched. When
                                    // waf returns true and C1 was split or is a Circle or Ellipse,
                                    // u is recomputed by projecting the point onto the original
                                    // C1.
                                    bool added = UtilityEx.waf(cr, intersPoints, tol);
                                    if (added)
                                    {
                                        // if curve1 is an arc or a composite with more than 1 part project point on curve
                                        if (c1s.Count > 1 || (nufc).Length > 1 || C1 is Circle || C1 is Ellipse)
                                        {
                                            C1.ClosestPointTo(cr, out double u);
                                            cr.u = u;
                                        }
                                    }

                                    if (added)
                                    {
                                        // if curve2 is an arc or a composite with more than 1 part project point on curve
                                        if (c2s.Count > 1 || (nuec).Length > 1 || C2 is Circle || C2 is Ellipse)
                                        {
                                            // Same projection for the second curve's parameter s
                                            // against the original C2.
                                            C2.ClosestPointTo(cr, out double s);
                                            cr.s = s;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return intersPoints.ToArray();
        }

        /// <summary>
        /// Calculates the intersection points of two Curves.
        /// </summary>
        /// <param name="C1">First curve.</param>
        /// <param name="C2">Second curve.</param>
        /// <param name="maxGap">Maximum gap that will be checked.</param>
        /// <returns>The point(s) where the two curves intersect. Point3D will be of type InterPoint and contain the parameters of the two curves at the intersection.</returns>
        public static Point3D[] Intersection(ICurve C1, ICurve C2, double maxGap)
        {
            // maxGap is used at every stage: the analytic test, the closed-curve end test, box
            // inflation, and IntersectNurbs, where it bounds the remaining gap at convergence.
            List<Point3D> intersPoints = new List<Point3D>();

            if (Line.IntersectSimpleCurves(C1, C2, intersPoints, maxGap))
                return intersPoints.ToArray();

            // a point of a closed circle or ellipse within maxGap of an end point of the other curve
            if (IsEndPointOnClosedCurve(C1, C2, maxGap, out Point3D PointOnBothCurve))
                return new Point3D[] { PointOnBothCurve };


            // Unlike the other overload, an existing Curve is used directly without cloning.
            Entities.Curve n1 = (C1 is Entities.Curve) ? (C1 as Entities.Curve) : C1.GetNurbsForm();
            Entities.Curve n2 = (C2 is Entities.Curve) ? (C2 as Entities.Curve) : C2.GetNurbsForm();

            object oldCurveData1 = null;
            object oldCurveData2 = null;
            // For IEvaluable inputs the NURBS form's EntityData points at the original curve, so
            // the solver evaluates that curve. The original's own EntityData is saved first.
            if (C1 is IEvaluable) { oldCurveData1 = (C1 as Entities.Entity).EntityData; n1.EntityData = C1; }
            if (C2 is IEvaluable) { oldCurveData2 = (C2 as Entities.Entity).EntityData; n2.EntityData = C2; }

            // Boxes grow by maxGap so that curves closer than maxGap still pass the overlap test.
            n1.ControlBoundingBox(maxGap, out Point3D min1, out Point3D max1);
            n2.ControlBoundingBox(maxGap, out Point3D min2, out Point3D max2);
            if (!devDept.Geometry.Utility.DoOverlapOrTouch(min1, max1, min2, max2))
                return new Point3D[] { };


            double len1 = new Size3D(min1, max1).Diagonal;
            double len2 = new Size3D(min2, max2).Diagonal;
            double tol = Math.Min(len1, len2);

            Point3D[] intPtsToRet = IntersectNurbs(n1, n2, maxGap, tol);

            // Saved EntityData is written back only when it was non-null.
            if (oldCurveData1 != null)
                (C1 as Entity).EntityData = oldCurveData1;
            if (oldCurveData2 != null)
                (C2 as Entity).EntityData = oldCurveData2;

            return intPtsToRet;
        }

        /// <summary>
        /// Detects a closed Circle or Ellipse passing within ntol of an endpoint of an open curve.
        /// It checks only four samples, at fractions 0, 0.25, 0.5 and 0.75 of the domain. Example:
        /// a line ending 0.001 from the circle's domain-start point, with ntol = 0.01, returns that
        /// circle point.
        /// </summary>
        static bool IsEndPointOnClosedCurve(ICurve a, ICurve b, double ntol, out Point3D PointOnBothCurve)
        {
            PointOnBothCurve = null;

            ICurve first = null;
            ICurve last = null;

            // a is preferred as the closed curve. last is the first of a and b that is not closed,
            // so if both are closed the result is false.
            if ((a is Circle || a is Ellipse) && a.IsClosed)
                first = a;
            else if ((b is Circle || b is Ellipse) && b.IsClosed)
                first = b;

            if (!a.IsClosed)
                last = a;
            else if (!b.IsClosed)
                last = b;

            if (first != null && last != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    Point3D PointOnFirstCurve;
                    double t = first.Domain.ParameterAt(i / 4.0);

                    PointOnFirstCurve = first.PointAt(t);

                    if (PointOnFirstCurve.DistanceTo(last.StartPoint) is var dist && dist < ntol || PointOnFirstCurve.DistanceTo(last.EndPoint) is var dist_ && dist_ < ntol)
                    {
                        PointOnBothCurve = PointOnFirstCurve;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// c is the gap tolerance, given to the solver as angTol; d is the distance tolerance. If
        /// splitting at knot intervals fails, the result is empty; otherwise every pair of pieces
        /// is seeded at the two interval midpoints.
        /// </summary>
        internal static Point3D[] IntersectNurbs(Curve a, Curve b, double c, double d)
        {
            List<Point3D> arrPt = new List<Point3D>();

            LinkedList<NurbsCurveByKnots> llstI, llstJ;

            // split the two curves you are intersecting into knot intervals
            if (!SplitAtKnotIntervals(a, b, c, out llstI, out llstJ, d))
                return arrPt.ToArray();

            foreach (NurbsCurveByKnots nbkJ in llstJ)
                foreach (NurbsCurveByKnots nbkI in llstI)
                {
                    if (FindIntersection(nbkI, nbkJ, nbkI.Domain.Low + nbkI.Domain.Length / 2.0, nbkJ.Domain.Low + nbkJ.Domain.Length / 2.0, out InterPoint ip, d, c))
                    {
                        // A found point is kept only if u and s fall within the pieces' domains,
                        // using an AreEqual tolerance of ten times each piece's length.
                        if (!(ip.u > nbkI.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.u, nbkI.Domain.Low, nbkI.Domain.Length * 10)))
                            continue;
                        if (!(ip.u <= nbkI.Domain.High || devDept.Geometry.Utility.AreEqual(ip.u, nbkI.Domain.High, nbkI.Domain.Length * 10)))
                            continue;

                        if (!(ip.s >= nbkJ.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.s, nbkJ.Domain.Low, nbkJ.Domain.Length * 10)))
                            continue;
                        if (!(ip.s <= nbkJ.Domain.High || devDept.Geometry.Utility.AreEqual(ip.s, nbkJ.Domain.High, nbkJ.Domain.Length * 10)))
                            continue;

                        // The tangent check runs only for points that waf accepts.
                        if (UtilityEx.waf(ip, arrPt, d))
                        {


                            Vector3D tk1 = nbkI.TangentAt(ip.u);
                            Vector3D tk2 = nbkJ.TangentAt(ip.s);
                            // 0.940 is the cosine of roughly 20 degrees between the tangents.
                            const double thresholdCosDeltaAngle = 0.940;
                            // nearly tangent curves, i.e. |cos delta angle| > threshold: also search from the ends of the knot intervals

                            if (Math.Abs(tk1 * tk2) > thresholdCosDeltaAngle)
                                IntersectFromDomainEnds(nbkI, nbkJ, arrPt, d, c);

                        }
                    }
                }

            return arrPt.ToArray();
        }

        /// <overloads>
        /// <summary>
        /// Calculates the intersection points of two curves in a plane.
        /// </summary>
        /// </overloads>
        /// <param name="C1">First curve.</param>
        /// <param name="C2">Second curve.</param>
        /// <param name="plane">Plane.</param>
        public static Point3D[] Intersection2D(ICurve C1, ICurve C2, Plane plane)
        {
            // Delegates entirely to EntityList.Intersection2D.
            return EntityList.Intersection2D(C1, C2, plane);
        }

        // Searches the intersection starting from the low and from the high ends of the two domains.
        static void IntersectFromDomainEnds(Curve ncrv1, Curve ncrv2, List<Point3D> llstIJPts, double tol, double angTol)
        {
            // part (1) - from the low ends of the domains
            {
                // Called from IntersectNurbs after a nearly tangent hit. This pass seeds both
                // curves at Domain.Low and uses the same acceptance window as IntersectNurbs.
                if (FindIntersection(ncrv1, ncrv2, ncrv1.Domain.Low, ncrv2.Domain.Low, out InterPoint ip, tol, angTol))
                {
                    // meaning that the intersection point found is on the curve domain within a tolerance
                    // so, need to add it to the list of intersection point
                    if (ip.u > ncrv1.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.u, ncrv1.Domain.Low, ncrv1.Domain.Length * 10))
                        if (ip.u <= ncrv1.Domain.High || devDept.Geometry.Utility.AreEqual(ip.u, ncrv1.Domain.High, ncrv1.Domain.Length * 10))
                            if (ip.s >= ncrv2.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.s, ncrv2.Domain.Low, ncrv2.Domain.Length * 10))
                                if (ip.s <= ncrv2.Domain.High || devDept.Geometry.Utility.AreEqual(ip.s, ncrv2.Domain.High, ncrv2.Domain.Length * 10))
                                    UtilityEx.waf(ip, llstIJPts, tol);
                }
            }

            // part (2) - from the high ends of the domains
            {
                // This pass seeds both curves at Domain.High; accepted points again go through waf
                // with tol.
                if (FindIntersection(ncrv1, ncrv2, ncrv1.Domain.High, ncrv2.Domain.High, out InterPoint ip, tol, angTol))
                {
                    // meaning that the intersection point found is on the curve domain within a tolerance
                    // so, need to add it to the list of intersection point
                    if (ip.u > ncrv1.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.u, ncrv1.Domain.Low, ncrv1.Domain.Length * 10))
                        if (ip.u <= ncrv1.Domain.High || devDept.Geometry.Utility.AreEqual(ip.u, ncrv1.Domain.High, ncrv1.Domain.Length * 10))
                            if (ip.s >= ncrv2.Domain.Low || devDept.Geometry.Utility.AreEqual(ip.s, ncrv2.Domain.Low, ncrv2.Domain.Length * 10))
                                if (ip.s <= ncrv2.Domain.High || devDept.Geometry.Utility.AreEqual(ip.s, ncrv2.Domain.High, ncrv2.Domain.Length * 10))
                                    UtilityEx.waf(ip, llstIJPts, tol);
                }
            }
        }

        #endregion

        /// <summary>
        /// Box of all control points, each divided by its weight W, across every individual curve
        /// of every input. It starts inverted, so empty input leaves min_ at Point3D.MaxValue and
        /// max_ at Point3D.MinValue.
        /// </summary>
        internal static void ControlPointsBoundingBox(IEnumerable<ICurve> ncs, out Point3D min_, out Point3D max_)
        {
            min_ = Point3D.MaxValue;
            max_ = Point3D.MinValue;
            Point3D p3 = new Point3D();

            // check all control points

            foreach (ICurve nc in ncs)
                foreach (ICurve iCrv in nc.GetIndividualCurves())
                {
                    // Each individual curve is converted with GetNurbsForm before its Pw array is
                    // read.
                    Entities.Curve curv = (iCrv as ICurve).GetNurbsForm() as Entities.Curve;

                    Point4D p4;
                    for (int i = 0; i < curv.ControlPointCount(); ++i)
                    {
                        p4 = curv.Pw[i];
                        p3.X = p4.X / p4.W;
                        p3.Y = p4.Y / p4.W;
                        p3.Z = p4.Z / p4.W;
                        if (p3.X < min_.X)
                            min_.X = p3.X;
                        if (p3.X > max_.X)
                            max_.X = p3.X;
                        if (p3.Y < min_.Y)
                            min_.Y = p3.Y;
                        if (p3.Y > max_.Y)
                            max_.Y = p3.Y;
                        if (p3.Z < min_.Z)
                            min_.Z = p3.Z;
                        if (p3.Z > max_.Z)
                            max_.Z = p3.Z;
                    }
                }
        }

        /// <summary>
        /// Same box in the plane's 2D coordinates: each control point's Euclid value is projected
        /// with pl.Project. Empty input leaves min2 at Point2D.MaxValue and max2 at
        /// Point2D.MinValue.
        /// </summary>
        internal static void ControlPointsBoundingBox(IEnumerable<ICurve> ncs, Plane pl, out Point2D min2, out Point2D max2)
        {
            min2 = Point2D.MaxValue;
            max2 = Point2D.MinValue;
            Point2D p;

            // check all control points

            foreach (ICurve nc in ncs)
                foreach (ICurve iCrv in nc.GetIndividualCurves())
                {
                    Entities.Curve curv = (iCrv as ICurve).GetNurbsForm() as Entities.Curve;

                    for (int i = 0; i < curv.ControlPointCount(); ++i)
                    {
                        Point4D p4 = curv.Pw[i];
                        p = pl.Project(p4.Euclid);

                        if (p.X < min2.X)
                            min2.X = p.X;
                        if (p.X > max2.X)
                            max2.X = p.X;
                        if (p.Y < min2.Y)
                            min2.Y = p.Y;
                        if (p.Y > max2.Y)
                            max2.Y = p.Y;
                    }
                }
        }

        /// <summary>
        /// Grows the control-point box by inflateBy on every axis. Example: box (0,0,0)-(2,1,0)
        /// with inflateBy = 0.5 becomes (-0.5,-0.5,-0.5)-(2.5,1.5,0.5).
        /// </summary>
        public void ControlBoundingBox(double inflateBy, out Point3D min, out Point3D max)
        {
            ControlBoundingBox(out min, out max);
            min.X -= inflateBy;
            min.Y -= inflateBy;
            min.Z -= inflateBy;
            max.X += inflateBy;
            max.Y += inflateBy;
            max.Z += inflateBy;
        }
        #endregion
    }
}
