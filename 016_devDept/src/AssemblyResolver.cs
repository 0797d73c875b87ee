/// <summary>
/// Answers the AppDomain's ResourceResolve requests that come from this assembly by looking up the
/// requested name in a table and returning the assembly mapped to it. RegisterResolver attaches
/// OnResourceResolve. OnResourceResolve ignores requests from other assemblies and requests raised
/// again on the same thread during a lookup. Resolve builds the table once through EnsureEntries
/// and asks the matching AssemblyEntry for its assembly. Each entry loads its assembly at most
/// once.
/// </summary>
internal static class AssemblyResolver
{
    private sealed class AssemblyEntry
    {
        private readonly string assemblyName;

        /// <summary>
        /// Volatile, so the unlocked read in GetAssembly sees a reference that another thread has
        /// fully published.
        /// </summary>
        private volatile System.Reflection.Assembly assembly;

        internal AssemblyEntry(string assemblyName)
        {
            this.assemblyName = assemblyName;
        }

        internal System.Reflection.Assembly GetAssembly()
        {
            // This is double-checked locking. The outer check skips the lock once the assembly is
            // loaded, and the inner check stops two racing threads from both loading it. If the
            // load yields null, the field stays null and the next call tries again.
            if (this.assembly == null)
            {
                lock (this)
                {
                    if (this.assembly == null)
                    {
                        this.assembly = AssemblyResolver.AssemblyEntry.LoadAssembly(this.assemblyName);
                    }
                }
            }
            return this.assembly;
        }

        private static System.Reflection.Assembly LoadAssembly(string assemblyName)
        {
            System.Reflection.Assembly exists = AssemblyLoader.LoadAssembly(assemblyName);
            // AssemblyLoader's result wins. Assembly.Load by name is used only when AssemblyLoader
            // returns null.
            return exists ?? System.Reflection.Assembly.Load(assemblyName);
        }
    }

    private static readonly System.Reflection.Assembly thisAssembly;

    /// <summary>
    /// Volatile and assigned only after the dictionary is completely filled, so readers never see a
    /// half-built table.
    /// </summary>
    private static volatile System.Collections.Generic.Dictionary<string, AssemblyResolver.AssemblyEntry> entries;

    /// <summary>
    /// This flag is per thread. It is true only while Resolve runs on that thread, so a nested
    /// ResourceResolve raised by the load returns null instead of recursing.
    /// </summary>
    [System.ThreadStatic]
    private static bool resolving;

    static AssemblyResolver()
    {
        thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
    }

    internal static void RegisterResolver()
    {
        System.AppDomain.CurrentDomain.ResourceResolve += AssemblyResolver.OnResourceResolve;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly OnResourceResolve(object _, System.ResolveEventArgs arg)
    {
        // The object casts force a reference comparison. Requests from any other assembly, or
        // nested requests, return null and leave them to other handlers.
        if ((object)arg.RequestingAssembly != (object)AssemblyResolver.thisAssembly || AssemblyResolver.resolving)
        {
            return null;
        }
        return AssemblyResolver.Resolve(arg.Name);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly Resolve(string assemblyName)
    {
        // The finally block clears the flag even if EnsureEntries or the load throws, so later
        // requests on this thread are not silently ignored.
        AssemblyResolver.resolving = true;
        try
        {
            AssemblyResolver.EnsureEntries();
            AssemblyResolver.AssemblyEntry entry;
            // Names are matched exactly and ordinally. An unknown name yields null rather than an
            // exception.
            if (!AssemblyResolver.entries.TryGetValue(assemblyName, out entry))
            {
                return null;
            }
            return entry.GetAssembly();
        }
        finally
        {
            AssemblyResolver.resolving = false;
        }
    }

    private static void EnsureEntries()
    {
        if (AssemblyResolver.entries == null)
        {
            // The lock is on the static thisAssembly, which every thread shares. The second null
            // check inside stops two threads building the table twice.
            lock (AssemblyResolver.thisAssembly)
            {
                if (AssemblyResolver.entries == null)
                {
                    char[] separator = new char[]
                    {
                        ':'
                    };
                    // Records are separated by ':' and fields by '|'. The first field is the
                    // assembly name and every later field is a key for it. For example,
                    // "A|x|y:B|z" maps x and y to one shared entry for A, so A loads once, and
                    // maps z to B.
                    string[] array = ResourceStrings.GetString(-533832).Split(separator);
                    int num = array.Length;
                    char[] separator2 = new char[]
                    {
                        '|'
                    };
                    // The initial capacity is 504 and comparison is ordinal, so matching is
                    // case-sensitive. A key repeated across records makes Add throw; entries then
                    // stays null and the next request rebuilds the table.
                    System.Collections.Generic.Dictionary<string, AssemblyResolver.AssemblyEntry> dictionary = new System.Collections.Generic.Dictionary<string, AssemblyResolver.AssemblyEntry>(504, System.StringComparer.Ordinal);
                    for (int i = 0; i != num; i++)
                    {
                        string[] array2 = array[i].Split(separator2);
                        AssemblyResolver.AssemblyEntry entry = new AssemblyResolver.AssemblyEntry(array2[0]);
                        // A record with only a name adds no keys, because the loop starts at index
                        // 1.
                        int num2 = array2.Length;
                        int j = 1;
                        while (j != num2)
                        {
                            string key = array2[j];
                            dictionary.Add(key, entry);
                            j++;
                        }
                    }
                    // Publishing only the finished dictionary keeps the unlocked check at 117
                    // correct.
                    AssemblyResolver.entries = dictionary;
                }
            }
        }
    }
}
