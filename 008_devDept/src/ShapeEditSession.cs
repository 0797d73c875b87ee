internal sealed class ShapeEditSession : System.IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ComponentKind kind;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IFontCatalog catalog;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly bfu store;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool disposed;
    internal ShapeEditSession(ComponentKind kind, IFontCatalog catalog, bfu store)
    {
        this.kind = kind ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741023));
        this.catalog = catalog ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741008));
        this.store = store ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984740997));
    }
    /// <summary>
    /// Reads the current value, transforms it, and writes it back. Nothing here makes that
    /// read-modify-write atomic.
    /// </summary>
    public void Update(NodeKey key, System.Func<Expression2, Expression2> transform)
    {
        Resolution current = kind.__nb1c7ba3cabe58b2c3dc94e54(key);
        Expression2 updated = transform.Invoke(current.GetValue());
        kind.Replace(key, updated);
    }
    public void Update(NodeKey key, Expression2 value)
    {
        kind.Replace(key, value);
    }
    private void ThrowIfDisposed()
    {
        if (disposed)
        {
            throw new System.ObjectDisposedException(ResourceStrings.GetString(984741054));
        }
    }
    /// <summary>
    /// Safe to call more than once as far as this class goes. Only kind is disposed; catalog and
    /// store are left to their owners.
    /// </summary>
    public void Dispose()
    {
        kind?.Dispose();
        disposed = true;
    }
}
