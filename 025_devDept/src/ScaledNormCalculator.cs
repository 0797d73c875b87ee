/*
 * Adds n strided vector elements into a running scale and sum of squares so that scale squared
 * times sumsq grows by the sum of their squares without squaring large values directly.
 */
#pragma warning disable 1591

internal sealed class ScaledNormCalculator
{
    public ScaledNormCalculator()
    {
    }
    public void ComputeNorm(int n, double[] x, int ofsx, int incx, ref double scale, ref double sumsq)
    {
        int ix = 0;
        double absxi = 0.0;
        int xOffset = -1 + ofsx;
        if (n > 0)
        {
            ix = 1;
            while (incx >= 0 ? ix <= 1 + (n - 1) * incx : ix >= 1 + (n - 1) * incx)
            {
                if (x[ix + xOffset] != 0.0)
                {
                    absxi = System.Math.Abs(x[ix + xOffset]);
                    // A larger magnitude rescales the old sum to it; for example scale 2, sumsq 1
                    // and element 4 give sumsq 1 + 0.25 = 1.25 and scale 4, and 16 * 1.25 = 20 = 4
                    // + 16.
                    if (scale < absxi)
                    {
                        sumsq = 1.0 + sumsq * System.Math.Pow(scale / absxi, 2.0);
                        scale = absxi;
                    }
                    else
                        sumsq = sumsq + System.Math.Pow(absxi / scale, 2.0);
                }
                ix += incx;
            }
        }
    }
}
