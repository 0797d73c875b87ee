/*
 * Lookups walk the scopes from the last pushed to the first, so an inner key hides the same key
 * further out. Writes touch only the last scope, and PopScope drops everything written there.
 * Reading, writing or popping with no scope throws InvalidOperationException. Example: push, set
 * a=1, push, set a=2, and reading a gives 2; after PopScope it gives 1.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Dictionary made of nested scopes; lookups search from the innermost scope outwards,
/// assignments go to the innermost scope.
/// </summary>
internal sealed class ScopedDictionary<TKey, TValue>
{
    private readonly List<Dictionary<TKey, TValue>> scopes = new List<Dictionary<TKey, TValue>>();

    public TValue this[TKey key]
    {
        get
        {
            if (TryLookup(key, out TValue value))
                return value;

            throw new KeyNotFoundException(string.Format(StringTable.Get(873975274), key));
        }
        set
        {
            if (scopes.Count == 0)
                throw new InvalidOperationException(StringTable.Get(873975247));

            scopes[scopes.Count - 1][key] = value;
        }
    }

    public bool TryLookup(TKey key, out TValue value)
    {
        if (scopes.Count == 0)
            throw new InvalidOperationException(StringTable.Get(873972235));

        for (int i = scopes.Count - 1; i >= 0; i--)
        {
            if (scopes[i].TryGetValue(key, out value))
                return true;
        }

        value = default(TValue);
        return false;
    }

    public void PushScope()
    {
        scopes.Add(new Dictionary<TKey, TValue>());
    }

    public void PopScope()
    {
        if (scopes.Count == 0)
            throw new InvalidOperationException(StringTable.Get(873972293));

        scopes.RemoveAt(scopes.Count - 1);
    }
}
