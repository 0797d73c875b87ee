using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The counts and BaseOffset are element counts, not byte counts. A zero InstanceCount leaves no
/// instances to draw.
/// </summary>
internal struct PipelineConfig
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int VertexCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int IndexCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int InstanceCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int BaseOffset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockHeader Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SampleDescription SampleDesc;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Direct3D11.ResourceUsage Usage;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Direct3D11.BindFlags BindFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Direct3D11.CpuAccessFlags CpuAccess;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceMiscFlags MiscFlags;
}
