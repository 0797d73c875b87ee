/*
 * Declares interop-facing types: three internal interfaces for byte-buffer and stream codecs, a
 * stream interface tagged with a fixed Guid and a proxy-stub type, sequential-layout records that
 * mirror native memory, and ValueUnion2, an explicit-layout union in which eleven views share the
 * same bytes. Nearly all of it is layout only. The one behaviour is in StateBlock2, whose Submit
 * copies eight MeshData entries, a nested state and a footer out of a BlockReader, and whose
 * GetPriority reports the struct's marshaled size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;


/// <summary>
/// Array-based members pass explicit offsets and counts next to their arrays, so one buffer can be
/// read or filled in parts.
/// </summary>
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

/// <summary>
/// A single call receives the input stream, the options, the mutable state and both byte arrays
/// together.
/// </summary>
internal interface IStreamDecoder
{
    void Decode(System.IO.Stream input, CodecOptions options, CodecState state, byte[] buffer, byte[] output);
}

/// <summary>
/// Sequential layout fixes marshaled field order to declaration order, so reordering, inserting or
/// removing a field changes the native record this struct maps onto. DebuggerBrowsable(Never) on
/// each field only hides it in debugger views and has no effect on layout.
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
/// The Guid attribute fixes the interface's identifier, so it must stay unchanged for anything that
/// looks the interface up by that id.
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
/// Sequential layout again ties field order to the native layout. Pointer is nint, so the marshaled
/// size differs between 32-bit and 64-bit processes, and so do the offsets of Code, Context and
/// Device that follow it.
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
/// Color sits at offset 0, Flags at 4, and eleven views all start at offset 8 and overlap. Writing
/// one view overwrites the others, and the struct's size is 8 plus the largest view. For example,
/// setting PointValue.X = 5 and then reading Rect.Left, Single.Value or SizeValue.Width yields 5,
/// because each is the first int at offset 8.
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

    /// <summary>
    /// The views from here to Header alias one another. Only the view that was last written holds
    /// meaningful data, unless two views share a shape on purpose.
    /// </summary>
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
    /// LowWord and HighWord are both at offset 0, so they are the same int, and LowPart and
    /// HighPart share offset 4. The struct is 8 bytes. Assigning HighWord = 7 makes LowWord read 7
    /// as well.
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

    /// <summary>
    /// Inside the union, Id lands at byte 8, Kind at byte 12 and Entry from byte 16. Entry's size
    /// therefore helps fix the size of the whole ValueUnion2.
    /// </summary>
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

    /// <summary>
    /// Through the union, X overlays Rect.Left, SizeValue.Width and OffsetValue.Start, and Y
    /// overlays the second int of each view.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct PointPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int X;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Y;
    }

    /// <summary>
    /// This view is 16 bytes, so within the union Left through Bottom coincide field for field with
    /// Part0 through Part3 of Bounds and Quad.
    /// </summary>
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

    /// <summary>
    /// A single int, so through the union it reads only the first 4 bytes at offset 8 and leaves
    /// the rest of the shared region untouched.
    /// </summary>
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

/// <summary>
/// The struct is a value type, so Submit mutates the instance it is called on. Calling it through
/// the ICommandSink interface on a boxed copy, or on a copy held in a readonly field, leaves the
/// original unchanged.
/// </summary>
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
        return System.Runtime.InteropServices.Marshal.SizeOf<StateBlock2>(this);
    }

    /// <summary>
    /// Fills every field from the reader. Segments come from reader.smf indices 0 through 7 in
    /// order, so smf needs at least eight entries. State then reads from the same reader, and
    /// Footer is taken from reader.sms last.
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
        // State is a field of this struct, so the nested Submit acts on this instance's copy of
        // State rather than on a separate local value.
        State.Submit(reader);
        Footer = reader.sms;
    }
}
