/// <summary>
/// Holds status details as a struct: uint code, count, sequence and timestamp values, single-char
/// status, level, severity, visibility and flag values, four Frame2 positions, and a ChunkData
/// handle behind ISurfaceKeyAccessor. As a value type, each assignment copies every field, so
/// changes made to a copy through SetHandle or direct writes do not reach the source.
/// </summary>
internal struct StatusRecord : ISurfaceKeyAccessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Code;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Count;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Status;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Level;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Severity;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Visible;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Sequence;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Flag;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Timestamp;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Position;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Anchor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Origin;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Target;

    /// <summary>
    /// Declared readonly, so it can be called on readonly instances without the compiler copying
    /// the struct first.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    /// <summary>
    /// Changes this instance only; called through an ISurfaceKeyAccessor reference, it updates the
    /// boxed copy, not the caller's variable.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
