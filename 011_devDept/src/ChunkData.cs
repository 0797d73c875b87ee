/// <summary>
/// Plain mutable data holder with no behavior of its own. A nested struct gathers eighty-one
/// section fields, each of its own type. The outer class keeps that struct by value next to
/// unsigned counters, three arrays, single and array node references, and two characters. Nothing
/// here validates or links the fields to each other, so keeping them consistent is up to the code
/// that fills and reads an instance. Every field starts at its type's default until assigned, which
/// for the arrays means null.
/// </summary>
sealed class ChunkData
{
/// <summary>
/// Mutable struct of eighty-one public fields, named Section01 through Section81 in declaration
/// order. Because it is a value type, reading ChunkData.Table into a local yields a copy, and
/// writes to that copy leave the instance unchanged. Assign through the field path, for example
/// data.Table.Section05 = value, or write the modified copy back. Every value-typed member it
/// embeds adds to its size, and each copy of Table copies all of them.
/// </summary>
public struct ChunkTable
{
    /// <summary>
    /// Every section field carries DebuggerBrowsable(Never), so expanding a ChunkTable in the
    /// debugger's variable windows shows none of them. To inspect one, type its path, such as
    /// chunk.Table.Section06, into a watch expression. The attribute only changes how the debugger
    /// displays the member, not how the program runs.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RangeBounds Section01;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RecordBlock Section02;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public EmptyState2 Section03;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ConfigBlock2 Section04;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SealedMarker Section05;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public MeasurementSet Section06;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zX4AR54ETZT8AMDMQ9VN6P3Y5GKF7L6L7D44VHEDR_ejd Section07;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public WaveData Section08;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public EmptyElement Section09;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public LightSource Section10;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zDJSSUD85P42QXMFFNZY4RNR29M32UTKQTZ_ejd Section11;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SensorReading Section12;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public Sentinel Section13;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zHJUBU9APM223VJATY97MC67GA9JASCP2DS_ejd Section14;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public LinkSegment Section15;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public PlayerState Section16;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public EmptyRecord Section17;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public FlagRecord Section18;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public DelimitedElement Section19;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ConfigBlock4 Section20;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zW7WM6VY79ZAZADA55KBGQZ49RUKR48N6L9RRV8GEMX37A5Z_ejd Section21;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TextureSlot Section22;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public Sequence Section23;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TagValue Section24;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_z35TBBJE7YFSG4L597C5KSRUQFBNZCFFLJAS8NL4G_ejd Section25;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zTEHPPDJAGAS6YNWAC8SR7SK2JASGUL73JZ5E3EPHK8BP9BQ_ejd Section26;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ImageBuffer Section27;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zP8DBH4EWQGG7N6YEMMEJFGDE5PEYUK3Q9CE7H88MTGZ68KGMR7FBX_ejd Section28;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zG482AWJ8CLEC9923RAKNH7JZ23C7ZHKTKSGXTY2BTVR54GQ_ejd Section29;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TimelineEntry Section30;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RenderState2 Section31;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public DiffuseBinding Section32;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public HeaderBlock Section33;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public StatusRecord Section34;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SurfaceTextRecord Section35;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zZAYEX69E37GQJGV6N6D2G69XYF5LJD8J3A62FU2P9AZ299Q_ejd Section36;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ColorKey Section37;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public PackedValue Section38;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public DataBlock Section39;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public PipelineStage Section40;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public Sample2 Section41;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ValueWrapper Section42;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RecordCursor Section43;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ValueSample Section44;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RecordBlock2 Section45;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TextBuffer Section46;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TextStyle3 Section47;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zYHG57V2Y4XUZS5S3Y9L6Q3U3MQSV5LUG832J699MMANGRZV7F5VH28QQ6MFZL8LM4W_ejd Section48;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SceneNode2 Section49;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ShortRecord2 Section50;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public PresetRecord Section51;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public OptionalValue Section52;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ProfileBlock Section53;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public LayerGroup Section54;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_z4CDKC43C6SCEQM4QNRA9T2DUCUYWJDB9CV3RHAD378P4NU2_ejd Section55;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ArrayContainer Section56;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RecordEntry Section57;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ReferenceSlot Section58;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public LabeledRecord Section59;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public CounterNode Section60;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ConfigBlock Section61;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ShaderParams Section62;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_zHCU5H9EQ5CXRGH4DLYE8VZT8F5E6YRRBHCJJSTV6U898J9A_ejd Section63;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_z9SEDPRXCTT6W8KTRJ3E55LSF57DA8SMEMV3BDMR7_ejd Section64;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public AnchoredTextRecord Section65;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public BoundaryRecord Section66;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public ContainerWrapper Section67;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public FlagHolder Section68;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public RenderStateRecord Section69;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public PlainEntry Section70;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SoundProfile Section71;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public VersionBlock Section72;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public LabelRecord Section73;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public dje_z66YTHRBNR6YDNQCLR5M3X7SM6HW9AFTXKT4TCLEWAYT2W2R86R2R2_ejd Section74;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public MeshBatch Section75;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public StyleEntryRecord Section76;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public TableDirectory Section77;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public SymbolEntry Section78;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public FontMetrics Section79;
    /// <summary>
    /// The global:: prefix binds this field to the top-level ChunkTable type rather than to the
    /// enclosing struct. Without it, the simple name ChunkTable resolves to this nested struct, and
    /// a struct holding a field of its own type forms a layout cycle that the compiler rejects.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public global::ChunkTable Section80;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]public Wrapper Section81;
}
/// <summary>
/// Unsigned 32-bit value, from 0 to 4294967295. Nothing in this class ties it to Items.Length or to
/// any other field, so it can disagree with the arrays unless the filling code keeps them in step.
/// </summary>
public uint Length;
/// <summary>
/// Held by value inside each ChunkData, so two instances never share the struct storage itself.
/// Reference-typed sections inside it can still point at the same objects after a copy.
/// </summary>
public ChunkTable Table;
public FontFile Header;
/// <summary>
/// Stored exactly as assigned. No code here computes it or checks it against the other fields, so
/// changing any other field leaves it untouched.
/// </summary>
public uint Checksum;
/// <summary>
/// Array fields start as null, not empty, so a null Items, Nodes or Segments is a possible state
/// until the owning code assigns an array. Arrays are references, so assigning one instance's array
/// to another makes both share the same elements.
/// </summary>
public ChunkItem[] Items;
/// <summary>
/// Root and Tail are single Frame2 slots kept apart from the Nodes array. Nothing here enforces
/// whether they also appear in Nodes; that depends entirely on whoever fills the instance.
/// </summary>
public Frame2 Root;
/// <summary>
/// Another unsigned counter with no bounds check here. Arithmetic on it in an unchecked context
/// wraps, so 4294967295 + 1 becomes 0.
/// </summary>
public uint Offset;
public Frame2[] Nodes;
public Frame2 Tail;
/// <summary>
/// Both char fields default to '\0' (U+0000) until assigned. Each holds a single UTF-16 code unit,
/// so a character outside the Basic Multilingual Plane cannot fit in one of them.
/// </summary>
public char Marker;
public char Flag;
/// <summary>
/// Third array field, which like Items starts as null until assigned.
/// </summary>
public TaggedValue[] Segments;
}
