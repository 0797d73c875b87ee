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

internal struct Extent22
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Minimum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Maximum;
}

internal struct ResourceHandle2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Guid Id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockHeader Owner;
}

/// <summary>
/// This is a tagged union. Header and Dimension occupy the first 8 bytes, and every member from
/// offset 8 reinterprets the same memory. Read only the member that matches Dimension, because
/// writing any member clobbers the others.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct ResourceDescription
{
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockHeader Header;

    /// <summary>
    /// This field starts at byte 4, so the layout assumes Header takes no more than 4 bytes.
    /// </summary>
    [FieldOffset(4)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorMode Dimension;

    /// <summary>
    /// Several variants below, such as Pair, Duo, Couple and DuoAlt, all hold two ints at the same
    /// bytes. The field names only change how the values are read.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public WordsUnion Pair;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DuoAlt2 TaggedPair;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Quad2 Quad;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Pair2 QuadAlt;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Quartet2 Quartet;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Single2 Single;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DuoSecond2 DuoSecond;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Duo2 Duo;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Couple2 Couple;

    /// <summary>
    /// The field is named DuoAlt but its type is QuadAlt2, which holds four ints. It therefore
    /// spans 16 bytes from offset 8, the same as Quad and Quartet.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public QuadAlt2 DuoAlt;

    /// <summary>
    /// TaggedPair2 extends past the two-int variants. Its Tag is read from whatever bytes follow
    /// the other variants' pairs.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TaggedPair2 Tagged;

    public struct Pair2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;
    }

    public struct TaggedPair2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Tag Tag;
    }

    public struct Quad2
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

    public struct QuadAlt2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int X;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Y;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Height;
    }

    public struct Duo2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Low;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int High;
    }

    public struct Single2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Value;
    }

    public struct DuoAlt2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Min;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Max;
    }

    public struct DuoSecond2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int End;
    }

    /// <summary>
    /// Word and Bits alias bytes 0 to 3, and HighWord and HighBits alias bytes 4 to 7. This is one
    /// 8-byte block with two names for each half.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct WordsUnion
    {
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Word;

        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bits;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighWord;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighBits;
    }

    public struct Quartet2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int A;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int B;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int C;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int D;
    }

    public struct Couple2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Primary;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Secondary;
    }
}

internal struct Size2F
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Height;
}

/// <summary>
/// Edges are stored as absolute coordinates, not a size. A width is Right minus Left, for example
/// 10 and 110 give 100.
/// </summary>
internal struct ViewportRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceKind Kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
}

internal struct Attenuation
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Curve2 Offset;
}

internal struct Color4Bytes
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte R;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte G;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte B;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte A;
}

/// <summary>
/// FirstSlot, LastSlot and SlotCount describe the same slot range. When set for an inclusive range,
/// SlotCount equals LastSlot minus FirstSlot plus 1, for example 2 to 5 gives 4.
/// </summary>
internal struct PipelineStageBindings
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Brush2 Samplers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceType ShaderSource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferLayout BufferLayout;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExtraData PipelineState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Pen2 ResourceView;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int SlotCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FirstSlot;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int LastSlot;
}

internal struct CornerRadii
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool TopLeft;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool TopRight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool BottomLeft;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool BottomRight;
}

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

internal struct ResourceSlot
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceFormat Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Size2 Usage;
}

internal struct Padding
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

internal struct SubresourceRange
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceReference Resource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int MipLevel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ArraySlice;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
}

/// <summary>
/// Pack 4 with six 4-byte fields gives a fixed 24-byte layout with no padding. Field order matters
/// if this is marshalled.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct ScrollState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MinDepth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MaxDepth;
}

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
