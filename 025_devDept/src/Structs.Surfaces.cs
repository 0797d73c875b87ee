using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Copying this struct copies the Buffer reference, not its contents, so copies share one char
/// array.
/// </summary>
internal struct DwgObjectHeader
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ulong Handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Stride;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RenderState2 RenderState;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char[] Buffer;
    /// <summary>
    /// Nothing here ties BufferSize, Length or Capacity to Buffer.Length; any such relation has to
    /// be kept by whoever fills the struct.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint BufferSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Capacity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Revision;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Checksum;
}

internal struct SurfacePair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SplitSurface Primary;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FaceSet Secondary;
}

/// <summary>
/// Indices is an interface reference: null by default, and shared by every copy of the struct.
/// </summary>
internal struct IndexedList
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IList<int> Indices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SilhouetteFaceData Ranges;
}

/// <summary>
/// The Surface and Curve fields are references, so copies of this struct point to the same entity
/// objects.
/// </summary>
internal struct SurfaceLink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Surface FirstSurface;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Surface SecondSurface;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Geometry.PointTangent[] Tangents;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double ParamU;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double ParamV;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Surface FirstResult;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Surface SecondResult;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Curve Curve;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.Entities.Surface.Parameters SurfaceParameters;
}
