using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal interface ICipherBlock
{
    int GetBlockSize();

    int GetKeySize();

    /// <summary>
    /// The caller supplies the random source, so the same block can be driven by different
    /// generators. count bytes are read starting at inputOffset. The return value is an int count.
    /// </summary>
    int EncryptWithRng(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator rng);
}

internal interface IBufferCodec
{
    string GetName();

    void SetStatus(bool enabled, StatusReport status);

    int GetPosition();

    int Seek(int position);

    int ReadInt(int offset);

    byte[] TransformBytes(byte[] data);

    byte[] ReadBytes(byte[] buffer, int offset, int count);

    int CompareBlocks(byte[] first, byte[] second, int length);

    int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    byte[] Finish();

    byte[] Encode(byte[] data);

    byte[] Decode(byte[] buffer, int offset, int count);

    int WriteBytes(byte[] buffer, int offset);

    int MatchBlock(byte[] first, byte[] second, int length);

    int ProcessBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    void Reset();
}

internal interface IStreamProcessor
{
    string GetLabel();

    void ApplyStatus(bool enabled, StatusReport status);

    int GetBlockLength();

    bool IsReady();

    int FillBuffer(byte[] input, int inputOffset, byte[] output, int outputOffset);

    void Flush();
}

internal interface IByteReader : IDisposable
{
    int GetIndex();

    /// <summary>
    /// The byte comes back through an out parameter, so the caller's variable is always assigned on
    /// a normal return.
    /// </summary>
    void PeekByte(int index, out byte value);

    /// <summary>
    /// The value is passed by ref, so the implementation can both read the caller's byte and write
    /// a new one back into it.
    /// </summary>
    void UpdateByte(int index, ref byte value);

    void Rewind();

    IByteReader Duplicate();
}

internal interface IMetadataSource
{
    int GetVersion();

    byte[] GetData();

    long GetLength();
}

internal interface IEncodingHandler
{
    void Initialize();

    string GetEncodingName();

    int EncodeBytes(byte[] buffer, int offset);

    int DecodeBytes(byte[] buffer);
}

internal interface IRecordMapper
{
    /// <summary>
    /// Takes a read-only list, so mapping never changes the caller's annotations. The result is an
    /// enumerable and may be lazy.
    /// </summary>
    System.Collections.Generic.IEnumerable<DataItem> MapRecords(System.Collections.Generic.IReadOnlyList<LineAnnotation> annotations);
}

/// <summary>
/// Exposes the wrapped disposable through GetInner and SetInner alongside its own Dispose.
/// </summary>
internal interface IDisposableChain : System.IDisposable
{
    System.IDisposable GetInner();

    void SetInner(System.IDisposable inner);
}

internal interface IEntryProvider
{
    /// <summary>
    /// Takes count, the stream to read from and a log to write to, and returns a read-only list of
    /// entries.
    /// </summary>
    System.Collections.Generic.IReadOnlyList<IBlobSerializer> ReadEntries(int count, IByteStream2 stream, ILogWriter log);
}

/// <summary>
/// Each value is given explicitly, so reordering the members does not change their numeric codes.
/// </summary>
internal enum FaxEncoding : int
{
    ModifiedHuffman = 0,
    Group3_1D = 1,
    Group3_2D = 2,
    Group4_2D = 3,
}

internal interface IContextFactory
{
    IDataCursor CreateContext(PropertyMap properties);
}

internal interface IStreamDecoder
{
    /// <summary>
    /// The caller supplies both buffer and output, so decoding itself is not required to allocate
    /// them.
    /// </summary>
    void Decode(System.IO.Stream input, CodecOptions options, CodecState state, byte[] buffer, byte[] output);
}

/// <summary>
/// This Guid is the COM IUnknown identifier. QueryHandle, GetRefCount and Release follow the query
/// and reference-count roles of that interface.
/// </summary>
[Guid("00000000-0000-0000-C000-000000000046")]
internal interface IHandleProvider : IDisposableChain, System.IDisposable
{
    ComInterface2 QueryHandle(ref Guid interfaceId, out nint handle);

    int GetRefCount();

    int Release();
}

/// <summary>
/// Two ints in sequential order, 8 bytes, with Width first.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SizeInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
}

/// <summary>
/// Three ints followed by a float, 16 bytes in sequential order.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct RegionRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Extra;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Ratio;
}

/// <summary>
/// The only member is 0, so a default or zero-initialised CompressionKind already means this kind.
/// The byte base type keeps it one byte wide in records.
/// </summary>
internal enum CompressionKind : byte
{
    DeflateWithSlidingWindow = 0,
}

/// <summary>
/// Sequential layout with Unicode char set. The field order is the native record order, so fields
/// must not be reordered or retyped.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct NativeFileRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public long CreatedTicks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public long ModifiedTicks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Attributes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBool Owner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBool Group;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FileStamp Stamp;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ReadCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int WriteCount;
}

/// <summary>
/// This Guid is the COM IStream identifier. The marshaler named by ProxyStub is the one used across
/// apartments, so the method set should stay in step with it.
/// </summary>
[Guid("0000000c-0000-0000-C000-000000000046")]
[ProxyStub(typeof(bxp))]
internal interface IByteStream : IStreamBuffer, IHandleProvider, IDisposableChain, System.IDisposable
{
    long Seek(long offset, System.IO.SeekOrigin origin);

    void SetSize(long size);

    long CopyTo(IByteStream target, long count, out long written);

    void Stat(FlushMode mode);

    void Commit();

    void LockRegion(long offset, long length, LockType lockType);

    void UnlockRegion(long offset, long length, LockType lockType);

    NativeInfo OpenSubStream(StreamName name);

    IByteStream Clone();
}

/// <summary>
/// A parameterless callback with no result.
/// </summary>
internal delegate void WorkHandler();

/// <summary>
/// Twelve floats laid out row by row, from M11 to M34, for 48 bytes. Pack = 4 matches float
/// alignment, so no padding is inserted. Field order is the native memory order and must not be
/// changed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Matrix3x4
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M11;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M12;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M13;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M14;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M21;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M22;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M23;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M24;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M31;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M32;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M33;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M34;
}

/// <summary>
/// Field order defines the native layout. Because Pointer is an nint, the size and the offsets of
/// the fields after it differ between 32-bit and 64-bit processes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct DeviceState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MonitorRef Target;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Capacity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Limit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Status;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Reserved;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public nint Pointer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBool Context;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DeviceContext Device;
}

/// <summary>
/// A tagged value in which Color sits at byte 0 and Flags at byte 4. Every payload starts at byte 8
/// and shares that storage, so only the payload last written is meaningful. Writing one payload
/// overwrites the bytes of all the others. The struct's size is 8 plus the size of the largest
/// payload, which is 16 bytes for the four-int quads, giving 24.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct ValueUnion2
{
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorValue3 Color;

    [FieldOffset(4)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ErrorCode2 Flags;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public OverlayPair Overlay;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dimensions2 SizeValue;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ComponentQuad Quad;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExtentPair ExtentValue;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntQuad Rect;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SingleValue Single;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PointPair PointValue;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public CoordPair CoordValue;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public OffsetPair OffsetValue;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BoundsRecord Bounds;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HeaderRecord Header;

    /// <summary>
    /// LowWord and HighWord share offset 0, and LowPart and HighPart share offset 4. Each pair is
    /// the same int under two names, so assigning one also changes the other. The struct is 8
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct OverlayPair
    {
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int LowWord;

        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighWord;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int LowPart;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighPart;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct HeaderRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ColorEntry Entry;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct PointPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int X;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct IntQuad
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

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct Dimensions2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Height;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct BoundsRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part3;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct OffsetPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int End;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct ExtentPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct SingleValue
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Value;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct ComponentQuad
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Part3;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct CoordPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Min;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Max;
    }
}

internal struct StateBlock2 : ICommandSink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment2;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment3;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment4;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment5;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment6;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MeshData Segment7;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ViewportState2 State;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FloatArrayBuffer Footer;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetPriority()
    {
        // Marshal.SizeOf measures the unmanaged, marshaled size of the whole block, not the
        // managed size. Adding, removing or reordering any field, or changing the layout of
        // MeshData, ViewportState2 or FloatArrayBuffer, changes the value returned here.
        return System.Runtime.InteropServices.Marshal.SizeOf<StateBlock2>(this);
    }

    /// <summary>
    /// Fills the block in field order from one reader. reader.smf must hold at least eight entries,
    /// or the indexing throws before anything past the failing slot is assigned. Earlier segments
    /// stay overwritten in that case.
    /// </summary>
    public void Submit(BlockReader reader)
    {
        Segment0 = reader.smf[0];
        Segment1 = reader.smf[1];
        Segment2 = reader.smf[2];
        Segment3 = reader.smf[3];
        Segment4 = reader.smf[4];
        Segment5 = reader.smf[5];
        Segment6 = reader.smf[6];
        Segment7 = reader.smf[7];
        // The viewport state fills itself from the same reader, between the segments and the
        // footer. This keeps the order of reads the same as the order of fields.
        State.Submit(reader);
        Footer = reader.sms;
    }
}
