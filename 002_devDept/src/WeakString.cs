/*
 * Holds a string through a shared StringRefs entry of weak references, so the text can be
 * collected between uses. Resolve returns the live target of dfx when there is one. Otherwise,
 * under syncRoot and then the entry's own lock, it copies the dfy target, or uses the stored bytes
 * once the entry is marked as used, and interns the result. Interning shares one StringRefs per
 * string instance through a ConditionalWeakTable. Copies of the struct share one StringHolder
 * until Assign gives a copy a new one.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

internal struct WeakString
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private StringHolder holder;

    public WeakString(string value)
    {
        // A null value leaves esl null, so Resolve returns null.
        holder = new StringHolder() { esl = StringPool.eyi(value) };
    }

    /// <summary>
    /// Keyed by the string object itself, so only the same instance, not an equal one, finds an
    /// existing entry.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ConditionalWeakTable<string, InternEntry> internTable = new ConditionalWeakTable<string, InternEntry>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly object syncRoot = new object();

    /// <summary>
    /// Returns true when the answer is known without locking, which is null when there is no holder
    /// or entry, or else dfx's live target. False means the target has been collected.
    /// </summary>
    private bool TryGetCached(out string value)
    {
        value = null;

        var refs = holder?.esl;
        if (refs == null)
        {
            return true;
        }

        value = refs.dfx?.Target as string;
        if (value != null)
        {
            return true;
        }

        return false;
    }

    public string Resolve()
    {
        if (TryGetCached(out string value))
        {
            return value;
        }

        lock (syncRoot)
        {
            // Checks again under the lock, because another thread sharing the holder may have
            // resolved and re-interned it in the meantime.
            if (TryGetCached(out value))
            {
                return value;
            }

            var stringLock = holder.esl.dfz;
            byte[] data;
            bool flag;
            lock (stringLock.eyo)
            {
                data = stringLock.eyp;
                flag = stringLock.eyq;
                // Once eyr is set, the entry's eyp bytes are the only source, and missing bytes
                // throw.
                if (stringLock.eyr)
                {
                    if (data == null)
                    {
                        throw new Exception(StringTable.plg(-908942927));
                    }
                }
                else
                {
                    // On an entry's first use, the dfy reference, which tracks resurrection,
                    // supplies the text; a collected target throws.
                    var target = holder.esl.dfy?.Target as string;
                    if (target == null)
                    {
                        throw new Exception(StringTable.plg(-908942858));
                    }

                    // string.Copy makes a new instance, and that instance becomes the interned key
                    // below.
                    value = string.Copy(target);
                    StringPool.eyl(target);
                }

                // Marks the entry so that later resolutions of it take the stored-bytes path.
                stringLock.eyr = true;
            }

            if (value == null)
            {
                value = StringPool.eyk(data, flag);
            }

            Intern(value);
        }

        return value;
    }

    public string ToText()
    {
        return Resolve();
    }

    /// <summary>
    /// Reuses the table entry for this exact instance or creates one with fresh weak references,
    /// then points the holder at it, replacing the entry it had.
    /// </summary>
    private void Intern(string value)
    {
        if (!internTable.TryGetValue(value, out InternEntry entry))
        {
            StringRefs refs = new StringRefs() { dfz = new StringLock(), dfx = new WeakReference(value), dfy = new WeakReference(value, true) };
            entry = new InternEntry(value, refs, refs.dfz);
            internTable.Add(value, entry);
        }

        holder.esl = entry.dlr;
    }

    /// <summary>
    /// Null drops the holder, so Resolve then returns null. Otherwise a new holder, not shared with
    /// earlier copies of the struct, is pointed at the interned entry.
    /// </summary>
    public void Assign(string value)
    {
        lock (syncRoot)
        {
            if (value == null)
            {
                holder = null;
                return;
            }

            holder = new StringHolder();
            Intern(value);
        }
    }

    public void SetValue(string value)
    {
        Assign(value);
    }

    public void Clear()
    {
        Assign(null);
    }
}

/// <summary>The slot a <see cref="WeakString"/> keeps its shared refs entry in.</summary>
internal sealed class StringHolder
{
    internal StringRefs esl;
}

/// <summary>Weak references to one string value and the lock guarding its stored data.</summary>
internal sealed class StringRefs
{
    /// <summary>
    /// Plain weak reference, checked first by TryGetCached.
    /// </summary>
    internal WeakReference dfx;
    /// <summary>
    /// Weak reference that tracks resurrection, read by Resolve on the entry's first use.
    /// </summary>
    internal WeakReference dfy;
    internal StringLock dfz;
}

/// <summary>Lock object, stored data and state flags of one refs entry.</summary>
internal sealed class StringLock
{
    /// <summary>
    /// Per-entry lock, always taken inside syncRoot.
    /// </summary>
    internal readonly object eyo = new object();
    /// <summary>
    /// Bytes used once eyr is set; if they are null at that point, Resolve throws.
    /// </summary>
    internal byte[] eyp;
    internal bool eyq;
    /// <summary>
    /// Set by Resolve after the entry is first resolved.
    /// </summary>
    internal bool eyr;
}

/// <summary>Value of the intern table: the refs entry every holder of an equal string shares.</summary>
internal sealed class InternEntry
{
    internal readonly string value;
    internal readonly StringRefs dlr;
    /// <summary>
    /// When Intern builds the entry, this is the same StringLock as dlr.dfz.
    /// </summary>
    internal readonly StringLock lockObject;

    internal InternEntry(string value, StringRefs refs, StringLock lockObject)
    {
        this.value = value;
        dlr = refs;
        this.lockObject = lockObject;
    }
}

/// <summary>Makes and releases the refs entries of <see cref="WeakString"/>.</summary>
internal static class StringPool
{
    internal static StringRefs eyi(string value)
    {
        // Null gives null; otherwise it returns a fresh entry that is not in the intern table.
        if (value == null)
            return null;

        return new StringRefs() { dfz = new StringLock(), dfx = new WeakReference(value), dfy = new WeakReference(value, true) };
    }

    // The original string is left to the collector; no copy of it is kept.
    internal static void eyl(string original)
    {
    }

    // Rebuilding a string from stored data is not part of this code base.
    internal static string eyk(byte[] data, bool flag)
    {
        throw new NotSupportedException();
    }
}
