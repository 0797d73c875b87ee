using System;

internal static class KeySelectorFactory
{
    public static KeyIndex<TSource, TKey> KeyBy<TSource, TKey>(Func<TSource, TKey> keySelector)
    {
        KeyIndex<TSource, TKey> q = new KeyIndex<TSource, TKey>(keySelector);

        return q;
    }

    /// <summary>
    /// The source argument is ignored; it only lets the compiler infer TSource.
    /// </summary>
    public static KeyIndex<TSource, TKey> KeyBy<TSource, TKey>(TSource source, Func<TSource, TKey> keySelector)
    {
        KeyIndex<TSource, TKey> q = new KeyIndex<TSource, TKey>(keySelector);

        return q;
    }
}
