using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// This is an explicit-layout union. FloatBlock and IntBlock share the bytes from offset 4, so
/// writing one overwrites the other. Only one of them is meaningful at a time.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct ResourceUnion
{
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeHandle5 NativeHandle;

    /// <summary>
    /// The layout assumes NativeHandle ends at or before byte 4. A larger NativeHandle would
    /// overlap these blocks.
    /// </summary>
    [FieldOffset(4)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TagBlock FloatBlock;

    [FieldOffset(4)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TripleCounter IntBlock;
}
