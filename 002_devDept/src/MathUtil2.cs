/*
 * Collects numeric helpers: sign tests, a near-zero test with a fixed 1e-7 tolerance, and epsilon
 * estimates found by repeated halving. It also holds a Cramer's-rule solver for 2x2 systems, a
 * pseudo-angle in [0, 4) and a bracketing root finder over a PlanarSectionSolver. SolveFromPoints
 * builds a 2x2 system from two point pairs and hands it to SolveLinear2x2, which uses IsNearZero
 * to reject singular systems.
 */
using System;

internal static class MathUtil2
{
    internal static string CachedText;

    #region Math
    public static double Sign(double x)
    {
        double l;
        // Zero counts as positive, so Sign(0) and Sign(-0.0) both return 1.
        if (x < 0) l = -1.0; else l = 1.0;
        return l;
    }

    public static double Square(double r)
    {
        double q;
        q = r * r;
        return q;
    }

    public static bool IsNegative(double a)
    {
        bool k;
        if (a < 0) k = true; else k = false;
        return k;
    }

    public static bool IsPositive(double a)
    {
        bool k;
        if (a > 0) k = true; else k = false;
        return k;
    }

    public static bool IsNearZero(double a)
    {
        bool q;
        // The tolerance is absolute and does not scale with the input, so 1e-8 counts as zero and
        // 1e-6 does not.
        if (Math.Abs(a) < 1e-007) q = true; else q = false;
        return q;
    }

    public static double MachineEpsilon()
    {
        double q;
        double x;

        x = 1.0;

        // Halves x until 1 + x rounds to 1, then doubles back; with IEEE doubles the loop stops at
        // 2^-53 and returns 2^-52, about 2.22e-16.
        while (1.0 < (1.0 + x))
        {
            x = 0.5 * x;
        }

        q = 2.0 * x;
        return q;
    }

    public static double ScaledEpsilon(double a)
    {
        double q;
        double x;

        // Halves from 1000 until a + x rounds to a. Because 1000 is not a power of two, a = 1
        // gives about 2.17e-16 rather than exactly 2^-52. For NaN, infinity, or a whose spacing
        // already exceeds 2000, the loop exits at once and returns 2000.
        x = 1000.0;

        while (a < (a + x))
        {
            x = 0.5 * x;
        }

        q = 2.0 * x;
        return q;
    }

    public static float ScaledEpsilonFloat(float a)
    {
        float q;
        float t;

        t = 1000.0f;

        while (a < (a + t))
        {
            t = 0.5f * t;
        }

        q = 2.0f * t;
        return q;
    }

    public static void NoOpLog(bool av, string av0)
    { }
    #endregion

    #region cramersRule
    //  | a b | |x|   |e|
    //	| c d | |y| = |f|
    public static bool SolveLinear2x2(double a, double b, double c, double d, double e, double f, ref double x, ref double y)
    {
        // Example: a=2, b=1, c=1, d=3, e=5, f=10 gives det=5, x=(15-10)/5=1 and y=(-5+20)/5=3.
        // When |det| < 1e-7 the method returns false and leaves x and y untouched.
        double det = a * d - c * b;

        if (IsNearZero(det) == true)
            return false;
        else
        {
            double detInv = 1.0 / det;

            x = detInv * (d * e - b * f);
            y = detInv * (-c * e + a * f);

            return true;
        }
    }
    #endregion

    #region Utility
    public static double SafeRatio(double x, double y)
    {
        // Maps direction (x, y) to a value that rises with angle counterclockwise. (1,0) gives 0,
        // (1,1) gives 0.5, (0,1) gives 1, (-1,0) gives 2, (0,-1) gives 3 and (1,-1) gives 3.5. For
        // (0,0) it divides 0 by 0 and returns NaN.
        if (y >= 0.0)
        {
            if (x >= 0.0)
                return y / (x + y);

            return 1.0 - x / (-x + y);
        }

        if (x < 0.0)
            return 2.0 - y / (-x - y);

        return 3.0 + x / (x - y);
    }
    #endregion

    /// <summary>
    /// Expects f(a) and f(b) to differ in sign. c scales a relative tolerance of 2·c·|b| and d adds
    /// an absolute one. b holds the best estimate and x the opposite end of the bracket. The loop
    /// has no iteration limit and ends only on tolerance or an exact zero.
    /// </summary>
    public static double BrentRoot(double a, double b, double c, double d, PlanarSectionSolver f)
    {
        double q, r, s;
        double fa = f.EvaluateYAt(a);
        q = f.EvaluateYAt(b);

        double x = a;
        s = fa;
        r = b - a;
        double line112 = r;

        double qa = 0.0;
        double qb = 0.0;
        double qc = 0.0;
        double qd = 0.0;
        double qe = 0.0;
        double qf = 0.0;

        for (; ; )
        {
            // Keeps b at the end with the smaller |f| while x stays on the other side of the root.
            if (Math.Abs(s) < Math.Abs(q))
            {
                a = b;
                b = x;
                x = a;

                fa = q;
                q = s;
                s = fa;
            }

            // qa is this pass's tolerance and qb is half the gap to x; for example, c=1e-12,
            // d=1e-9 and b=2 give qa≈1.004e-9.
            qa = 2.0 * c * Math.Abs(b) + d;
            qb = 0.5 * (x - b);

            if ((Math.Abs(qb) <= qa) || (q == 0.0))
                break; // Is tolerance attained?

            // Bisects when the last step was already below tolerance or did not reduce |f|.
            if ((Math.Abs(r) < qa) || (Math.Abs(fa) <= Math.Abs(q)))
            {
                r = qb;
                line112 = r;
            }
            else
            {
                qf = q / fa;

                // With only two distinct points a secant step is used; otherwise inverse quadratic
                // interpolation runs through a, b and x.
                if (a == x)
                {
                    qc = 2.0 * qb * qf;
                    qd = 1.0 - qf;
                }
                else
                {
                    qd = fa / s;
                    qe = q / s;
                    qc = qf * (2.0 * qb * qd * (qd - qe) - (b - a) * (qe - 1.0));
                    qd = (qd - 1.0) * (qe - 1.0) * (qf - 1.0);
                }

                // Moves the sign into qd so that qc ≥ 0 and the step is qc/qd.
                if (qc > 0.0)
                    qd = -qd;
                else
                    qc = -qc;

                qf = r;
                r = line112;

                // Accepts the interpolated step only when it stays well inside the bracket and is
                // under half the step before last; otherwise it bisects.
                if ((2.0 * qc < 3.0 * qb * qd - Math.Abs(qa * qd)) && (qc < Math.Abs(0.5 * qf * qd)))
                {
                    line112 = qc / qd;
                }
                else
                {
                    r = qb;
                    line112 = r;
                }
            }

            a = b;
            fa = q;

            // Steps at least qa toward x, so a tiny interpolation step still moves b.
            if (Math.Abs(line112) > qa)
            {
                b = b + line112;
            }
            else
            {
                if (qb > 0.0)
                    b = b + qa;
                else
                    b = b - qa;
            }

            q = f.EvaluateYAt(b);
            // When f(b) has the same sign as f(x), the root is no longer between them, so x resets
            // to the previous b and the step history restarts.
            if ((q > 0.0 && s > 0.0) || (q <= 0.0 && s <= 0.0))
            {
                x = a;
                s = fa;

                r = b - a;
                line112 = r;
            }
        }

        return b;
    }

    #region Distance
    public static bool SolveFromPoints(Distance v, Distance w, ref double t, Distance g, Distance h, ref double u)
    {
        double p;
        // Solves v + t(w−v) = g + u(h−g) for the two lines. For v=(0,0), w=(2,0), g=(1,-1),
        // h=(1,1) this gives t=0.5 and u=0.5. Parallel or nearly parallel lines return false and
        // leave t and u unchanged.
        p = w.X - v.X;

        double q;
        q = w.Y - v.Y;

        double r;
        r = h.X - g.X;

        double s;
        s = h.Y - g.Y;

        double b;
        b = g.X - v.X;

        double c;
        c = g.Y - v.Y;

        bool a;
        a = SolveLinear2x2(p, -r, q, -s, b, c, ref t, ref u);

        return a;
    }
    #endregion
}
