/*
 * Wraps a jagged int array whose first row's first three entries supply Width, Height and Depth,
 * so row 0 needs at least three entries or construction throws.
 */
using System;

internal sealed class IntGrid
{
    public int Width;
    public int Height;
    public int Depth;
    public readonly bool IsCompact;
    public readonly int[][] Rows;

    public IntGrid(int[][] rows)
    {
        Rows = rows;
        UpdateDimensions();
        // Only the first row's length decides compactness: fewer than four entries.
        IsCompact = Rows[0].Length < 4;
    }

    private void UpdateDimensions()
    {
        Width = Rows[0][0];
        Height = Rows[0][1];
        Depth = Rows[0][2];
    }

    internal void ReverseRows()
    {
        foreach (int[] row in Rows)
            Array.Reverse(row);
        // Reversal changes what sits in row 0's first slots: {2,3,4,5} becomes {5,4,3,2}, giving
        // Width 5, Height 4 and Depth 3.
        UpdateDimensions();
    }

    internal IntGrid Clone()
    {
        int[][] copy = new int[Rows.Length][];
        for (int i = 0; i < Rows.Length; i++)
        {
            copy[i] = new int[Rows[i].Length];
            Array.Copy(Rows[i], copy[i], Rows[i].Length);
        }
        return new IntGrid(copy);
    }
}
