/*
 * Holds font data as public fields with no methods, so whatever fills or reads a FontFile is
 * responsible for keeping its values consistent. Arrays and fields of nested class types declared
 * without an initializer are null until assigned. The fields from CharMap through StringData are
 * created with each FontFile, so callers can set their members directly. The nested classes follow
 * the same pattern: a count and the array or list it sits beside are independent fields, and
 * nothing here keeps them in step.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FontFile
{
	public ushort Version;
	public TableHeader2[] TableHeaders;
	public uint Checksum;
	public RecordEntry[] Records;
	public uint Flags;
	public uint Reserved;
	public uint Magic;
	public Frame2[] Subtables;
	public HeaderRecord Header;
	public int Width;
	public int Height;
	public FontBounds Bounds;
	public int Ascent;
	/// <summary>
	/// Descent is unsigned while Ascent is signed, so a negative descent cannot be stored in this
	/// field.
	/// </summary>
	public uint Descent;
	public Frame2[] Glyphs;
	public ulong Timestamp;
	public uint Length;
	public RangeBounds Metrics;
	public EmptyState2 Layout;
	public SealedMarker Marker;
	public NameCollection Names;
	public EmptyElement Kerning;
	public CmapData Cmap;
	public SensorReading Hinting;
	public Sentinel Outline;
	public EmptyRecord Palette;
	public DelimitedElement Bitmap;
	public SbitData Sbit;
	/// <summary>
	/// These fields are created when the FontFile is constructed, so each instance gets its own
	/// objects and they are not null unless something reassigns them.
	/// </summary>
	public CharacterMapTable CharMap = new CharacterMapTable();
	public DeviceStatus Status = new DeviceStatus();
	public CounterBlock DeviceData = new CounterBlock();
	public RecordSet2 VerticalData = new RecordSet2();
	public MetricsHeader MetricsInfo = new MetricsHeader();
	public FontMetadata Metadata = new FontMetadata();
	public FontDescriptor Descriptor = new FontDescriptor();
	public TaggedValue Tag = new TaggedValue();
	public NameTable NameData = new NameTable();
	public FontInfo Info = new FontInfo();
	public GlyphIndexTable GlyphIndex = new GlyphIndexTable();
	public ExtendedMetrics ExtendedMetricsData = new ExtendedMetrics();
	public BinaryBlob BlobData = new BinaryBlob();
	public LayoutTable LayoutData = new LayoutTable();
	public LookupTable LookupData = new LookupTable();
	public StringIndex StringData = new StringIndex();

	/// <summary>
	/// Its char arrays and segment and component arrays are null until assigned, and Count is not
	/// derived from either array's length.
	/// </summary>
	public sealed class GlyphData
	{
		public uint Start;
		public uint End;
		/// <summary>
		/// Each char is a 16-bit unsigned value, so these arrays cannot hold codes above 65535 in a
		/// single element.
		/// </summary>
		public char[] Codes;
		public char[] Names;
		public char Flag;
		public char[] Extra;
		public char Kind;
		public char Mode;
		public GlyphSegment[] Segments;
		public ushort Count;
		public GlyphComponent[] Components;
		public uint Threshold;
		public uint LimitValue;

		/// <summary>
		/// A value type, so copying an element out of Segments into a local and editing the copy
		/// leaves the array unchanged; edit the array element directly.
		/// </summary>
		public struct GlyphSegment
		{
			/// <summary>
			/// Hidden from the debugger's variable windows only; code can still read and write this
			/// field.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public char Tag;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Start;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint End;
		}

		/// <summary>
		/// Also a struct, but Payload is an array reference, so two copies of one component share
		/// the same Payload contents.
		/// </summary>
		public struct GlyphComponent
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public char Code;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public char Category;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public char[] Payload;
		}
	}

	public sealed class KerningEntry
	{
		public char Key;
		public uint LowValue;
		public uint HighValue;
	}

	public sealed class LigatureEntry
	{
		public char FirstGlyph;
		public char SecondGlyph;
		public char[] LeftCodes;
		public char[] RightCodes;
	}

	public sealed class NameTable
	{
		public uint Format;
		/// <summary>
		/// Count is a separate field; it is not checked against the length of Strings or Records.
		/// </summary>
		public string[] Strings;
		public uint Count;
		public RecordInfo[] Records;
	}

	public sealed class LookupTable
	{
		public uint Offset;
		public uint Timestamp;
		public char[] Name;
		public char Major;
		public char Minor;
		public ushort Size;
		public ushort Format;
		public ushort KerningCount;
		/// <summary>
		/// Null until assigned, and KerningCount does not change when entries are added to or
		/// removed from this list.
		/// </summary>
		public List<KerningEntry> KerningEntries;
		public ushort LigatureCount;
		/// <summary>
		/// Same rule as KerningEntries: LigatureCount is kept separately and must be updated by the
		/// caller.
		/// </summary>
		public List<LigatureEntry> Ligatures;
		public ushort Reserved;
		public ulong Checksum;
	}

	public sealed class FontDescriptor
	{
		public uint Version;
		public uint Flags;
		public string FamilyName;
		public char[] Style;
		public char[] Weight;
		public char[] Stretch;
		public string Name;
		public string FullName;
		public string PostScriptName;
	}

	public sealed class FontInfo
	{
		public uint Flags1;
		public uint Flags2;
		public uint Flags3;
		public uint Flags4;
		public string Family;
		public uint Weight;
		public uint Style;
		public uint Stretch;
		public string Subfamily;
	}

	public sealed class MetricsHeader
	{
		public char[] Signature;
		public ushort Size;
		public uint Alignment;
		public uint DataOffset;
		public int Origin;
		public ushort MinorValue;
		public ushort MajorValue;
		public uint Start;
		public ushort EntrySize;
		public uint EntryOffset;
		public ushort TableCount;
		public uint TableOffset;
		/// <summary>
		/// Offsets and Lengths are separate arrays, null until assigned, and nothing here ties
		/// their lengths to each other or to TableCount.
		/// </summary>
		public uint[] Offsets;
		public uint[] Lengths;
		public ScaledSample ScaleX;
		public ScaledSample ScaleY;
		public uint FrameOffset;
		public uint FrameLength;
		public ushort LineGap;
		public ushort CaretSlope;
		public uint Metric1;
		public uint Metric2;
		public uint Metric3;
		public uint Metric4;
		public uint Metric5;
		public uint Metric6;
		public uint Metric7;
		public uint Metric8;
		public uint[] MetricValues;
		public ushort FirstIndex;
		public ushort LastIndex;
		public uint StartCode;
		public uint EndCode;
		public uint IdDelta;
		public uint IdRangeOffset;
		public uint GlyphIdOffset;
		public ushort SegmentCount;
		public ushort SearchRange;
		public Frame2 Frame;
	}

	public sealed class LayoutTable
	{
		public uint Version;
		public uint HeaderSize;
		public uint Flags1;
		public uint NameOffset;
		public uint Flags2;
		public uint ScriptCount;
		public uint ScriptOffset;
		public uint FeatureCount;
		public uint FeatureOffset;
		public uint LookupCount;
		public uint LookupOffset;
		public uint VariationCount;
		public uint VariationOffset;
		public uint Counter;
		public uint Reserved;
		public LayoutEntry[] Entries;
		public BaseTable Base;
		public Layout Layout;
		public TimeStampRecord TimeStamp;
		public TableHeader[] Headers;
		/// <summary>
		/// These three are created with each LayoutTable, while Entries, Headers and the other
		/// references above start at their default values.
		/// </summary>
		public VersionedEntries VersionInfo = new VersionedEntries();
		public Archive Archive = new Archive();
		public ModelGroup Subgroups = new ModelGroup();
	}

	public sealed class ExtendedMetrics
	{
		public ulong Start;
		public ulong Count;
		public ScaledSample Scale;
		public uint Flags;
		public char Kind;
		public ulong Value1;
		public ulong Value2;
		public ulong Value3;
		public ulong Value4;
		public ulong Value5;
		public ulong Value6;
		public ulong Value7;
		public ulong Value8;
	}

	public sealed class GlyphIndexTable
	{
		public uint Format;
		public uint Length;
		public uint FirstIndex;
		public uint[] Indices;
	}

	/// <summary>
	/// Id starts at 0 and Label at null until set.
	/// </summary>
	public sealed class TaggedValue
	{
		public int Id;
		public string Label;
	}

	public sealed class BinaryBlob
	{
		public int Id;
		public char[] Data;
	}

	public sealed class CharacterMapTable
	{
		public FormatVersion Version;
		public FormatVersion MinVersion;
		public char[] Signature;
		public char Major;
		public char Minor;
		public ushort PlatformId;
		public ushort EncodingId;
		public ushort[] GlyphIds;
		public uint SubtableOffset;
		public char Size;
		public char Alignment;
		public uint StartCode;
		public uint EndCode;
		public uint IdDelta;
		public uint IdRange;
		public uint IdRangeOffset;
		public uint GlyphIdOffset;
		public ushort Format;
		public char Language;
		public char Flags;
		public char Reserved;
		public uint GroupCount;
		public uint GroupOffset;
		public uint VariationCount;
		public uint VariationOffset;
		public uint DefaultOffset;
		public uint NonDefaultOffset;
		public uint MappingCount;
		/// <summary>
		/// GroupCount, VariationCount and MappingCount are plain fields and are not derived from
		/// the arrays here, which start as null.
		/// </summary>
		public TextBlockData[] TextBlocks;
		public GlyphPlacement Placement;
		public BufferRecord[] Buffers;
	}

	public sealed class FontMetadata
	{
		/// <summary>
		/// Every string field starts as null, so readers must handle unset values.
		/// </summary>
		public string PatientId;
		public string StudyId;
		public string SeriesId;
		public string InstanceId;
		public string SopClassId;
		public string Manufacturer;
		public string ModelName;
		public string SoftwareVersion;
		public ScaledSample Rows;
		public ScaledSample Columns;
		public ScaledSample BitsAllocated;
		public ushort ItemCount;
		/// <summary>
		/// ItemCount is stored separately from Items and is not checked against its length.
		/// </summary>
		public FeatureRecord[] Items;
		public uint Comment;
		public uint Description2;
	}

	public sealed class StringIndex
	{
		public ushort Index;
		/// <summary>
		/// Starts as a non-null string, so reading Value before any assignment does not return
		/// null.
		/// </summary>
		public string Value = string.Empty;
	}
}
