using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#nullable disable
#pragma warning disable 465, 649, 1591

/// <summary>
/// Explicit layout makes this a tagged union: Result at offset 0 and Code at offset 4 are shared
/// headers, and every member at offset 8 overlays the same bytes, so only one of them is meaningful
/// at a time.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct PayloadUnion
{
  [FieldOffset(0)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Result;
  /// <summary>
  /// Code starts at offset 4 whatever the size of ColorValue3, so if that type grows past four
  /// bytes, its tail and Code share storage.
  /// </summary>
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public StatusCode Code;
  /// <summary>
  /// All members at offset 8 alias one another; writing one overwrites the others, and reading a
  /// member other than the one last written reinterprets those bytes.
  /// </summary>
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.DimensionRecord Dimensions;
  /// <summary>
  /// Reading this after Dimensions was written yields Dimensions.Width, because both start at
  /// offset 8.
  /// </summary>
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.IntBox SingleValue;
  /// <summary>
  /// Triple, Vector and Coords are three ints in sequence, so their fields line up one for one:
  /// First, X and Left share offset 8, then Second, Y and Top, then Third, Z and Depth.
  /// </summary>
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.TripleRecord Triple;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.IdHolder IdValue;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.VectorRecord Vector;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.CoordRecord Coords;

  /// <summary>
  /// Sequential layout keeps Width, Height, Format in declared order; reordering the fields changes
  /// what the overlapping members read.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct DimensionRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SizeRecord Format;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct VectorRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Z;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct IntBox
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct IdHolder
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct TripleRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Third;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct CoordRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;
  }
}

/// <summary>
/// Field order and types fix the native layout; the two longs follow three ints, so sequential
/// layout may insert padding before Created to align it.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct FileStampRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Major;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Minor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Revision;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long Created;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long Modified;
}

internal interface ITransformer2
{
  IEntityBuilder Convert(IEntityBuilder builder);
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct RenderState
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
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPair Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Color;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess DepthValue;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Stencil;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Format;
}

internal enum BlendOperation
{
  Add = 1,
  Subtract = 2,
  ReverseSubtract = 3,
  Minimum = 4,
  Maximum = 5,
}

/// <summary>
/// This redeclares GetCurrent with a typed result and hides the object-returning member of
/// IObjectState, so calls through the base interface still return object.
/// </summary>
internal interface IValueSource<T> : IObjectState, IResettable
{
  new T GetCurrent();
}

/// <summary>
/// Handle sits at offset 0 and Pointer and Reference both start at offset 4, so those two always
/// alias each other; whether Handle reaches into them depends on the size of RawPointer.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct HandleUnion2
{
  [FieldOffset(0)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public RawPointer Handle;
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MemoryRef Pointer;
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ObjectRef2 Reference;
}

/// <summary>
/// The Guid is the interface identity used for lookup; changing it breaks any existing match on
/// this identity.
/// </summary>
[Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
[ProxyStub(typeof (CallableWrapper))]
internal interface IRefreshable : IHandleProvider, IDisposableChain, IDisposable
{
  void Refresh();
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct DescriptorRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Origin;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct PairRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BitmapInfo Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Offset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Target;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Length;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct RectInt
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

internal interface IObjectState
{
  bool IsActive();
  object GetCurrent();
  void Reset2();
}

internal interface IIndexMapper
{
  int MapIndex(int index);
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SubresourceInfo
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BitmapInfo Origin;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorProfile Region;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MatrixTransform Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Layer;
}

/// <summary>
/// This is a COM import bound by IID; method order defines the vtable slots, so methods must not be
/// reordered, inserted or removed.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
internal interface IAffineTransform : IDisposable
{
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetOffset([In] float x, [In] float y);

  /// <summary>
  /// Twelve floats in row order, four rows of three, as a 4x3 affine matrix with the translation in
  /// the fourth row.
  /// </summary>
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetMatrix([In] float m11, [In] float m12, [In] float m13, [In] float m21, [In] float m22, [In] float m23, [In] float m31, [In] float m32, [In] float m33, [In] float m41, [In] float m42, [In] float m43);

  /// <summary>
  /// The rotation quaternion (qx, qy, qz, qw) comes first, then the translation (tx, ty, tz);
  /// swapping the groups silently changes the transform.
  /// </summary>
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetQuaternion([In] float qx, [In] float qy, [In] float qz, [In] float qw, [In] float tx, [In] float ty, [In] float tz);
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct PipelineStateRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Depth;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Layout;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Sampler;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Tag;
}

internal interface IBlobSerializer
{
  string GetText();
  void LoadFrom(Stream stream);
  void SaveTo(IDrawingContext context);
}

/// <summary>
/// Pack = 4 with four ints and two floats gives 24 bytes with no padding, matching a viewport of X,
/// Y, Width, Height, MinDepth, MaxDepth.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct ViewportRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Y;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  /// <summary>
  /// MinDepth and MaxDepth are floats, not ints, so they must keep these types for the layout to
  /// stay at 24 bytes.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float MinDepth;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float MaxDepth;
}

internal interface IIntValueHolder
{
  int GetValue();
  void SetValue(int value);
}

internal interface IDataBuffer : IDisposable
{
  bool IsReadable();
  void SetWritable(bool writable);
  Stream OpenStream();
  KeyWrapper Wrap(Expression2 item);
  KeyWrapper Wrap(Expression2 item, KeyWrapper key);
  KeyWrapper CreateItem();
  void SetLimit(decimal limit);
  void Connect(KeyWrapper source, KeyWrapper target);
}

internal interface IResourceLookup
{
  DataTable Lookup(string name);
}

/// <summary>
/// Two single bytes come before an int, so sequential layout pads two bytes after MinorVersion to
/// align Count at offset 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct FormatDescriptor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public byte MajorVersion;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public byte MinorVersion;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
}

internal enum TextEncodingKind
{
  Unicode,
  Macintosh,
  Iso,
  Windows,
}

internal interface IBlobCompiler : IBaseCommon, IItemSource, IDisposable
{
  ResourceHandle CreateResource(PageKey key);
  void Bind(PageKey key, Expression2 item);
}

internal enum TokenKind
{
  Type1 = 1,
  Type2 = 2,
}

/// <summary>
/// The IntPtr fields change size between 32-bit and 64-bit processes, so this struct's size and
/// offsets depend on the process bitness.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ExtentRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MonitorRef Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Left;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Top;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPtr Bounds;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPtr Owner;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
}

internal interface IItemProvider2
{
  IReadOnlyList<IDataTransform> GetItems(PropertyMap properties);
  IReadOnlyList<IDataTransform> GetItemsFor(IReadOnlyList<InternedString> names);
  IReadOnlyList<IDataTransform> GetAllItems();
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct InputElementRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public SourceInfo Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public TargetInfo Target;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Region;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float Scale;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float Offset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Origin;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Footer;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Slot;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public FormatTag Format;
}

/// <summary>
/// Both entry points use StdCall and raw pointers; the out parameters receive interface pointers
/// that the caller then owns and must release.
/// </summary>
internal static class D3D11Interop
{
  [DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", CallingConvention = CallingConvention.StdCall)]
  private static extern unsafe int CreateDevice(void* adapter, int driverType, void* software, int flags, void* featureLevels, int featureLevelCount, int sdkVersion, void* device, void* featureLevel, void* immediateContext);

  [DllImport("d3d11.dll", EntryPoint = "D3D11On12CreateDevice", CallingConvention = CallingConvention.StdCall)]
  private static extern unsafe int CreateDeviceOn12(void* device12, int flags, void* featureLevels, int featureLevelCount, void* commandQueues, int queueCount, int nodeMask, void* device, void* immediateContext, void* chosenFeatureLevel);
}

/// <summary>
/// Handle and Window are nint, so the offset of Flags, and the size of the struct, differ between
/// 32-bit and 64-bit processes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode )]
internal struct HandleRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ObjectIdentity Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public nint Handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public nint Window;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
}

internal interface IMetadataReader
{
  InternedString GetPrimaryBuffer();
  InternedString GetSecondaryBuffer();
  InternedString GetTertiaryBuffer();
  TaggedText GetSettings();
  FormatSpec GetLayout();
  TransformMatrix GetHeader();
  IndexInfo GetIndex();
  RenderSettings GetMetadata();
  double GetFactor(int index);
  double GetScale(int index);
  RotatedRectangle GetEntry(int index);
  GlyphOutline GetSlot(int index);
  GlyphOutline GetChannel(int index);
  bool TryGetPaths(int index, out IReadOnlyList<VectorPath> paths);
  /// <summary>
  /// mapIndex can return null for an index that has no mapping.
  /// </summary>
  bool TryGetPathsWithMapping(int index, Func<int, int?> mapIndex, out IReadOnlyList<VectorPath> paths);
  bool TryGetTransformedPaths(int index, out IReadOnlyList<VectorPath> paths);
  bool TryGetTransformedPathsWithMapping(int index, Func<int, int?> mapIndex, out IReadOnlyList<VectorPath> paths);
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SurfaceStateRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Left;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Top;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Right;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Bottom;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPair Layout;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess Sampler;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Format;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public TagInfo Owner;
}
