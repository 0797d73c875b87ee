/// <summary>
/// Glyph point record that copies a point and its baseline from a PointSource. Its count method
/// returns the struct's unmanaged size in bytes, not a number of items, and that size includes the
/// three reserved floats that nothing here writes.
/// </summary>
internal struct GlyphPointMetrics : IItemProcessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private PointBase point;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Baseline;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float reserved0;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float reserved1;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float reserved2;

    /// <summary>
    /// The point is processed before Baseline is copied, and both come from the same source.
    /// </summary>
    public void CopyFrom(PointSource source)
    {
        point.Process(source);
        Baseline = source.Baseline;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetProcessedCount()
    {
        return System.Runtime.InteropServices.Marshal.SizeOf<GlyphPointMetrics>(this);
    }
}
