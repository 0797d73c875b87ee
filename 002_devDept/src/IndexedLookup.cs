/// <summary>
/// Wraps a FontResource together with a read-only list of ints and answers lookups by position.
/// GetIndexOf returns the list entry at that position, and a position that is negative or at or
/// past Count yields 0 instead of throwing. Both constructor arguments must be non-null.
/// </summary>
internal sealed class IndexedLookup : IIndexResolver
{
    private readonly FontResource source;

    private readonly System.Collections.Generic.IReadOnlyList<int> values;

    public IndexedLookup(FontResource source, System.Collections.Generic.IReadOnlyList<int> values)
    {
        this.source = source ?? throw new System.ArgumentNullException(StringTable.plg(-908891510));
        this.values = values ?? throw new System.ArgumentNullException(StringTable.plg(-908891395));
    }

    public FontResource GetSource()
    {
        return this.source;
    }

    public System.Collections.Generic.IReadOnlyList<int> GetValues()
    {
        return this.values;
    }

    public int GetIndexOf(int position)
    {
        if (position < this.GetValues().Count && position >= 0)
        {
            return this.GetValues()[position];
        }

        return 0;
    }
}
