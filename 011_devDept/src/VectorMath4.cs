using System;

internal sealed class VectorMath4
{
    public VectorMath4()
    {
    }

    /// <summary>
    /// Euclidean norm of a elements taken with stride d. c is a 1-based start index. Scaling by the
    /// running maximum avoids overflow. For elements 3 and 4, the result is 4*sqrt(1+(3/4)²)=5.
    /// </summary>
    public double ComputeNorm(int a, double[] b, int c, int d)
    {
        int num = 0;
        double num3;
        double num2 = 0.0;
        double num4 = 0.0;
        num3 = 0.0;
        double num6 = 0.0;
        int num7 = c - 1;
        // Non-positive counts or strides return 0.
        if (a < 1 || d < 1)
        {
            num4 = 0.0;
        }
        else if (a == 1)
        {
            num4 = Math.Abs(b[1 + num7]);
        }
        else
        {
            num3 = 0.0;
            num6 = 1.0;
            num = 1;
            while (d < 0 ? num >= 1 + (a - 1) * d : num <= 1 + (a - 1) * d)
            {
                if (b[num + num7] != 0.0)
                {
                    num2 = Math.Abs(b[num + num7]);
                    if (num3 < num2)
                    {
                        num6 = 1.0 + num6 * Math.Pow(num3 / num2, 2.0);
                        num3 = num2;
                    }
                    else
                    {
                        num6 += Math.Pow(num2 / num3, 2.0);
                    }
                }
                num += d;
            }
            num4 = num3 * Math.Sqrt(num6);
        }
        return num4;
    }
}
