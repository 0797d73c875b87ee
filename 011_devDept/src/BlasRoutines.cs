/*
 * Computes the two singular values of the 2x2 upper triangular matrix with entries f, g and h,
 * working with ratios of absolute values so that squares of very large or very small entries are
 * never formed directly.
 */
using System;

internal sealed class BlasRoutines
{
    public BlasRoutines()
    {
        /*nop*/
    }

    /// <summary>
    /// Computes the smaller and the larger singular value of a 2x2 upper triangular matrix.
    /// </summary>
    public void ComputeSingularValues(double f, double g, double h, ref double ssmin, ref double ssmax)
    {
        double maxFH = 0.0;
        double gAbs = 0.0;
        double ratio = 0.0;
        double scale = 0.0;
        double sumRatio = 0.0;
        double diffRatio = 0.0;
        double minFH = 0.0;
        double hAbs = 0.0;

        double fAbs = Math.Abs(f);
        gAbs = Math.Abs(g);
        hAbs = Math.Abs(h);
        minFH = Math.Min(fAbs, hAbs);
        maxFH = Math.Max(fAbs, hAbs);
        // A zero diagonal entry gives ssmin = 0, and ssmax is the hypotenuse of the other two
        // entries scaled by the larger one. For example, f = 0, g = 3 and h = 4 give
        // 4*sqrt(1+0.5625) = 5.
        if (minFH == 0.0) {
            ssmin = 0.0;
            if (maxFH == 0.0) {
                ssmax = gAbs;
            } else {
                ssmax = Math.Max(maxFH, gAbs) * Math.Sqrt(1.0 + Math.Pow(Math.Min(maxFH, gAbs) / Math.Max(maxFH, gAbs), 2.0));
            }
        } else {
            if (gAbs < maxFH) {
                sumRatio = 1.0 + minFH / maxFH;
                diffRatio = (maxFH - minFH) / maxFH;
                ratio = Math.Pow(gAbs / maxFH, 2.0);
                scale = 2.0 / (Math.Sqrt(sumRatio * sumRatio + ratio) + Math.Sqrt(diffRatio * diffRatio + ratio));
                ssmin = minFH * scale;
                ssmax = maxFH / scale;
            } else {
                // When g is so large that maxFH / |g| underflows to zero, the closed forms ssmax =
                // |g| and ssmin = min*max/|g| are used instead.
                ratio = maxFH / gAbs;
                if (ratio == 0.0) {
                    ssmin = minFH * maxFH / gAbs;
                    ssmax = gAbs;
                } else {
                    sumRatio = 1.0 + minFH / maxFH;
                    diffRatio = (maxFH - minFH) / maxFH;
                    scale = 1.0 / (Math.Sqrt(1.0 + Math.Pow(sumRatio * ratio, 2.0)) + Math.Sqrt(1.0 + Math.Pow(diffRatio * ratio, 2.0)));
                    ssmin = minFH * scale * ratio;
                    ssmin = ssmin + ssmin;
                    ssmax = gAbs / (scale + scale);
                }
            }
        }
    }

}
