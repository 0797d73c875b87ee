/// <summary>
/// Declares plain data structs, flag and value enums, two generic callback delegates and four
/// interfaces. None of them has a method body, so there is no control flow, shared state or
/// required call order here; callers fill the structs and pass them along. Every struct field is
/// public and marked DebuggerBrowsable Never, so the debugger's variable windows hide it. The
/// structs without a StructLayout attribute get C#'s default sequential layout, so their
/// declaration order is also their marshalled field order. ValueUnion overlays two fields, and
/// PackedRecord caps alignment at 8 bytes. Two interfaces carry a Guid and a Shadow attribute and
/// extend IScopeOwner.
/// </summary>
internal struct ContextState
{
    /// <summary>
    /// Owner is declared first, so in sequential layout it sits at offset 0 and its size decides
    /// where Width begins; the nine int fields after it then follow back to back at 4 bytes each.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public NativeDevice Owner;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Depth;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int MipLevels;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int ArraySize;

    /// <summary>
    /// Format and Usage are plain ints rather than enums, so any integer is stored unchanged;
    /// nothing in this struct checks them against a set of known values.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Format;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int SampleCount;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int SampleQuality;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Usage;

    /// <summary>
    /// Address is an nint, so it takes 4 bytes in a 32-bit process and 8 in a 64-bit one, and the
    /// offsets of Flags, Device and Options move with the process bitness.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Address;

    /// <summary>
    /// Flags is an int, not DeviceFlags or BindFlags, so storing one of those enums here takes an
    /// explicit cast, and reading it back needs the reverse cast before using the enum's bit names.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Device;

    /// <summary>
    /// Options is an Extent3 held inline, so copying a ContextState copies those three ints with it
    /// rather than sharing them between copies.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public Extent3 Options;
}

/// <summary>
/// In sequential layout the four shorts fill exactly 8 bytes after Id. Id sits at 0, X at 4, Y at
/// 6, Z at 8 and W at 10. Offset then falls at 12 and Length at 16 with no padding, for 20 bytes in
/// all.
/// </summary>
internal struct MonitorInfo
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Id;

    /// <summary>
    /// X, Y, Z and W are shorts, so each holds only -32768 to 32767; an int needs an explicit cast,
    /// and in an unchecked context (short)40000 becomes -25536 because the high bits are dropped.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short X;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Y;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Z;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short W;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Offset;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Length;
}

/// <summary>
/// Because value is an out parameter, every handler must assign it on every path before returning,
/// and the caller's variable need not be initialized before the call; a handler cannot read what
/// the caller held.
/// </summary>
internal delegate void OutputHandler<T>(object sender, out T value);

/// <summary>
/// Four floats laid out in order make 16 bytes; ClearColor has the same shape but is a distinct
/// type, so turning one into the other means copying the fields one by one.
/// </summary>
internal struct ColorRgba
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Red;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Green;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Blue;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Alpha;
}

/// <summary>
/// The members start at 1, so default(BlendOperation), which is 0, matches no named member;
/// Enum.IsDefined returns false for it, and ToString gives "0".
/// </summary>
internal enum BlendOperation : global::System.Int32
{
    Add = 1,
    Subtract = 2,
    ReverseSubtract = 3,
    Minimum = 4,
    Maximum = 5,
}

/// <summary>
/// SourceIndex and TargetIndex are plain ints with no range kept here, so negative or out-of-range
/// indexes are stored unchanged.
/// </summary>
internal struct ShaderBinding
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int SourceIndex;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int TargetIndex;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceFormat Mode;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FilterMode Filter;
}

/// <summary>
/// Count is an int that defaults to 0, so a zero-initialized ResourceSlot carries Slot 0 and Count
/// 0 until a caller sets them.
/// </summary>
internal struct ResourceSlot
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Slot;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ResourceDimension Resource;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Count;
}

/// <summary>
/// Start and End are independent fields; nothing here ties or orders them, so either may be set
/// without the other.
/// </summary>
internal struct AddressPair
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Start;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag End;
}

/// <summary>
/// Three ints back to back make 12 bytes; ContextState embeds one as its Options field.
/// </summary>
internal struct Extent3
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int X;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Y;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Z;
}

/// <summary>
/// Nothing here keeps Left at or below Right, or Top at or below Bottom, so any size a caller
/// derives from these edges can come out zero or negative.
/// </summary>
internal struct SampleRegion
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Left;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Top;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Right;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Bottom;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Depth;
}

/// <summary>
/// Same four-float, 16-byte shape as ColorRgba, with fields named R, G, B and A; the two types do
/// not convert implicitly.
/// </summary>
internal struct ClearColor
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float R;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float G;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float B;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float A;
}

/// <summary>
/// View is a ViewUnion held inline after Index and Target, so its size sets the size of the whole
/// ResourceView.
/// </summary>
internal struct ResourceView
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Index;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ResourceDimension Target;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ViewUnion View;
}

/// <summary>
/// Implementers must supply Dispose as well as Acquire and Release, since the interface extends
/// IDisposable. Release takes the same IDisposable type that Acquire returns, so a value from
/// Acquire can be handed back without a cast.
/// </summary>
internal interface IScopeOwner : System.IDisposable
{
    System.IDisposable Acquire();
    void Release(System.IDisposable value);
}

/// <summary>
/// Source is a SourceDescriptor stored inline, followed by four ints; a default ObjectDescriptor
/// holds zero in Priority, Version, Generation and Ticks.
/// </summary>
internal struct ObjectDescriptor
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SourceDescriptor Source;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Priority;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Version;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Generation;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Ticks;
}

/// <summary>
/// ObjectHandle, ObjectRef, ComRef and SingleRef each wrap one BooleanFlag, but they are separate
/// types, so a value of one cannot be passed where another is expected.
/// </summary>
internal struct ObjectHandle
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Target;
}

/// <summary>
/// The fourteen slots are separate fields, not an array, so code cannot index them or loop over
/// them; each access has to name Slot01 to Slot14 directly.
/// </summary>
internal struct ObjectTable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot01;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot02;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot03;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot04;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot05;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot06;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot07;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot08;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot09;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot10;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot11;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot12;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot13;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Slot14;
}

/// <summary>
/// IReleasable declares only Flush and does not extend IDisposable, so an implementer cannot be
/// used in a using statement unless it implements IDisposable separately.
/// </summary>
internal interface IReleasable
{
    void Flush();
}

/// <summary>
/// The Guid attribute sets the interface's Type.GUID. Listing System.IDisposable again next to
/// IScopeOwner adds no member, since IScopeOwner already extends it. The Shadow attribute links the
/// interface to the StreamShadow type.
/// </summary>
[System.Runtime.InteropServices.Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
[Shadow(typeof(StreamShadow))]
internal interface IStreamAccess : IScopeOwner, System.IDisposable
{
    /// <summary>
    /// Both methods take a raw address instead of an array, so the garbage collector does not track
    /// the memory behind buffer; a managed array has to be pinned for the duration of the call.
    /// </summary>
    int Read(System.IntPtr buffer, int count);
    int Write(System.IntPtr buffer, int count);
}

/// <summary>
/// Binding pairs a BooleanFlag with an int Kind; Kind is a plain int, so no set of allowed values
/// is kept here.
/// </summary>
internal struct Binding
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Reference;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Kind;
}

/// <summary>
/// Explicit layout puts both fields at offset 0, so they share storage and the struct is as large
/// as the bigger of the two.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct ValueUnion
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Runtime.InteropServices.FieldOffset(0)]
    public HandleValue Handle;

    /// <summary>
    /// Writing Value overwrites the first four bytes of Handle, and writing Handle changes what
    /// Value reads back, so only the field last written holds a meaningful value.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Runtime.InteropServices.FieldOffset(0)]
    public int Value;
}

/// <summary>
/// With longs aligned to 8 bytes, Major, Minor and Patch take offsets 0, 4 and 8. Four bytes of
/// padding follow, so Started lands at 16 and Completed at 24, for 32 bytes in all.
/// </summary>
internal struct TimingInfo
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Major;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Minor;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Patch;

    /// <summary>
    /// Started and Completed are 64-bit, so a difference such as Completed minus Started keeps its
    /// range without int overflow; nothing here requires Completed to be at or after Started.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Started;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Completed;
}

/// <summary>
/// Primary and Secondary are both IntPoint values stored inline, separated by the Mask and Flags
/// ints; Limit and Position are plain ints with no ordering kept between them.
/// </summary>
internal struct PipelineState
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public OwnerHandle Owner;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntPoint Primary;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Mask;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntPoint Secondary;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Limit;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Position;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ContextHandle Context;
}

/// <summary>
/// Priority and Order are plain ints; nothing here sorts or compares DrawContext values, so any
/// ordering by them belongs to the code that uses the struct.
/// </summary>
internal struct DrawContext
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Priority;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Order;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntPoint Target;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceFormat Source;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FilterSettings Filter;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public DrawMode Mode;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Owner;
}

/// <summary>
/// Nine separate int fields make 36 bytes; like ObjectTable they cannot be indexed, so each counter
/// must be read or written by name.
/// </summary>
internal struct CounterSet
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter01;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter02;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter03;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter04;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter05;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter06;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter07;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter08;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Counter09;
}

/// <summary>
/// Marker and Tag each wrap a single int but are distinct types, so neither converts to the other
/// or to int without going through the Value field.
/// </summary>
internal struct Marker
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Value;
}

/// <summary>
/// Same pattern as IStreamAccess: a Guid sets Type.GUID, the Shadow attribute names
/// CommitterShadow, and Commit is the only member added on top of IScopeOwner.
/// </summary>
[System.Runtime.InteropServices.Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
[Shadow(typeof(CommitterShadow))]
internal interface IFrameCommitter : IScopeOwner, System.IDisposable
{
    void Commit();
}

/// <summary>
/// Two ints make 8 bytes; a default Extent2 has Width and Height of 0, and nothing here rejects
/// negative values.
/// </summary>
internal struct Extent2
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;
}

/// <summary>
/// RenderTargetSet ends with the same Mapping, Bindings, Parent and Surface field types as
/// ContextDescriptor, so those four values can be copied across field by field.
/// </summary>
internal struct RenderTargetSet
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int X;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Y;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceFormat Format;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public MappingMode Mapping;

    /// <summary>
    /// Bindings uses the BindFlags enum declared below, so it can hold a combination of bits, such
    /// as ShaderResource | RenderTarget, which is 8 | 32 = 40.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BindFlags Bindings;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ParentFlags Parent;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceOptions Surface;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public TagValue Tag;
}

/// <summary>
/// Resource is stored inline with an int Index; a default ResourceHandle has Index 0, which is the
/// same as an explicitly chosen index 0.
/// </summary>
internal struct ResourceHandle
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ResourceObject Resource;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Index;
}

/// <summary>
/// The values rise from Corruption at 0 to Message at 4, so a numeric test such as severity &lt;=
/// MessageSeverity.Warning selects Corruption, Error and Warning.
/// </summary>
internal enum MessageSeverity : global::System.Int32
{
    Corruption = 0,
    Error = 1,
    Warning = 2,
    Information = 3,
    Message = 4,
}

/// <summary>
/// Each named value is a single bit, so the values combine with |. For example, Debug | BgraSupport
/// gives 0x2 | 0x20 = 0x22. The bits 0x10, 0x200 and 0x400 have no member, so a value holding them
/// prints as a number.
/// </summary>
[System.Flags]
internal enum DeviceFlags : global::System.Int32
{
    SingleThreaded = 0x1,
    Debug = 0x2,
    SwitchToRef = 0x4,
    PreventThreadingOptimizations = 0x8,
    BgraSupport = 0x20,
    Debuggable = 0x40,
    PreventAlteringLayerSettingsFromRegistry = 0x80,
    DisableGpuTimeout = 0x100,
    VideoSupport = 0x800,
    /// <summary>
    /// None is 0, so HasFlag(DeviceFlags.None) returns true for every value; testing for no flags
    /// needs a comparison with None instead.
    /// </summary>
    None = 0x0,
}

internal struct ComRef
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Reference;
}

/// <summary>
/// Four BooleanFlag fields named First to Fourth; they are not an array, so each is read and
/// written by name.
/// </summary>
internal struct ResourceRefs
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag First;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Second;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Third;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Fourth;
}

internal struct SingleRef
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Reference;
}

/// <summary>
/// On a 64-bit process, Scale takes 4 bytes and is followed by 4 bytes of padding, which puts
/// Handle at 8 and makes the struct 16 bytes. On a 32-bit process, Handle sits at 4 and the total
/// is 8.
/// </summary>
internal struct FloatAndHandle
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Scale;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Handle;
}

/// <summary>
/// On a 64-bit process, Count is at 0 and 4 padding bytes follow. Pointer is then at 8, Stride at
/// 16 and Data at 24, Flags at 32 and Mode at 36, and Buffer at 40, for 48 bytes. On a 32-bit
/// process the fields pack at 0, 4, 8, 12, 16, 20 and 24, for 28 bytes.
/// </summary>
internal struct Descriptor
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Count;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Stride;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Data;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Mode;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Buffer;
}

/// <summary>
/// Two floats make 8 bytes, with X first and Y second in memory.
/// </summary>
internal struct Vector2F2
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float X;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Y;
}

/// <summary>
/// Major, Minor, Patch and Build are four ints at the front; Adapter is an IntValuePair held inline
/// ahead of the same trailing flag fields that RenderTargetSet carries.
/// </summary>
internal struct ContextDescriptor
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Major;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Minor;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Patch;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Build;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceFormat Owner;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntValuePair Adapter;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public MappingMode Mapping;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BindFlags Bindings;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ParentFlags Parent;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceOptions Surface;
}

/// <summary>
/// Start and Count are plain ints with no range or sign check here, so they are stored exactly as
/// given.
/// </summary>
internal struct ViewLink
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Target;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Start;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Count;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SurfaceFormat Source;
}

/// <summary>
/// On a 64-bit process, Handle is at 0 and Flags at 8, followed by 4 padding bytes. First is then
/// at 16, Last at 24 and Mask at 32, with Record placed after Mask according to its own alignment.
/// </summary>
internal struct HandleGroup
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Handle;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint First;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Last;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Mask;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public RecordData Record;
}

/// <summary>
/// Offset and Length are nint, so on a 64-bit process they can exceed the int range; converting
/// them to int needs an explicit cast that can drop high bits.
/// </summary>
internal struct QueryState
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ResourceObject Resource;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Offset;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Length;
}

/// <summary>
/// Input and Output are whole descriptor structs held inline, followed by three ints: Slot, Count
/// and Index.
/// </summary>
internal struct PipelineStage
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ResourceDimension Resource;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public StageKind Stage;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public InputDescriptor Input;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public OutputDescriptor Output;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Slot;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Count;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Index;
}

/// <summary>
/// Four BooleanFlag fields named Vertex, Index, Constant and Shader sit side by side, separate from
/// Usage, which is a UsageFlags value; nothing here keeps them consistent with each other.
/// </summary>
internal struct BufferState
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public PrimaryBuffer Primary;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public SecondaryBuffer Secondary;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Owner;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float OffsetX;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float OffsetY;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Vertex;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Index;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Constant;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Shader;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Stride;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public UsageFlags Usage;
}

/// <summary>
/// Eleven longs make 88 bytes with no padding; like the other numbered-field structs, they are
/// accessed by name and not by index.
/// </summary>
internal struct Timestamps
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp01;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp02;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp03;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp04;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp05;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp06;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp07;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp08;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp09;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp10;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp11;
}

internal struct Tag
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Value;
}

/// <summary>
/// Unlike OutputHandler, value is passed by ref, so the caller must initialize it first, and the
/// handler can both read the current value and replace it.
/// </summary>
internal delegate void RefHandler<T>(object sender, ref T value);

internal struct ObjectRef
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Target;
}

/// <summary>
/// A single nint, so a NativeHandle is 4 bytes on a 32-bit process and 8 on a 64-bit one.
/// </summary>
internal struct NativeHandle
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Handle;
}

/// <summary>
/// Six nint fields, Pointer01 to Pointer06, follow four ints, so the struct's size changes with
/// process bitness by 24 bytes, because each pointer field grows by 4.
/// </summary>
internal struct ContextBlock
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Owner;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Depth;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Levels;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer01;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer02;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer03;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer04;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer05;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public nint Pointer06;
}

/// <summary>
/// Each member is one bit, so the flags combine with |; VertexBuffer | IndexBuffer gives 1 | 2 = 3,
/// and HasFlag tests a single bit.
/// </summary>
[System.Flags]
internal enum BindFlags : int
{
    VertexBuffer = 1,
    IndexBuffer = 2,
    ConstantBuffer = (1 << 2),
    ShaderResource = (1 << 3),
    StreamOutput = (1 << 4),
    RenderTarget = (1 << 5),
    DepthStencil = (1 << 6),
    UnorderedAccess = (1 << 7),
    /// <summary>
    /// Decoder is 1 &lt;&lt; 9 = 512; no member uses 1 &lt;&lt; 8 = 256, so a value holding that
    /// bit prints as a number.
    /// </summary>
    Decoder = (1 << 9),
    VideoEncoder = (1 << 10),
    None = 0
}

/// <summary>
/// Pack = 8 caps each field's alignment at 8 bytes; float and double need no more than that, so
/// their usual alignment is unchanged.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
internal struct PackedRecord
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public OriginPoint Origin;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float X;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Y;

    /// <summary>
    /// X and Y together take 8 bytes, so when X starts on an 8-byte boundary, Weight follows them
    /// with no padding.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Weight;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public BooleanFlag Target;
}
