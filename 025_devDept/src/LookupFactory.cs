using System;

internal static class LookupFactory<TItem> {
    public static KeyedComparer<TItem, TKey> CreateLookup<TKey>(Func<TItem, TKey> keySelector) {
        return new KeyedComparer<TItem, TKey>(keySelector);
    }
}
