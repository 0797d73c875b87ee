using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Count relates to Descriptor. Handle is a native pointer that this struct does not own.
/// </summary>
internal struct DeviceContextInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ContextHandle2 Descriptor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
}
