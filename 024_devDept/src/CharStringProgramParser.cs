/*
 * Turns charstring byte programs into token lists of numbers and operator commands, then gathers
 * them into a glyph cache. The cache holds glyph programs keyed by name, an index-to-name map and
 * subroutine programs keyed by subroutine index. BuildGlyphTable drives ParseCharString, which
 * splits bytes at 31: lower codes go to ReadOperator and higher ones to ReadNumber, and both
 * advance a shared position for multi-byte forms. Alongside sit small helpers: a destination
 * lookup by name or by parsed array, a DICOM IOD catalog queried from patient down to instances, a
 * long-value cache layering set, state and stream-stored values, and thin wrappers over native
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.Dicom;


internal static class CharStringProgramParser {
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
			IReadOnlyList<Either<double, Command>> program = ParseCharString(entry.GetBytes());
			// A later glyph with a repeated name replaces the earlier program, while namesByIndex
			// still records that name at both positions.
			programsByName[entry.GetName()] = new FontGlyphCache.GlyphProgram(program);
			namesByIndex[index] = entry.GetName();
		}
		Dictionary<int, FontGlyphCache.GlyphProgram> subroutinePrograms = new Dictionary<int, FontGlyphCache.GlyphProgram>(subroutines.Count);
		foreach (CharStringReference current in subroutines) {
			IReadOnlyList<Either<double, Command>> subroutineProgram = ParseCharString(current.GetBytes());
			// Subroutines are keyed by their own GetIndex value, not list position, so a repeated
			// index keeps only the last program.
			subroutinePrograms[current.GetIndex()] = new FontGlyphCache.GlyphProgram(subroutineProgram);
		}
		return new FontGlyphCache(programsByName, namesByIndex, subroutinePrograms);
	}

	private static IReadOnlyList<Either<double, Command>> ParseCharString(IReadOnlyList<byte> data) {
		List<Either<double, Command>> result = new List<Either<double, Command>>();
		// i is passed by ref so multi-byte numbers and two-byte escape operators move it past
		// their operand bytes; the loop's i++ then steps to the next token.
		for (int i = 0; i < data.Count; i++) {
			byte code = data[i];
			if (code <= 31) {
				Command command = ReadOperator(code, data, ref i);
				// Bytes that ReadOperator does not map come back as null and leave no token.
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

	private static int ReadNumber(byte code, IReadOnlyList<byte> data, ref int position) {
		// One-byte form: 32..246 map to -107..107, e.g. 139 gives 0 and 246 gives 107.
		if (code >= 32 && code <= 246) {
			return code - 139;
		}
		// Two-byte positive form covering 108..1131: code 248 followed by 10 gives 1*256+10+108 =
		// 374.
		if (code >= 247 && code <= 250) {
			return (code - 247) * 256 + data[++position] + 108;
		}
		// Mirror negative form covering -108..-1131: code 252 followed by 10 gives -256-10-108 =
		// -374.
		if (code >= 251 && code <= 254) {
			return -((code - 251) * 256) - data[++position] - 108;
		}
		// Only 255 reaches here: the next four bytes form a big-endian 32-bit value, and the first
		// byte shifted by 24 lands in the sign bit.
		return (data[++position] << 24) | (data[++position] << 16) | (data[++position] << 8) | data[++position];
	}

	public static Command ReadOperator(byte code, IReadOnlyList<byte> data, ref int position) {
		switch (code) {
		default:
			if (code != 30) {
				if (code != 12) {
					break;
				}
				// Code 12 is an escape: the following byte selects the command, and position moves
				// past it even when that byte is unmapped and null results.
				switch (data[++position]) {
				case 0:
					return ViewportDefaults.GetRegistration();
				case 1:
					return CharStringDiscardCommand.GetDefinition();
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
			return SideBearingWidthCommand.GetRegistration();
		case 14:
			return bnn.wkp();
		case 21:
			return bdv.sxi();
		case 22:
			return aoh.oln();
		case 31:
			return ShapeDefinitions.GetShape();
		}
		// Unlisted codes, including unmapped escape bytes, yield null.
		return null;
	}
}
/// <summary>
/// Resolves a destination either from the fixed name table or by parsing a command array with
/// PdfDestinationParser, which receives the stored resolver plus the caller's log and strict flag.
/// </summary>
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
		return PdfDestinationParser.TryParseDestination(array, resolver, log, strict, out destination);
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

	/// <summary>
	/// A zero handle converts to null instead of a wrapper, so callers must check the result.
	/// </summary>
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
/// <summary>
/// Each query filters by the choices made at the levels above it and returns sorted values without
/// duplicates; Distinct keeps first occurrences in order, so the sort survives. Equals is called on
/// the stored fields, so an IOD with a null field in a compared position makes the query throw.
/// </summary>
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

	/// <summary>
	/// Unlike the other queries, this returns the IOD objects themselves, ordered by acrr and
	/// without removing duplicates.
	/// </summary>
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

	/// <summary>
	/// Read from the stream on the first miss and reused afterwards; null means not yet read.
	/// </summary>
	private IReadOnlyDictionary<PageKey, long> storedValues;

	/// <summary>
	/// Becomes true only once the state provider returns non-null, so the merge is retried on every
	/// lookup until then.
	/// </summary>
	private bool loaded;

	private readonly Dictionary<PageKey, ResourceHandle> entries = new Dictionary<PageKey, ResourceHandle>();

	private readonly Dictionary<PageKey, long> values = new Dictionary<PageKey, long>();

	public LongValueCache(Func<ahn> stateProvider, IByteStream2 stream)
	{
		this.stateProvider = stateProvider;
		this.stream = stream;
	}

	public bool TryGetLong(PageKey key, out long value)
	{
		if (!loaded)
		{
			ahn state = stateProvider();
			if (state != null)
			{
				foreach (KeyValuePair<PageKey, long> pair in state.ajeh)
				{
					// State values overwrite what is already in values, so a SetLong made before
					// the first successful load is replaced for any key the state also holds.
					values[pair.Key] = pair.Value;
				}
				loaded = true;
			}
		}
		// Lookup order: merged and set values first, then stream-stored values.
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
		// Without force, an entry whose position differs from the state's recorded value for its
		// key is silently ignored; otherwise, including when state is null or holds no value for
		// the key, it replaces any existing entry.
		if (!force && state != null && state.ajeh.TryGetValue(entry.GetKey(), out var value) && entry.GetPosition() != value)
		{
			return;
		}
		entries[entry.GetKey()] = entry;
	}
}
[Guid("29038f61-3839-4626-91fd-086879011a05")]
internal partial class NativeResultHandle2 : ItemHandle
{
	public FixedGlyphBuffer ReadResult()
	{
		FixedGlyphBuffer result;
		oed(out result);
		return result;
	}

	/// <summary>
	/// As with ObjectReference, a zero handle yields null rather than a wrapper.
	/// </summary>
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
