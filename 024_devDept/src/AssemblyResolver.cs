/*
 * Answers AppDomain resource-resolve requests raised by this assembly by mapping the requested
 * name to an assembly that is loaded on first use. Register hooks OnResourceResolve. That handler
 * ignores requests from other assemblies and nested requests on the same thread, then
 * ResolveByName builds the name table once and asks the matching AssemblyLoader for its assembly.
 * The table and each loader's assembly are built under double-checked locks, so concurrent callers
 * share one map and one load per loader.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class AssemblyResolver
{
    static readonly Assembly ownAssembly;
    /// <summary>
    /// Several names can map to the same loader. The field is volatile so the unlocked check in
    /// EnsureLoaders sees only a fully built map.
    /// </summary>
    static volatile Dictionary<string, AssemblyLoader> loaders;
    /// <summary>
    /// Set for the current thread while a lookup runs, so a resource request raised during the load
    /// itself returns null instead of recursing.
    /// </summary>
    [System.ThreadStatic()]
    static bool resolving;

    static AssemblyResolver()
    {
        ownAssembly = typeof(AssemblyResolver).Assembly;
    }
    internal static void Register()
    {
        AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly OnResourceResolve(object a, System.ResolveEventArgs b)
    {
        if (!ReferenceEquals(b.RequestingAssembly, ownAssembly))
            return null;
        if (resolving)
            return null;
        return ResolveByName(b.Name);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly ResolveByName(string a)
    {
        resolving = true;
        try
        {
            EnsureLoaders();
            AssemblyLoader b2;
            if (!loaders.TryGetValue(a, out b2))
                return null;
            return b2.GetAssembly();
        }
        finally
        {
            resolving = false;
        }
    }
    private static void EnsureLoaders()
    {
        if (loaders is null)
        {
            lock (ownAssembly)
            {
                // Checked again inside the lock so a thread that waited does not rebuild a map
                // another thread already published.
                if (loaders is null)
                {
                    string[] entries;
                    Dictionary<string, AssemblyLoader> map;
                    string table = StringTable.lha(873623619);
                    // Entries are separated by ':'. Within an entry the first '|' field is the
                    // assembly to load and the rest are names that resolve to it, so "A|x|y" maps
                    // both x and y to one loader for A.
                    entries = table.Split(new char[]
                    {
                        ':'
                    });
                    map = new Dictionary<string, AssemblyLoader>(619, StringComparer.Ordinal);
                    foreach (string entry in entries)
                    {
                        string[] names = entry.Split(new char[]
                        {
                            '|'
                        });
                        AssemblyLoader loader = new AssemblyLoader(names[0]);
                        // Dictionary.Add throws if any name appears twice, which aborts building
                        // the table.
                        for (int i = 1; i != names.Length; ++i)
                            map.Add(names[i], loader);
                    }
                    loaders = map;
                }
            }
        }
    }

    private sealed class AssemblyLoader
    {
        readonly string assemblyName;

        volatile Assembly assembly;
        internal AssemblyLoader(string name)
        {
            assemblyName = name;
        }
        internal Assembly GetAssembly()
        {
            // If the load throws, the field stays null and a later call tries again.
            if (assembly is null)
            {
                lock (this)
                {
                    if (assembly is null)
                    {
                        assembly = LoadAssembly(assemblyName);
                    }
                }
            }
            return assembly;
        }

        private static Assembly LoadAssembly(string b)
        {
            // Assembly.Load is used only when brh.xhp returns null.
            return brh.xhp(b) ?? Assembly.Load(b);
        }
    }
}
