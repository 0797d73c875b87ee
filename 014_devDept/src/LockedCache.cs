/*
 * Maps each LookupKey to a single LookupEntry. The dictionary is created on first use and each
 * entry on the first request for its key, all under one lock, so concurrent callers asking for
 * equal keys receive the same entry. Entries are never removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed class LockedCache
{
    private Dictionary<LookupKey, LookupEntry> entries;
    private object syncRoot = new object();

    public LockedCache()
    {
    }

    internal LookupEntry GetOrAdd(LookupKey key)
    {
        if (key == null) throw new ArgumentNullException();
        object gate = this.syncRoot;
        Monitor.Enter(gate);
        try
        {
            if (this.entries == null)
            {
                this.entries = new Dictionary<LookupKey, LookupEntry>();
            }
            LookupEntry value;
            if (!this.entries.TryGetValue(key, out value))
            {
                value = new LookupEntry(key);
                this.entries[key] = value;
            }
            return value;
        }
        finally
        {
            Monitor.Exit(gate);
        }
    }
}
