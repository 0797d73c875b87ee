internal static class AssemblyResolver {
    private static readonly System.Reflection.Assembly ownAssembly;
    private static volatile System.Collections.Generic.Dictionary<string, AssemblyResolver.LazyAssembly> assemblyMap;
    [System.ThreadStatic]
    private static bool isResolving;
    static AssemblyResolver() {
        ownAssembly = typeof(AssemblyResolver).Assembly;
    }
    internal static void RegisterResolver() {
        System.AppDomain.CurrentDomain.ResourceResolve += new System.ResolveEventHandler(OnResourceResolve);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly OnResourceResolve(object sender, System.ResolveEventArgs args) {
        if (!object.ReferenceEquals(args.RequestingAssembly, ownAssembly)) {
            return null;
        }
        if (isResolving) {
            return null;
        }
        return Resolve(args.Name);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly Resolve(string name) {
        // This is reset in finally, so a failed lookup or load does not leave the thread unable to
        // resolve later.
        isResolving = true;
        try {
            EnsureMap();
            AssemblyResolver.LazyAssembly entry;
            if (!assemblyMap.TryGetValue(name, out entry)) {
                return null;
            }
            return entry.GetAssembly();
        } finally {
            isResolving = false;
        }
    }
    /// <summary>
    /// Double-checked initialisation. assemblyMap is volatile and is published only after it is
    /// fully built, so readers without the lock never see a partial map.
    /// </summary>
    private static void EnsureMap() {
        if (assemblyMap != null) {
            return;
        }
        lock (ownAssembly) {
            if (assemblyMap == null) {
                // Each ':'-separated group holds an assembly name, followed by '|'-separated keys
                // that resolve to it. All keys in a group share one LazyAssembly, so it is loaded
                // at most once. A key repeated across groups makes Add throw.
                string[] groups = StringResources.GetString(923000197).Split(':');
                System.Collections.Generic.Dictionary<string, AssemblyResolver.LazyAssembly> map = new System.Collections.Generic.Dictionary<string, AssemblyResolver.LazyAssembly>(1, System.StringComparer.Ordinal);
                foreach (string group in groups) {
                    string[] parts = group.Split('|');
                    AssemblyResolver.LazyAssembly entry = new AssemblyResolver.LazyAssembly(parts[0]);
                    for (int index = 1; index < parts.Length; index++) {
                        map.Add(parts[index], entry);
                    }
                }
                assemblyMap = map;
            }
        }
    }
    private sealed class LazyAssembly {
        private readonly string assemblyName;
        private volatile System.Reflection.Assembly assembly;
        internal LazyAssembly(string assemblyName) {
            this.assemblyName = assemblyName;
        }
        /// <summary>
        /// Loads on first request under a per-instance lock. Later calls return the cached assembly
        /// without locking.
        /// </summary>
        internal System.Reflection.Assembly GetAssembly() {
            if (assembly == null) {
                lock (this) {
                    if (assembly == null) {
                        assembly = Load(assemblyName);
                    }
                }
            }
            return assembly;
        }
        private static System.Reflection.Assembly Load(string name) {
            // Embedded copies take precedence. Normal loading is only the fallback.
            return EmbeddedAssemblies.TryLoad(name) ?? System.Reflection.Assembly.Load(name);
        }
    }
}
