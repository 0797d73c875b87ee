using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct ObjectTransform
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RenderMode RenderMode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float DepthBias;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float SlopeScale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Origin;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix AxisX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix AxisY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix AxisZ;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Rotation;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Translation;
}
