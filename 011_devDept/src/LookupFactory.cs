/*
 * Creates a KeyedComparer for T0 from a key selector, so callers need not spell out the key type.
 */
using System;

internal static class LookupFactory<T0>
{
    public static KeyedComparer<T0, TKey> Create<TKey>(Func<T0, TKey> keySelector)
    {
        return new KeyedComparer<T0, TKey>(keySelector);
    }
}
