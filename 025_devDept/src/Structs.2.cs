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
/// Large value type with many array, string and struct members. Passing it by value copies every
/// field, though the arrays and strings stay shared.
/// </summary>
internal struct ElementRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Marker;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ushort Version;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint[] Codes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Description;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Separator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Terminator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store Extent;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Order;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Delimiter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Mask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public GlyphRecord Frame;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Ordinal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Mesh2 Mesh;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Prefix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PageRecord Lighting;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Stamp;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo Material;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Suffix;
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
