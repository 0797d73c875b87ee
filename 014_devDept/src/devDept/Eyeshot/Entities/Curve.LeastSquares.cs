/*
 * Fits a NURBS curve to points, reduces its knots and draws it. LeastSquares parameterizes the
 * points by chord length, builds an averaged knot vector, then solves normal equations for the
 * interior control points, with the end control points fixed to the first and last input points.
 * ConcreteProcess removes knots one at a time while each sample point's accumulated error bound,
 * kept in an array the caller supplies, stays within a tolerance. The drawing members render the
 * wire, the control polygon and points, and an optional curvature hair graph filled in by
 * ComputeCurvatureGraph. The tabulated and rotation helpers split curves with runs of p equal
 * interior knots into spans before building surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Point = devDept.Geometry.Point3D;
using Point2 = devDept.Geometry.Point2D;
using Point4 = devDept.Geometry.Point4D;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Serialization;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Curve is a Non-Uniform  Rational B-Spline (NURBS) defined using knots (kts), control points (Pw) and the degree.
    /// The knot vector, an array of ordered values that represent values of the parameter, partitions the interval of the parameter into sub-intervals.
    /// Points defined at either end of the interval are end points, and the knot vector is said to be clamped. The number of control points is defined by the number of knots - order.
    /// A knot vector is said to be uniform if all the knots are equally spaced. Otherwise the vector is said to be non-uniform (NURBS).
    /// Parameterization is valid in set of parameter [0,1].
    /// </summary>
    public partial class Curve : NurbsBase, ICurve
    {
        // Static-------------------------------------------------------------------------
        private static void InterpolateInitCompute(IList<Point> Q, double[] uk, int p, out double[] U, out Point4[] Pw)
        {
            // Builds an initial knot array U of length Q.Count + p + 1 and one Pw entry per point.
            // U[0] is 0, the uk values go from index 1 on, and the last entry is 1. Slots that uk
            // does not reach stay at 0.
            int size = Q.Count;
            Pw = new Point4[size];

            U = new double[size + p + 1];
            U[0] = 0.0;
            int puntoFijo = 1;

            // The offset of 1 keeps the leading 0 at U[0], so uk must have at most U.Length - 2
            // values or the last write overruns.
            for (int i = 0; i < uk.Length; i++)
                U[i + puntoFijo] = uk[i];

            U[U.Length - 1] = 1.0;

            for (int i = 0; i < size; i++)
                Pw[i] = new Point4(Q[i]);
        }

        private static void InterpolateInit4Compute(IList<Point4> Q, double[] uk, int p, out double[] U, out Point4[] Pw)
        {
            // Same as InterpolateInitCompute but for points that already carry a fourth
            // coordinate, so each entry is cloned rather than converted.
            int size = Q.Count;
            Pw = new Point4[size];

            U = new double[size + p + 1];
            U[0] = 0.0;
            int puntoFijo = 1;

            for (int i = 0; i < uk.Length; i++)
                U[i + puntoFijo] = uk[i];

            U[U.Length - 1] = 1.0;

            // Cloning means later edits to Pw do not alter the caller's Q.
            for (int i = 0; i < size; i++)
                Pw[i] = (Point4)(Q[i].Clone());
        }

        private bool IsInterpolatedNurbs(IList<Point> Q, double[] uPrima, double[] distances, double eps)
        {
            // Checks that the curve passes within eps of every point in Q, and within 10 * eps of
            // each midpoint between neighbours. It returns false at the first failure. uPrima
            // gives the starting parameters and is overwritten with the refined ones, and
            // distances receives the measured gaps.
            int size = Q.Count;
            Point P, PU;
            double uPrimaK;
            for (int k = 0; k < size; k++)
            {
                uPrimaK = uPrima[k];
                Vector3D prova1, prova2;
                // FindParameter refines uPrimaK in place from the stored guess; if it fails to
                // converge the curve is treated as not interpolating.
                if (!FindParameter(Q[k], ref uPrimaK, false, out prova1, out prova2))
                    return false;

                P = PointAt(uPrimaK);
                //converged uprimak Newton-Raphson
                distances[k] = Point.Distance(P, Q[k]);
                if (distances[k] > eps)
                    return false; //distance discrepancy from knots and curve 
                         
                uPrima[k] = uPrimaK;


                if (k < size - 1)
                {
                    // The midpoint parameter uses the refined uPrima[k] but the still-unrefined
                    // uPrima[k + 1], since point k + 1 is refined only on the next pass.
                    uPrimaK = (uPrima[k] + uPrima[k + 1]) / 2.0;
                    PU = PointAt(uPrimaK);
                    // Here distances[k] is overwritten with the midpoint gap, so for every point
                    // except the last it ends up holding the midpoint distance, not the point
                    // distance.
                    distances[k] = Point.Distance(PU, (Q[k] + Q[k + 1]) / 2);
                    if (distances[k] > eps * 10.0)
                        return false; //error in distance discrepancy from midpoint knots* 10
                }
            }
            return true;
        }

        private bool IsInterpolated4Nurbs(IList<Point4> Q, double[] uPrima, double[] distances, double eps)
        {
            // Same test as IsInterpolatedNurbs for four-coordinate points, compared through their
            // Point3D casts. The midpoint gap is kept in a local, so distances[k] keeps the
            // point-to-curve distance.
            int size = Q.Count;
            Point P, PU;
            double uPrimaK, distance;
            for (int k = 0; k < size; k++)
            {
                uPrimaK = uPrima[k];
                Vector3D prova1, prova2;
                if (!FindParameter(Q[k], ref uPrimaK, false, out prova1, out prova2))
                    return false;
                P = PointAt(uPrimaK);
                //converged uprimak Newton-Raphson
                distances[k] = Point.Distance(P, (Point)Q[k]);
                if (distances[k] > eps)
                    return false; //distance discrepancy from knots and curve

                uPrima[k] = uPrimaK;


                if (k < size - 1)
                {
                    uPrimaK = (uPrima[k] + uPrima[k + 1]) / 2.0;
                    PU = PointAt(uPrimaK);
                    distance = Point.Distance(PU, (Point)((Q[k] + Q[k + 1]) / 2));
                    if (distance > eps * 10.0)
                        return false; //error in distance discrepancy from midpoint knots and curve
                }
            }
            return true;

        }

        /// <summary>
        /// Curve first inverse approximation
        /// </summary>
        /// <param name="Q">input, Point List to Interpolate</param>
        /// <param name="p">input, parameter curve degree</param>
        /// <param name="n">curve control points, c=n-2, n=c+2</param>
        /// <returns>curve Nurbs Interpolate</returns>
        public static Curve LeastSquares(IList<Point> Q, int p, int n)
        {
            // Parameters come from chord length, so uPrima[i] grows with the distance travelled
            // along the polyline through Q, from 0 at the first point to 1 at the last.
            double[] uPrima;
            NurbsBase.ChordLengthParametrization(Q, out uPrima);

            double[] knots;
            Point4[] Pw;
            if (ComputeInverse(Q, p, n, uPrima, out knots, out Pw))
                return new Curve(p, knots, Pw, true); //true: no update weights

            // Returned when the fit fails, either from a near-zero right-hand side or from a
            // failed solve.
            return null;
        }


        private static bool ComputeInverse(IList<Point> Q, int p, int n, double[] uPrima, out double[] knots, out Point4[] Pw)
        {
            // Clamped knot vector of length n + p + 1: the first p + 1 entries become 0 and the
            // last p + 1 stay at 1, leaving indices p + 1 .. n - 1 to be filled by averaging.
            knots = new double[n + p + 1];
            for (int i = 0; i < knots.Length; i++)
                knots[i] = 1.0;

            // Ratio of sample points to control points, used to map a knot slot to a fractional
            // position in uPrima.
            double deltaKnot = (double)Q.Count / n;
            int k;
            for (int m = 0; m <= p; m++)
                knots[m] = 0.0;

            // Each interior knot is the mean of p blended parameter values. Example: 10 points, n
            // = 5, p = 3 gives deltaKnot = 2 and one interior knot. i = 1, 2, 3 give k = 2, 4, 6
            // with a = 0, so knots[4] = (uPrima[2] + uPrima[4] + uPrima[6]) / 3.
            for (int m = 1; m < n - p; m++)
            {
                knots[p + m] = 0.0;
                for (int i = m; i < m + p; i++)
                {
                    k = (int)(i * deltaKnot);
                    // a is the fractional part of i * deltaKnot; it weights the earlier sample k1
                    // against sample k.
                    double a = i * deltaKnot - k;
                    int k1 = (int)((i - 1) * deltaKnot);
                    knots[p + m] += a * uPrima[k1] +
                                    (1.0 - a) * uPrima[k];
                }

                knots[p + m] /= p;
            }

            return ComputeInverse(Q, p, n, uPrima, knots, out Pw);
        }

        private static bool ComputeInverse(IList<Point> Q, int p, int n, double[] uPrima, double[] knots, out Point4[] Pw)
        {
            Pw = null;
            // Fits n control points to the Q.Count points at parameters uPrima over the given
            // knots. The first and last control points are fixed to Q[0] and Q[size - 1], and the
            // n - 2 interior ones are solved from the normal equations. Returns false if any
            // right-hand side is near zero or the solve fails.
            int size = Q.Count;
            Point3D[] Qw = new Point3D[n];
            Equation[] NikiniInv = new Equation[size];
            Point3D[] R = new Point3D[size];
            int k, index;
            double[,] new_Q = null;
            for (int i = 0; i < size; i++)
            {
                // Each row of NikiniInv holds the p + 1 nonzero basis values at uPrima[i], keyed
                // by control point column index - p + m, so the matrix is stored sparsely by row.
                index = KnotVectorExtender.FindSpan(knots, (n - 1), p, uPrima[i]);
                double[] p1 = KnotVectorExtender.BasisFuns(knots, index, uPrima[i], p);
                NikiniInv[i] = new Equation(p + 1);
                for (int m = 0; m <= p; m++)
                {
                    NikiniInv[i].Add(index - p + m, p1[m]);
                }

                Point3D N0niu = Point3D.Origin;
                // A Coefficient whose Pos is -1 is read as an absent entry, so the last-column
                // term contributes only where that basis function is nonzero.
                Coefficient coefficient = NikiniInv[i][n - 1];
                if (coefficient.Pos != -1)
                {
                    N0niu = coefficient.Val * Q[size - 1];
                }
                // R[i] is the data point minus the contributions of the two fixed end control
                // points, leaving only what the interior control points must explain.
                R[i] = Q[i] - NikiniInv[i][0].Val * Q[0] - N0niu;
            }

            // Qw[k] sums basis value times R over all rows, giving the right-hand side of the
            // normal equations for column k.
            for (k = 0; k < n; k++)
            {
                Qw[k] = new Point3D();
                for (int numEq = 0; numEq < size; numEq++)
                {
                    Coefficient c = NikiniInv[numEq][k];
                    if (c.Pos != -1)
                        Qw[k] += c.Val * R[numEq];
                }

                Point3D qw = Qw[k];
                // If all three coordinates of any column's right-hand side are within 1e-12 of
                // zero, the fit is abandoned. The test also runs for columns 0 and n - 1, which
                // are not solved for.
                if (Math.Abs(qw.X) < 0.000000000001 && Math.Abs(qw.Y) < 0.000000000001 && Math.Abs(qw.Z) < 0.000000000001)
                    return false;
            }

            Pw = new Point4[n];
            // new_Q holds one row per interior control point (columns 1 .. n - 2). It is passed by
            // ref to Invert and read back as the solution.
            new_Q = new double[n - 2, 3];

            for (int j = 1; j < n - 1; j++)
            {
                Point3D pw = Qw[j];
                new_Q[j - 1, 0] = pw.X;
                new_Q[j - 1, 1] = pw.Y;
                new_Q[j - 1, 2] = pw.Z;
            }

            // With more than four unknowns the banded path is used. The normal matrix of a
            // degree-p basis has nonzeros only within p of the diagonal, so bandwidth 2p + 1 with
            // p lower and p upper bands is enough. Smaller systems use a dense copy.
            if (n - 2 > 4)
            {
                // Only rows 1 .. size - 2 enter the matrix, and the first and last columns are
                // dropped, matching the fixed end control points.
                Equation[] freeInv = new Equation[size - 2];
                Array.Copy(NikiniInv, 1, freeInv, 0, size - 2);

                foreach (Equation e in freeInv)
                {
                    e.RemoveAt(n - 1);
                    e.RemoveAt(0);
                }

                if (!(NurbsBase.Invert(Matrix.Multiply(Matrix.Transpose(n - 2, size - 2, freeInv), freeInv, p + p + 1), ref new_Q, p, p)))
                {
                    return false;
                }
            }
            else
            {
                // Dense copy of the same submatrix, rows 1 .. size - 2 by columns 1 .. n - 2, with
                // absent entries left as 0.
                double[,] free = CopyToArray(NikiniInv, 1, 1, size - 2, n - 2);
                if (!(NurbsBase.Invert(Matrix.Multiply(Matrix.Transpose(free), free), ref new_Q)))
                {
                    return false;
                }
            }


            for (int m = 0; m < n - 2; m++)
            {
                Pw[m + 1] = new Point4(new_Q[m, 0], new_Q[m, 1], new_Q[m, 2]);
            }

            // The end control points are set last, straight from the end data points, so the curve
            // starts and ends exactly on Q.
            Pw[0] = new Point4(Q[0]);
            Pw[n - 1] = new Point4(Q[size - 1]);

            return true;
        }

        private static bool ComputeInverse(IList<Point4> Q, int p, int n, double[] uPrima, double[] knots, out Point4[] Pw)
        {
            Pw = null;
            // Same fit as the three-coordinate overload, carrying the fourth coordinate through
            // the right-hand side and the solve.
            int size = Q.Count;
            Point4[] Qw = new Point4[n];
            Equation[] NikiniInv = new Equation[size];
            Point4[] R = new Point4[size];
            int k, index;
            double[,] new_Q = null;
            for (int i = 0; i < size; i++)
            {
                index = KnotVectorExtender.FindSpan(knots, (n - 1), p, uPrima[i]);
                double[] p1 = KnotVectorExtender.BasisFuns(knots, index, uPrima[i], p);
                NikiniInv[i] = new Equation(p + 1);
                for (int m = 0; m <= p; m++)
                {
                    NikiniInv[i].Add(index - p + m, p1[m]);
                }

                Point4 N0niu = new Point4(0, 0, 0, 0);
                Coefficient coefficient = NikiniInv[i][n - 1];
                if (coefficient.Pos != -1)
                {
                    N0niu = coefficient.Val * Q[size - 1];
                }
                R[i] = Q[i] - NikiniInv[i][0].Val * Q[0] - N0niu;
            }

            for (k = 0; k < n; k++)
            {
                Qw[k] = new Point4();
                for (int numEq = 0; numEq < size; numEq++)
                {
                    Coefficient c = NikiniInv[numEq][k];
                    if (c.Pos != -1)
                        Qw[k] += c.Val * R[numEq];
                }

                Point4 qw = Qw[k];
                // Only X, Y and Z are tested, so a right-hand side with a nonzero fourth
                // coordinate alone still counts as near zero.
                if (Math.Abs(qw.X) < 0.000000000001 && Math.Abs(qw.Y) < 0.000000000001 && Math.Abs(qw.Z) < 0.000000000001)
                    return false;
            }

            Pw = new Point4[n];
            new_Q = new double[n - 2, 4];

            for (int j = 1; j < n - 1; j++)
            {
                Point4 pw = Qw[j];
                new_Q[j - 1, 0] = pw.X;
                new_Q[j - 1, 1] = pw.Y;
                new_Q[j - 1, 2] = pw.Z;
                new_Q[j - 1, 3] = pw.W;
            }

            if (n - 2 > 4)
            {
                Equation[] freeInv = new Equation[size - 2];
                Array.Copy(NikiniInv, 1, freeInv, 0, size - 2);

                foreach (Equation e in freeInv)
                {
                    e.RemoveAt(n - 1);
                    e.RemoveAt(0);
                }

                if (!(NurbsBase.Invert(Matrix.Multiply(Matrix.Transpose(n - 2, size - 2, freeInv), freeInv, p + p + 1), ref new_Q, p, p)))
                {
                    return false;
                }
            }
            else
            {
                double[,] free = CopyToArray(NikiniInv, 1, 1, size - 2, n - 2);
                if (!(NurbsBase.Invert(Matrix.Multiply(Matrix.Transpose(free), free), ref new_Q)))
                {
                    return false;
                }
            }

            for (int m = 0; m < n - 2; m++)
            {
                Pw[m + 1] = new Point4(new_Q[m, 0], new_Q[m, 1], new_Q[m, 2], new_Q[m, 3]);
            }

            // End points are cloned so the result does not share Point4 instances with Q.
            Pw[0] = (Point4)Q[0].Clone();
            Pw[n - 1] = (Point4)Q[size - 1].Clone();

            return true;
        }

        private static double[,] CopyToArray(Equation[] A, int startI, int startJ, int sizeI, int sizeJ)
        {
            // Copies a sizeI by sizeJ block of the sparse rows into a dense array, starting at row
            // startI and column startJ. Entries whose Pos is -1 stay 0.
            double[,] array = new double[sizeI, sizeJ];
            for (int i = 0; i < sizeI; i++)
            {
                for (int j = 0; j < sizeJ; j++)
                {
                    Coefficient c = A[i + startI][j + startJ];
                    if (c.Pos != -1)
                        array[i, j] = c.Val;
                }
            }
            return array;
        }


        //Curve Poliline Approximation Reduction

        private void ConcreteProcess(double[] uPrima, double[] toleranceU0, double toleranceU)
        {
            // Greedy knot removal. eu holds, per knot, the error of removing it, and s holds its
            // multiplicity. Each pass takes the smallest finite eu, checks the resulting bound at
            // every affected sample against toleranceU, and either removes the knot once or marks
            // it with max so it is never retried. toleranceU0 is updated in place with each
            // sample's accumulated error.
            int r;  //knots index
            int iInv, s0;
            double[] eu = new double[knots.Length];
            int[] s = new int[knots.Length];
            int[] indicesU = new int[knots.Length];
            int[] indicesUR = new int[knots.Length];
            int j, maxi;
            // 1e20 is the marker for "not removable"; the loop ends once every eu holds it.
            double max = 1e20;
            int NP = uPrima.Length;
            double[] bNew = new double[NP];
            double[] bNew12 = new double[NP];

            for (int i = 0; i < eu.Length; i++)
                eu[i] = max;

            // s0 counts consecutive equal knots. Only the last knot of a run gets a finite eu,
            // with s set to the run length. Example: knots ... 0.5, 0.5, 0.7 give s = 2 at the
            // second 0.5 and eu = max at the first.
            s0 = 1;
            for (int i = p + 1; i < ControlPointsCount(); i++)
            {
                if (knots[i] < knots[i + 1])
                {
                    eu[i] = ComputeCurvatureWithKnotRemoval(i, s0);
                    s[i] = s0;
                    s0 = 1;
                }
                else
                {
                    eu[i] = max;
                    s[i] = 1;
                    s0++;
                }
            }

            // For each span, indicesU stores the first sample index in it and indicesUR the index
            // after its last sample, capped at NP - 1. This lets the loop test only the samples a
            // removal can affect.
            indicesU[0] = 0;
            for (int i = 0; i < indicesUR.Length; i++)
                indicesUR[i] = NP - 1;

            for (int i = 0; i < NP; i++)
            {
                int span = KnotVectorExtender.FindSpan(knots, LastControlPointIndex(), p, uPrima[i]);
                // A 0 entry means unset. Sample 0 is already correct through indicesU[0].
                if (indicesU[span] == 0)
                    indicesU[span] = i;
                if (i + 1 < NP)
                    indicesUR[span] = i + 1;
            }

            while (true)
            {
                double Unew;
                int min = FindMin(eu);
                if (eu[min] == max)
                    break;

                r = min;
                // The spans that change are roughly r - p through r + p - s + 1, clamped to the
                // interior spans. They are then turned into a sample index range through indicesU
                // and indicesUR.
                j = Math.Max(r - p, p + 1);
                maxi = Math.Min(r + p - s[r + p] + 1, LastControlPointIndex());
                j = indicesU[j];
                maxi = indicesUR[maxi];
                bool isLess = true;

                for (int i = j; i <= maxi; i++)
                {
                    s0 = s[r];
                    // The bound uses a single basis function scaled by the removal error eu[r].
                    // When p + s is even, the function is the one at index r - (p + s) / 2.
                    if ((p + s0) % 2 == 0)
                    {
                        Unew = uPrima[i];
                        iInv = (p + s0) / 2;
                        bNew[i] = KnotVectorExtender.OneBasisFun(knots, r - iInv, Unew, p) * eu[r];
                    }
                    else
                    {
                        Unew = uPrima[i];
                        iInv = (p + s0 + 1) / 2;
                        // When p + s is odd, the basis function is one index further on and is
                        // scaled by 1 - alphaU, where alphaU is the relative position of knot r
                        // within that basis function's knot interval.
                        double alphaU = (knots[r] - knots[r - iInv + 1]) / (knots[r - iInv + p + 2] - knots[r - iInv + 1]);
                        bNew[i] = (1.0 - alphaU) * KnotVectorExtender.OneBasisFun(knots, r - iInv + 1, Unew, p) * eu[r];
                    }

                    // The new bound adds to the error already accumulated at this sample;
                    // exceeding toleranceU at any one sample vetoes the removal.
                    bNew12[i] = bNew[i] + toleranceU0[i];
                    if (bNew12[i] > toleranceU)
                    {
                        isLess = false;
                        eu[r] = max; //NO REMOVE - BREAK
                        break;
                    }
                }

                if (isLess)
                {
                    //REMOVE CONTROL POINT
                    RemoveKnot(r, s[r], 1);

                    // The accumulated bounds are committed only after the removal succeeds, so a
                    // vetoed candidate leaves toleranceU0 untouched.
                    for (int i = j; i <= maxi; i++)
                    {
                        toleranceU0[i] = bNew12[i];
                    }

                    // Stops once no more than p + 1 control points remain.
                    if (ControlPointsCount() <= p + 1)
                        break;

                    // Spans near r are remapped to sample ranges against the shortened knot
                    // vector.
                    j = indicesU[r - p - 1];
                    maxi = indicesUR[r - s[r]];

                    int first1 = -1;
                    for (int i = j; i <= maxi; i++)
                    {
                        int span = KnotVectorExtender.FindSpan(knots, LastControlPointIndex(), p, uPrima[i]);
                        if (span != first1)
                            indicesU[span] = i;
                        if (i + 1 < NP)
                            indicesUR[span] = i + 1;
                        first1 = span;
                    }

                    // One knot was removed, so the span tables are shifted left by one from r -
                    // s[r] + 1 and shrunk to stay aligned with the knots.
                    for (int i = r - s[r] + 1; i < indicesU.Length - 1; i++)
                    {
                        indicesU[i] = indicesU[i + 1];
                        indicesUR[i] = indicesUR[i + 1];
                    }

                    Array.Resize(ref indicesU, indicesU.Length - 1);
                    Array.Resize(ref indicesUR, indicesUR.Length - 1);

                    // Removal errors and multiplicities are recomputed only for knots near r,
                    // because removal changes control points only there.
                    j = Math.Max(r - p, p + 1);
                    maxi = Math.Min(r + p - s[r] + 1, ControlPointsCount());

                    s0 = s[j];
                    for (int i = j; i <= maxi; i++)
                    {
                        if (knots[i] < knots[i + 1])
                        {
                            eu[i] = ComputeCurvatureWithKnotRemoval(i, s0);
                            s[i] = s0;
                            s0 = 1;
                        }
                        else
                        {
                            eu[i] = max;
                            s[i] = 1;
                            s0++;
                        }
                    }

                    // Shifts eu and s left past the recomputed block so their indices match the
                    // shortened knot vector. Only eu is resized; s keeps its length.
                    for (int i = maxi + 1; i < eu.Length - 1; i++)
                    {
                        eu[i] = eu[i + 1];
                        s[i] = s[i + 1];
                    }

                    Array.Resize(ref eu, eu.Length - 1);
                }
                else
                    eu[r] = max;
            }
        }

        private double ComputeCurvatureWithKnotRemoval(int r, int s)
        {
            // Runs a knot removal test for knots[r] with multiplicity s. It solves for new control
            // points from both ends inward and returns the distance between the two estimates that
            // meet in the middle. A result of 0 means the knot can be removed without changing the
            // curve.
            int order = p + 1;
            int last = r - s;
            int first = r - p;
            int off = first - 1;
            double knot = knots[r];
            Point4[] v = new Point4[knots.Length];

            // The control points just outside the affected range, first - 1 and last + 1, seed the
            // left and right recurrences.
            v[0] = Pw[off];
            v[last + 1 - off] = Pw[last + 1];

            int i = first;
            int j = last;
            int ii = 1;
            int jj = last - off;
            double alfa;

            // Each step solves one new point from the left using alfa and one from the right using
            // alfaJ, moving i and j toward each other until they meet or cross.
            while (j - i > 0)
            {
                alfa = (knot - knots[i]) / (knots[i + order] - knots[i]);
                double alfaJ = (knot - knots[j]) / (knots[j + order] - knots[j]);
                v[ii] = (Pw[i] - (1.0 - alfa) * v[ii - 1]) / alfa;
                v[jj] = (Pw[j] - alfaJ * v[jj + 1]) / (1.0 - alfaJ);
                ++i;
                ++ii;
                --j;
                --jj;
            }

            // Crossed indices mean an even number of unknowns, so the error is the gap between the
            // innermost left and right solutions, measured in Euclidean space.
            if (j - i < 0)
                return Point3D.Distance(v[ii - 1].Euclid, v[jj + 1].Euclid);

            // Equal indices leave one control point, so the error is its distance from the alfa
            // blend of the solved neighbours on each side.
            alfa = (knot - knots[i]) / (knots[i + order] - knots[i]);
            return Point3D.Distance(Pw[i].Euclid, alfa * v[ii + 1].Euclid + (1.0 - alfa) * v[ii - 1].Euclid);
        }

        private static int FindMin(double[] eu)
        {
            // Returns the index of the smallest value. Ties go to the last occurrence, since equal
            // values also replace the current minimum. An empty array throws on eu[0].
            double old = eu[0];
            int nn0 = 0;
            for (int i = 1; i < eu.Length; i++)
            {
                if (eu[i] > old)
                    continue;
                old = eu[i];
                nn0 = i;
            }
            return nn0;
        }


        //Curve Drawing Methods--------------------------------------------------------
        protected override void InitGraphicsData()
        {
            base.InitGraphicsData();

            // The curvature hair buffer is attached to this entity after the base graphics data is
            // initialized.
            drawCurvature.SetParent(this);
        }

        #region Draw & Compile
        internal override void DrawControlPolygon(RenderContextBase renderContext)
        {
            // Control points are stored in homogeneous form, so each is converted to Euclidean
            // before drawing.
            Point3D[] points = new Point3D[Pw.Length];

            for (int j = 0; j < Pw.Length; j++)
            {
                points[j] = Pw[j].Euclid;
            }
            
            renderContext.DrawLineStrip(points);
        }

        internal override void DrawControlPoints(RenderContextBase renderContext)
        {
            // The shader is pushed before switching to solid color and 4-pixel points, and popped
            // at the end, so drawing that follows uses the earlier shader.
            renderContext.PushShader();
            renderContext.SetShader(shaderType.SolidColor, null, false);
            renderContext.SetPointSize(4.0f, false, false);

            Point3D[] points = new Point3D[Pw.Length];

            for (int j = 0; j < Pw.Length; j++)
                points[j] = Pw[j].Euclid;
            
            renderContext.DrawPoints(points);

            renderContext.PopShader();
        } 
        #endregion

        protected internal override void Draw(DrawParams data)
        {
            // Control points are drawn only in the normal pass; the selection pass calls OnDraw
            // alone.
            OnDraw(data);

            if (showControlPoints)
                OnDrawShowControlPoints(data);
        }

        private void OnDraw(DrawParams data)
        {
            DrawWire(data);

            // The hair graph is drawn only when shown and when a nonzero scale factor has been set
            // by ComputeCurvatureGraph.
            if (_showCurvature && _hairScaleFactor != 0)
                data.RenderContext.Draw(drawCurvature, primitiveType.LineLoop);
        }

        protected internal override void DrawForSelection(GfxDrawForSelectionParams data)
        {
            OnDraw(data);
        }

        public override void Compile(CompileParams data)
        {
            // Compiles the wire from vertices through DrawData, then any pattern data.
            data.RenderContext.Compile(drawData, DrawData, null);

            CompilePattern(data);

            // The hair buffer is always released and rebuilt only with a nonzero scale factor, so
            // it never keeps an outdated graph.
            drawCurvature.Dispose();

            if (_hairScaleFactor != 0)
            {
                data.RenderContext.Compile(drawCurvature, DrawCurvature, data);
            }
        }

        protected void DrawCurvature(RenderContextBase renderContext, object myParams)
        {  
            // Two points per vertex: the curve point and the tip of its hair. DrawLines draws each
            // pair as one separate segment.
            Point3D[] points = new Point3D[vertices.Length * 2];

            int cont = 0;
            for (int i = 0; i < vertices.Length; i++)
            {
                // Every vertex must be a PointTangentU or the cast throws; its U and plotValue
                // drive the hair.
                PointTangentU currPoint = (PointTangentU)vertices[i];

                points[cont++] = currPoint;

                // Hair length is plotValue times the scale factor along the normal at U. Example:
                // plotValue 0.5 and scale 2 give a hair of length 1, assuming a unit normal.
                points[cont++] = currPoint + NormalAt(currPoint.U) * currPoint.plotValue * (double)_hairScaleFactor;
            }
            renderContext.DrawLines(points);
        }

        private void DrawData(RenderContextBase renderContext, object myParams)
        {
            renderContext.DrawLineStrip(vertices);
        }

        protected internal override void DrawDirection(DrawDirectionParams data)
        {
            // The direction arrow is drawn at the end point, along the end tangent.
            UtilityEx.DrawArrowOnView(data, EndTangent, EndPoint);
        }

        /// <summary>
        /// Draws nothing in the shadow pass.
        /// </summary>
        protected internal override void DrawForShadow(RenderParams data)
        {

        }

        public bool ShowCurvature { get { return _showCurvature; } set { _showCurvature = value; } }


        /// <summary>
        /// Call this method to generate/update normalized curvature hair.
        /// </summary>
        public void ComputeCurvatureGraph(Environment environment, float scaleFactor)
        {
            // A zero scale is rejected because the hair graph is drawn and compiled only for
            // nonzero scales.
            if (scaleFactor == 0)
                throw new ArgumentException(StringResources.Get(42297595), StringResources.Get(42297569));


            _hairScaleFactor = scaleFactor;

            // Vertices are filled by compilation, so this must follow at least one Compile.
            if (Vertices == null)//deve essere calcolato con il compile per garantire che spezzato sia stato predisposto :(
                throw new EyeshotException(StringResources.Get(42297562));

            for(int i=0; i< Vertices.Length; i++)
            {
                PointTangentU curr = (PointTangentU)Vertices[i];
                // Stores the curvature at each vertex's parameter as a float; DrawCurvature turns
                // it into hair length.
                curr.plotValue = (float)Curvature(curr.U);
            }

            // Recompiling rebuilds the hair buffer with the new values and scale.
            Compile(new CompileParams(environment));
        }

        //Does curve has multiple spans - at breakpoints there are at least degree consecutive equal knots. 
        internal Boolean IsDegenerate()
        {
            // count tracks how many consecutive interior knots are equal and returns true once a
            // run reaches p. Example: p = 2 and knots 0,0,0,0.5,0.5,1,1,1 give count 2 at u = 3.
            // When p is 1, count never falls below 1, so the first iteration returns true.
            int count = 1;
            for (int u = p + 1; u < knots.Length - p - 1; u++)
            {
                if (knots[u] == knots[u + 1])
                    count++;
                else
                    count = 1;

                if (count == p)
                    return true;
            }

            return false;
        }

        private TabulatedSurface[] tabulatedModel(Vector3D v)
        {
            // Curves with repeated interior knots are split so each span gets its own surface.
            if (IsDegenerate())
                return tabulatedModelForDegenerateArcsAndArcsSplitted(this, v);

            return new TabulatedSurface[] { tabulatedModel(v, this) };
        }

        //Model must be returned only in NURBS form because of transformations (wires,arcs,degeneratedCircumferences don't know how to transform geometrically)
        internal TabulatedSurface tabulatedModel(Vector3D v, ICurve tabulatedCurve)
        {
            return tabulatedModel(v, tabulatedCurve, true);
        }
        internal TabulatedSurface tabulatedModel(Vector3D v, ICurve tabulatedCurve, bool makeClone)
        {
            // Builds a two-row control net. Row 0 copies Pw, and row 1 is each point moved by v in
            // Euclidean space and then reweighted. Example: Pw (2,4,0,2) with v (1,0,0) becomes
            // (4,4,0,2).
            Point4[,] points = new Point4[ControlPointsCount(), 2];
            int i;
            double iw;
            for (i = 0; i < ControlPointsCount(); i++)
            {
                points[i, 0] = (Point4)Pw[i].Clone();
                iw = Pw[i].W;
                points[i, 1] = new Point4((Pw[i].X / iw + v.X) * iw, (Pw[i].Y / iw + v.Y) * iw, (Pw[i].Z / iw + v.Z) * iw, iw);
            }

            // The second direction is linear, with knots 0,0,L,L where L is the length of v, so
            // the surface parameter there runs over distance along v.
            double new_length = v.Length;
            double[] new_knots = (double[])knots.Clone();

            Vector3D tabulation = v;
            ICurve tabCurve = tabulatedCurve;
            // With makeClone, the surface gets copies of v and the curve rather than references to
            // the caller's objects.
            if (makeClone)
            {
                tabulation = (Vector3D)(v.Clone());
                tabCurve = (ICurve)((Entity)tabulatedCurve).Clone();
            }

            // The surface takes its color method, color and layer from this curve.
            return new TabulatedSurface(p, new_knots, 1, new double[] { 0, 0, new_length, new_length }, points,tabulation,tabCurve) { ColorMethod = this.ColorMethod, Color = this.Color, LayerName = this.LayerName };
        }

        private static TabulatedSurface[] tabulatedModelForDegenerateArcsAndArcsSplitted(Curve c, Vector3D v)
        {
            // Split at discontinuities, and each span is turned into its NURBS form, which then
            // serves as its own tabulated curve.
            ICurve[] spans = c.SplitAtDiscontinuities(true);

            TabulatedSurface[] output = new TabulatedSurface[spans.Length];

            for (int i = 0; i < spans.Length; i++)
            {
                Curve clonedSpan = spans[i].GetNurbsForm();
                output[i] = clonedSpan.tabulatedModel(v, clonedSpan);
            }
            return output;
        }

        private Surface[] RotationModel(double angle, Vector3D v, Point3D C)
        {
            // Curves with repeated interior knots are split into spans before rotating.
            if (IsDegenerate())
                return RotationModelForDegenerateArcsAndArcsSplitted(this, angle, v, C);

            Surface rotationSurface = RotationModel(angle, v, C, this);
            if (rotationSurface != null)
                return new Surface[] { rotationSurface };
            
            // Returns an empty array, not null, when no surface is produced.
            return new Surface[] {}; 
        }

        private Surface[] RotationModel(double angle,double eventualInclination, Vector3D v, Point3D C)
        {
            if (IsDegenerate())
                return RotationModelForDegenerateArcsAndArcsSplitted(this, angle, eventualInclination, v, C);

            Surface rotationSurface = RotationModel(angle, eventualInclination, v, C, this);
            if (rotationSurface != null)
                return  new Surface[] { rotationSurface };

            // Unlike the overload without an inclination, this one returns null when no surface is
            // produced.
            return null;
        }

        //INPUT CURVE PARAMETERIZATION MUST BE CORRECT (0 TO 1)
        internal Surface RotationModel(double angle, Vector3D v, Point3D C, ICurve rotationCurve)
        {
            // Forwards to the overload that also takes an inclination.
            return RotationModel(0, angle, v, C, rotationCurve);
        }

        //INPUT CURVE PARAMETERIZATION MUST BE CORRECT (0 TO 1)
        internal Surface RotationModel(double angle, double eventualInclination, Vector3D v, Point3D C, ICurve rotationCurve)
        {
            // Forwards to the overload with a final flag, passing true.
            return RotationModel(angle, eventualInclination, v, C, rotationCurve, true);
        }
    }//end Curve
}
