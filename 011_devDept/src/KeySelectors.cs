/// <summary>
/// Builds a KeyedComparer from a key selector; in the second overload the sample value is not read
/// and only lets the compiler infer TSource, such as an anonymous type.
/// </summary>
static class KeySelectors
{
    public static KeyedComparer<TSource, TKey> CreateKeySelector<TSource, TKey>(
        System.Func<TSource, TKey> keySelector)
    {
        return new KeyedComparer<TSource, TKey>(keySelector);
    }

    public static KeyedComparer<TSource, TKey> CreateKeySelector<TSource, TKey>(
        TSource sampleSource,
        System.Func<TSource, TKey> keySelector)
    {
        return new KeyedComparer<TSource, TKey>(keySelector);
    }
}
