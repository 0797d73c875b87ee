/*
 * Indexes entries of an EntityGroupReader by cumulative position within each group. The
 * constructor sums each entry's reported size and maps the last position it covers to its item
 * number; Find turns a position back into the covering entry and its range.
 */
using System.Collections.Generic;

internal sealed class LayerIndex
{
    private EntityGroupReader reader;
    private List<int> lengths;
    private List<SortedDictionary<int, int>> endPositions;

    public LayerIndex(EntityGroupReader reader)
    {
        this.reader = reader;
        lengths = new List<int>();
        endPositions = new List<SortedDictionary<int, int>>();
        for (int group = 0; group < this.reader.GroupCount(); group++)
        {
            int total = 0;
            endPositions.Add(new SortedDictionary<int, int>());
            for (int item = 0; item < this.reader.GetCountInGroup(group); item++)
            {
                agq entry = this.reader.__n8e643e26b0675c6162cecd7a(group, item);
                total += entry.__n2a432a5f5fbd321e1d79f6f9();
                // Example sizes 3 and 2: keys 2→0 and 4→1, group total 5.
                endPositions[group][total - 1] = item;
            }
            lengths.Add(total);
        }
    }

    public agq Find(int group, int position, int[] range)
    {
        SortedDictionary<int, int> ends = endPositions[group];
        int end = -1;
        foreach (int key in ends.Keys)
        {
            // Keys are ascending, so this picks the first end at or past position: position 3
            // gives end 4, item 1, range 3 to 5.
            if (key > position - 1)
            {
                end = key;
                break;
            }
        }

        int item = endPositions[group][end];
        agq entry = reader.__n8e643e26b0675c6162cecd7a(group, item);
        range[0] = end + 1 - entry.__n2a432a5f5fbd321e1d79f6f9();
        range[1] = end + 1;
        range[2] = lengths[group];
        return entry;
    }

    public int GetCount(int group)
    {
        return lengths[group];
    }
}
