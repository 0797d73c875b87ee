/// <summary>
/// Pairs a native pointer with a length, both public mutable fields hidden from the debugger's
/// variable view.
/// </summary>
internal struct HandleRange
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.IntPtr Handle;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Length;

    public HandleRange(System.IntPtr handle, int length)
    {
        Handle = handle;
        Length = length;
    }
}
