using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Records every registered native object handle with its creation time and stack trace, so objects
/// still alive can be listed in a leak report.
/// </summary>
internal static class TrackedRegistry {
    private static global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>> sharedEntries;
    /// <summary>
    /// In strict mode each thread keeps its own table, so objects created on one thread are
    /// invisible to lookups on another.
    /// </summary>
    [global::System.ThreadStatic]
    private static global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>> threadEntries;
    private static global::System.EventHandler<PayloadEventArgs> createdHandlers;
    private static global::System.EventHandler<PayloadEventArgs> releasedHandlers;
    public static global::System.Func<string> StackTraceSource = CaptureStackTrace;
    /// <summary>
    /// Lock-free add: the combined delegate is published only if no other thread changed the field
    /// in the meantime, otherwise the loop retries with the newer value. The three methods below
    /// follow the same pattern.
    /// </summary>
    public static void AddCreated(global::System.EventHandler<PayloadEventArgs> a)
    {
        global::System.EventHandler<PayloadEventArgs> b = createdHandlers;
        global::System.EventHandler<PayloadEventArgs> c;
        do {
            c = b;
            global::System.EventHandler<PayloadEventArgs> d = (global::System.EventHandler<PayloadEventArgs>) global::System.Delegate.Combine(c, a);
            b = global::System.Threading.Interlocked.CompareExchange(ref createdHandlers, d, c);
        } while ((object) b != (object) c);
    }
    public static void RemoveCreated(global::System.EventHandler<PayloadEventArgs> a)
    {
        global::System.EventHandler<PayloadEventArgs> b = createdHandlers;
        global::System.EventHandler<PayloadEventArgs> c;
        do {
            c = b;
            global::System.EventHandler<PayloadEventArgs> d = (global::System.EventHandler<PayloadEventArgs>) global::System.Delegate.Remove(c, a);
            b = global::System.Threading.Interlocked.CompareExchange(ref createdHandlers, d, c);
        } while ((object) b != (object) c);
    }
    public static void AddReleased(global::System.EventHandler<PayloadEventArgs> a)
    {
        global::System.EventHandler<PayloadEventArgs> b = releasedHandlers;
        global::System.EventHandler<PayloadEventArgs> c;
        do {
            c = b;
            global::System.EventHandler<PayloadEventArgs> d = (global::System.EventHandler<PayloadEventArgs>) global::System.Delegate.Combine(c, a);
            b = global::System.Threading.Interlocked.CompareExchange(ref releasedHandlers, d, c);
        } while ((object) b != (object) c);
    }
    public static void RemoveReleased(global::System.EventHandler<PayloadEventArgs> a)
    {
        global::System.EventHandler<PayloadEventArgs> b = releasedHandlers;
        global::System.EventHandler<PayloadEventArgs> c;
        do {
            c = b;
            global::System.EventHandler<PayloadEventArgs> d = (global::System.EventHandler<PayloadEventArgs>) global::System.Delegate.Remove(c, a);
            b = global::System.Threading.Interlocked.CompareExchange(ref releasedHandlers, d, c);
        } while ((object) b != (object) c);
    }
    /// <summary>
    /// The table is created lazily. The shared branch has no lock around creation, so two threads
    /// arriving first could each create one.
    /// </summary>
    private static global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>> GetTable()
    {
        global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>> a;
        if (FeatureFlags.StrictChecks) {
            if (threadEntries == null) {
                threadEntries = new global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>>(PointerComparer.gxj);
            }
            a = threadEntries;
        } else {
            if (sharedEntries == null) {
                sharedEntries = new global::System.Collections.Generic.Dictionary<nint, global::System.Collections.Generic.List<TrackedEntry>>(PointerComparer.gxj);
            }
            a = sharedEntries;
        }
        return a;
    }
    /// <summary>
    /// Throws and catches so the exception's StackTrace holds the current call stack as a string.
    /// </summary>
    public static string CaptureStackTrace()
    {
        try {
            throw new StackProbeException();
        } catch (StackProbeException b) {
            return b.StackTrace;
        }
    }
    /// <summary>
    /// Null objects and zero handles are ignored. Several entries may share one handle, because one
    /// list is kept per handle.
    /// </summary>
    public static void Register(ComObjectBase a)
    {
        if (a == null || a.GetHandle() == global::System.IntPtr.Zero) {
            return;
        }
        lock (GetTable()) {
            global::System.Collections.Generic.List<TrackedEntry> d;
            if (!GetTable().TryGetValue(a.GetHandle(), out d)) {
                d = new global::System.Collections.Generic.List<TrackedEntry>();
                GetTable().Add(a.GetHandle(), d);
            }
            // A null StackTraceSource records an empty trace instead of failing.
            d.Add(new TrackedEntry(global::System.DateTime.Now, a, StackTraceSource != null ? StackTraceSource() : string.Empty));
            // Handlers run while the lock is held, so a handler that calls back into the registry
            // on another thread can deadlock.
            RaiseCreated(a);
        }
    }
    public static global::System.Collections.Generic.List<TrackedEntry> GetEntries(nint a)
    {
        lock (GetTable()) {
            global::System.Collections.Generic.List<TrackedEntry> d;
            if (GetTable().TryGetValue(a, out d)) {
                // Returns a copy so callers can enumerate it without holding the lock.
                return new global::System.Collections.Generic.List<TrackedEntry>(d);
            }
        }
        return new global::System.Collections.Generic.List<TrackedEntry>();
    }
    /// <summary>
    /// Matches by object identity through the entry's weak reference, not by handle alone. Returns
    /// null when nothing matches.
    /// </summary>
    public static TrackedEntry FindEntry(ComObjectBase a)
    {
        lock (GetTable()) {
            global::System.Collections.Generic.List<TrackedEntry> f;
            if (GetTable().TryGetValue(a.GetHandle(), out f)) {
                foreach (TrackedEntry c in f) {
                    if (c.wdh().Target == (object) a) {
                        return c;
                    }
                }
            }
        }
        return null;
    }
    public static void Unregister(ComObjectBase a)
    {
        if (a == null || a.GetHandle() == global::System.IntPtr.Zero) {
            return;
        }
        lock (GetTable()) {
            int b;
            global::System.Collections.Generic.List<TrackedEntry> c;
            if (GetTable().TryGetValue(a.GetHandle(), out c)) {
                // Iterates backwards so RemoveAt does not skip elements. The same pass also drops
                // entries that are no longer alive for this handle.
                for (b = c.Count - 1; b >= 0; b--) {
                    TrackedEntry e = c[b];
                    if (e.wdh().Target == (object) a) {
                        c.RemoveAt(b);
                    } else if (!e.wdl()) {
                        c.RemoveAt(b);
                    }
                }
                // Removing the key when its list empties keeps dead handles out of the table.
                if (c.Count == 0) {
                    GetTable().Remove(a.GetHandle());
                }
                // This is raised whenever the handle was present, even if no entry matched this
                // exact object.
                RaiseReleased(a);
            }
        }
    }
    public static global::System.Collections.Generic.List<TrackedEntry> GetAlive()
    {
        global::System.Collections.Generic.List<TrackedEntry> a = new global::System.Collections.Generic.List<TrackedEntry>();
        lock (GetTable()) {
            foreach (global::System.Collections.Generic.List<TrackedEntry> g in GetTable().Values) {
                foreach (TrackedEntry c in g) {
                    if (c.wdl()) {
                        a.Add(c);
                    }
                }
            }
        }
        return a;
    }
    /// <summary>
    /// Lists each live entry with its index, then a count per type sorted by name. The index counts
    /// every live entry, including ones skipped for empty text, so numbering can have gaps.
    /// </summary>
    public static string Report()
    {
        global::System.Text.StringBuilder a = new global::System.Text.StringBuilder();
        global::System.Collections.Generic.Dictionary<string, int> b;
        int c = 0;
        b = new global::System.Collections.Generic.Dictionary<string, int>();
        foreach (TrackedEntry e in GetAlive()) {
            string f = e.ToString();
            if (!string.IsNullOrEmpty(f)) {
                a.AppendFormat(StringTable.lha(873901609), c, f);
                object g = e.wdh().Target;
                // The weak target may have been collected since GetAlive ran. Such entries are
                // printed but not counted by type.
                if (g != null) {
                    string d = g.GetType().Name;
                    int m;
                    if (!b.TryGetValue(d, out m)) {
                        b[d] = 1;
                    } else {
                        b[d] = m + 1;
                    }
                }
            }
            c++;
        }
        global::System.Collections.Generic.List<string> p = new global::System.Collections.Generic.List<string>(b.Keys);
        p.Sort();
        a.AppendLine();
        a.AppendLine(StringTable.lha(873901598));
        foreach (string i in p) {
            a.AppendFormat(StringTable.lha(873901680), i, b[i]);
            a.AppendLine();
        }
        return a.ToString();
    }
    private static void RaiseCreated(ComObjectBase a)
    {
        global::System.EventHandler<PayloadEventArgs> b = createdHandlers;
        if (b != null) {
            b(null, new PayloadEventArgs(a));
        }
    }
    private static void RaiseReleased(ComObjectBase a)
    {
        global::System.EventHandler<PayloadEventArgs> b = releasedHandlers;
        if (b != null) {
            b(null, new PayloadEventArgs(a));
        }
    }
    /// <summary>
    /// A private type, so the catch in CaptureStackTrace can only ever see its own throw.
    /// </summary>
    private sealed class StackProbeException : global::System.Exception {
        public StackProbeException()
        {
        }
    }
}
