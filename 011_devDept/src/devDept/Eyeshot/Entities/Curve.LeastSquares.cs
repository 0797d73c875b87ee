/*
 * Fits, cleans, joins, splits and trims NURBS curves held in the fields adkc, adkd and acdr, which
 * LoadData fills from a degree, a knot array and a control point array. Least-squares fitting
 * averages chord-length parameters into a clamped knot vector. It builds one basis-function row
 * per data point, moves the fixed end contributions into a right-hand side, and solves normal
 * equations for the interior control points only. LoadData optionally trims end knots, removes
 * excess knots, clamps the ends and removes degenerate segments, in that order, before
 * UpdateGeometricalAttributes. Merge degree-elevates clones and chains JoinCurves; SplitAt inserts
 * a knot to full multiplicity and cuts both arrays; SubCurve composes two splits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{

    /// <summary>
    /// Nurbs curve
    /// </summary>
    public partial class Curve : NurbsBase,ICurve,ICloneable
    {

        #region Properties

        /// <summary> Index of the edge this curve belongs to </summary>
        public int EdgeIndex
        {
            // Backed by cachedEdgeIndex; SplitAt copies this value explicitly onto the upper piece
            // it builds from scratch.
            get { return cachedEdgeIndex; }
            set { cachedEdgeIndex = value; }
        }

        /// <summary> Flag indicating whether the curve comes from a boolean intersection </summary>
        public bool FromBooleanIntersection
        {
            get { return booleanIntersectionFlag; }
            set { booleanIntersectionFlag = value; }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Builds a knot array of length n + p2 + 1 that begins with 0 and ends with 1. Entries
        /// that internalKnots does not cover keep the array default of 0. Control points are cloned
        /// so the returned array does not share Point4D instances with the input list.
        /// </summary>
        static void PrepareKnotsAndPoints(IList<Point4D> _t, double[] internalKnots, int p2, out double[] _knotVector, out Point4D[] _cPoints)
        {
            int n = _t.Count;

            _cPoints = new Point4D[n];
            _knotVector = new double[n + p2 + 1];

            _knotVector[0] = 0.0;
            // From here p2 is only the write offset, so internal knots land right after the
            // leading 0; the array length above was already fixed from the passed value.
            p2 = 1;
            for (int i = 0; i < internalKnots.Length; i++)
            {
                _knotVector[i + p2] = internalKnots[i];
            }

            _knotVector[_knotVector.Length - 1] = 1.0;

            for (int i = 0; i < n; i++)
            {
                _cPoints[i] = (Point4D)_t[i].Clone();
            }
        }

        /// <summary>
        /// Tests a fit point by point. Each parameter in uBar is refined toward its data point and
        /// written back, so uBar is partly updated when the method returns false early. Refinement
        /// failure or a distance above _maxDist rejects the fit.
        /// </summary>
        bool CheckFit3D(IList<Point3D> _t, double[] uBar, double[] distances, double _maxDist)
        {
            int i;
            int max = _t.Count;
            double uk;
            for (i = 0; i < max; i++)
            {
                uk = uBar[i];
                if (!RefineClosestParameter(_t[i], ref uk, false, out _, out _))
                    return false;

                Point3D pCurve = PointAt(uk);
                distances[i] = Point3D.Distance(pCurve, _t[i]);
                if (distances[i] > _maxDist)
                    return false;

                uBar[i] = uk;
                // Between two samples the curve can bow away from the chord, so the curve point at
                // the averaged parameter is compared with the chord midpoint using ten times the
                // tolerance; e.g. _maxDist 0.01 accepts up to 0.1 here.
                if (i < max - 1) //check intermediate points
                {
                    uk = (uBar[i] + uBar[i + 1]) / 2;
                    pCurve = PointAt(uk);
                    // This overwrites distances[i], so after a successful pass every entry except
                    // the last holds the midpoint distance rather than the sample distance.
                    distances[i] = Point3D.Distance(pCurve, Point3D.MidPoint(_t[i], _t[i + 1]));
                    if (distances[i] > _maxDist * 10)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same test as CheckFit3D for homogeneous points, comparing through the Point3D
        /// conversion; unlike CheckFit3D, the midpoint distance is not stored in distances.
        /// </summary>
        bool CheckFit4D(IList<Point4D> points, double[] uBar, double[] distances, double _maxDist)
        {
            int i;
            int max = points.Count;
            double uk;
            for (i = 0; i < max; i++)
            {
                uk = uBar[i];
                if (!RefineClosestParameter((Point3D)points[i], ref uk, false, out _, out _))
                    return false;
                Point3D pCurve = PointAt(uk);
                distances[i] = Point3D.Distance(pCurve, (Point3D)points[i]);
                if (distances[i] > _maxDist)
                    return false;

                uBar[i] = uk;
                if (i < max - 1) //check intermediate points
                {
                    uk = (uBar[i] + uBar[i + 1]) / 2;
                    pCurve = PointAt(uk);
                    // The midpoint is taken as the average of the two Point4D values before
                    // conversion, not of their converted positions.
                    if (Point3D.Distance(pCurve, (Point3D)((points[i] + points[i + 1]) / 2)) > _maxDist * 10)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Least squares approximation of given data points
        /// </summary>
        /// <param name="Q">Vertices to fit with a curve</param>
        /// <param name="p">Degree of the curve</param>
        /// <param name="n">Number of control points. n has to be less or equal than the number of vertices</param>
        /// <remarks>
        /// Piegl, Les A. "The NURBS book"
        /// </remarks>
        public static Curve LeastSquares(IList<Point3D> Q, int p,int n)
        {
            // Chord-length parameters give each data point a parameter uk that drives both the
            // knot placement and the basis rows of the fit.
            double[] uk; //point parameters
            ChordLengthParametrization(Q, out uk, false);
            double[] _knotVector;
            Point4D[] _cPoints;
            // A failed solve yields null rather than a curve, so callers must check the result.
            if (SolveLeastSquares(Q, p, n, uk, out _knotVector, out _cPoints))
                return new Curve(p, _knotVector, _cPoints, true);
            return null;
        }

        static bool SolveLeastSquares(
            IList<Point3D> _q,
            int p,
            int n,
            double[] uk,
            out double[] knotVector,
            out Point4D[] controlPoints)
        {
            // Every knot starts at 1, so the last p + 1 stay 1 and the end is clamped; the loop
            // below zeroes the first p + 1 to clamp the start.
            knotVector = new double[n + p + 1];
            int i;
            for (i = 0; i < knotVector.Length; i++)
                knotVector[i] = 1;

            // Average number of data points per control point, kept fractional by the cast; e.g.
            // 10 points and 4 control points give 2.5.
            double d = (double)_q.Count / n;
            for (i = 0; i <= p; i++)
                knotVector[i] = 0;
            // Interior knot p + i is the mean of p interpolated parameters. Trace with 10 points,
            // n = 5, p = 2, d = 2: i = 1 averages uk[2] and uk[4], i = 2 averages uk[4] and uk[6],
            // giving knots 0,0,0,k3,k4,1,1,1, which is n + p + 1 = 8 values.
            for (i = 1; i < n - p; i++)
            {
                knotVector[p + i] = 0;

                for (int j = i; j < i + p; j++)
                {
                    // k2 is the whole part of j·d and unusedI its fraction; the sum blends uk[pos]
                    // and uk[k2] by that fraction, so a whole-number d reduces to uk[k2] alone.
                    int k2 = (int)(j * d);
                    double unusedI = j * d - k2;
                    int pos = (int)((j - 1) * d);
                    knotVector[p + i] += unusedI * uk[pos] + (1 - unusedI) * uk[k2];
                }
                // Dividing by p turns the sum of p samples into their average, keeping each
                // interior knot inside the range of the averaged parameters.
                knotVector[p + i] /= p;
            }

            return SolveLeastSquares(_q, p, n, uk, knotVector, out controlPoints);
        }

        static bool SolveLeastSquares(
            IList<Point3D> _q, //points
            int p, //degree
            int n, //number of control points
            double[] uk, //params
            double[] knotVector,
            out Point4D[] controlPoints)
        {
            // Stays null on every failure path so callers see no partial result.
            controlPoints = null;
            int i, j, k, L;
            int count = _q.Count;

            // Find z
            Geometry.Equation[] eqs = new Geometry.Equation[count];     // set of equations
            Point3D[] zTemp = new Point3D[n];
            for (i = 0; i < count; i++)
            {
                // Each data point gets a sparse row with p + 1 nonzero basis values at columns
                // span − p through span; only those columns can influence that point.
                int span = KnotVectorExtender.FindSpan(knotVector, n - 1, p, uk[i]);
                double[] funcs = KnotVectorExtender.BasisFuns(knotVector, span, uk[i], p); // Piegl & Tiller p30
                eqs[i] = new Geometry.Equation(p + 1);
                for (L = 0; L <= p; L++)
                    eqs[i].Add(span - p + L, funcs[L]);
            }

            // response vector
            Point3D[] R = new Point3D[count];
            // The first and last control points are fixed to the first and last data points, so
            // their contribution is moved to the right side: R[k] = Q[k] − N0(uk)·Q[0] −
            // Nn−1(uk)·Q[last]. A coefficient with Pos −1 marks a column with no entry in that
            // row.
            for (k = 0; k < count; k++)
            {
                Point3D temp = Point3D.Origin;
                Geometry.Coefficient coeff = eqs[k][n - 1];
                if (coeff.Pos != -1)
                    temp = coeff.Val * _q[count - 1];

                R[k] = _q[k] - eqs[k][0].Val * _q[0] - temp;
            }

            // intervene on equation system to minimize the sum of weighted squared distances between original points and approximating curve
            for (i = 0; i < n; i++)
            {
                // zTemp[i] accumulates the sum over data points of N_i(uk)·R[k], the right-hand
                // side of the normal equations for column i.
                zTemp[i] = new Point3D();
                for (k = 0; k < count; k++)
                {
                    Geometry.Coefficient coeff = eqs[k][i];
                    if (coeff.Pos != -1)
                        zTemp[i] += coeff.Val * R[k];
                }

                Point3D z = zTemp[i];
                // A right-hand side that is zero in all three coordinates, for any column
                // including the two end columns, makes the fit report failure.
                if (Math.Abs(z.X) < 1e-12 && Math.Abs(z.Y) < 1e-12 && Math.Abs(z.Z) < 1e-12)
                    return false;
            }

            controlPoints = new Point4D[n];

            // One row per interior control point, holding its right-hand side; the solvers below
            // overwrite these rows with the solution.
            double[,] cp = new double[n - 2, 3];
            for (i = 1; i < n - 1; i++)
            {
                Point3D z = zTemp[i];
                cp[i - 1, 0] = z.X;
                cp[i - 1, 1] = z.Y;
                cp[i - 1, 2] = z.Z;
            }

            // find control points
            if (n - 2 > 4 && n > p + 1)
            {
                // The banded path keeps only data rows 1 to count − 2 and drops the first and last
                // columns. It forms N^T·N with bandwidth 2p + 1 and solves it with p sub- and p
                // super-diagonals. The copied array shares its Equation objects with eqs, so
                // RemoveAt changes those rows too, and eqs is not read again afterwards.
                Geometry.Equation[] eqsTemp = new Geometry.Equation[count - 2];
                Array.Copy(eqs, 1, eqsTemp, 0, count - 2);
                foreach (Geometry.Equation eqIt in eqsTemp)
                {
                    eqIt.RemoveAt(n - 1);
                    eqIt.RemoveAt(0);
                }
                if (!SolveBandSystem(Geometry.Matrix.Multiply(Geometry.Matrix.Transpose(n - 2, count - 2, eqsTemp), eqsTemp, p + p + 1), ref cp, p, p))
                    return false;
            }
            else
            {
                // Dense fallback for small systems: the same window of rows and columns is copied
                // into a full matrix, and N^T·N is solved in place into cp.
                double[,] eqsD = BuildCoefficientMatrix(eqs, 1, 1, count - 2, n - 2);
                if (!LinearSystemSolve(Geometry.Matrix.Multiply(Geometry.Matrix.Transpose(eqsD), eqsD), ref cp))
                    return false;
            }

            // Solved rows fill control point slots 1 to n − 2, leaving the two end slots for the
            // fixed data points.
            for (j = 0; j < n - 2; j++)
            {
                controlPoints[j + 1] = new Point4D(cp[j, 0], cp[j, 1], cp[j, 2]);
            }

            // With clamped knots the curve therefore passes exactly through the first and last
            // data points.
            controlPoints[0] = new Point4D(_q[0]);//copy the first
            controlPoints[n - 1] = new Point4D(_q[count - 1]);//copy the last
            return true;
        }

        /// <summary>
        /// Homogeneous twin of SolveLeastSquares. W is solved as a fourth column alongside X, Y and
        /// Z, but the zero-right-side test ignores W. The banded branch is chosen on n − 2 &gt; 4
        /// alone.
        /// </summary>
        static bool SolveLeastSquaresWeighted(
            IList<Point4D> _q,
            int p,
            int n,
            double[] uk,
            double[] knotVector,
            out Point4D[] controlPoints)
        {
            controlPoints = null;
            int i, k, L;
            double[,] cp;
            int count = _q.Count;

            // Find z
            Geometry.Equation[] eqs = new Geometry.Equation[count];     // set of equations
            Point4D[] zTemp = new Point4D[n];
            for (k = 0; k < count; k++)
            {
                int span = KnotVectorExtender.FindSpan(knotVector, n - 1, p, uk[k]);
                double[] funcs = KnotVectorExtender.BasisFuns(knotVector, span, uk[k], p); // Piegl & Tiller p30
                eqs[k] = new Geometry.Equation(p + 1);
                for (L = 0; L <= p; L++)
                    eqs[k].Add(span - p + L, funcs[L]);
            }

            // response vector
            Point4D[] R = new Point4D[count];
            // Same end elimination as the 3D version, done on Point4D values so the W component is
            // carried through.
            for (k = 0; k < count; k++)
            {
                Point4D temp = new Point4D(0, 0, 0, 0);
                Geometry.Coefficient coeff = eqs[k][n - 1];
                if (coeff.Pos != -1)
                    temp = coeff.Val * _q[count - 1];

                R[k] = _q[k] - eqs[k][0].Val * _q[0] - temp;
            }

            // intervene on equation system to minimize the sum of weighted squared distances between original points and approximating curve
            for (i = 0; i < n; i++)
            {
                zTemp[i] = new Point4D();

                for (k = 0; k < count; k++)
                {
                    Geometry.Coefficient coeff = eqs[k][i];
                    if (coeff.Pos != -1)
                        zTemp[i] += coeff.Val * R[k];
                }

                Point4D z = zTemp[i];
                if (Math.Abs(z.X) < 1e-12 && Math.Abs(z.Y) < 1e-12 && Math.Abs(z.Z) < 1e-12)
                    return false;
            }

            controlPoints = new Point4D[n];
            cp = new double[n - 2, 4];
            for (i = 1; i < n - 1; i++)
            {
                Point4D z = zTemp[i];
                cp[i - 1, 0] = z.X;
                cp[i - 1, 1] = z.Y;
                cp[i - 1, 2] = z.Z;
                cp[i - 1, 3] = z.W;
            }

            // find control points
            if (n - 2 > 4)
            {
                Geometry.Equation[] eqsTemp;
                // References are copied, so removing the end columns below also alters the rows in
                // eqs; they are not used after this.
                eqsTemp = new Geometry.Equation[count - 2];
                Array.Copy(eqs, 1, eqsTemp, 0, count - 2);
                foreach (Geometry.Equation eqIt in eqsTemp)
                {
                    eqIt.RemoveAt(n - 1);
                    eqIt.RemoveAt(0);
                }
                if (!SolveBandSystem(Geometry.Matrix.Multiply(Geometry.Matrix.Transpose(n - 2, count - 2, eqsTemp), eqsTemp, p + p + 1), ref cp, p, p))
                    return false;
            }
            else
            {
                double[,] eqsD = BuildCoefficientMatrix(eqs, 1, 1, count - 2, n - 2);
                if (!LinearSystemSolve(Geometry.Matrix.Multiply(Geometry.Matrix.Transpose(eqsD), eqsD), ref cp))
                    return false;
            }

            for (k = 0; k < n - 2; k++)
            {
                controlPoints[k + 1] = new Point4D(cp[k, 0], cp[k, 1], cp[k, 2], cp[k, 3]);
            }

            // End points are cloned so the returned curve shares no Point4D instances with the
            // input list.
            controlPoints[0] = (Point4D)_q[0].Clone();//copy the first
            controlPoints[n - 1] = (Point4D)_q[count - 1].Clone();//copy the last
            return true;
        }

        /// <summary>
        /// Copies a rows-by-columns window of the sparse equations, starting at startRow and
        /// startColumn, into a dense matrix; entries without a coefficient stay 0.
        /// </summary>
        static double[,] BuildCoefficientMatrix(Geometry.Equation[] eqs, int startRow, int startColumn, int rows, int columns)
        {
            // Convert Equation matrix into an array of doubles
            double[,] DeqsConv = new double[rows, columns];

            for (int idx = 0; idx < rows; idx++)
            {
                for (int j = 0; j < columns; j++)
                {
                    Geometry.Coefficient coeff = eqs[idx + startRow][j + startColumn];
                    if (coeff.Pos != -1)
                        DeqsConv[idx, j] = coeff.Val;
                }
            }
            return DeqsConv;
        }

        /// <summary>
        /// Greedy knot removal. alphas holds the removal error for each knot, and k holds
        /// multiplicities. firsts and lasts map each span to the range of sample indices in u whose
        /// parameters fall in it. pi accumulates the error already spent at each sample. The
        /// cheapest knot is removed only when every affected sample stays within eps.
        /// </summary>
        void RemoveKnotsWithinTolerance(double[] u, double[] pi, double eps)
        {
            int i, first, last, off;
            double[] alphas = new double[adkd.Length];
            int[] k = new int[adkd.Length];
            int[] firsts = new int[adkd.Length];
            int[] lasts = new int[adkd.Length];
            int r, s, m, mpi, tmp;
            // Sentinel for knots that cannot or should not be removed; a minimum equal to it ends
            // the loop.
            double infinity = 1e+20;
            int fout;
            int mult;
            double[] temp = new double[u.Length];
            double[] newCPs = new double[u.Length];

            // Init Knot Values
            for (first = 0; first < alphas.Length; first++)
                alphas[first] = infinity;

            //alphas and knots multiplicity
            mult = 1;   //multiplicity (i.e. number of equal knots) for a given knot index
            // Only the last knot of a run of equal values gets a real error, computed with the
            // run's multiplicity; e.g. for knots 0.5, 0.5, 0.7 the first 0.5 gets infinity and the
            // second gets the error for multiplicity 2.
            for (i = adkc + 1; i < ControlPointCount(); i++)
            {
                if (adkd[i] < adkd[i + 1])
                {
                    alphas[i] = ComputeRemovalError(i, mult);
                    k[i] = mult;
                    mult = 1;
                }
                else
                {
                    alphas[i] = infinity;
                    k[i] = 1;
                    mult++;
                }
            }

            // lasts defaults to the last sample so spans with no samples still give a valid upper
            // bound.
            firsts[0] = 0;
            for (off = 0; off < lasts.Length; off++)
                lasts[off] = u.Length - 1;
            // Init first and last
            for (mpi = 0; mpi < u.Length; mpi++)
            {
                // firsts keeps the first sample seen in each span. lasts keeps one past the last
                // sample seen, capped at the final index.
                int span = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u[mpi]);
                if (firsts[span] == 0)
                    firsts[span] = mpi;
                if (mpi + 1 < u.Length)
                    lasts[span] = mpi + 1;
            }

            // Terminates because each accepted removal shrinks the curve, and between removals
            // each rejection turns one finite error into infinity.
            while (true)
            {
                double e;
                // Ties go to the later index because FindMinimumIndex compares with <=.
                int index = FindMinimumIndex(alphas);
                if (alphas[index] == infinity)
                { // no more removable knots
                    break;
                }

                tmp = index;
                // A removal affects only the basis functions around the knot, so the span window
                // is clamped to degree + 1 through the last control index and then mapped to
                // sample ranges.
                first = Math.Max(tmp - adkc, adkc + 1);
                last = Math.Min((tmp + adkc) - k[tmp + adkc] + 1, LastControlIndex());

                first = firsts[first];
                last = lasts[last];

                bool shouldResize = true;

                //Calculate new control points to keep shape
                for (i = first; i <= last; i++)
                {
                    s = k[tmp];   //number of same knots u[tmp] = u[tmp+1] = u[tmp+2]
                    // The bound added to each sample is the removal error scaled by one basis
                    // function at that sample. The parity of degree + multiplicity selects which
                    // function is used, and the odd case blends it by the knot ratio aux4.
                    if ((adkc + s) % 2 == 0)
                    {
                        e = u[i];
                        r = (adkc + s) / 2;
                        temp[i] = KnotVectorExtender.OneBasisFun(adkd, tmp - r, e, adkc) * alphas[tmp];
                    }
                    else
                    {
                        e = u[i];
                        r = ((adkc + s) + 1) / 2;
                        double aux4 = (adkd[tmp] - adkd[tmp - r + 1]) / (adkd[tmp - r + adkc + 2] - adkd[tmp - r + 1]);
                        temp[i] = (1 - aux4) * KnotVectorExtender.OneBasisFun(adkd, tmp - r + 1, e, adkc) * alphas[tmp];
                    }

                    // A sample whose accumulated error would exceed eps rejects this knot without
                    // changing pi.
                    newCPs[i] = temp[i] + pi[i];
                    if (newCPs[i] > eps)
                    { // out of tolerance
                        shouldResize = false;
                        alphas[tmp] = infinity;  // skip this index
                        break;
                    }
                }

                if (shouldResize)
                {
                    // Removes one copy of the knot at tmp; the multiplicity is passed so the
                    // removal handles the whole run correctly.
                    RemoveKnot(tmp, k[tmp], 1); // changes also the control point values (resizes)

                    // update the position
                    for (s = first; s <= last; s++)
                        pi[s] = newCPs[s];

                    // Once there are only degree + 1 control points, no interior knot is left to
                    // remove.
                    if (ControlPointCount() <= adkc + 1)
                        break; //there can be no more knots

                    // Span indices after the removal point changed, so sample ranges are rebuilt
                    // for the affected spans only.
                    first = firsts[tmp - adkc - 1];
                    last = lasts[tmp - k[tmp]];

                    // reset span indices
                    int previousSpan = -1;
                    for (m = first; m <= last; m++)
                    {
                        int spanTemp = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u[m]);
                        if (spanTemp != previousSpan) // first knot of the span
                            firsts[spanTemp] = m;
                        if (m + 1 < u.Length)
                            lasts[spanTemp] = m + 1;

                        previousSpan = spanTemp;
                    }

                    // Move following aux entries if indices are changed
                    for (m = tmp - k[tmp] + 1; m < firsts.Length - 1; m++)
                    {
                        firsts[m] = firsts[m + 1];
                        lasts[m] = lasts[m + 1];
                    }

                    // One span fewer exists after a removal, so both maps shrink by one after
                    // shifting the later entries down.
                    Array.Resize(ref firsts, firsts.Length - 1);
                    Array.Resize(ref lasts, lasts.Length - 1);

                    // Update neighbors aux
                    first = Math.Max(tmp - adkc, adkc + 1);
                    // Errors of neighbouring knots depend on the new control points, so they are
                    // recomputed with the same run logic as the initial pass.
                    last = Math.Min((tmp + adkc) - k[tmp] + 1, ControlPointCount());

                    int kt = k[first];
                    for (i = first; i <= last; i++)
                    {
                        if (adkd[i] < adkd[i + 1])
                        {
                            alphas[i] = ComputeRemovalError(i, kt);
                            k[i] = kt;
                            kt = 1;
                        }
                        else
                        {
                            alphas[i] = infinity;
                            k[i] = 1;
                            kt = kt + 1;
                        }
                    }

                    // Later entries shift down one place so that alphas indices follow the
                    // shortened knot array.
                    for (fout = last + 1; fout < alphas.Length - 1; fout++)
                    {
                        alphas[fout] = alphas[fout + 1];
                        k[fout] = k[fout + 1];
                    }

                    Array.Resize(ref alphas, alphas.Length - 1);
                }
                else
                    alphas[tmp] = infinity; // skip this index

            } //end while
        }

        /// <summary>
        /// Estimates how far the curve would move if the knot at ind, with multiplicity k, were
        /// removed once. Control points are rebuilt from both ends toward the middle with the usual
        /// alpha ratios until the two fronts meet.
        /// </summary>
        double ComputeRemovalError(int ind, int k)
        {
            int i;

            // pw. initialize coeffs
            Point4D[] pw = new Point4D[adkd.Length];

            // p2 is degree + 1, the knot offset used in the alpha ratios.
            int p2 = adkc + 1;
            i = ind - k;
            int index = ind - adkc;
            int indexOffset = index - 1;
            double e = adkd[ind];
            pw[0] = acdr[indexOffset];
            pw[i + 1 - indexOffset] = acdr[i + 1];
            int k1 = index, k2 = i;

            int left = 1, right = i - indexOffset;
            // The left front solves forward with alfa and the right front solves backward with
            // alfa2; each step moves both one index inward.
            while (k2 - k1 > 0)
            {
                double alfa = (e - adkd[k1]) / (adkd[k1 + p2] - adkd[k1]);
                double alfa2 = (e - adkd[k2]) / (adkd[k2 + p2] - adkd[k2]);
                pw[left] = (acdr[k1] - (1 - alfa) * pw[left - 1]) / alfa;
                pw[right] = (acdr[k2] - alfa2 * pw[right + 1]) / (1 - alfa2);
                k1++;
                left++;
                k2--;
                right--;
            }

            // The fronts crossed, so the error is the gap between the two rebuilt points that
            // should coincide.
            if (k2 - k1 < 0)
                return Point3D.Distance(pw[left - 1].Euclid, pw[right + 1].Euclid);

            // The fronts met on one index, so that original control point is compared with a blend
            // of its two rebuilt neighbours.
            double aa = (e - adkd[k1]) / (adkd[k1 + p2] - adkd[k1]);
            return Point3D.Distance(acdr[k1].Euclid, aa * pw[left + 1].Euclid + (1 - aa) * pw[left - 1].Euclid);
        }

        /// <summary>
        /// Returns the index of the smallest value, taking the last one on ties; e.g. [3, 1, 1]
        /// gives 2.
        /// </summary>
        static int FindMinimumIndex(double[] values)
        {
            double min = values[0];
            int indexOfMin = 0;
            for (int i = 1; i < values.Length; ++i)
            {
                // The <= lets later equal values replace earlier ones.
                if (values[i] <= min)
                {
                    min = values[i];
                    indexOfMin = i;
                }
            }
            return indexOfMin;
        }

        /// <summary>
        /// Removes interior knots whose multiplicity exceeds the degree
        /// </summary>
        void RemoveExcessKnots()
        {
            // Counts the length of the current run of equal interior knots; the first and last two
            // positions are skipped.
            int multiplicity = 0;
            for (int i = 0; i < adkd.Length - 1; i++)
            {
                if (i > 0 && i < adkd.Length - 2)
                {
                    if (adkd[i] != adkd[i + 1])
                        multiplicity = 1;
                    else
                        multiplicity++;

                    // When a run exceeds the degree, one copy is removed. The counter and i step
                    // back so the same position is tested again against the shortened knot array;
                    // e.g. degree 2 with 0.5 three times removes one copy.
                    if (multiplicity > adkc)
                    {
                        RemoveKnot(i + 1, multiplicity, 1);
                        multiplicity--;
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Reduces the multiplicity of the first and last knot to degree + 1
        /// </summary>
        void TrimEndMultiplicity()
        {
            // Only leading or trailing knot runs longer than degree + 1 are shortened; e.g. degree
            // 3 with five leading zeros drops one knot.
            int length = adkd.Length;
            int i, j, m, n, startExcess, endExcess;
            double[] newKnots;
            Point4D[] newPoints;

            // The excess count is taken from the front run before the array is replaced, then the
            // end run is measured on the new array.
            int startMultiplicity = KnotVectorExtender.Multiplicity(adkd, 0);
            if (startMultiplicity > adkc + 1)
            {
                startExcess = startMultiplicity - adkc - 1;
                newKnots = new double[length - startExcess];
                for (i = 0; i < newKnots.Length; i++)
                    newKnots[i] = adkd[i + startExcess];

                // Control points are dropped only when their count matches the knot count minus
                // degree minus 1; otherwise only the knots are trimmed.
                if (acdr.Length == length - adkc - 1)
                {
                    newPoints = new Point4D[acdr.Length - startExcess];
                    for (j = 0; j < newPoints.Length; j++)
                        newPoints[j] = acdr[j + startExcess];
                    acdr = newPoints;
                }

                adkd = newKnots;
            }

            length = adkd.Length;
            int endMultiplicity = KnotVectorExtender.Multiplicity(adkd, length - 1);
            if (endMultiplicity > adkc + 1)
            {
                endExcess = endMultiplicity - adkc - 1;
                double[] trimmedKnots = new double[length - endExcess];
                for (m = 0; m < length - endExcess; m++)
                    trimmedKnots[m] = adkd[m];

                if (acdr.Length == length - adkc - 1)
                {
                    Point4D[] trimmedPoints = new Point4D[acdr.Length - endExcess];
                    for (n = 0; n < acdr.Length - endExcess; n++)
                        trimmedPoints[n] = acdr[n];
                    acdr = trimmedPoints;
                }

                adkd = trimmedKnots;
            }
        }

        void RemoveSimilarKnots()
        {
            // The minimum distance is computed once from the knot vector before any removal.
            double min = KnotVectorExtender.MinAcceptableKnotDistance(adkd, adkc);

            int i;
            do
            {
                i = adkd.Length;
                // At most one group of similar knots is removed per call, because the branch
                // returns after RemoveKnot; when none is found, the length is unchanged and the
                // loop exits.
                if (KnotVectorExtender.GetFirstSimilarKnotIndex(adkd, adkc, min, out int knotSpan, out int mult))
                {
                    // The knot array is cloned first so RemoveKnot does not write into an array
                    // possibly shared with another curve.
                    var newKv = (double[])adkd.Clone();
                    adkd = newKv;

                    Point4D[] newCp = new Point4D[ControlPointCount()];
                    CopyPoints(acdr, ref newCp);

                    RemoveKnot(knotSpan, mult, mult);
                    return;
                }
            } while (i != adkd.Length);
        }

        /// <summary>
        /// Removes coincident control points, rebuilding the curve from its non degenerate segments when needed
        /// </summary>
        void RemoveDegenerateSegments()
        {
            // Scans the control points for coincident neighbours; if any are found, the curve is
            // rebuilt from its nonzero-length Bézier pieces.
            int i, j, f;
            List<Point4D> kept = new List<Point4D>();
            kept.Add(acdr[0]);
            Point4D previous = null;

            for (i = 0; i < LastControlIndex(); i++)
            {
                Point4D current = acdr[i];
                Point4D next = acdr[i + 1];
                // Exact comparison: only truly coincident points count as degenerate.
                if (Point4D.Distance(current, next) != 0)
                {
                    kept.Add(next);
                    previous = current;
                }
                else if (i < LastControlIndex() - 1)
                {
                    // Looks ahead for the first point different from current. The for loop
                    // increments j once more after finding it, so i = j − 2 followed by i++
                    // resumes the scan at that point.
                    j = i + 2;
                    for (bool found = false; j != LastControlIndex() + 1 && !found; j++)
                    {
                        Point4D other = acdr[j];
                        if (Point4D.Distance(current, other) != 0)
                        {
                            Line before = null;
                            if (previous != null)
                                before = new Line(previous.Euclid, (Point3D)current);

                            Line after = new Line((Point3D)current, other.Euclid);
                            // If the incoming and outgoing directions are not collinear, the run
                            // up to the found point is kept so the corner survives; otherwise only
                            // the distinct point is kept.
                            if (previous != null && !Segment3D.AreCollinear(new Segment3D(before.StartPoint, before.EndPoint), new Segment3D(after.StartPoint, after.EndPoint)))
                            {
                                for (f = i + 1; f <= j; f++)
                                    kept.Add(acdr[f]);
                                previous = current;
                            }
                            else
                            {
                                kept.Add(other);
                                previous = current;
                            }

                            found = true;
                        }
                    }

                    i = j - 2;
                }
            }

            // A kept count different from the control point count triggers the rebuild.
            if (kept.Count != ControlPointCount())
            {
                List<ICurve> pieces = new List<ICurve>();
                foreach (Curve piece in Decompose())
                {
                    // Pieces shorter than 1e-12 are the degenerate ones being dropped.
                    if (piece.Length() > 1e-12)
                        pieces.Add(piece);
                }

                if (pieces.Count > 0)
                {
                    Curve merged = Merge(pieces, false, true);
                    // The merged curve is adopted only if it has fewer control points, so the
                    // rebuild never enlarges the curve.
                    if (merged.acdr.Length < acdr.Length)
                    {
                        adkc = merged.adkc;
                        adkd = merged.adkd;
                        acdr = merged.acdr;
                    }
                }
            }
        }

        static void CopyPoints(Point4D[] source, ref Point4D[] target)
        {
            // Clones each source point into the same slot; target must be at least as long as
            // source.
            for (int count = source.GetLength(0), i = 0; i < count; i++)
            {
                target[i] = (Point4D)source[i].Clone();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the internal NURBS attributes for this instance.
        /// </summary>
        /// <param name="degree">Degree of this NURBS curve.</param>
        /// <param name="knotVector">Knot vector of this NURBS curve.</param>
        /// <param name="controlPoints">Controls points of the new NURBS curve.</param>
        /// <param name="clampEasily">'True' to clean up the knot vector, clamp the ends and remove degenerate segments.</param>
        internal void LoadData(int degree, double[] knotVector, Point4D[] controlPoints, bool clampEasily)
        {
            // The arrays are stored by reference, so later cleanup that works in place acts on the
            // caller's arrays.
            adkc = degree;
            adkd = knotVector;
            acdr = controlPoints;

            if (clampEasily)
            {
                // End multiplicity is trimmed before the structure check, so overlong clamped ends
                // alone do not cause the exception.
                TrimEndMultiplicity();

                if (!HasValidStructure())
                {
                    RemoveExcessKnots();

                    if (!HasValidStructure())
                        throw new EyeshotException(StringResources.GetString(923174587));
                }

                // Clamping only the end that is not already clamped avoids changing a correct end.
                KnotVectorExtender.IsClamped(adkd, adkc, ControlPointCount(), out bool isStartClamped, out bool isEndClamped);
                ClampEnds(!isStartClamped, !isEndClamped);

                // Removes overlapped control points
                if (ControlPointCount() > adkc + 1) // only if there are more control points than (degree +1)
                    RemoveDegenerateSegments();
            }

            // Runs whether or not cleanup was requested, so derived attributes always match the
            // stored arrays.
            UpdateGeometricalAttributes();
        }

        /// <summary>
        /// Resizes curve control points and knot vector
        /// </summary>
        /// <param name="n">number of control points</param>
        /// <param name="deg">degree</param>
        public void Resize(int n, int deg)
        {
            // All previous contents are discarded; the new arrays hold null points and zero knots
            // until filled.
            adkc = deg;
            acdr = new Point4D[n];
            adkd = new double[n + adkc + 1];
        }


        /// <summary>
        /// Resizes curve control points and knot vector keeping values already computed
        /// </summary>
        /// <param name="n">number of control points</param>
        /// <param name="deg">degree</param>
        public void ResizeKeep(int n, int deg)
        {
            // Keeps existing entries up to the new sizes, so a prefix of the curve survives
            // truncation.
            adkc = deg;
            Array.Resize(ref acdr, n);
            Array.Resize(ref adkd, n + adkc + 1);
        }

        /// <summary> 
        /// Refit span with more knots
        /// </summary>
        /// <param name="values">values to be added to knotVector (assumed sorted)</param>  
        internal void InsertKnotsFrom(double[] values)
        {
            // Merge-walks the sorted values against the knot vector and collects only values not
            // already present, then refines with them.
            int aIndex, knotVectorIndex;
            // extract knots not already included
            double[] extractedKnots = new double[values.Length];
            bool shouldBreak = false;

            int i = 0;
            aIndex = i;
            knotVectorIndex = i;
            int indexOfAdded = i;

            while (!shouldBreak)
            {
                // Values within 1e-12 of the current knot match it, and both indices advance. A
                // repeated value therefore adds nothing only while the knot vector has an equal
                // run to pair it with.
                if (Math.Abs(values[aIndex] - adkd[knotVectorIndex]) < 1E-12)
                {
                    aIndex++; 
                    knotVectorIndex++;
                }
                else if (values[aIndex] > adkd[knotVectorIndex])
                {
                    knotVectorIndex++;
                }
                else
                {
                    extractedKnots[indexOfAdded++] = values[aIndex];
                    aIndex++;
                }

                // The walk stops when either array runs out. Trace with knots 0,0,0.5,1,1 and
                // values 0.25,0.5,0.75: 0.25 and 0.75 are collected and 0.5 is skipped.
                shouldBreak = knotVectorIndex >= adkd.Length || !(aIndex < values.Length);
            }
            Array.Resize(ref extractedKnots, indexOfAdded);

            if (extractedKnots.Length != 0)
                RefineKnotVector(extractedKnots);
        }

        /// <summary>
        /// Merges two curves cl and cu into a single curve (cl,cu)
        /// </summary>
        /// <param name="cl">lower curve</param>
        /// <param name="cu">upper curve</param>
        public static Curve Merge(ICurve cl, ICurve cu)
        {
            // Uses the list overload, which cleans knots and resets domains.
            return (Merge(new[] { cl, cu }));
        }

        /// <summary>
        /// Concatenates two curves of equal degree, where second is expected to start at first's
        /// end point. The two share one control point, and the join knot keeps multiplicity equal
        /// to the degree.
        /// </summary>
        static Curve JoinCurves(Curve first, Curve second, bool clean)
        {
            bool _continue = devDept.Geometry.Utility.AreEqual(first.Domain.High, second.Domain.Low, first.Domain.Length);

            // When the domains are not contiguous, second's knots are shifted in place so its low
            // equals first's high; Merge passes clones, so the inputs stay untouched.
            if (!_continue)
            {
                double diff = second.Domain.Low;
                for (int i = 0; i < second.adkd.Length; i++)
                {
                    second.adkd[i] += (first.Domain.High - diff);
                }
            }

            // Create the joined curve
            Curve temp = new Curve();
            // Control point count is n1 − 1 + n2 because first's last point is replaced by
            // second's first point.
            temp.Resize(first.ControlPointCount() - 1 + second.ControlPointCount(), first.adkc);

            // Assign control points
            int i1;
            for (i1 = 0; i1 < first.ControlPointCount() - 1; i1++)
                temp.acdr[i1] = first.acdr[i1];

            for (i1 = first.ControlPointCount() - 1; i1 < temp.ControlPointCount(); i1++)
            {
                temp.acdr[i1] = second.acdr[i1 - first.ControlPointCount() + 1];
            }

            // append knot vector values.
            for (i1 = 0; i1 < first.adkd.Length - 1; i1++)
                temp.adkd[i1] = first.adkd[i1];

            // second's knots are taken from index degree + 1 onward. Degree 2 example: 0,0,0,1,1,1
            // and 1,1,1,2,2,2 give 0,0,0,1,1,2,2,2, eight knots for five control points.
            for (i1 = first.adkd.Length - 1; i1 < temp.adkd.Length; i1++)
            {
                temp.adkd[i1] = second.adkd[i1 - (first.adkd.Length) + temp.adkc + 2];
            }

            if (clean)
            {
                // The removal tolerance scales with the control bounding box diagonal, so it is
                // relative to the curve size.
                Size3D tBox = temp.ControlBoundingBox();
                temp.RemoveKnots(tBox.Diagonal * devDept.Geometry.Utility.TOL6);
            }
            temp.UpdateGeometricalAttributes();
            return temp;
        }

        /// <summary>
        /// Merges curves
        /// </summary>
        /// <param name="curves">list of curves</param>
        public static Curve Merge(IList<ICurve> curves)
        {
            return Merge(curves, true);
        }

        /// <summary>
        /// Merges curves
        /// </summary>
        /// <param name="curves">list of curves</param>
        /// <param name="clean">False to avoid edge cleaning after the merging</param>
        /// <param name="resetDomain">Set to false to avoid reset of the domain to [0,1]</param>
        /// <returns></returns>
        public static Curve Merge(IList<ICurve> curves, bool clean, bool resetDomain = true)
        {
            // make curve array and set each degree equal
            List<Curve> curvesAsNurbs = new List<Curve>(curves.Count);
            // Zero-length inputs are skipped; the others are cloned or converted and raised to the
            // largest degree found.
            Curve c;
            int unifyDeg = 0;
            
            foreach (ICurve curveAux in curves)
            {
                if (curveAux.Length() < 1e-12)
                    continue; // do not consider zero-length curves
                c = (curveAux is Curve) ? (Curve)curveAux.Clone() : curveAux.GetNurbsForm();
                // Offsetting moves each curve's domain to start at 0 without rescaling; JoinCurves
                // then shifts each next curve to continue where the previous one ends.
                if (resetDomain)
                    KnotVectorExtender.Offset(c.adkd, -c.Domain.Low);

                curvesAsNurbs.Add(c);

                // evaluate max degree
                if (unifyDeg < c.adkc)
                    unifyDeg = c.adkc;
            }

            // Degree elevation must happen before joining because JoinCurves uses first's degree
            // for the merged result.
            foreach (Curve curve in curvesAsNurbs)
            {
                if (curve.adkc < unifyDeg)
                    curve.DegreeElevate(unifyDeg - curve.adkc);
            }

            // Common degree of curves accomplished.

            // Lets make an unique One
            Curve curveUnique = curvesAsNurbs[0];
            // Curves are folded left to right, so the order of the list sets the order along the
            // merged curve.
            for (int i = 1; i < curvesAsNurbs.Count; i++)
            {
                Curve curve = curvesAsNurbs[i];
                curveUnique = JoinCurves(curveUnique, curve, clean);
            }

            return curveUnique;
        }

        /// <summary>
        /// Split the curve starting from parameter u
        /// </summary>
        /// <param name="u">split parameter</param>
        /// <param name="lower">lower side</param>
        /// <param name="upper">upper side</param>
        // Piegl & Tiller algo A5.1 p149-150
        public bool SplitAt(double u, out ICurve lower, out ICurve upper)
        {
            // Only parameters strictly inside the domain, beyond tolerance from both ends, can
            // split; otherwise both outputs are null.
            if (u > Domain.Low && (!Geometry.Utility.AreEqual(u, Domain.Low, Domain.Length)))
            {
                if (u < Domain.High && (!Geometry.Utility.AreEqual(u, Domain.High, Domain.Length)))
                {
                    int i, k, j, mpi;
                    double[] tempAdd;
                    // FindSpanMult may snap u to a knot closer than this distance, which avoids
                    // near-duplicate knots.
                    var eps = KnotVectorExtender.MinAcceptableKnotDistance(adkd, adkc);
                    int multiplicity; //number of duplied knots (same value) - 1
                    KnotVectorExtender.FindSpanMult(adkd, ref u, adkc, eps, out k, out multiplicity);

                    // A multiplicity of degree + 1 leaves nothing to insert and is refused.
                    if (adkc - multiplicity == -1) //The curve is made by horizontal or vertical lines. I cannot split it.
                    {
                        lower = null;
                        upper = null;
                        return false;
                    }

                    // Inserting u degree − multiplicity times brings its multiplicity up to the
                    // degree; e.g. a cubic with a new u inserts it three times.
                    tempAdd = new double[adkc - multiplicity];
                    
                    // add the parameter p-s times
                    for (i = 0; i < tempAdd.Length; i++)
                        tempAdd[i] = u;

                    Curve Ctemp = (Curve)Clone();
                    
                    if (tempAdd.Length != 0)
                        Ctemp.RefineKnotVector(tempAdd);

                    // find span
                    KnotVectorExtender.FindSpanMult(Ctemp.adkd, u, adkc, out k, out multiplicity);
                    // k is the index of the control point shared by both halves: the last of lower
                    // and the first of upper.
                    k = k - adkc;

                    // split CP and knots
                    Curve C2 = new Curve();
                    // Upper takes the trailing control points and knots from index k onward,
                    // copied from the end backward.
                    C2.Resize(Ctemp.acdr.Length - k, adkc);

                    j = Ctemp.ControlPointCount() - 1;
                    mpi = C2.ControlPointCount() - 1;
                    while (mpi >= 0)
                    {
                        C2.acdr[mpi] = (Point4D)Ctemp.acdr[j].Clone();
                        mpi--;
                        j--;
                    }

                    j = Ctemp.adkd.Length - 1;
                    mpi = C2.adkd.Length - 1;
                    while (mpi >= 0)
                    {
                        C2.adkd[mpi] = Ctemp.adkd[j];
                        mpi--;
                        j--;
                    }

                    // Upper's knots start with one knot before the run of u; setting it equal to
                    // the next gives degree + 1 copies of u, clamping the start.
                    C2.adkd[0] = C2.adkd[1];

                    //Now cut the original curve
                    Ctemp.ResizeKeep(k + 1, adkc);
                    // Truncating lower leaves degree copies of u at its end; duplicating the last
                    // gives degree + 1, clamping the end.
                    Ctemp.adkd[k + adkc + 1] = Ctemp.adkd[k + adkc];
                    Ctemp.UpdateGeometricalAttributes();
                    C2.UpdateGeometricalAttributes();

                    // The upper curve is built from scratch, so these flags are copied explicitly;
                    // lower is a clone of this curve.
                    C2.EdgeIndex = EdgeIndex;
                    C2.FromBooleanIntersection = FromBooleanIntersection;

                    lower = Ctemp;
                    upper = C2;

                    ((Entity)lower).CopyAttributes(this);
                    ((Entity)upper).CopyAttributes(this);

                    return true;
                }
            }
            lower = null;
            upper = null;
            return false;
        }

        /// <summary>
        /// move control points and knots to have the first knot equal to zero
        /// </summary>
        void TrimStartKnots()
        {
            // Splits at the knot at index degree, as the upper half of SplitAt does, dropping
            // control points and knots before that span.
            double u = adkd[adkc]; 
            int k, s;
            
            KnotVectorExtender.FindSpanMult(adkd, u, adkc, out k, out s);
            k = k - adkc;

            // split CP and knots
            Curve C2 = new Curve();
            C2.Resize(ControlPointCount() - k, adkc);

            int j = ControlPointCount() - 1;
            int mpi = C2.ControlPointCount() - 1;
            while (mpi >= 0)
            {
                C2.acdr[mpi] = (Point4D)acdr[j].Clone();
                mpi--;
                j--;
            }


            j = adkd.Length - 1;
            mpi = C2.adkd.Length - 1;
            while (mpi >= 0)
            {
                C2.adkd[mpi] = adkd[j];
                mpi--;
                j--;
            }

            // Makes the knot vector start with degree + 1 equal values, the same clamping step as
            // in SplitAt.
            C2.adkd[0] = C2.adkd[1];
            adkd = C2.adkd;
            acdr = C2.acdr;
        }

        /// <summary>
        /// move control points and knots to have the last knot equal to the one 
        /// </summary>
        void TrimEndKnots()
        {
            // Truncates at the knot at index ControlPointCount(), as the lower half of SplitAt
            // does, and repeats the last kept knot to clamp the end.
            double u = adkd[ControlPointCount()]; 
            int h, s;
            
            KnotVectorExtender.FindSpanMult(adkd, u, adkc, out h, out s);
            Curve Ctemp = (Curve)Clone();

            h = h - adkc;

            Ctemp.ResizeKeep(h + 1, adkc);
            Ctemp.adkd[h + adkc + 1] = Ctemp.adkd[h + adkc];

            adkd = Ctemp.adkd;
            acdr = Ctemp.acdr;
        }

        /// <summary>
        /// trim curve using parameters
        /// </summary>
        /// <param name="uStart">lower parameter value</param>
        /// <param name="uEnd">upper parameter value</param>
        /// <param name="sub">return value. The trimmed curve.</param>
        public virtual bool SubCurve(double uStart, double uEnd, out ICurve sub)
        {
            sub = null;

            // The interval may be adjusted, and the curve's closed flag is passed in; a refused
            // interval returns false with sub null.
            if (!Circle.ClampSubInterval(IsClosed, Domain.Low, Domain.High, Domain.Length, ref uStart, ref uEnd))
                return false;

            ICurve cTemp;
            // Splitting at uStart keeps the upper half. Its knots keep their original values, so
            // uEnd applies to it without conversion.
            if (uStart > Domain.Low && (!Geometry.Utility.AreEqual(uStart, Domain.Low, Domain.Length)))
            {
                if (!SplitAt(uStart, out _, out cTemp))
                    return false;
            }
            else
                cTemp = this;

            // The end split keeps the lower half; ends within tolerance of the domain skip their
            // split.
            if (uEnd < Domain.High && (!Geometry.Utility.AreEqual(uEnd, Domain.High, Domain.Length)))
            {
                if (!((Curve)cTemp).SplitAt(uEnd, out ICurve clTemp, out ICurve _))
                    return false;

                sub = clTemp;
            }
            else
                sub = cTemp;

            ((Entity)sub).CopyAttributes(this);
            return true;
        }

        /// <summary>
        /// trim curve using points
        /// </summary>
        /// <param name="startPt">lower point</param>
        /// <param name="endPt">upper point</param>
        /// <param name="sub">return value. The trimmed curve.</param>
        public virtual bool SubCurve(Point3D startPt, Point3D endPt, out ICurve sub)
        {
            sub = null;
            double uStart, uEnd;

            // Each point is projected to its closest parameter, so points off the curve trim at
            // their projections.
            ClosestPointTo(startPt, out uStart);
            ClosestPointTo(endPt, out uEnd);

            if (SubCurve(uStart, uEnd, out ICurve iSub))
            {
                sub = iSub;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns all curves with the same direction as individual curves.
        /// </summary>
        /// <returns>Array of curves</returns>
        public ICurve[] GetIndividualCurves()
        {
            return new ICurve[] { this };
        }

        /// <summary>
        /// Clones the curve
        /// </summary>
        /// <returns>Cloned curve</returns>
        public override object Clone()
        {
            return new Curve(this, false);
        }

        /// <summary>
        /// Clones the curve together with its tessellation
        /// </summary>
        /// <returns>Cloned curve</returns>
        public override object CloneWithTessellation()
        {
            return new Curve(this, RegenMode != regenType.RegenAndCompile);
        }
       
        #endregion

    }
}
