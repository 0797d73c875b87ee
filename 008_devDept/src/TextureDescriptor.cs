using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Depth only applies to volume textures. MipLevels of 0 asks the native side to generate the full
/// mip chain.
/// </summary>
internal struct TextureDescriptor
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int MipLevels;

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

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Direct3D11.TextureLayout Extra;
}
