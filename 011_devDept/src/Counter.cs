/*
 * Computes the two eigenvalues of the symmetric 2x2 matrix that has diagonal a11, a22 and
 * off-diagonal a12.
 */
using System;

internal sealed class Counter
{
    public Counter()
    {
    }

    /// <summary>
    /// eigenvalue1 takes the sign of the trace, and eigenvalue2 is the determinant divided by it,
    /// which avoids cancellation. Example: a11 = a22 = 2, a12 = 1 gives sum 4, root 2, eigenvalue1
    /// 3 and eigenvalue2 4/3 - 1/3 = 1.
    /// </summary>
    public void SolveEigenPair(double a11, double a12, double a22, ref double eigenvalue1, ref double eigenvalue2)
    {
        double twoOffDiagonal = 0.0;
        double root;
        double difference;
        double sum;
        double smaller = 0.0;
        double larger = 0.0;
        difference = 0.0;
        root = 0.0;
        sum = 0.0;
        sum = a11 + a22;
        difference = Math.Abs(a11 - a22);
        twoOffDiagonal = Math.Abs(a12 + a12);
        if (Math.Abs(a11) > Math.Abs(a22))
        {
            larger = a11;
            smaller = a22;
        }
        else
        {
            larger = a22;
            smaller = a11;
        }
        // root is sqrt(difference² + twoOffDiagonal²), scaled by the larger term so that the
        // squares cannot overflow; equal terms give that term times sqrt(2), and two zeros give 0.
        if (difference > twoOffDiagonal)
        {
            root = difference * Math.Sqrt(1.0 + Math.Pow(twoOffDiagonal / difference, 2.0));
        }
        else if (difference < twoOffDiagonal)
        {
            root = twoOffDiagonal * Math.Sqrt(1.0 + Math.Pow(difference / twoOffDiagonal, 2.0));
        }
        else
        {
            root = twoOffDiagonal * Math.Sqrt(2.0);
        }
        // A zero trace gives plus and minus root/2 directly, so an all-zero matrix yields 0 and 0
        // without any division.
        if (sum < 0.0)
        {
            eigenvalue1 = 0.5 * (sum - root);
            eigenvalue2 = larger / eigenvalue1 * smaller - a12 / eigenvalue1 * a12;
        }
        else if (sum > 0.0)
        {
            eigenvalue1 = 0.5 * (sum + root);
            eigenvalue2 = larger / eigenvalue1 * smaller - a12 / eigenvalue1 * a12;
        }
        else
        {
            eigenvalue1 = 0.5 * root;
            eigenvalue2 = -0.5 * root;
        }
    }
}
