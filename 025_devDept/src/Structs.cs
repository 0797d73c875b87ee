/*
 * Declares plain value-type records of public fields for block data, mesh and text style data, 2D
 * and 3D coordinates, and integer rectangles and pairs. Every field carries
 * DebuggerBrowsable(Never), so debugger variable windows hide it and it must be read through a
 * watch expression. Assigning one of these structs copies its numeric and nested struct fields,
 * but array and string fields are references, so a copy shares the same arrays.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// It holds five ints with no array form, so code reaches them by name, not by index.
/// </summary>
internal struct IntBlock
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value3;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value4;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value5;
}

internal struct ShapeRecord2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ItemId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Weight;
}

internal struct RowColumnPair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Row;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Column;
}

internal struct LevelSample
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Level;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Time;
}

internal struct Coordinate2D
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Y;
}

/// <summary>
/// It holds value fields together with references. In default(ElementDataBlock), Codes, Name and
/// Description are null and each char field is '\0', so code reading it should check before use.
/// </summary>
internal struct ElementDataBlock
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
    /// <summary>
    /// Vec3Store is a struct, so Extent is stored inline, and changing Extent.X on a copy leaves
    /// the original's Extent unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vec3Store Extent;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Order;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Delimiter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Mask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public GlyphOutlineRecord Frame;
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
/// The struct keeps no link between Count, Capacity and Items.Length, so any relation among them is
/// up to the code that fills it. Items stays null until it is assigned.
/// </summary>
internal struct UIntTripleBuffer
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Capacity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public UIntTriple[] Items;
}

/// <summary>
/// The counts are unsigned, so in unchecked code subtracting past zero wraps around: 0u - 1u gives
/// 4294967295, not -1.
/// </summary>
internal struct MeshBlock
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Vertices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Normals;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Triangles;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Colors;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo[] Materials;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Groups;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Stride;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockInfo[] Layers;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
}

internal struct TextStyleBlock
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Size;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Color;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Style;
}

/// <summary>
/// Nothing forces Left &lt;= Right or Top &lt;= Bottom. A width taken as Right - Left, such as 30 -
/// 10 = 20, turns negative if the edges are swapped.
/// </summary>
internal struct Int4Block
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
}

internal struct Vector3Values
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Z;
}

/// <summary>
/// It has the same X, Y and Z doubles as Vector3Values, but the two are distinct types with no
/// conversion between them, so moving data across means copying each field.
/// </summary>
internal struct Vec3Store
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Z;
}
