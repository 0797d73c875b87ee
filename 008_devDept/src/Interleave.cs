/*
 * Tables of row and column offsets inside each eight-by-eight block for seven interleaving passes.
 * From these tables it counts how many rows and columns a pass covers for an image, and maps a
 * pass-local row and column to a full-image position. Pass numbers are zero-based: each method
 * looks up key pass + 1, so a pass outside 0 to 6 throws KeyNotFoundException.
 */
using System.Collections.Generic;

internal static class Interleave
{
    private static readonly IReadOnlyDictionary<int, int[]> RowOffsets;
    private static readonly IReadOnlyDictionary<int, int[]> ColumnOffsets;

    static Interleave()
    {
        Dictionary<int, int[]> offsets = new Dictionary<int, int[]>();
        offsets.Add(1, new int[] { 0 });
        offsets.Add(2, new int[] { 0 });
        offsets.Add(3, new int[] { 4 });
        offsets.Add(4, new int[] { 0, 4 });
        offsets.Add(5, new int[] { 2, 6 });
        offsets.Add(6, new int[] { 0, 2, 4, 6 });
        offsets.Add(7, new int[] { 1, 3, 5, 7 });
        RowOffsets = offsets;

        offsets = new Dictionary<int, int[]>();
        offsets.Add(1, new int[] { 0 });
        offsets.Add(2, new int[] { 4 });
        offsets.Add(3, new int[] { 0, 4 });
        offsets.Add(4, new int[] { 2, 6 });
        offsets.Add(5, new int[] { 0, 2, 4, 6 });
        offsets.Add(6, new int[] { 1, 3, 5, 7 });
        offsets.Add(7, new int[] { 0, 1, 2, 3, 4, 5, 6, 7 });
        ColumnOffsets = offsets;
    }

    public static int ComputeEvenIndex(ImageHeader header, int pass)
    {
        // The count is whole blocks times offsets per block, plus the offsets that still fit in a
        // partial last block; e.g. Height 10, pass 0 (offsets {0}): 1 × 1, plus 1 because 0 < 2,
        // gives 2.
        int[] rows = RowOffsets[pass + 1];
        int remainder = header.Height() % 8;
        if (remainder == 0)
        {
            return rows.Length * (header.Height() / 8);
        }

        int extra = 0;
        for (int i = 0; i < rows.Length; i++)
        {
            if (rows[i] < remainder)
            {
                extra++;
            }
        }
        return rows.Length * (header.Height() / 8) + extra;
    }

    public static int ComputeOddIndex(ImageHeader header, int pass)
    {
        int[] columns = ColumnOffsets[pass + 1];
        // Same count as ComputeEvenIndex, but taken over Width and the column offsets.
        int remainder = header.Width() % 8;
        if (remainder == 0)
        {
            return columns.Length * (header.Width() / 8);
        }

        int extra = 0;
        for (int i = 0; i < columns.Length; i++)
        {
            if (columns[i] < remainder)
            {
                extra++;
            }
        }
        return columns.Length * (header.Width() / 8) + extra;
    }

    public static (int, int) MapToPosition(ImageHeader header, int pass, int row, int column)
    {
        int[] columns = ColumnOffsets[pass + 1];
        int[] rows = RowOffsets[pass + 1];
        int rowIndex = row % rows.Length;
        int columnIndex = column % columns.Length;
        int rowStart = 8 * (row / rows.Length);
        // Example: pass 5 has four offsets each way; row 5 gives y = 8 × (5 / 4) + rows[1] = 8 + 2
        // = 10, and column 6 gives x = 8 × (6 / 4) + columns[2] = 8 + 5 = 13. The tuple is
        // returned as (x, y).
        return (8 * (column / columns.Length) + columns[columnIndex], rowStart + rows[rowIndex]);
    }
}
