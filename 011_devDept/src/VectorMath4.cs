using System;

internal sealed class VectorMath4
{
    public VectorMath4()
    {
    }

    /// <summary>
    /// Euclidean norm of n elements of x taken with stride incX. xOffset is a 1-based start index. Scaling by the
    /// running maximum avoids overflow. For elements 3 and 4, the result is 4*sqrt(1+(3/4)²)=5.
    /// </summary>
    public double ComputeNorm(int n, double[] x, int xOffset, int incX)
    {
        int ix = 0;
        double scale;
        double absValue = 0.0;
        double norm = 0.0;
        scale = 0.0;
        double sumOfSquares = 0.0;
        int baseIndex = xOffset - 1;
        // Non-positive counts or strides return 0.
        if (n < 1 || incX < 1)
        {
            norm = 0.0;
        }
        else if (n == 1)
        {
            norm = Math.Abs(x[1 + baseIndex]);
        }
        else
        {
            scale = 0.0;
            sumOfSquares = 1.0;
            ix = 1;
            while (incX < 0 ? ix >= 1 + (n - 1) * incX : ix <= 1 + (n - 1) * incX)
            {
                if (x[ix + baseIndex] != 0.0)
                {
                    absValue = Math.Abs(x[ix + baseIndex]);
                    if (scale < absValue)
                    {
                        sumOfSquares = 1.0 + sumOfSquares * Math.Pow(scale / absValue, 2.0);
                        scale = absValue;
                    }
                    else
                    {
                        sumOfSquares += Math.Pow(absValue / scale, 2.0);
                    }
                }
                ix += incX;
            }
            norm = scale * Math.Sqrt(sumOfSquares);
        }
        return norm;
    }
}
