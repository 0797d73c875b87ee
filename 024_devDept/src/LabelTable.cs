/*
 * Builds a label table from the base items: it first sets a fixed entry for code 0 and glyph 0,
 * then each (code, glyph, name) tuple in order.
 */
using System.Collections.Generic;

internal sealed class LabelTable : EntryListBase
{
    public LabelTable(IReadOnlyList<(int, int, string)> entries, IReadOnlyList<EntryListBase.EntryItem> items) : base(items)
    {
        SetEntry(0, 0, StringTable.lha(873862266));
        foreach ((int, int, string) entry in entries)
        {
            SetEntry(entry.Item1, entry.Item2, entry.Item3);
        }
    }
}
