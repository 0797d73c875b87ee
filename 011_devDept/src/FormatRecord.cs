/*
 * Declares plain data holders whose state is public fields, with no logic beyond construction.
 * Most of them keep one private ChannelData or ChunkData field that is reachable only through a
 * Get/Set method pair, the pair that ICurveKeyAccessor or ISurfaceKeyAccessor declares;
 * ReferenceRange has the same kind of pair without either interface. Several classes create their
 * TextStyle2, MeshRecord or TaggedValue members in field initializers, so each new instance gets
 * its own non-null objects, while strings and arrays start null until a caller assigns them.
 * FormatRecord and Point2D3 are structs, so assigning one copies its fields.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
/// <summary>
/// The statistics fields are only stored; nothing here checks that Minimum, Mean and Maximum are in
/// order or that Deviation agrees with Variance, so any such relation depends on the code that
/// fills them.
/// </summary>
internal sealed class MeasurementSet2 : ICurveKeyAccessor {
    private ChannelData key;
    public double Weight;
    public Vector2d Start;
    public Vector2d End;
    public Vector33 Unit;
    public double Minimum;
    public double Maximum;
    public double Mean;
    public double Variance;
    public double Deviation;
    public string Name;
    public ushort Width;
    public ushort Height;
    public ushort Depth;
    public char Prefix;
    public char Suffix;
    public char Delimiter;
    public string Tag;
    public ushort Rank;
    public char Marker;
    public char Symbol;
    public Frame2 Left;
    public Frame2 Right;
    public ushort Position;
    public char Code;
    public Frame2 Frame;
    public ushort Count;
    public MeasurementSet2() { }
    /// <summary>
    /// SpecialName only marks the method for tools and compilers; the pair still acts as a plain
    /// getter and setter with no checks, so a null key can be stored and is returned unchanged.
    /// </summary>
    [SpecialName]
    public ChannelData GetKey() => key;
    [SpecialName]
    public void SetKey(ChannelData value) { key = value; }
}
/// <summary>
/// LinkHolder and ReferenceSlot have the same handle plumbing and differ only in their one public
/// payload field.
/// </summary>
internal sealed class LinkHolder : ISurfaceKeyAccessor {
    private ChunkData handle;
    public Track Link;
    public LinkHolder() { }
    [SpecialName]
    public ChunkData GetHandle() => handle;
    [SpecialName]
    public void SetHandle(ChunkData value) { handle = value; }
}
internal sealed class ReferenceSlot : ISurfaceKeyAccessor {
    private ChunkData handle;
    public ushort Index;
    public ReferenceSlot() { }
    [SpecialName]
    public ChunkData GetHandle() => handle;
    [SpecialName]
    public void SetHandle(ChunkData value) { handle = value; }
}
/// <summary>
/// GetValue and SetValue have the accessor shape but are not reached through either interface, so a
/// ReferenceRange cannot be passed where an ICurveKeyAccessor or ISurfaceKeyAccessor is expected.
/// </summary>
internal sealed class ReferenceRange {
    private ChannelData value;
    public Vector33 Reference;
    public double Level;
    public double Mid;
    public double Spread;
    public double High;
    public double Floor;
    public ushort Slot;
    public Vector33 Scale;
    public Frame2 Anchor;
    public ReferenceRange() { }
    public ChannelData GetValue() => value;
    public void SetValue(ChannelData data) { value = data; }
}
internal sealed class ConfigBlock3 : ICurveKeyAccessor {
    private ChannelData key;
    public ushort Index;
    public Frame2 Head;
    public uint Mode;
    public ushort Rate;
    public Frame2 Tail;
    public int Priority;
    public char Prefix;
    public char Postfix;
    public double Angle;
    public Frame2 Pivot;
    public double Radius;
    public ushort Order;
    public Frame2 Base;
    public ushort Slot;
    public ushort Lane;
    public ushort Track;
    public ushort Channel;
    public char Flag;
    public Frame2 Parent;
    public Vector33 Measure;
    public double Threshold;
    public ushort Stride;
    public char Marker;
    public uint Depth;
    /// <summary>
    /// Handlers and Stages start null and have no fixed length, so code that reads them must cope
    /// with a block whose arrays were never assigned.
    /// </summary>
    public CurveTable[] Handlers;
    public uint Total;
    public StageDef[] Stages;
    public char Glyph;
    public ushort Span;
    public ushort Step;
    public double Weight;
    public ushort Offset;
    public ushort Margin;
    public ushort Pad;
    public char Hint;
    /// <summary>
    /// These initializers run once per instance, so two ConfigBlock3 objects never share an Options
    /// or style object unless a caller assigns the same one to both.
    /// </summary>
    public MeshRecord Options = new MeshRecord();
    public TextStyle2 Primary = new TextStyle2();
    public TextStyle2 Secondary = new TextStyle2();
    public TextStyle2 Tertiary = new TextStyle2();
    public ConfigBlock3() { }
    [SpecialName]
    public ChannelData GetKey() => key;
    [SpecialName]
    public void SetKey(ChannelData value) { key = value; }
}
/// <summary>
/// Every member is hidden from debugger variable windows by DebuggerBrowsable Never, so a value can
/// only be inspected through watch expressions or code. Copying the struct copies the references to
/// Samples, Weights, Offsets and Cursor, so the copy and the original still share those objects.
/// </summary>
internal struct FormatRecord : ISurfaceKeyAccessor {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ChunkData handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Version;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Seed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Counter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Mask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Phase;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Samples;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TextStyle2 Cursor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint End;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Step;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector33 Unit;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Bottom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Key;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Alpha;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Beta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Gamma;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Delta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Epsilon;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Zeta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Weights;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Offsets;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Shift;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Alias;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Sign;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Escape;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Quote;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Comma;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Colon;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Semi;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector33 Format;
    [SpecialName]
    public readonly ChunkData GetHandle() => handle;
    [SpecialName]
    public void SetHandle(ChunkData value) { handle = value; }
}
internal struct Point2D3 {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Y;
    /// <summary>
    /// Create(1.5, -2) gives X = 1.5 and Y = -2, while default(Point2D3) is (0, 0).
    /// </summary>
    public static Point2D3 Create(double x, double y) {
        return new Point2D3() {
            X = x,
            Y = y
        };
    }
}
/// <summary>
/// ItemLink carries only the key and no payload of its own.
/// </summary>
internal sealed class ItemLink : ICurveKeyAccessor {
    private ChannelData key;
    public ItemLink() { }
    [SpecialName]
    public ChannelData GetKey() => key;
    [SpecialName]
    public void SetKey(ChannelData value) { key = value; }
}
/// <summary>
/// Nothing here keeps StartTicks before EndTicks or checks Offset and Size against Length, so these
/// fields are only as consistent as the code that sets them.
/// </summary>
internal sealed class ObjectRecord {
    public uint Sequence;
    public long Timestamp;
    public int Length;
    public uint Checksum;
    public ObjectType Kind;
    public string Title;
    public string Description;
    public HeaderInfo Info;
    /// <summary>
    /// Entries is a field and not a property, so record.Entries.Key = k changes the stored pair in
    /// place; reading Entries into a local first and changing the local leaves the record
    /// unchanged.
    /// </summary>
    public ObjectRecord.EntryPair Entries;
    public FontFile Owner;
    public TableHeader2 Metadata;
    public uint Revision;
    public long StartTicks;
    public long EndTicks;
    public char Separator;
    public char Terminator;
    public uint Flags;
    public long Offset;
    public long Size;
    public uint Version;
    public string Label;
    /// <summary>
    /// Details is the only reference member created with the record; Info, Owner, Metadata and the
    /// strings stay null until assigned.
    /// </summary>
    public TaggedValue Details = new TaggedValue();
    public ObjectRecord() { }
    /// <summary>
    /// Key and Value are set independently, and a default EntryPair has both fields at their
    /// default values.
    /// </summary>
    public struct EntryPair {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ChannelData Key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ChunkData Value;
    }
}
internal sealed class ProfileBlock : ISurfaceKeyAccessor {
    private ChunkData handle;
    public ushort Code;
    public string Title;
    public char Kind;
    public string Summary;
    public uint Size;
    public ushort Level;
    public uint Weight;
    public Frame2 Origin;
    public double Scale;
    public string Caption;
    public double Ratio;
    public char Symbol;
    public Frame2 Primary;
    public double Shift;
    public ushort Count;
    public Frame2 Secondary;
    public Frame2 Tertiary;
    public double Bias;
    public uint Extent;
    public double Gain;
    public uint Capacity;
    public string Note;
    public Frame2 Source;
    public uint Flags;
    public Frame2 Target;
    public uint Limit;
    public char Mark;
    /// <summary>
    /// Each ProfileBlock builds six separate TextStyle2 objects, so changing Bounds on one block
    /// never affects Margins, Padding or another block's styles.
    /// </summary>
    public TextStyle2 Bounds = new TextStyle2();
    public TextStyle2 Margins = new TextStyle2();
    public TextStyle2 Padding = new TextStyle2();
    public TextStyle2 Border = new TextStyle2();
    public TextStyle2 Spacing = new TextStyle2();
    public TextStyle2 Inset = new TextStyle2();
    public ProfileBlock() { }
    [SpecialName]
    public ChunkData GetHandle() => handle;
    [SpecialName]
    public void SetHandle(ChunkData value) { handle = value; }
}
/// <summary>
/// FlagRecord adds one char to what MarkerBase provides, and Flag stays '\0' until a caller sets
/// it.
/// </summary>
internal sealed class FlagRecord : MarkerBase {
    public char Flag;
    public FlagRecord() { }
}
