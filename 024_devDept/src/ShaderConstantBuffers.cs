/*
 * Plain value structs hold SharpDX matrices, vectors and scalars, and each can report its own
 * unmanaged byte size and fill itself from a reader. GetPriority and GetOrder return
 * Marshal.SizeOf for the struct's type, so the result depends only on the field layout and never
 * on field values. The ICommandSink structs replace their whole value with one member of a
 * BlockReader. The ISegmentSink structs copy pieces from a FloatSource, and SpriteInfo hands the
 * same source to its nested Bounds2 before reading its own fields. MeshData takes its vertex data
 * from arrays through SetVertexData.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Two 64-byte matrices, four 8-byte Vector2 fields and four 4-byte floats lay out without gaps to
/// 176 bytes.
/// </summary>
struct SilhouetteConstants : ICommandSink
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix Position;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix Scale;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 BaseColor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Opacity;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Depth;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 Tint;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 Highlight;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 OutlineColor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Width;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Height;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetPriority()
    {
        // Every SilhouetteConstants instance returns the same size, 176 bytes for this field list,
        // so the size changes only when fields are added, removed or retyped.
        return System.Runtime.InteropServices.Marshal.SizeOf<SilhouetteConstants>(this);
    }

    public void Submit(BlockReader a)
    {
        // Assigning to this copies the reader's struct over every field in one step, so no field
        // keeps an earlier value.
        this = a.smp;
    }
}



/// <summary>
/// Ten 16-byte Vector4 cells give a 160-byte struct.
/// </summary>
struct TileGrid : ICommandSink
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell1;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell2;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell3;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell4;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell5;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell6;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell7;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell8;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell9;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Cell10;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetPriority()
    {
        // The size covers all ten SharpDX.Vector4 fields, so it grows or shrinks with
        // SharpDX.Vector4's own marshalled size.
        return System.Runtime.InteropServices.Marshal.SizeOf<TileGrid>(this);
    }

    public void Submit(BlockReader a)
    {
        // This replaces the whole grid at once, like the other BlockReader sinks.
        this = a.smm;
    }
}

struct Bounds2 : ISegmentSink
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix Minimum;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix Maximum;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetOrder()
    {
        // With two SharpDX.Matrix fields this is twice the marshalled size of SharpDX.Matrix.
        return System.Runtime.InteropServices.Marshal.SizeOf<Bounds2>(this);
    }

    public void Accept(FloatSource a)
    {
        // Minimum is read before Maximum, and each comes from its own member of the source.
        Minimum = a.egh();
        Maximum = a.egf();
    }
}

struct SpriteInfo : ISegmentSink
{
    /// <summary>
    /// This field is private and is written only through its own Accept. Because it is first,
    /// Offset starts at byte 128 and the struct totals 160 bytes.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Bounds2 bounds;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Offset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float SizeX;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float SizeY;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public uint Flags;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetOrder()
    {
        return System.Runtime.InteropServices.Marshal.SizeOf<SpriteInfo>(this);
    }

    public void Accept(FloatSource a)
    {
        // The nested bounds take their two matrices from the same source before any of
        // SpriteInfo's own fields are set.
        bounds.Accept(a);

        // Offset is built from whatever the chained calls on the source return, so it is always a
        // fresh Vector4 and never a view of the source.
        Offset = new SharpDX.Vector4(a.egl().aisw());
        SizeX = a.efz;
        SizeY = a.ega;
        Flags = a.egc;
        Weight = a.egd;
    }
}

/// <summary>
/// No sink interface and no size method are declared here. The fields are set only through
/// SetVertexData or direct assignment.
/// </summary>
struct MeshData
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Normals;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Vertices;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Uvs;

    /// <summary>
    /// Each Vector3 here is followed by a 4-byte float, so each pair fills a 16-byte slot.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector3 Matrix;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float IsEnabled;


    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector3 Pivot;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float ScaleFactor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector3 Offset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Phase;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Speed;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Duration;

    /// <summary>
    /// These 8 private bytes bring the layout to 112 bytes, a multiple of 16. Nothing here writes
    /// them.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private SharpDX.Vector2 padding;

    internal void SetVertexData(bool a, float[] b, float[] c, float[] d)
    {
        // The flag is stored as the float 1 or 0, not as a bool, which keeps it a 4-byte field
        // beside the Vector3.
        IsEnabled = a ? 1 : 0;
        if (!a)
        {
            // When disabled, every field except IsEnabled keeps the value it had before the call.
            return;
        }


        // For example, a true with b null sets IsEnabled to 1 and leaves Vertices, Normals and Uvs
        // unchanged.
        if (b != null)
        {
            Vertices = new SharpDX.Vector4(b);
            // c and d are wrapped without their own null check, so whatever SharpDX.Vector4 does
            // with null applies to them.
            Normals = new SharpDX.Vector4(c);
            Uvs = new SharpDX.Vector4(d);
        }
    }
}

/// <summary>
/// Two Vector2 fields, four Vector4 fields and four 4-byte scalars give 96 bytes.
/// </summary>
struct LayerConfig : ICommandSink
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 Albedo;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 Specular;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Lights;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Shadows;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Colors;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Samples;

    /// <summary>
    /// Columns and Rows are ints among floats. At 4 bytes each, they keep the following offsets the
    /// same as floats would.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public int Columns;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public int Rows;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Depth;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Width;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetPriority()
    {
        return System.Runtime.InteropServices.Marshal.SizeOf<LayerConfig>(this);
    }

    public void Submit(BlockReader a)
    {
        // The layer settings are replaced as one whole value from the reader, so partial updates
        // are not possible through this path.
        this = a.smo;
    }
}
