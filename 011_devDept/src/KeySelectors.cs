static class KeySelectors
{
    public static LookupTable<TSource, TKey> CreateKeySelector<TSource, TKey>(
        System.Func<TSource, TKey> keySelector)
    {
        return new LookupTable<TSource, TKey>(keySelector);
    }

    /// <summary>
    /// sampleSource is never read; it lets TSource be inferred, as for an anonymous type.
    /// </summary>
    public static LookupTable<TSource, TKey> CreateKeySelector<TSource, TKey>(
        TSource sampleSource,
        System.Func<TSource, TKey> keySelector)
    {
        return new LookupTable<TSource, TKey>(keySelector);
    }
}
