/*
 * Declares the data layouts, delegates and interfaces that pass values between managed code,
 * Direct3D 11 device creation and COM-style streams; none of these types has method bodies or
 * shared state. Most structs use the default sequential layout, so their field order is also their
 * memory order. Several explicit-layout unions put a header at offset 0 and a kind at offset 4,
 * then lay several alternative bodies over the same bytes from offset 8. A reader picks which body
 * to read from the kind, and only one body holds meaningful data at a time. NativeDevice declares
 * the two native device-creation entry points.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
internal struct NativeBuffer
{
public nint Handle;
public int Flags;
public nint Target;
public nint Context;
public int Mode;
public nint Owner;
}
internal struct FrameTiming
{
public int Start;
public int End;
public int Count;
public long Ticks;
}
internal struct RenderBinding
{
public PixelFormat Pipeline;
public ResourceLayout Layout;
public SamplerState Sampler;
public TargetView Target;
public int Slot;
public ViewportDesc Viewport;
}
internal struct ResourceRef
{
public ResourceHandle Target;
}
/// <summary>
/// Members take implicit values 0 through 4 in declaration order, from Corruption = 0 to Message =
/// 4. Inserting or reordering a member shifts the numbers behind any value that has already been
/// stored or exchanged.
/// </summary>
internal enum MessageSeverity
{
Corruption,
Error,
Warning,
Information,
Message,
}
internal struct ResourceLink
{
public ResourceHandle Resource;
}
internal struct ScanCursor
{
public int Index;
public int Count;
public ColorFormat Descriptor;
public UsageFlags Extra;
}
internal struct WeightedItem
{
public float Weight;
public ShaderStage Item;
}
internal struct IntVector3
{
public int X;
public int Y;
public int Z;
}
internal struct MemoryRegion
{
public nint Address;
public uint Size;
public nint Base;
public nint Limit;
public uint Flags;
public ResourceOwner Owner;
}
internal struct BindingSet
{
public PixelFormat Pipeline;
public ResourceLayout Layout;
public SamplerState Sampler;
public TargetView Target;
public int Slot;
}
internal struct HandlePair
{
public ResourceHandle Primary;
public ResourceHandle Secondary;
}
internal struct ReadCursor
{
public int Index;
public int Count;
public Header Format;
public ExtensionInfo Source;
}
/// <summary>
/// The Guid attribute supplies the COM interface identifier that interop uses to match this
/// interface. Seek takes System.IO.SeekOrigin, and most other members report results through return
/// values rather than out parameters.
/// </summary>
[Proxy(typeof(StreamAdapter))]
[Guid("0000000c-0000-0000-C000-000000000046")]
internal interface IComStream : IStreamBase, IComInterface, IDisposable
{
long Seek(long offset, SeekOrigin origin);
void SetSize(long size);
/// <summary>
/// Returns a long and also reports a count through the written out parameter, so callers receive
/// two separate numbers from one copy.
/// </summary>
long CopyTo(IComStream target, long count, out long written);
void Commit(CommitFlags flags);
void Revert();
void LockRegion(long offset, long count, LockFlags flags);
void UnlockRegion(long offset, long count, LockFlags flags);
StatInfo Stat(StatFlags flags);
IComStream Clone();
}
internal struct SwapChainDesc
{
public ResourceHandle Device;
public int Width;
public int Height;
public int RefreshNumerator;
public int RefreshDenominator;
public int Format;
public int Scaling;
public int ScanlineOrder;
public int Stereo;
public int Multisample;
public int Flags;
}
internal struct ImageSlot
{
public BufferHandle Image;
public nint Offset;
}
/// <summary>
/// Both fields start at offset 0. Writing Word overwrites the leading bytes of Reference, and
/// writing Reference changes what Word reads.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct ValueUnion
{
[FieldOffset(0)]
public ObjectReference Reference;
[FieldOffset(0)]
public int Word;
}
internal struct TimedTag
{
public long Timestamp;
public ResourceHandle Tag;
}
internal struct ChannelEntry
{
public int Index;
public Channel Channel;
public Extent2 Option;
}
internal struct KeyedEntry
{
public ColorSpace Key;
public DataSource Value;
public ResourceHandle Tag;
}
/// <summary>
/// Works with System.IO.Stream instead of the COM stream interface above. CloseStream takes a
/// stream that OpenStream handed out.
/// </summary>
[Proxy(typeof(StreamAdapterFactory))]
internal interface IStreamProvider : IComInterface, IDisposable
{
Stream OpenStream(StreamKey key, string name, Stream source);
void CloseStream(Stream stream);
}
internal struct NamedImage
{
public ResourceOwner Image;
public ResourceHandle Label;
}
namespace RawGeometry
{
/// <summary>
/// Size2D is the only type declared inside the RawGeometry namespace. Code outside that namespace
/// must qualify it or import the namespace with a using directive.
/// </summary>
internal struct Size2D
{
public int Width;
public int Height;
}
}
internal struct PipelineDescription
{
public ShaderSource Shader;
public GridPosition Layout;
public int Flags;
public int Count;
public GridPosition Blend;
public int Depth;
public int Stencil;
public DepthStencilState Rasterizer;
}
internal struct CountedHandle
{
public int Count;
public nint Handle;
}
/// <summary>
/// Holds raw P/Invoke declarations with no managed wrappers. Every pointer argument is an untyped
/// void*, so callers need an unsafe context and must pass addresses of correctly sized slots. Each
/// call returns the native int status code unchanged, with no exception on failure.
/// </summary>
internal static class NativeDevice
{
/// <summary>
/// Binds to D3D11CreateDevice with the stdcall convention. Arguments are marshalled by position, so
/// the ten parameters must stay in the native order: the device, chosen feature level and immediate
/// context come back through the last three pointers.
/// </summary>
[DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", CallingConvention = CallingConvention.StdCall)]
private static unsafe extern int CreateDevice(void* adapter, int driverType, void* software, int flags, void* featureLevels, int featureLevelCount, int sdkVersion, void* device, void* featureLevel, void* immediateContext);
/// <summary>
/// Binds to D3D11On12CreateDevice, which builds a Direct3D 11 device on top of an existing Direct3D
/// 12 device and its command queues. The commandQueues pointer must address queueCount queue
/// pointers, and the created device, context and chosen feature level are written through the last
/// three pointers.
/// </summary>
[DllImport("d3d11.dll", EntryPoint = "D3D11On12CreateDevice", CallingConvention = CallingConvention.StdCall)]
private static unsafe extern int CreateDeviceOn12(void* device, int flags, void* featureLevels, int featureLevelCount, void* commandQueues, int queueCount, int nodeMask, void* createdDevice, void* immediateContext, void* chosenFeatureLevel);
}
internal struct TextureDesc
{
public int Width;
public int Height;
public int Depth;
public long Size;
public long Offset;
public ResourceFormat Format;
public int Levels;
}
internal struct HandleHolder
{
public nint Handle;
}
internal struct DynamicArray
{
public int Count;
public nint Data;
public nint Capacity;
public ComResult Buffer;
}
internal struct InputLayoutElement
{
public SemanticName Semantic;
public InputSlot Slot;
public ResourceHandle Name;
public int Index;
public float OffsetX;
public float OffsetY;
public ResourceHandle Source;
public ResourceHandle Target;
public ResourceHandle Label;
public ResourceHandle Tag;
public int Flags;
public AttributeInfo Extra;
}
internal struct RenderTargetDesc
{
public int Width;
public int Height;
public PixelFormat Format;
public int Samples;
}
/// <summary>
/// Returns a BorderStyle, not an ordering integer, so any sort routine that uses it must map the
/// result itself.
/// </summary>
internal delegate BorderStyle PairComparer(ComparisonKey left, ComparisonKey right);
internal interface IItemProcessor
{
void Process(WorkItem item);
int GetCount();
}
public struct ObjectReference2
{
public ObjectRef Target;
public int Index;
}
internal struct TextureRegion
{
public int Width;
public int Height;
public int Depth;
public PixelFormat Format;
public int MipLevel;
}
/// <summary>
/// Value is passed by ref, so a handler can replace the caller's value in place. When several
/// handlers are combined into one delegate, each one sees the value as the previous handler left
/// it.
/// </summary>
internal delegate void ParameterHandler<T>(object sender, ref T value);
internal struct Vector2
{
public float X;
public float Y;
}
/// <summary>
/// Pack = 1 drops alignment padding. Because every field is 4 bytes, the offsets stay 0, 4, 8 and
/// 12 for 16 bytes in total. The packing still lowers the struct's alignment to 1 wherever it is
/// embedded in another struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct PackedRecord
{
public int Id;
public float Weight;
public int Flags;
public int Count;
}
/// <summary>
/// Payload starts at offset 0, while Numeric and Symbol both start at offset 4 and share storage,
/// so writing one of them overwrites the other.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct Variant
{
[FieldOffset(0)]
public PayloadBlob Payload;
[FieldOffset(4)]
public NumericValue Numeric;
[FieldOffset(4)]
public Character Symbol;
}
internal struct IndexedHandle
{
public int Index;
public nint Handle;
}
internal struct IntRange
{
public int Min;
public int Max;
}
internal struct ConstantEntry
{
public GridPosition Layout;
public int Offset;
public ResourceHandle Name;
public int Size;
}
internal struct MemoryInfo
{
public int Version;
public int Revision;
public int Flags;
public long Total;
public long Available;
}
internal struct StateFlag
{
public int Value;
}
/// <summary>
/// Handle and Kind begin at offsets 0 and 4, and Scalar and Extra sit at 8 and 16, 8 bytes each.
/// Pack = 8 caps field alignment and the size rounding of the whole struct at 8.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 8)]
internal struct VariantValue
{
[FieldOffset(0)]
public ObjectHandle Handle;
[FieldOffset(4)]
public int Kind;
[FieldOffset(8)]
public double Scalar;
[FieldOffset(16)]
public double Extra;
[FieldOffset(24)]
public Range Range;
/// <summary>
/// X, Y, Packed and Label all begin at offset 28, so they are four views of the same bytes. Setting
/// Y = 1.5f makes X read 1.5f as well, and writing Packed changes both floats.
/// </summary>
[FieldOffset(28)]
public float X;
[FieldOffset(28)]
public float Y;
[FieldOffset(28)]
public double Packed;
[FieldOffset(28)]
public ResourceHandle Label;
}
internal struct SpriteFrame
{
public int Column;
public int Row;
public int Index;
public float Scale;
}
/// <summary>
/// Header sits at offset 0 and Body at offset 4, and all six shape views begin at offset 8. The
/// struct's size is therefore 8 plus the largest view, and a reader should use only the view that
/// the header or body identifies.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct ShapeUnion
{
[FieldOffset(0)]
public Header Header;
[FieldOffset(4)]
public PrimitiveKind Body;
[FieldOffset(8)]
public ShapeKind2.ShapeCircle Primary;
[FieldOffset(8)]
public ShapeKind2.ShapeRect Secondary;
[FieldOffset(8)]
public ShapeKind2.ShapeBox Tertiary;
[FieldOffset(8)]
public ShapeUnion.IndexPair Pair;
[FieldOffset(8)]
public ShapeUnion.BoundsRect Quad;
[FieldOffset(8)]
public ShapeKind2.ShapeMesh Extra;
/// <summary>
/// Four ints occupy 16 bytes at union offsets 8 through 23. IndexPair below covers only 8 of those
/// bytes, so switching from Quad to Pair leaves Right and Bottom holding stale data.
/// </summary>
public struct BoundsRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
public struct IndexPair
{
    public int First;
    public int Second;
}
}
internal struct LongQuad
{
public long First;
public long Second;
public long Third;
public long Fourth;
}
[Proxy(typeof(ResourceStreamAdapter))]
internal interface IResourceStreamSource : IComInterface, IDisposable
{
Stream OpenResource(ResourceKey key, string name, Stream source);
void CloseResource(Stream stream);
}
internal struct BufferView
{
public BufferHandle Buffer;
public nint Address;
public nint Size;
public int Stride;
}
internal struct Counters
{
public long Ticks;
public long Frames;
public long Bytes;
public long Packets;
public long Errors;
public long Retries;
public long Timeouts;
public long Resets;
public long Swaps;
public long Draws;
public long Dispatches;
}
/// <summary>
/// Pack = 4 caps alignment at 4 bytes, so the three Vector3 axes are followed directly by the four
/// floats X, Y, Z and W, with padding only where Vector3 itself needs it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Orientation
{
public Vector3 Right;
public Vector3 Up;
public Vector3 Forward;
public float X;
public float Y;
public float Z;
public float W;
}
internal struct StreamHeader
{
public int Version;
public ResourceHandle Name;
public int Length;
public short Major;
public short Minor;
}
internal struct DeviceCaps
{
public int Width;
public int Height;
public int Depth;
public int Levels;
public Header Format;
public UsageKind Usage;
public BindingKind Binding;
public AccessKind Access;
public ModeKind Mode;
public FlagSet Flags;
}
internal struct LabelHolder
{
public ResourceHandle Label;
}
internal struct Scale2
{
public float X;
public float Y;
}
/// <summary>
/// Follows the same scheme as ShapeUnion: Header at offset 0, Kind at offset 4, and eight
/// alternative bodies overlaid from offset 8. ExtentRect takes 16 bytes there and SizePair takes 8.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct PayloadUnion
{
[FieldOffset(0)]
public Header Header;
[FieldOffset(4)]
public ValueKind Kind;
[FieldOffset(8)]
public ContainerUnion.WideBlock Wide;
[FieldOffset(8)]
public ContainerUnion.MediumBlock Medium;
[FieldOffset(8)]
public ContainerUnion.NarrowBlock Narrow;
[FieldOffset(8)]
public PayloadUnion.SizePair Pair;
[FieldOffset(8)]
public PayloadUnion.ExtentRect Extent;
[FieldOffset(8)]
public ContainerUnion.PairBlock Block;
[FieldOffset(8)]
public ContainerUnion.AlternateBlock Alternate;
[FieldOffset(8)]
public ContainerUnion.ExtraBlock Extra;
public struct ExtentRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
public struct SizePair
{
    public int First;
    public int Second;
}
}
/// <summary>
/// Pointer, Handle and Address all begin at offset 4, so they are three names for one native-sized
/// value. Setting Handle also sets Pointer and Address.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct PointerUnion
{
[FieldOffset(0)]
public PointerKind Reference;
[FieldOffset(4)]
public nint Pointer;
[FieldOffset(4)]
public nint Handle;
[FieldOffset(4)]
public nint Address;
}
internal struct Vertex
{
public Vector3F Position;
public Vector3F Normal;
public ColorValue ColorA;
public ColorValue ColorB;
public ColorValue ColorC;
public ColorValue ColorD;
public Vector3F Tangent;
public float Weight;
public float Alpha;
public float Roughness;
public float Metallic;
public float Emission;
/// <summary>
/// These three private floats add 12 bytes at the end of the sequential layout. Removing them
/// changes the struct's size and every offset computed from it.
/// </summary>
float Padding0;
float Padding1;
float Padding2;
}
internal struct Callbacks
{
public BorderStyle Create;
public BorderStyle Destroy;
public BorderStyle Update;
public BorderStyle Draw;
public float Priority;
}
internal struct QuadVertex
{
public ColorValue Color;
public float Roughness;
public float Metallic;
public CornerPoint TopLeft;
public CornerPoint TopRight;
public CornerPoint BottomLeft;
public CornerPoint BottomRight;
public Vector3F Position;
public Vector3F Tangent;
public Vector3F Binormal;
}
internal struct WindowRect
{
public int Left;
public int Top;
public int Right;
public int Bottom;
public int Width;
public int Height;
}
public struct ContextPair
{
public ContextDevice Device;
public ContextState Context;
}
internal struct Extent2
{
public int Width;
public int Height;
}
/// <summary>
/// Pack = 4 with six floats gives a 24-byte struct with no gaps, at offsets 0, 4, 8, 12, 16 and 20
/// in declaration order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct Transform2D
{
public float M11;
public float M12;
public float M21;
public float M22;
public float OffsetX;
public float OffsetY;
}
internal struct ColorKey
{
public int Id;
public short R;
public short G;
public short B;
public short A;
public int Start;
public int End;
}
internal struct TickCount
{
public int Value;
}
internal struct FloatHandle
{
public float Scale;
public nint Handle;
}
internal struct TextureSlot
{
public int Index;
public int Stage;
public PixelFormat Format;
public ResourceHandle Name;
public PixelFormat Layout;
}
internal struct SurfaceConfig
{
public int Width;
public int Height;
public int Depth;
public int Levels;
public int Samples;
public ColorFormat Format;
public UsageFlags Usage;
}
internal struct CommandRecord
{
public CommandKind Command;
public int Arg0;
public int Arg1;
public nint Pointer;
public int Flags;
public nint Handle;
public int Count;
}
/// <summary>
/// Twenty 4-byte floats with Pack = 4 make an 80-byte block. Element01 is at offset 0 and Element20
/// is at offset 76.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct BigMatrix
{
public float Element01;
public float Element02;
public float Element03;
public float Element04;
public float Element05;
public float Element06;
public float Element07;
public float Element08;
public float Element09;
public float Element10;
public float Element11;
public float Element12;
public float Element13;
public float Element14;
public float Element15;
public float Element16;
public float Element17;
public float Element18;
public float Element19;
public float Element20;
}
internal struct NameHolder
{
public ResourceHandle Name;
}
/// <summary>
/// Header is at offset 0, Kind at offset 4, and eleven views overlap from offset 8. The four-int
/// views TetraValue, Vector4Int and QuadBox span 16 bytes, the two-int views span 8, and
/// SingleValue spans 4. Writing through a smaller view leaves the rest of a larger one unchanged.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct BlockUnion
{
[FieldOffset(0)]
public Header Header;
[FieldOffset(4)]
public SpecKind Kind;
[FieldOffset(8)]
public BlockUnion.Overlay Pair;
[FieldOffset(8)]
public BlockUnion.Size2 Wide;
[FieldOffset(8)]
public BlockUnion.Vector4Int Quad;
[FieldOffset(8)]
public BlockUnion.PairC Duo;
[FieldOffset(8)]
public BlockUnion.TetraValue Tetra;
[FieldOffset(8)]
public BlockUnion.SingleValue Single;
[FieldOffset(8)]
public BlockUnion.TwinValue Twin;
[FieldOffset(8)]
public BlockUnion.PairA Tagged;
[FieldOffset(8)]
public BlockUnion.PairB Flagged;
[FieldOffset(8)]
public BlockUnion.QuadBox Octet;
[FieldOffset(8)]
public BlockUnion.Triple Record;
public struct SingleValue
{
    public int Value;
}
public struct Triple
{
    public int First;
    public int Second;
    public ExtraRecord Extra;
}
public struct TwinValue
{
    public int First;
    public int Second;
}
public struct TetraValue
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
public struct Vector4Int
{
    public int W;
    public int X;
    public int Y;
    public int Z;
}
public struct Size2
{
    public int Width;
    public int Height;
}
/// <summary>
/// This inner union takes 8 bytes. Low and Raw share offset 0 and High and Alt share offset 4, so
/// setting Raw = 5 makes Low read 5 while High and Alt stay untouched.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct Overlay
{
    [FieldOffset(0)]
    public int Low;
    [FieldOffset(0)]
    public int Raw;
    [FieldOffset(4)]
    public int High;
    [FieldOffset(4)]
    public int Alt;
}
public struct QuadBox
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
public struct PairA
{
    public int Start;
    public int End;
}
public struct PairB
{
    public int Min;
    public int Max;
}
public struct PairC
{
    public int Row;
    public int Column;
}
}
public struct ReferenceEntry
{
public ObjectRef Target;
public int Index;
public byte Flags;
}
public struct HeaderInfo
{
public int Version;
public int Flags;
public int Count;
public long Start;
public long End;
}
internal struct TripleSource
{
public SourceSlot Primary;
public SourceSlot Secondary;
public SourceSlot Tertiary;
}
internal struct TagHolder
{
public ResourceHandle Tag;
}
internal struct IndexedSource
{
public SourceHolder Source;
public int Index;
}
public struct SourceDescriptor
{
public SourceKind Origin;
public ResourceHandle Name;
public ResourceHandle Path;
public ResourceHandle Label;
}
public struct ExtendedDesc
{
public int Width;
public int Height;
public int Depth;
public Header Format;
public UsageKind Usage;
public BindingKind Binding;
public AccessKind Access;
public ModeKind Mode;
}
internal struct DescriptorRecord
{
public Guid Id;
public Guid InterfaceId;
public Guid ClassId;
public int Count;
public int Flags;
public int Width;
public int Height;
public int Depth;
public int Stride;
public int Offset;
public int Pitch;
public int Slices;
public int Samples;
public int Quality;
public int Levels;
public short Major;
public short Minor;
}
internal struct TaggedValue
{
public ContextDevice Source;
public int Kind;
public PayloadKind Payload;
}
/// <summary>
/// Declares the three reference-counting members QueryInterface, AddRef and Release, and the Guid
/// attribute gives the interface identifier used to request it. QueryInterface hands the found
/// instance back as a raw pointer in instance.
/// </summary>
[Guid("00000000-0000-0000-C000-000000000046")]
internal interface IRefCounted
{
ComResult QueryInterface(ref Guid interfaceId, out nint instance);
int AddRef();
int Release();
}
internal struct PointerEntry
{
public nint Pointer;
public BufferHandle2 Owner;
}
internal struct BufferBinding
{
public BufferHandle Buffer;
public nint Offset;
public nint Length;
}
/// <summary>
/// Pack = 4 with four ints gives 16 bytes in X, Y, Z, W order. BlockUnion.Vector4Int holds the same
/// four ints but in W, X, Y, Z order, so the two cannot be copied byte for byte without reordering.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Vector4I
{
public int X;
public int Y;
public int Z;
public int W;
}
internal struct IdentityRecord
{
public Guid Id;
public InfoRecord Info;
public StateFlag Flag;
}
internal struct ResourceDescriptor
{
public ResourceHandle Name;
public ResourceHandle Label;
public Slot Primary;
public Slot Secondary;
public FormatInfo Format;
public Slot Tertiary;
public Slot Quaternary;
public FormatInfo Flags;
public UsageCounter Extra;
public LifetimeKind Lifetime;
}
