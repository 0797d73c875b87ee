internal sealed class TypedCollection<T> : avm, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where T : SharpDX.ComObject
{
    public TypedCollection(params T[] items) 
        : base(items)
    {
    }
    public TypedCollection(int capacity)
        : base(capacity)
    {
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public T this[int index]
    {
        get
        {
            return (T)ssn(index);
        }
        set
        {
            ssp(index, value);
        }
    }
    public System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
        return new TypedCollection<T>.TypedEnumerator<T>(ssj.GetEnumerator());
    }
    private struct TypedEnumerator<TItem> : System.Collections.Generic.IEnumerator<TItem>, System.Collections.IEnumerator, System.IDisposable where TItem : SharpDX.ComObject
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly System.Collections.IEnumerator inner;
        public TypedEnumerator(System.Collections.IEnumerator inner)
        {
            this.inner = inner;
        }
        public void Dispose()
        {
        }
        public bool MoveNext()
        {
            return inner.MoveNext();
        }
        public void Reset()
        {
            inner.Reset();
        }
        public TItem Current
        {
            get
            {
                return (TItem)inner.Current;
            }
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }
    }
}
