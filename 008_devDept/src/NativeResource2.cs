using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The two IntPtr fields are raw native pointers. Copying this struct does not add a reference, so
/// the copies must not outlive the owner of the pointers.
/// </summary>
internal struct NativeResource2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferRef Source;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Context;
}
