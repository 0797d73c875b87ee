internal sealed partial class ResourceTable
{
    private readonly IBlobCompiler compiler;
    private readonly PropertyMap properties;
    private readonly ResourceResolver resolver;
    private readonly ILogWriter log;
    private readonly TransformMatrix transform;
    /// <summary>
    /// Only a and b are required and throw ArgumentNullException when null; the transform, resolver
    /// and log may be null.
    /// </summary>
    public ResourceTable(
        IBlobCompiler a,
        PropertyMap b,
        TransformMatrix c,
        ResourceResolver d,
        ILogWriter e)
    {
        transform = c;
        compiler = a ?? throw new System.ArgumentNullException(StringTable.GetString(873906466));
        properties = b ?? throw new System.ArgumentNullException(StringTable.GetString(873906473));
        resolver = d;
        log = e;
    }

    public System.Collections.Generic.IEnumerable<
        MemberDescriptor>
        EnumerateCandidates()
    {
        // The iterator starts in state -2 and records the calling thread. That lets the first
        // GetEnumerator on that thread reuse this object, while later or cross-thread calls get
        // fresh iterators.
        ResourceTable.CandidateIterator a = new ResourceTable.CandidateIterator(-2);
        a.owner = this;
        return a;
    }

    /// <summary>
    /// Tries OverloadResolver with InternedString.Key first and wraps a found destination in a
    /// SpaceGlyph. Otherwise it falls back to SymbolSearch, returning null when neither finds
    /// anything.
    /// </summary>
    internal ResourceHolder2 ResolveMember(PropertyMap a)
    {
        if (OverloadResolver.TryResolve(a, InternedString.Key, resolver, compiler, log, false, out Destination destination))
        {
            return new SpaceGlyph(destination);
        }

        return SymbolSearch.TryFind(a, resolver, compiler, log, out var holder) ? holder : null;
    }

    /// <summary>
    /// Returns null when the key is missing. EncodedText and Bound values are read directly, any
    /// other object gets one resolution attempt through Finder, and null is returned if that fails.
    /// </summary>
    private string GetText(InternedString a, PropertyMap b)
    {
        string result = null;
        if (b.TryGet(a, out Expression2 pdfObject))
        {
            if (pdfObject is EncodedText encodedText)
            {
                result = encodedText.GetValue();
            }
            else if (pdfObject is Bound bound)
            {
                result = bound.GetValue();
            }
            else if (Finder.TryResolve(pdfObject, compiler, out EncodedText encodedText2))
            {
                result = encodedText2.GetValue();
            }
        }

        return result;
    }

    private sealed partial class CandidateIterator : System.Collections.Generic.IEnumerable<MemberDescriptor>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MemberDescriptor>, System.Collections.IEnumerator, System.IDisposable
    {
        /// <summary>
        /// -2 means not yet handed out and 0 means ready to start. -1 is finished, and -3 or 1 mean
        /// objectEnumerator may be open, since Dispose releases it only then.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int state;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private MemberDescriptor current;
        /// <summary>
        /// Thread that created the iterator, checked before the iterator reuses itself as its own
        /// enumerator.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int initialThreadId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceTable owner;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Collections.Generic.Dictionary<PageKey, MemberDescriptor> membersByPage;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Collections.Generic.IEnumerator<Expression2> objectEnumerator;

        public CandidateIterator(int a)
        {
            state = a;
            initialThreadId = System.Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Disposing in any other state does nothing, because no object enumerator is held then.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (state == -3 || state == 1)
            {
                ReleaseEnumerator();
            }
        }

        /// <summary>
        /// Marks the iterator finished before disposing the inner enumerator, so it stays finished
        /// even if that Dispose throws.
        /// </summary>
        private void ReleaseEnumerator()
        {
            state = -1;
            if (objectEnumerator != null)
            {
                objectEnumerator.Dispose();
            }
        }

        MemberDescriptor System.Collections.Generic.IEnumerator<MemberDescriptor>.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Resetting is unsupported; a new pass needs a new GetEnumerator call.
        /// </summary>
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        System.Collections.Generic.IEnumerator<MemberDescriptor> System.Collections.Generic.IEnumerable<MemberDescriptor>.GetEnumerator()
        {
            ResourceTable.CandidateIterator iterator;
            // Reuse is allowed only once and only on the creating thread; the fresh iterator
            // starts at 0 and shares the same owner.
            if (state == -2 && initialThreadId == System.Environment.CurrentManagedThreadId)
            {
                state = 0;
                iterator = this;
            }
            else
            {
                iterator = new ResourceTable.CandidateIterator(0);
                iterator.owner = owner;
            }

            return iterator;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic path forwards to the generic GetEnumerator, so both follow the same
            // reuse rule.
            return ((System.Collections.Generic.IEnumerable<MemberDescriptor>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Holds one static delegate field and a singleton instance, and ToDecimal returns the numeric
    /// object's GetValue.
    /// </summary>
    [System.Serializable]
    private sealed class DecimalConversionCache
    {
        public static System.Func<NumericObject, decimal> ToDecimalFunc;
        public static readonly ResourceTable.DecimalConversionCache Instance = new ResourceTable.DecimalConversionCache();
        public DecimalConversionCache()
        {
        }

        internal decimal ToDecimal(NumericObject a)
        {
            return a.GetValue();
        }
    }
}
