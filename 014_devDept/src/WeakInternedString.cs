/*
 * Holds a string through shared StringReferences and rebuilds it when asked. GetString returns the
 * weakly held target if it is still alive. Otherwise, under a global lock with a second check, it
 * either copies the tracked original and wipes it through StringProtector, or, once the state is
 * closed, restores the string from the stored bytes; either way the state ends up closed. Attach
 * then ties the result to an entry in a ConditionalWeakTable keyed on that string instance. After
 * SetString(null) or Clear, GetString returns null.
 */
using System;
using System.Runtime.CompilerServices;

internal struct WeakInternedString
{
    StringHolder holder;

    public WeakInternedString(String sourceString)
    {
        this.holder = new StringHolder {Entry = StringProtector.CreateReferences(sourceString)};
    }

    private static readonly ConditionalWeakTable<String, InternEntry> table = new ConditionalWeakTable<String, InternEntry>();
    private static readonly object gate = new object();

    private bool TryGetCached(out String targetString)
    {
        targetString = null;

        StringReferences refs = this.holder?.Entry;
        if (refs == null)
        {
            // A missing holder or entry means the value was cleared; returning true with a null
            // target makes GetString return null.
            return true;
        }

        targetString = refs.WeakTarget?.Target as String;
        if (targetString != null)
        {
            return true;
        }

        return false;
    }

    public String GetString()
    {
        String result;
        if (TryGetCached(out result))
        {
            return result;
        }

        lock (gate)
        {
            // Checked again inside the lock, because another caller may have rebuilt and attached
            // the string while this one waited.
            if (TryGetCached(out result))
            {
                return result;
            }

            AsyncState state = holder.Entry.State;

            byte[] chars;
            bool isNull;

            lock (state.SyncRoot)
            {
                chars = state.Data;
                isNull = state.IsReady;

                if (state.IsClosed)
                {
                    if (chars == null)
                    {
                        throw new Exception(StringTable.GetString(1542154547));
                    }
                }
                else
                {
                    String original = holder.Entry.TrackedTarget?.Target as String;
                    if (original == null)
                    {
                        throw new Exception(StringTable.GetString(1542154748));
                    }

                    result = String.Copy(original);
                    StringProtector.Wipe(original);
                }
                // From now on every rebuild must take the closed path and restore from Data.
                state.IsClosed = true;
            }

            if (result == null)
            {
                // result is still null only on the closed path; the open path has already set it
                // from the copy.
                result = StringProtector.Restore(chars, isNull);
            }

            Attach(result);
        }

        return result;
    }

    private void Attach(String result)
    {
        InternEntry entry;
        if (!table.TryGetValue(result, out entry))
        {
            var refs = new StringReferences
            {
                State = new AsyncState(),
                WeakTarget = new WeakReference(result),
                TrackedTarget = new WeakReference(result, true)
            };

            entry = new InternEntry(result, refs, refs.State);
            // The table keeps the entry, and with it refs, alive as long as the string instance
            // stays reachable, and it reuses the entry when the same instance is attached again.
            table.Add(result, entry);
        }

        // holder is a reference, so struct copies that share it see the new entry too.
        holder.Entry = entry.References;
    }

    public void SetString(String sourceString)
    {
        lock (gate)
        {
            if (sourceString == null)
            {
                this.holder = null;
                return;
            }

            // A fresh holder detaches this value from copies that shared the old holder.
            this.holder = new StringHolder();
            Attach(sourceString);
        }
    }

    public void Clear()
    {
        this.SetString(null);
    }
}
