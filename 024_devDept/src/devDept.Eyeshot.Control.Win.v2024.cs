using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.Dicom;

internal static class CharStringDecoder {
	/// <summary>
	/// Throws ArgumentNullException if either list is null. Empty lists give an empty cache.
	/// </summary>
	public static FontGlyphCache BuildGlyphTable(IReadOnlyList<CharStringReference> glyphs, IReadOnlyList<CharStringReference> subroutines) {
		if (glyphs == null) {
			throw new global::System.ArgumentNullException(StringTable.lha(873876909));
		}
		if (subroutines == null) {
			throw new global::System.ArgumentNullException(StringTable.lha(873876888));
		}
		int index;
		CharStringReference entry;
		Dictionary<string, FontGlyphCache.GlyphProgram> programsByName = new Dictionary<string, FontGlyphCache.GlyphProgram>(glyphs.Count);
		Dictionary<int, string> namesByIndex = new Dictionary<int, string>();
		for (index = 0; index < glyphs.Count; index++) {
			entry = glyphs[index];
			// Decode every glyph before any subroutine. A glyph name that repeats replaces the
			// earlier program, but namesByIndex still keeps one entry per list position.
			IReadOnlyList<Either<double, Command>> program = ParseCharString(entry.GetBytes());
			programsByName[entry.GetName()] = new FontGlyphCache.GlyphProgram(program);
			namesByIndex[index] = entry.GetName();
		}
		Dictionary<int, FontGlyphCache.GlyphProgram> subroutinePrograms = new Dictionary<int, FontGlyphCache.GlyphProgram>(subroutines.Count);
		foreach (CharStringReference current in subroutines) {
			IReadOnlyList<Either<double, Command>> subroutineProgram = ParseCharString(current.GetBytes());
			// Subroutines are keyed by their own index, not their list position. If an index
			// repeats, the last one wins.
			subroutinePrograms[current.GetIndex()] = new FontGlyphCache.GlyphProgram(subroutineProgram);
		}
		return new FontGlyphCache(programsByName, namesByIndex, subroutinePrograms);
	}

	/// <summary>
	/// Bytes 0..31 are operators and 32..255 start numbers. The helpers move i past any extra bytes
	/// they read through the ref argument, so the loop's i++ lands on the next token.
	/// </summary>
	private static IReadOnlyList<Either<double, Command>> ParseCharString(IReadOnlyList<byte> data) {
		List<Either<double, Command>> result = new List<Either<double, Command>>();
		for (int i = 0; i < data.Count; i++) {
			byte code = data[i];
			if (code <= 31) {
				Command command = ReadOperator(code, data, ref i);
				// Operator codes that are not recognised come back as null and are left out of the
				// program.
				if (command != null) {
					result.Add(Either<double, Command>.FromSecond(command));
				}
			} else {
				int number = ReadNumber(code, data, ref i);
				result.Add(Either<double, Command>.FromFirst(number));
			}
		}
		return result;
	}

	/// <summary>
	/// Single byte: 32..246 maps to -107..107, for example 139 gives 0. It throws if the data ends
	/// before the extra bytes the code needs.
	/// </summary>
	private static int ReadNumber(byte code, IReadOnlyList<byte> data, ref int position) {
		if (code >= 32 && code <= 246) {
			return code - 139;
		}
		if (code >= 247 && code <= 250) {
			// Two bytes give 108..1131. For example, 248 followed by 10 gives 256+10+108 = 374.
			return (code - 247) * 256 + data[++position] + 108;
		}
		if (code >= 251 && code <= 254) {
			// This is the negative form of the case above and gives -108..-1131. For example, 251
			// followed by 0 gives -108.
			return -((code - 251) * 256) - data[++position] - 108;
		}
		// Code 255 reads the next four bytes as a big-endian 32-bit value.
		return (data[++position] << 24) | (data[++position] << 16) | (data[++position] << 8) | data[++position];
	}

	/// <summary>
	/// Returns null for a code it does not recognise. Code 12 is an escape: the following byte
	/// chooses the operator and is consumed even if it matches nothing.
	/// </summary>
	public static Command ReadOperator(byte code, IReadOnlyList<byte> data, ref int position) {
		switch (code) {
		default:
			if (code != 30) {
				if (code != 12) {
					break;
				}
				switch (data[++position]) {
				case 0:
					return ViewportDefaults.GetRegistration();
				case 1:
					return DefaultStyle.GetDefinition();
				case 2:
					return bkl.vvb();
				case 6:
					return tf.irr();
				case 7:
					return clq.abhq();
				case 12:
					return lm.gzk();
				case 16:
					return LayoutDefaults.CommandDescriptor();
				case 17:
					return adf.kmg();
				case 33:
					return vj.ixl();
				}
			} else {
				return BoxLayoutStyle.GetRenderRule();
			}
			break;
		case 1:
			return bqk.xcq();
		case 3:
			return FlatLayoutStyle.GetRenderRule();
		case 4:
			return cho.aaiw();
		case 5:
			return aag.jqq();
		case 6:
			return bks.vwo();
		case 7:
			return bwp.yez();
		case 8:
			return TransformOps.wdy();
		case 9:
			return SharedDefaults.GetDefaultRule();
		case 10:
			return FontFlags.GetActionRegistry();
		case 11:
			return axa.qzf();
		case 13:
			return ViewportState.GetRegistration();
		case 14:
			return bnn.wkp();
		case 21:
			return bdv.sxi();
		case 22:
			return aoh.oln();
		case 31:
			return ShapeDefinitions.GetShape();
		}
		return null;
	}
}
internal sealed class DefaultSentinel
{
}
[Guid("4f5b196e-c2bd-495e-bd01-1fded38e4969")]
internal sealed class NativeObjectHandle : NativeObject2
{
	public static explicit operator NativeObjectHandle?(nint a)
	{
		// A zero handle converts to null instead of producing a wrapper.
		if (!(a == IntPtr.Zero))
		{
			return new NativeObjectHandle(a);
		}
		return null;
	}

	public NativeObjectHandle(nint handle)
		: base(handle)
	{
	}
}
internal sealed class ResourceResolver
{
	private readonly IReadOnlyDictionary<string, Destination> destinations;

	private readonly IDestinationResolver resolver;

	internal ResourceResolver(IReadOnlyDictionary<string, Destination> destinations, IDestinationResolver resolver)
	{
		this.destinations = destinations;
		this.resolver = resolver;
	}

	internal bool TryGetByName(string name, out Destination destination)
	{
		return destinations.TryGetValue(name, out destination);
	}

	internal bool TryResolve(ReadOnlyCommandList array, ILogWriter log, bool strict, out Destination destination)
	{
		return DestinationParser.TryParseDestination(array, resolver, log, strict, out destination);
	}
}
internal sealed class TagInfo2
{
	private readonly int order;

	private readonly bool enabled;

	private readonly string name;

	private readonly string alias;

	private readonly bool hasAlias;

	public TagInfo2(int order, bool enabled, string name, string alias = null)
	{
		this.order = order;
		this.enabled = enabled;
		this.name = name;
		this.alias = alias;
		// Worked out once here, so HasAlias is true only when an alias was given, even an empty
		// one.
		hasAlias = alias != null;
	}

	public int GetOrder()
	{
		return order;
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public string GetName()
	{
		return name;
	}

	public string GetAlias()
	{
		return alias;
	}

	public bool HasAlias()
	{
		return hasAlias;
	}

	public override string ToString()
	{
		return string.Format(StringTable.lha(873907118), GetOrder(), GetName(), GetEnabled());
	}
}
[Guid("9bb4ab81-ab1a-4d8f-b506-fc04200b6ee7")]
internal partial class ObjectReference : NativeObject2
{
	public ObjectReference(NativeSession session, bfe value)
		: base(IntPtr.Zero)
	{
		session.muw(ref value, this);
	}

	public bfe ReadValue()
	{
		bfe value;
		obp(out value);
		return value;
	}

	public static explicit operator ObjectReference?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new ObjectReference(a);
		}
		return null;
	}

	public ObjectReference(nint handle)
		: base(handle)
	{
	}
}
[Guid("3d3e0379-f9de-4d58-bb6c-18d62992f1a6")]
internal partial class NativeText : NativeModuleHandle
{
	public unsafe string ReadString()
	{
		// Only 1023 bytes are offered so that one byte is always left for the terminator written
		// below. cbData comes back as the length actually written.
		byte* ptr = stackalloc byte[1024];
		int cbData = 1023;
		// Returns an empty string, not null, when aito() reports true.
		if (nud(NativeKeys.abhu, ref cbData, (nint)ptr).aito())
		{
			return string.Empty;
		}
		ptr[cbData] = 0;
		return Marshal.PtrToStringAnsi((nint)ptr);
	}

	public void WriteString(string text)
	{
		// Null and empty text are both sent as length zero with a null pointer.
		if (string.IsNullOrEmpty(text))
		{
			nub(NativeKeys.abhu, 0, IntPtr.Zero);
			return;
		}
		nint intPtr = NativeMemory.aiqn(text);
		nub(NativeKeys.abhu, text.Length, intPtr);
	}

	public static explicit operator NativeText?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeText(a);
		}
		return null;
	}

	public NativeText(nint handle)
		: base(handle)
	{
	}
}
internal sealed class DicomIodCatalog
{
	private readonly IList<Iod> iods;

	public DicomIodCatalog()
	{
		iods = new List<Iod>();
	}

	public void Add(Iod iod)
	{
		iods.Add(iod);
	}

	/// <summary>
	/// Each of the lookups below narrows the one before it: patient, then class, then study, then
	/// series. Equals is called on the instance's field, so a null field throws.
	/// </summary>
	public List<string> GetPatientNames()
	{
		return (from iod in iods
			orderby iod.PatientName
			select iod.PatientName).Distinct().ToList();
	}

	public List<string> GetSopClassesForPatient(string patientName)
	{
		return (from iod in iods
			where iod.PatientName.Equals(patientName)
			orderby iod.SopClassName
			select iod.SopClassName).Distinct().ToList();
	}

	public List<string> GetStudyUids(string patientName, string sopClassName)
	{
		return (from iod in iods
			where iod.PatientName.Equals(patientName)
			where iod.SopClassName.Equals(sopClassName)
			orderby iod.StudyInstanceUid
			select iod.StudyInstanceUid).Distinct().ToList();
	}

	public List<string> GetSeriesUids(string patientName, string sopClassName, string studyUid)
	{
		return (from iod in iods
			where iod.PatientName.Equals(patientName)
			where iod.SopClassName.Equals(sopClassName)
			where iod.StudyInstanceUid.Equals(studyUid)
			orderby iod.SeriesInstanceUid
			select iod.SeriesInstanceUid).Distinct().ToList();
	}

	public List<Iod> FindInstances(string patientName, string sopClassName, string studyUid, string seriesUid)
	{
		return (from iod in iods
			where iod.PatientName.Equals(patientName)
			where iod.SopClassName.Equals(sopClassName)
			where iod.StudyInstanceUid.Equals(studyUid)
			where iod.SeriesInstanceUid.Equals(seriesUid)
			orderby iod.acrr()
			select iod).ToList();
	}
}
internal sealed class NativeModuleInitializer
{
	[bmb("SharpDX.ModuleInit")]
	internal static void Initialize()
	{
		ErrorInfo.aixi(typeof(bpd));
	}
}
internal sealed class LongValueCache : cje
{
	private readonly Func<ahn> stateProvider;

	private readonly IByteStream2 stream;

	private IReadOnlyDictionary<PageKey, long> storedValues;

	private bool loaded;

	private readonly Dictionary<PageKey, ResourceHandle> entries = new Dictionary<PageKey, ResourceHandle>();

	private readonly Dictionary<PageKey, long> values = new Dictionary<PageKey, long>();

	public LongValueCache(Func<ahn> stateProvider, IByteStream2 stream)
	{
		this.stateProvider = stateProvider;
		this.stream = stream;
	}

	/// <summary>
	/// Lookup order: values set here or copied from the state, then the values read from the
	/// stream. The state is copied only once, the first time the provider returns non-null, so
	/// later changes to the state are not seen. The stream is read at most once, on the first miss.
	/// </summary>
	public bool TryGetLong(PageKey key, out long value)
	{
		if (!loaded)
		{
			ahn state = stateProvider();
			if (state != null)
			{
				foreach (KeyValuePair<PageKey, long> pair in state.ajeh)
				{
					// Copying the state overwrites any value already set through SetLong for the
					// same key.
					values[pair.Key] = pair.Value;
				}
				loaded = true;
			}
		}
		if (values.TryGetValue(key, out value))
		{
			return true;
		}
		if (storedValues == null)
		{
			storedValues = cgu.aadf(stream);
		}
		return storedValues.TryGetValue(key, out value);
	}

	public void SetLong(PageKey key, long value)
	{
		values[key] = value;
	}

	public bool TryGetEntry(PageKey key, out ResourceHandle entry)
	{
		return entries.TryGetValue(key, out entry);
	}

	public void AddEntry(ResourceHandle entry, bool force = false)
	{
		if (entry == null)
		{
			throw new global::System.ArgumentNullException();
		}
		ahn state = stateProvider();
		// If the state records a different value for this key, the entry is ignored unless force
		// is true. Otherwise an entry with the same key replaces the old one.
		if (!force && state != null && state.ajeh.TryGetValue(entry.iqw(), out var value) && entry.iqv() != value)
		{
			return;
		}
		entries[entry.iqw()] = entry;
	}
}
[Guid("00000000-0000-0000-C000-000000000046")]
internal class ComObjectBase : NativeObject, IHandleProvider, IDisposableChain, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static Action<string> LogAction = message => { };

	ComInterface2 IHandleProvider.QueryHandle(ref global::System.Guid iid, out IntPtr pointer)
	{
		return (ComInterface2)Marshal.QueryInterface(GetHandle(), in iid, out pointer);
	}

	/// <summary>
	/// This calls AddRef, so every call raises the native count by one and has to be paired with a
	/// Release.
	/// </summary>
	int IHandleProvider.GetRefCount()
	{
		if (GetHandle() == IntPtr.Zero)
		{
			throw new InvalidOperationException(StringTable.lha(873905399));
		}
		return Marshal.AddRef(GetHandle());
	}

	int IHandleProvider.Release()
	{
		if (GetHandle() == IntPtr.Zero)
		{
			throw new InvalidOperationException(StringTable.lha(873905399));
		}
		return Marshal.Release(GetHandle());
	}

	/// <summary>
	/// Unlike GetInterfacePointer, this passes the query result to aitp().
	/// </summary>
	public virtual void QueryInterface(global::System.Guid iid, out IntPtr pointer)
	{
		((IHandleProvider)this).QueryHandle(ref iid, out pointer).aitp();
	}

	/// <summary>
	/// The query result is ignored, so a failed query gives back whatever pointer was written,
	/// which starts as IntPtr.Zero.
	/// </summary>
	public virtual IntPtr GetInterfacePointer(global::System.Guid iid)
	{
		IntPtr pointer = IntPtr.Zero;
		((IHandleProvider)this).QueryHandle(ref iid, out pointer);
		return pointer;
	}

	/// <summary>
	/// True if the two are equal or wrap the same native pointer. A single null argument gives
	/// false.
	/// </summary>
	public static bool AreSameObject<T>(T first, T second) where T : ComObjectBase
	{
		if (Equals(first, second))
		{
			return true;
		}
		if ((object)first == null || (object)second == null)
		{
			return false;
		}
		return first.GetHandle() == second.GetHandle();
	}

	/// <summary>
	/// Replaces this handle with the interface that source exposes for this type's GUID.
	/// </summary>
	protected void AssignFrom<T>(T source) where T : ComObjectBase
	{
		source.QueryInterface(NativeMemory.aiqf(GetType()), out var pointer);
		SetHandle(pointer);
	}

	protected override void OnHandleReleasing()
	{
		if (FeatureFlags.LegacyMode)
		{
			TrackedRegistry.Unregister(this);
		}
	}

	protected override void OnHandleReleased(IntPtr handle)
	{
		if (FeatureFlags.LegacyMode)
		{
			TrackedRegistry.Register(this);
		}
	}

	public static explicit operator ComObjectBase?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new ComObjectBase(a);
		}
		return null;
	}

	public ComObjectBase(object comObject)
	{
		SetHandle(Marshal.GetIUnknownForObject(comObject));
	}

	protected ComObjectBase()
	{
	}

	public ComObjectBase(nint handle)
		: base(handle)
	{
	}
}
[Guid("29038f61-3839-4626-91fd-086879011a05")]
internal partial class NativeResultHandle2 : ItemHandle
{
	public TextBuffer ReadResult()
	{
		TextBuffer result;
		oed(out result);
		return result;
	}

	public static explicit operator NativeResultHandle2?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeResultHandle2(a);
		}
		return null;
	}

	public NativeResultHandle2(nint handle)
		: base(handle)
	{
	}
}
internal sealed class SymbolWriter : IBlobSerializer
{
	public const string Symbol = "B";

	public static readonly SymbolWriter Instance;

	private SymbolWriter()
	{
	}

	public string GetText()
	{
		return StringTable.lha(873857506);
	}

	public void SaveTo(IDrawingContext context)
	{
		context.DrawImageScaled((FontDescriptor)2, false);
	}

	public void LoadFrom(Stream stream)
	{
		StreamEncoder.abgw(stream, StringTable.lha(873857506), false);
		StreamEncoder.abgz(stream);
	}

	public override string ToString()
	{
		return StringTable.lha(873857506);
	}

	/// <summary>
	/// Only one instance exists. The constructor is private.
	/// </summary>
	static SymbolWriter()
	{
		Instance = new SymbolWriter();
	}
}
internal sealed class TypedValueEventArgs : EventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Type eventType;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private object eventValue;

	public TypedValueEventArgs(Type type, object value)
	{
		SetEventType(type);
		SetEventValue(value);
	}

	public Type GetEventType()
	{
		return eventType;
	}

	private void SetEventType(Type type)
	{
		eventType = type;
	}

	public object GetEventValue()
	{
		return eventValue;
	}

	private void SetEventValue(object value)
	{
		eventValue = value;
	}
}
internal sealed class ZlibFilter : IDataTransform
{
	private readonly bool isComplete = true;

	public bool IsComplete()
	{
		return isComplete;
	}

	public byte[] Transform(IReadOnlyList<byte> data, PropertyMap parameters, int generation)
	{
		if (data == null)
		{
			throw new global::System.ArgumentNullException(StringTable.lha(873864997));
		}
		PropertyMap decodeParameters = ParamFactory.khp(parameters, generation);
		int predictor = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.nlv, -1);
		byte[] array = data.ToArray();
		byte[] array2;
		try
		{
			array2 = Inflate(array);
			// A predictor of -1 means the setting is absent, so the inflated bytes are returned as
			// they are.
			if (predictor == -1)
			{
				return array2;
			}
			// Each setting has a default: 1, 8 and 1, and the first one is capped at 32.
			int imageRow = global::System.Math.Min(ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.nar, 1), 32);
			int imageColumn = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.myp, 8);
			int defaultColumnAddition = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.nat, 1);
			return PredictorApplier.kdx(array2, predictor, imageRow, imageColumn, defaultColumnAddition);
		}
		catch
		{
			return array;
		}
	}

	private byte[] Inflate(byte[] data)
	{
		using MemoryStream memoryStream = new MemoryStream(data);
		using MemoryStream memoryStream2 = new MemoryStream();
		// Skips the two-byte zlib header because DeflateStream reads raw deflate data. The
		// trailing checksum is not read.
		memoryStream.ReadByte();
		memoryStream.ReadByte();
		try
		{
			using DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);
			deflateStream.CopyTo(memoryStream2);
			return memoryStream2.ToArray();
		}
		catch (InvalidDataException ex)
		{
			throw new ProcessingException(StringTable.lha(873864976), ex);
		}
	}

	public byte[] Deflate(Stream source, PropertyMap parameters, int generation)
	{
		MemoryStream memoryStream = new MemoryStream();
		try
		{
			source.CopyTo(memoryStream);
		}
		finally
		{
			if (memoryStream != null)
			{
				((global::System.IDisposable)memoryStream).Dispose();
			}
		}
		// ToArray is valid after the Dispose above, because MemoryStream keeps its buffer.
		byte[] array = memoryStream.ToArray();
		MemoryStream memoryStream2 = new MemoryStream();
		try
		{
			using (DeflateStream deflateStream = new DeflateStream(memoryStream2, CompressionLevel.Fastest))
			{
				deflateStream.Write(array, 0, array.Length);
				// Close flushes the last deflate block. MemoryStream.ToArray still works after the
				// stream is closed.
				deflateStream.Close();
				byte[] array2 = memoryStream2.ToArray();
				// The output is a zlib wrapper: a 2-byte header, the raw deflate data, then a
				// 4-byte Adler-32. For example, 10 compressed bytes give 16 bytes in total.
				byte[] array3 = new byte[2 + array2.Length + 4];
				array3[0] = 120;
				array3[1] = 1;
				global::System.Array.Copy(array2, 0, array3, 2, array2.Length);
				int checksum = Checksum.Adler32(array);
				int offset = 2 + array2.Length;
				// The checksum is written big-endian, most significant byte first, and is computed
				// over the uncompressed input.
				array3[offset++] = (byte)(checksum >> 24);
				array3[offset++] = (byte)(checksum >> 16);
				array3[offset++] = (byte)(checksum >> 8);
				array3[offset] = (byte)checksum;
				return array3;
			}
		}
		finally
		{
			if (memoryStream2 != null)
			{
				((global::System.IDisposable)memoryStream2).Dispose();
			}
		}
	}
}
