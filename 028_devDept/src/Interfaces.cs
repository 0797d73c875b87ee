/*
 * Declares the program's shared internal contracts: enums, two small value structs, delegates, and
 * interfaces with no bodies. Two of the interfaces bind to native COM objects by GUID. The rest
 * connect to each other through their signatures. IStreamCursor hands IRecordStep objects to its
 * writes, and IRecordStep.TryRead in turn consumes an IByteStreamReader, which
 * IBindingRecord.ReadInt also reads from. IContextResolver produces IBindingRecord values from a
 * Binding or an Expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using devDept.Geometry;

/// <summary>
/// Members take the implicit values Image = 0, Form = 1 and PostScript = 2, so inserting or
/// reordering members changes any integers already stored or compared.
/// </summary>
internal enum ExportFormat
{
	Image,
	Form,
	PostScript
}

/// <summary>
/// Adds positioning by 64-bit offsets to IRecordSet. WriteByteTo and Attach both take an
/// IRecordStep, which ties byte writes to the same step type whose TryRead drives reading.
/// </summary>
internal interface IStreamCursor : IRecordSet
{
	void SeekTo(long position);

	long ReadPosition();

	long GetLength();

	void WriteByteTo(byte value, IRecordStep step);

	void Attach(IRecordStep step);
}

internal interface IParseResultTransformer
{
	/// <summary>
	/// Receives the prior ParseResult along with the record and the options, and returns a
	/// ParseResult, so the caller takes whatever result comes back.
	/// </summary>
	ParseResult Transform(LinkRecord record, ParseOptions options, ParseResult result);
}

internal interface IChangeObservable
{
	void Add2(SenderEventHandler handler);

	void Remove2(SenderEventHandler handler);

	void Clear2();
}

/// <summary>
/// GetChild returns another IGridNode, so nodes form a recursive tree. GetSlot instead yields an
/// IIndexedItemProvider. The only setters are SetRowCount and SetRatio.
/// </summary>
internal interface IGridNode
{
	int CountRows();

	void SetRowCount(int count);

	int GetDepth();

	int GetLevel();

	int GetOffset();

	Row GetItem(int index);

	bool IsReady();

	int GetStatus();

	int GetCapacity();

	int GetFlags();

	IGridNode GetChild(int index);

	IIndexedItemProvider GetSlot(int index);

	double GetRatio();

	void SetRatio(double ratio);

	int GetPriority();
}

internal interface IContextResolver
{
	void Initialize(LinkRecord record);

	void Reset();

	IBindingRecord Resolve(Binding binding);

	ByteSequence GetBytes(Binding binding);

	LinkRecord FindContext(Binding binding);

	IBindingRecord Bind(Expression expression);

	/// <summary>
	/// Under the Try convention, callers check the returned bool before using lexeme.
	/// </summary>
	bool TryGetLexeme(Binding binding, out Lexeme lexeme);

	LinkRecord Get(Binding binding);
}

internal interface IDocumentStore
{
	string GetName();

	void Save(Stream stream);

	void Load(IEntityEditor editor);
}

/// <summary>
/// A dispatch interface: each call goes through IDispatch by its DispId rather than by vtable
/// position. Declaration order therefore does not matter here, but every DispId and the GUID must
/// match the native type exactly.
/// </summary>
[ComImport]
[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
internal interface IDocumentWindow
{
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(102)]
	void SetCaption([MarshalAs(UnmanagedType.BStr), In] string caption);

	[DispId(108)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void SetProgress([In] int progress, [In] int progressMax);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(105)]
	void SetCommandState([In] int command, [In] bool enabled);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(106)]
	void Show();

	[DispId(104)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void Hide();

	[DispId(113)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void SetFontName([MarshalAs(UnmanagedType.BStr), In] string fontName);

	[DispId(112)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void SetLabel([MarshalAs(UnmanagedType.BStr), In] string label);

	/// <summary>
	/// UnmanagedType.Struct marshals each ref object as a VARIANT. Because cancel is marked In and
	/// Out, a value set by the callee flows back to the caller.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(250)]
	void BeforeNavigate([MarshalAs(UnmanagedType.IDispatch), In] object source, [MarshalAs(UnmanagedType.Struct), In] ref object address, [MarshalAs(UnmanagedType.Struct), In] ref object flags, [MarshalAs(UnmanagedType.Struct), In] ref object targetFrame, [MarshalAs(UnmanagedType.Struct), In] ref object postData, [MarshalAs(UnmanagedType.Struct), In] ref object headers, [In] [Out] ref bool cancel);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(269)]
	void SetZoom([In] int zoom);
}

/// <summary>
/// An IUnknown-based interface is called through vtable slots. The slots for
/// IConnectionPointContainer's methods come first, then these members in declaration order, with
/// each property taking a get slot and then a set slot. Adding, removing or reordering members
/// shifts every later slot.
/// </summary>
[Guid("A22AC519-8300-48a0-BEF4-F1BE8737DBA4")]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IGestureRecognizer : IConnectionPointContainer
{
	ManipulationModes SupportedManipulations
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		set;
	}

	float PivotPointX
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		set;
	}

	float PivotPointY
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		set;
	}

	float PivotRadius
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		set;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	void CompleteManipulation();

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessDown([In] uint manipulatorId, [In] float x, [In] float y);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessMove([In] uint manipulatorId, [In] float x, [In] float y);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessUp([In] uint manipulatorId, [In] float x, [In] float y);

	/// <summary>
	/// These variants carry an extra int timestamp alongside the manipulator id and the coordinates
	/// used by the untimed calls.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessDownWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessMoveWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ProcessUpWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

	[MethodImpl(MethodImplOptions.InternalCall)]
	float GetVelocityX();

	[MethodImpl(MethodImplOptions.InternalCall)]
	float GetVelocityY();

	[MethodImpl(MethodImplOptions.InternalCall)]
	float GetExpansionVelocity();

	[MethodImpl(MethodImplOptions.InternalCall)]
	float GetAngularVelocity();

	/// <summary>
	/// Its place after the velocity getters fixes its vtable slots, so it cannot be grouped with
	/// the other properties without breaking calls.
	/// </summary>
	float MinimumScaleRotateRadius
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		set;
	}
}

internal interface IBindingRecord
{
	Binding GetKey();

	bool IsValid();

	decimal GetAmount();

	Source GetSource();

	/// <summary>
	/// Yields two ints, one as the return value and one through value, and reads from the reader
	/// the caller supplies.
	/// </summary>
	int ReadInt(IByteStreamReader reader, out int value);

	bool TryGetName(int index, out string name);

	Option GetEntry(int index);

	FormatInfo GetFormat();
}

internal interface IItemFilter
{
	IEnumerable<Item> Filter(IReadOnlyList<Item> items);
}

internal delegate void CompletionHandler();

internal interface IItemArrayProvider
{
	Handle[] GetItemsArray();

	ICollection<Column> GetCollection();

	IEnumerable<IVersionNumbers> GetSequence();
}

/// <summary>
/// IComponent already derives from IDisposable, so listing IDisposable adds no member.
/// </summary>
internal interface IComponentRegistry : IComponent, IDisposable
{
	bool Contains(string name);

	void Add(string name, ObservableStringDictionary values);

	void Remove(string name, ObservableStringDictionary values);
}

internal enum LineJoin
{
	Miter,
	Round,
	Bevel
}

internal interface IListHost
{
	List<Row> GetRowList();

	List<IVersionNumbers> GetVersionList();

	List<Handle> GetHandleList();

	List<Panel2> GetGroupList();

	bool IsVisible();

	void SetVisible(bool visible);

	bool IsEnabled();

	void SetEnabled(bool enabled);

	void InsertRange(IEnumerable<Row> rows, int index, bool select, bool refresh);

	void InsertItem(IEnumerable<Row> rows, int index, Handle handle);

	Bounds GetBounds();
}

/// <summary>
/// Positions are 64-bit for both GetPosition and Seek. PeekByte returns byte?, so an absent byte
/// can be told apart from every value from 0 to 255. ReadBytes also takes a nullable count.
/// </summary>
internal interface IByteStreamReader : IDisposable
{
	long ReadInt64();

	bool ReadFlag();

	byte ReadByte();

	long GetPosition();

	byte? PeekByte();

	bool HasMore();

	void Seek(long position);

	int ReadBytes(byte[] buffer, int? count);
}

internal interface IByteEncoder
{
	bool IsComplete();

	byte[] Encode(IReadOnlyList<byte> data, LinkRecord record, int count);
}

internal delegate bool ValidateHandler(IConfigStore store, Document document, bool silent);

internal interface INameValidator
{
	bool IsKnown(string name);
}

internal delegate void NotifyHandler(Document document, string message);

internal interface IDocumentView
{
	ICollection<Row> GetSelection();

	IEnumerable<Record> GetRecords();

	ICollection<Attribute2> GetAttributes();

	ICollection<Filter> GetFilters();

	IList<Handle> GetHandles();

	Bounds GetLayout();

	void Commit();

	void Apply(Change change);
}

internal interface ICollectionWriter<T> : IFilteredItemSource<T>
{
	void Add(T item);

	void Remove(T item);

	void Clear();

	void AddRange(IEnumerable<T> items);
}

internal delegate void ChangeHandler(object sender, ChangeArgs e);

/// <summary>
/// Backed by byte, so a stored value takes one byte. Its only member is 0, which also equals
/// default(CompressionMode).
/// </summary>
internal enum CompressionMode : byte
{
	DeflateWithSlidingWindow = 0
}

internal interface IItemCollection<T> where T : IDocumentInfo
{
	void Insert(T item);

	void Clear();

	void Append(string text);

	void Rename(string oldName, string newName);

	void ReplaceText(string oldText, string newText);

	IList<T> GetItems();

	ActivitySource GetOwner();
}

internal interface ITokenSource
{
	DelimitedStringList GetToken();

	int GetCount();

	void SetCount(int count);
}

/// <summary>
/// Bits are 1, 2, 4, 8 and 16. NTService and WindowsService share 8, so they are aliases, and
/// formatting may print either name. WebServerOrXmlService is 2|4 = 6, and AnyServerOrService is
/// 2|4|8 = 14, which leaves out NotService and Custom. For example, WindowsService &amp;
/// AnyServerOrService = 8 &amp; 14 = 8, which is nonzero, while Custom &amp; AnyServerOrService =
/// 16 &amp; 14 = 0.
/// </summary>
[Flags]
internal enum ServiceKind
{
	NotSet = 0,
	NotService = 1,
	WebServer = 2,
	XmlWebService = 4,
	NTService = 8,
	WindowsService = 8,
	Custom = 16,
	WebServerOrXmlService = 6,
	AnyServerOrService = 14
}

internal interface IValueSource
{
	double[] GetValues();
}

/// <summary>
/// A value type, so assigning a Cell copies all five fields. DebuggerBrowsable Never hides each
/// field from debugger variable windows.
/// </summary>
internal struct Cell
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Index;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Weight;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Ratio;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Level;
}

internal interface IAssignable
{
	void Assign(Document document, int index);
}

internal interface IPageInfo
{
	Box GetNode();

	int GetWidth();

	int GetHeight();

	ColorSpaceKind? GetAnchor();

	int GetIndex();

	IReadOnlyList<byte> GetBytes();

	Metadata GetMetadata();

	bool HasData();

	IReadOnlyList<decimal> GetAmounts();

	bool IsReadOnly();

	bool IsDirty();

	ConfigBlock GetSettings();

	bool TryGetBytes(out IReadOnlyList<byte> bytes);

	bool TryGetArray(out byte[] bytes);
}

/// <summary>
/// Like Cell, a copied-by-value pair with both fields hidden from debugger windows. Its fields are
/// internal rather than public.
/// </summary>
internal struct Tick
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal double Magnitude;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int Order;
}

internal interface IVisitorBinding : IConfigStore
{
	ObservableStringDictionary GetHandler();
}

/// <summary>
/// Implicit values run 0 to 3, and generic is set to 4, the same value it would take implicitly, so
/// the range stays contiguous from 0 to 4.
/// </summary>
internal enum ToolKind
{
	ball,
	bull,
	flat,
	drill,
	generic = 4
}

internal interface IShapeInfo
{
	TrueTypeFont GetFont();

	ushort GetCode();

	int GetShift(int index);
}

internal interface ISequence<T> : IItemSourceProvider
{
	IValueHolder<T> GetEnumerator();
}

internal interface IOffsetTable
{
	bool TryGetOffset(IReadContext context, out long offset);

	void SetOffset(IReadContext context, long offset);

	bool TryGetSlot(IReadContext context, out PageData page);

	void SetSlot(PageData page, bool replace);
}

internal interface ITokenReader
{
	bool HasValue();

	string GetText();

	bool TryGetBox(char key, out Box box);

	bool TryGetNumber(char key, out double number);

	FormatInfo GetFormat();

	Expression Convert(IDocumentWriter writer, [CacheHint] Expression expression);

	byte ToByte(char key);
}

/// <summary>
/// Values run implicitly from PushButton = 0 to Unknown = 9, with Unknown last.
/// </summary>
internal enum FormFieldKind
{
	PushButton,
	Checkboxes,
	Checkbox,
	RadioButtons,
	RadioButton,
	Text,
	ComboBox,
	ListBox,
	Signature,
	Unknown
}

internal interface IFactory
{
	ImageSource Create(int index, LinkRecord record, Mode mode, bool cached);
}

internal interface IPageLookup
{
	Page GetFirstPage(int index);

	Page GetLastPage(int index);
}

internal interface IResolverSet
{
	IReadOnlyList<Item> Resolve(IEnumerable<ItemResult> results);

	IReadOnlyList<Item> Resolve(IEnumerable<ItemResult> results, IndexedItem item);
}

/// <summary>
/// T is covariant, so an IKeyedValue&lt;string&gt; can be used where an IKeyedValue&lt;object&gt;
/// is expected. Equality is defined against IKey through IEquatable&lt;IKey&gt;.
/// </summary>
internal interface IKeyedValue<out T> : IKey, IEquatable<IKey>
{
	T GetValue();
}

internal interface IRecordStep
{
	bool IsFinished();

	/// <summary>
	/// Takes a byte value together with the reader and returns the produced IKey through an out
	/// parameter, reporting success as a bool.
	/// </summary>
	bool TryRead(byte value, IByteStreamReader reader, out IKey key);
}

internal interface IIndexMapper
{
	int GetIndexOf(int index);
}

internal interface IGeometryBounds
{
	/// <summary>
	/// Reports two points through the out parameters min and max, while GetPointsForConvexHull
	/// returns a Point3D array.
	/// </summary>
	void GetBb(out Point3D min, out Point3D max);

	Point3D[] GetPointsForConvexHull();
}
