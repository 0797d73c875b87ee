/// <summary>
/// Mutable value holding four 64-bit edges exactly as given, with no ordering check between Left
/// and Right or Top and Bottom. The second constructor copies another rectangle's edges, and the
/// fields are hidden from the debugger view.
/// </summary>
internal struct LongRectangle
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Top;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Right;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Bottom;

    public LongRectangle(long left, long top, long right, long bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public LongRectangle(LongRectangle other) : this(other.Left, other.Top, other.Right, other.Bottom)
    {
    }
}
