using System;

/// <summary>
/// Gaussian elimination helpers for the sketch solver.
/// </summary>
internal static class GaussianMethod
{
    /// <summary>
    /// The rank of the matrix: the number of pivots elimination with partial pivoting finds, a
    /// pivot counting when it exceeds 1e-9 times the largest entry.
    /// </summary>
    public static int Rank(double[,] matrix)
    {
        int rows = matrix.GetLength(0), cols = matrix.GetLength(1);
        double[,] a = (double[,])matrix.Clone();
        double largest = 0;
        foreach (double value in a)
            largest = Math.Max(largest, Math.Abs(value));
        double tolerance = largest * 1e-9;
        int rank = 0;
        for (int col = 0; col < cols && rank < rows; col++)
        {
            int pivot = rank;
            for (int r = rank + 1; r < rows; r++)
                if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    pivot = r;
            if (Math.Abs(a[pivot, col]) <= tolerance)
                continue;
            for (int c = col; c < cols; c++)
            {
                double t = a[rank, c];
                a[rank, c] = a[pivot, c];
                a[pivot, c] = t;
            }
            for (int r = rank + 1; r < rows; r++)
            {
                double factor = a[r, col] / a[rank, col];
                for (int c = col; c < cols; c++)
                    a[r, c] -= factor * a[rank, c];
            }
            rank++;
        }
        return rank;
    }
}
