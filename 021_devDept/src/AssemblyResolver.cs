/// <summary>
/// Supplies assemblies to the runtime when a manifest resource lookup requested by this assembly
/// fails, by mapping the requested resource name to an assembly name and loading that assembly on
/// demand. RegisterResolver hooks the current AppDomain's ResourceResolve event. Each event then
/// passes through OnResourceResolve and Resolve, which builds the name map once through EnsureMap
/// and asks the matching LazyAssembly for its assembly. The map and each loaded assembly are
/// created at most once and then reused, each guarded by double-checked locking, while a per-thread
/// flag keeps the handler from re-entering itself.
/// </summary>
internal static class AssemblyResolver
{
    private static readonly global::System.Reflection.Assembly ownAssembly;
    /// <summary>
    /// Null until EnsureMap finishes; volatile so a thread that sees it non-null also sees the
    /// fully filled dictionary.
    /// </summary>
    private static volatile global::System.Collections.Generic.Dictionary<string, LazyAssembly> assemblies;

    /// <summary>
    /// Per-thread guard: while Resolve runs on a thread, a nested ResourceResolve on that same
    /// thread returns null instead of recursing; other threads are unaffected.
    /// </summary>
    [global::System.ThreadStatic]
    private static bool resolving;

    static AssemblyResolver()
    {
        ownAssembly = typeof(AssemblyResolver).Assembly;
    }

    internal static void RegisterResolver()
    {
        global::System.AppDomain.CurrentDomain.ResourceResolve += new global::System.ResolveEventHandler(OnResourceResolve);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static global::System.Reflection.Assembly OnResourceResolve(object sender, global::System.ResolveEventArgs args)
    {
        // Requests from any other assembly get null, so other handlers or the normal lookup
        // failure apply.
        if (object.ReferenceEquals(args.RequestingAssembly, global::AssemblyResolver.ownAssembly))
        {
            if (resolving)
            {
                return null;
            }
            return Resolve(args.Name);
        }
        return null;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static global::System.Reflection.Assembly Resolve(string name)
    {
        // Set before the map is built or an assembly is loaded, since either step may trigger
        // another resource lookup on this thread; the finally block clears it even when loading
        // throws.
        resolving = true;
        try
        {
            EnsureMap();
            global::AssemblyResolver.LazyAssembly entry;
            if (!assemblies.TryGetValue(name, out entry))
            {
                return null;
            }
            return entry.GetAssembly();
        }
        finally
        {
            resolving = false;
        }
    }

    private static void EnsureMap()
    {
        if (assemblies == null)
        {
            global::System.Reflection.Assembly lockObject = ownAssembly;
            global::System.Threading.Monitor.Enter(lockObject);
            try
            {
                if (assemblies == null)
                {
                    global::System.Collections.Generic.Dictionary<string, global::AssemblyResolver.LazyAssembly> map = new global::System.Collections.Generic.Dictionary<string, global::AssemblyResolver.LazyAssembly>(5, global::System.StringComparer.Ordinal);
                    // The string holds groups separated by ':', each shaped
                    // 'assemblyName|resource1|resource2'. For example 'A|x|y:B|z' maps x and y to
                    // one shared LazyAssembly for A, and z to one for B. Keys match
                    // case-sensitively. A repeated resource name makes Add throw, which leaves
                    // assemblies null so the next lookup rebuilds the map.
                    string[] groups = global::StringResolver.Lookup(965903836).Split(':');
                    for (int groupIndex = 0; groupIndex != groups.Length; ++groupIndex)
                    {
                        string[] parts = groups[groupIndex].Split('|');
                        global::AssemblyResolver.LazyAssembly entry = new global::AssemblyResolver.LazyAssembly(parts[0]);
                        for (int partIndex = 1; partIndex != parts.Length; ++partIndex)
                        {
                            map.Add(parts[partIndex], entry);
                        }
                    }
                    assemblies = map;
                }
            }
            finally
            {
                global::System.Threading.Monitor.Exit(lockObject);
            }
        }
    }

    private sealed class LazyAssembly
    {
        private readonly string assemblyName;
        private volatile global::System.Reflection.Assembly assembly;

        internal LazyAssembly(string name)
        {
            assemblyName = name;
        }

        internal global::System.Reflection.Assembly GetAssembly()
        {
            // Double-checked locking on the entry itself, so concurrent callers for the same
            // assembly load it once while different entries load independently; if Load throws,
            // the field stays null and a later call retries.
            if (assembly == null)
            {
                global::AssemblyResolver.LazyAssembly lockObject = this;
                global::System.Threading.Monitor.Enter(lockObject);
                try
                {
                    if (assembly == null)
                    {
                        assembly = Load(assemblyName);
                    }
                }
                finally
                {
                    global::System.Threading.Monitor.Exit(lockObject);
                }
            }
            return assembly;
        }

        private static global::System.Reflection.Assembly Load(string name)
        {
            // Assembly.Load by name is used only when the gw.crd call yields null.
            return global::gw.crd(name) ?? global::System.Reflection.Assembly.Load(name);
        }
    }
}
