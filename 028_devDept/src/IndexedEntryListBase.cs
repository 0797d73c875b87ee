/*
 * Keeps a fixed list of IndexedEntry values. At construction it registers each one with the base
 * class through uxs, in list order, passing its start index, end index and label.
 */
using System.Collections.Generic;

internal abstract class IndexedEntryListBase : bpu
{
    // Fields 
    private readonly IReadOnlyList<IndexedEntryListBase.IndexedEntry> entries;

    // Constructors 
    protected IndexedEntryListBase(IReadOnlyList<IndexedEntryListBase.IndexedEntry> adds)
    {
        entries = adds;
        foreach (IndexedEntryListBase.IndexedEntry add in adds)
        {
            uxs(add.GetStartIndex(), add.GetEndIndex(), add.GetLabel());
        }
    }

    // Methods 
    public IReadOnlyList<IndexedEntryListBase.IndexedEntry> GetEntries() => entries;

    // Nested Types 
    public sealed class IndexedEntry
    {
        // Fields 
        private readonly int startIndex;
        private readonly int endIndex;
        private readonly string label;

        // Constructors 
        public IndexedEntry(int entityTypeNumber, int absoluteIndex, string entityName)
        {
            // Arguments map in order: the first becomes the start index, the second the end index
            // and the third the label.
            startIndex = entityTypeNumber;
            endIndex = absoluteIndex;
            label = entityName;
        }

        // Methods 
        public int GetStartIndex() => startIndex;
        public int GetEndIndex() => endIndex;
        public string GetLabel() => label;
    }
}
