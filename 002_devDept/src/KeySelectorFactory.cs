/*
 * Wraps a key selector delegate in a new KeyedComparer for the caller.
 */
using System;

internal static class KeySelectorFactory
{
    public static KeyedComparer<TSource, TKey> KeyBy<TSource, TKey>(Func<TSource, TKey> keySelector)
    {
        KeyedComparer<TSource, TKey> q = new KeyedComparer<TSource, TKey>(keySelector);

        return q;
    }

    /// <summary>
    /// The source argument is never read; passing it lets the compiler infer TSource from its type.
    /// </summary>
    public static KeyedComparer<TSource, TKey> KeyBy<TSource, TKey>(TSource source, Func<TSource, TKey> keySelector)
    {
        KeyedComparer<TSource, TKey> q = new KeyedComparer<TSource, TKey>(keySelector);

        return q;
    }
}
