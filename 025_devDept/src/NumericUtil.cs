    /// <summary>
    /// provides numeric helper methods.
    /// </summary>
    internal static class NumericUtil
    {
        internal static string Tag;
        /// <summary>
        /// Only values strictly below zero give -1, so zero, negative zero and NaN all return 1.
        /// </summary>
        public static double Sign(double value)
        {
            if (value < 0)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// The threshold is absolute and ignores scale; exactly 1e-7 and NaN both give false.
        /// </summary>
        public static bool IsNearZero(double value)
        {
            if (System.Math.Abs(value) < 1e-7)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Halves until adding epsilon no longer changes 1.0, then doubles back to the last value
        /// that did, normally 2^-52 for doubles.
        /// </summary>
        public static double MachineEpsilon()
        {
            var epsilon = 1.0;

            while (1.0 < (1.0 + epsilon))
            {
                epsilon *= 0.5;
            }

            return 2.0 * epsilon;
        }

        /// <summary>
        /// Runs the same halving around value, starting from 1000, so it returns 1000 times a power
        /// of one half: roughly the smallest step that still changes value. If even 1000 doesn't
        /// change it (huge magnitudes, infinity, NaN), it returns 2000.
        /// </summary>
        public static double DoubleEpsilon(double value)
        {
            var initialEpsilon = 1000d;
            var epsilon = initialEpsilon;

            while (value < (value + epsilon))
            {
                epsilon *= 0.5;
            }

            return 2.0 * epsilon;
        }

        /// <summary>
        /// Float version of DoubleEpsilon, with the same start of 1000 and the same 2000 fallback.
        /// </summary>
        public static float FloatEpsilon(float value)
        {
            var initialEpsilon = 1000f;
            var epsilon = initialEpsilon;

            while (value < (value + epsilon))
            {
                epsilon *= 0.5f;
            }

            return 2.0f * epsilon;
        }

        public static void DebugAssert(bool x, string y)
        {
        }

        /// <summary>
        /// Applies Cramer's rule to a*x + b*y = e, c*x + d*y = f. When |det| &lt; 1e-7 it returns
        /// false and leaves x and y unchanged. Example: a=1, b=0, c=0, d=2, e=3, f=4 gives det=2,
        /// x=3, y=2.
        /// </summary>
        public static bool SolveLinear2x2(double a, double b, double c, double d, double e, double f, ref double x, ref double y)
        {
            var det = a * d - c * b;
            if (IsNearZero(det))
            {
                return false;
            }

            var oneOverDet = 1.0 / det;
            x = oneOverDet * (d * e - b * f);
            y = oneOverDet * (-c * e + a * f);
            return true;
        }

        /// <summary>
        /// Solves a1 + a*(a2-a1) = b1 + b*(b2-b1) in the uoi and uoj components only, negating the
        /// b column. Parallel or nearly parallel lines return false.
        /// </summary>
        public static bool SolveLinearPoints(Vector3D2 a1, Vector3D2 a2, ref double a, Vector3D2 b1, Vector3D2 b2, ref double b)
        {
            var a1x = a2.uoi - a1.uoi;
            var a1y = a2.uoj - a1.uoj;
            var b1x = b2.uoi - b1.uoi;
            var b1y = b2.uoj - b1.uoj;
            var c1x = b1.uoi - a1.uoi;
            var c1y = b1.uoj - a1.uoj;

            return SolveLinear2x2(a1x, -b1x, a1y, -b1y, c1x, c1y, ref a, ref b);
        }

        /// <summary>
        /// Maps the direction of (paramX, x) to a value rising counterclockwise from the positive
        /// paramX axis, one unit per quarter turn: (1,0)→0, (1,1)→0.5, (0,1)→1, (-1,0)→2, (0,-1)→3.
        /// If both are zero the result is NaN.
        /// </summary>
        public static double ComputeParameter(double paramX, double x)
        {
            double paramY;

            if (x >= 0)
            {
                paramY = (paramX >= 0) ? x / (paramX + x) : 1 - paramX / (-paramX + x);
            }
            else
            {
                paramY = (paramX < 0) ? 2 - x / (-paramX - x) : 3 + paramX / (paramX - x);
            }

            return paramY;
        }

        /// <summary>
        /// Finds a zero of func.acwt between x1 and x2, which expects a sign change there. b is the
        /// estimate, c keeps the root bracketed, and a is the previous b.
        /// </summary>
        public static double BrentMinimize(double x1, double x2,  double eps, double tol, cex func)
        {
            var a = x1;
            var b = x2;

            var fa = func.acwt(a);
            var fb = func.acwt(b);

            double fc = 0;
            double e = 0;
            double p;
            double q;
            double r;
            double s;
            double m;
            double tol1;
            double d = 0;

            var c = a;
            fc = fa;
            d = b - a;
            e = d;

            while (true)
            {
                if (System.Math.Abs(fc) < System.Math.Abs(fb))
                {
                    a = b;
                    b = c;
                    c = a;
                    fa = fb;
                    fb = fc;
                    fc = fa;
                }

                // Stops when half the bracket is within the mixed relative and absolute tolerance,
                // or when b is an exact root.
                tol1 = 2.0 * eps * System.Math.Abs(b) + tol;
                m = 0.5 * (c - b);

                if (System.Math.Abs(m) <= tol1 || fb == 0)
                {
                    break;
                }

                // Bisects when the step before last was tiny or |f| did not decrease.
                if (System.Math.Abs(e) < tol1 || System.Math.Abs(fa) <= System.Math.Abs(fb))
                {
                    d = m;
                    e = d;
                }
                else
                {
                    s = fb / fa;

                    // Uses a secant step when only two distinct points exist; otherwise it uses
                    // inverse quadratic interpolation through a, b and c.
                    if (a == c)
                    {
                        {
                            p = 2.0 * m * s;
                            q = 1.0 - s;
                        }
                    }
                    else
                    {
                        q = fa / fc;
                        r = fb / fc;
                        p = s * (2.0 * m * q * (q - r) - (b - a) * (r - 1.0));
                        q = (q - 1.0) * (r - 1.0) * (s - 1.0);
                    }

                    if (p > 0)
                    {
                        q = -q;
                    }
                    else
                    {
                        p = -p;
                    }

                    s = e;
                    e = d;

                    // Keeps the interpolated step only if it stays inside the bracket and is
                    // smaller than half the step before last.
                    if (2.0 * p < 3.0 * m * q - System.Math.Abs(tol1 * q) && p < System.Math.Abs(0.5 * s * q))
                    {
                        d = p / q;
                    }
                    else
                    {
                        d = m;
                        e = d;
                    }
                }

                a = b;
                fa = fb;

                // Moves b at least tol1 toward c, so each evaluation is at a new point.
                if (System.Math.Abs(d) > tol1)
                {
                    b = b + d;
                }
                else if (m > 0)
                {
                    b = b + tol1;
                }
                else
                {
                    b = b - tol1;
                }

                fb = func.acwt(b);

                // If the new value shares fc's sign (zero counts as non-positive), c resets to a
                // so that b and c still bracket the root.
                if ((fb > 0 && fc > 0) || (fb <= 0 && fc <= 0))
                {
                    c = a;
                    fc = fa;
                    d = b - a;
                    e = d;
                }
            }

            return b;
        }
    }
