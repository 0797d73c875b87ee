/// <summary>
/// Maps a position in each layer of a CodingBlockSet to the entry covering it. The constructor sums
/// the GetSecond spans of the entries layer by layer, keeping each entry's last position as a
/// sorted key and each layer's total. FindEntry searches those keys for the first end at or after a
/// position.
/// </summary>
internal sealed class PositionIndex
{
    private CodingBlockSet blocks;
    private System.Collections.Generic.List<int> totals;
    private System.Collections.Generic.List<System.Collections.Generic.SortedList<int, int>> endPositions;
    public PositionIndex(CodingBlockSet blockSet)
    {
        blocks = blockSet;
        totals = new System.Collections.Generic.List<int>();
        endPositions = new System.Collections.Generic.List<System.Collections.Generic.SortedList<int, int>>();
        for (int layer = 0; layer < blocks.GetLayerCount(); layer++)
        {
            int position = 0;
            endPositions.Add(new System.Collections.Generic.SortedList<int, int>());
            for (int entry = 0; entry < blocks.GetLayerSize(layer); entry++)
            {
                ChunkEntry chunk = blocks.GetEntry(layer, entry);
                position += chunk.GetSecond();
                // Keys are inclusive end positions: spans 3, 2 and 4 give keys 2, 4 and 8 and a
                // total of 9. A zero-length span repeats the previous key and overwrites that
                // key's entry index.
                endPositions[layer][position - 1] = entry;
            }
            totals.Add(position);
        }
    }
    /// <summary>
    /// Returns the smallest key not below value: for keys 2, 4, 8 and value 5 the search ends at
    /// low 2 and returns 8. The final check moves low up when the search stopped on a smaller key.
    /// </summary>
    private static int FindCeiling(System.Collections.Generic.IList<int> keys, int value)
    {
        int low = 0;
        int high = keys.Count - 1;
        {
            while (low < high)
            {
                int middle = (high + low) / 2;
                if (keys[middle] < value)
                {
                    low = middle + 1;
                }
                else
                {
                    if (keys[middle] > value)
                    {
                        high = middle - 1;
                    }
                    else
                    {
                        return value;
                    }
                }
            }

            if (keys[low] < value)
            {
                low++;
            }

            return keys[low];
        }
    }
    public ChunkEntry FindEntry(int layer, int position, int[] range)
    {
        int endPosition;
        int entryIndex;
        ChunkEntry chunk;
        System.Collections.Generic.SortedList<int, int> ends = endPositions[layer];
        {
            endPosition = FindCeiling(ends.Keys, position);
            entryIndex = ends[endPosition];
            chunk = blocks.GetEntry(layer, entryIndex);
            // range receives the entry's start, its exclusive end and the layer total, so position
            // 5 with the keys above gives 5, 9 and 9; range needs at least three slots.
            range[0] = endPosition + 1 - chunk.GetSecond();
            range[1] = endPosition + 1;
            range[2] = totals[layer];
        }

        return chunk;
    }
    public int GetTotal(int layer)
    {
        return totals[layer];
    }
}
