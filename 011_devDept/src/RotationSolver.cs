/*
 * Computes a singular value of the 2x2 triangular block with diagonal alpha and beta and
 * off-diagonal d, where d is the dot product of two vectors. It also returns a unit pair (cs, sn).
 * Mode 1 gives the larger singular value and mode 2 the smaller. Each mode first handles alpha =
 * 0, then cases where one entry is negligible next to another, measured with the parameter eps
 * from the factory. Only after those does it use the general formula.
 */
using System;

/// <summary>
/// Computes the plane rotation that diagonalizes a 2x2 block built from a dot product and two scalars.
/// </summary>
internal sealed class RotationSolver
{
    private VectorMath2 vectorMath;
    private AdapterFactory factory;

    public RotationSolver(VectorMath2 vectorMath, AdapterFactory factory)
    {
        this.vectorMath = vectorMath;
        this.factory = factory;
    }

    /// <summary>
    /// Builds its own VectorMath2, and an AdapterFactory over a freshly wired pipeline whose parts
    /// share one Context.
    /// </summary>
    public RotationSolver()
    {
        VectorMath2 math = new VectorMath2();
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        MachineParameters parameters = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, parameters, reader, estimator);
        AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
        vectorMath = math;
        factory = adapterFactory;
    }

    /// <summary>
    /// Computes the rotation for the given mode (1 or 2). Other modes leave the outputs untouched.
    /// </summary>
    public void ComputeRotation(int mode, int count, double[] first, int firstStart, double alpha, double[] second, int secondStart, double beta, ref double sigma, ref double cs, ref double sn)
    {
        // eps scales every smallness test below: an entry counts as negligible when its magnitude
        // is at most eps times another's.
        double eps = factory.GetParameter(StringResources.GetString(923160827));
        double dot = vectorMath.DotProduct(count, first, firstStart, 1, second, secondStart, 1);
        double absDot = Math.Abs(dot);
        double absBeta = Math.Abs(beta);
        double absAlpha = Math.Abs(alpha);

        double scale, norm, ratio, o, r, p, product, s, v, t;

        if (mode == 1)
        {
            if (alpha == 0.0)
            {
                scale = Math.Max(absBeta, absDot);
                if (scale == 0.0)
                {
                    cs = 0.0;
                    sn = 1.0;
                    sigma = 0.0;
                    return;
                }
                // With alpha 0 the block has one nonzero column (dot, beta). For example, dot 3
                // and beta 4 give scale 4; (0.75, 1) divided by its length 1.25 gives cs 0.6 and
                // sn 0.8, and sigma is 5.
                cs = dot / scale;
                sn = beta / scale;
                norm = Math.Sqrt(cs * cs + sn * sn);
                cs = cs / norm;
                sn = sn / norm;
                sigma = scale * norm;
                return;
            }

            // beta negligible: sigma is the length of (alpha, dot), computed after dividing both
            // by the larger magnitude.
            if (absBeta <= eps * absAlpha)
            {
                cs = 1.0;
                sn = 0.0;
                scale = Math.Max(absAlpha, absDot);
                double scaledAlpha = absAlpha / scale;
                double scaledDot = absDot / scale;
                sigma = scale * Math.Sqrt(scaledAlpha * scaledAlpha + scaledDot * scaledDot);
                return;
            }

            if (absDot <= eps * absAlpha)
            {
                if (absBeta <= absAlpha)
                {
                    cs = 1.0;
                    sn = 0.0;
                    sigma = absAlpha;
                    return;
                }
                cs = 0.0;
                sn = 1.0;
                sigma = absBeta;
                return;
            }

            // alpha negligible against dot or beta: sigma is the length of (dot, beta), computed
            // from the ratio of the smaller magnitude to the larger, and cs and sn take the signs
            // of dot and beta.
            if (absAlpha <= eps * absDot || absAlpha <= eps * absBeta)
            {
                if (absBeta <= absDot)
                {
                    ratio = absBeta / absDot;
                    cs = Math.Sqrt(1.0 + ratio * ratio);
                    sigma = absDot * cs;
                    sn = beta / absDot / cs;
                    cs = MathUtil.CopySign(1.0, dot) / cs;
                    return;
                }
                ratio = absDot / absBeta;
                sn = Math.Sqrt(1.0 + ratio * ratio);
                sigma = absBeta * sn;
                cs = dot / absBeta / sn;
                sn = MathUtil.CopySign(1.0, beta) / sn;
                return;
            }

            // General case with o = dot/|alpha| and r = beta/|alpha|. s solves s^2 + (1 - o^2 -
            // r^2) s - o^2 = 0, so 1 + s is the larger eigenvalue of the normalized Gram matrix
            // and sigma = sqrt(1 + s) * |alpha|. The two expressions for s give the same root; the
            // sign of p picks which one is used.
            o = dot / absAlpha;
            r = beta / absAlpha;
            p = (1.0 - o * o - r * r) * 0.5;
            product = o * o;
            if (p > 0.0)
                s = product / (p + Math.Sqrt(p * p + product));
            else
                s = Math.Sqrt(p * p + product) - p;
            v = -o / s;
            t = -r / (1.0 + s);
            norm = Math.Sqrt(v * v + t * t);
            cs = v / norm;
            sn = t / norm;
            sigma = Math.Sqrt(s + 1.0) * absAlpha;
            return;
        }

        if (mode == 2)
        {
            if (alpha == 0.0)
            {
                // sigma is 0 here; (cs, sn) is (-beta, dot) normalized, which is perpendicular to
                // the mode 1 pair, or (1, 0) when both are zero.
                sigma = 0.0;
                if (Math.Max(absBeta, absDot) == 0.0)
                {
                    v = 1.0;
                    t = 0.0;
                }
                else
                {
                    v = -beta;
                    t = dot;
                }
                scale = Math.Max(Math.Abs(v), Math.Abs(t));
                cs = v / scale;
                sn = t / scale;
                norm = Math.Sqrt(cs * cs + sn * sn);
                cs = cs / norm;
                sn = sn / norm;
                return;
            }

            // beta negligible: the smaller value is taken as |beta|, with the pair (0, 1).
            if (absBeta <= eps * absAlpha)
            {
                cs = 0.0;
                sn = 1.0;
                sigma = absBeta;
                return;
            }

            if (absDot <= eps * absAlpha)
            {
                if (absBeta <= absAlpha)
                {
                    cs = 0.0;
                    sn = 1.0;
                    sigma = absBeta;
                    return;
                }
                cs = 1.0;
                sn = 0.0;
                sigma = absAlpha;
                return;
            }

            // alpha negligible: the smaller value is |alpha| times |beta| divided by the length of
            // (dot, beta), because the product of the two singular values equals |alpha * beta|.
            if (absAlpha <= eps * absDot || absAlpha <= eps * absBeta)
            {
                if (absBeta <= absDot)
                {
                    ratio = absBeta / absDot;
                    sn = Math.Sqrt(1.0 + ratio * ratio);
                    sigma = absAlpha * (ratio / sn);
                    cs = -(beta / absDot) / sn;
                    sn = MathUtil.CopySign(1.0, dot) / sn;
                    return;
                }
                ratio = absDot / absBeta;
                cs = Math.Sqrt(1.0 + ratio * ratio);
                sigma = absAlpha / cs;
                sn = dot / absBeta / cs;
                cs = -MathUtil.CopySign(1.0, beta) / cs;
                return;
            }

            o = dot / absAlpha;
            r = beta / absAlpha;
            // Both branches take the smaller eigenvalue of the normalized Gram matrix: s itself in
            // the first branch, 1 + s in the second, chosen by the sign of 1 + 2(o - r)(o + r). A
            // term 4 * eps^2 * bound is added under the square root, where bound is built from o
            // and r.
            double bound = Math.Max(1.0 + o * o + Math.Abs(o * r), Math.Abs(o * r) + r * r);
            if (1.0 + 2.0 * (o - r) * (o + r) >= 0.0)
            {
                p = (o * o + r * r + 1.0) * 0.5;
                product = r * r;
                s = product / (p + Math.Sqrt(Math.Abs(p * p - product)));
                v = o / (1.0 - s);
                t = -r / s;
                sigma = Math.Sqrt(s + 4.0 * eps * eps * bound) * absAlpha;
            }
            else
            {
                p = (r * r + o * o - 1.0) * 0.5;
                product = o * o;
                if (p >= 0.0)
                    s = -product / (p + Math.Sqrt(p * p + product));
                else
                    s = p - Math.Sqrt(p * p + product);
                v = -o / s;
                t = -r / (1.0 + s);
                sigma = Math.Sqrt(1.0 + s + 4.0 * eps * eps * bound) * absAlpha;
            }
            // Both branches end by normalizing (v, t) into the unit pair (cs, sn).
            norm = Math.Sqrt(v * v + t * t);
            cs = v / norm;
            sn = t / norm;
            return;
        }
    }
}
