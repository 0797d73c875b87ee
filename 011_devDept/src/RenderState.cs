/*
 * Holds one mutable record of state as public fields: a version counter, an inline block of named
 * slots, a header, counts and offsets, arrays of entries, cursor nodes and tags, and two separator
 * characters. Nothing here reads or checks these fields. Callers set and read them directly, and
 * the class adds nothing beyond default construction. The slot block's State field can refer to a
 * StateHolder, whose owner field can point back at a SlotTableState, so the two types may form a
 * cycle that callers link by hand.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
/// <summary>
/// Sealed and made only of public fields, so any code in the assembly can replace any member at any
/// time, and no single method guards a change.
/// </summary>
internal sealed class SlotTableState
{
    /// <summary>
    /// A struct, so Slots is stored inline in each SlotTableState. Write a slot as state.Slots.Name;
    /// changing a local copy of Slots leaves this state untouched.
    /// </summary>
    public struct MemberSlots
    {
        /// <summary>
        /// Every field in this struct carries DebuggerBrowsable Never, so the debugger's locals and
        /// watch windows hide them. Inspect a slot by naming it in an expression, such as
        /// state.Slots.Name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NameValue Name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DescriptionValue Description;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CreatedValue Created;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ModifiedValue Modified;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OwnerValue Owner;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SizeValue Size;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FlagsValue Flags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PriorityValue Priority;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StatusValue Status;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WeightValue Weight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ColorValue Color;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WidthValue Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HeightValue Height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DepthValue Depth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PositionValue Position;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RotationValue Rotation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ScaleValue Scale;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OpacityValue Opacity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VisibleValue Visible;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EnabledValue Enabled;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LockedValue Locked;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LayerValue Layer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public GroupValue Group;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ParentValue Parent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SiblingValue Sibling;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ChildrenValue Children;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TagValue Tag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CategoryValue Category;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IndexValue Index;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OrdinalValue Ordinal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SourceValue Source;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TargetValue Target;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OriginValue Origin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DestinationValue Destination;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ModeValue Mode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public KindValue Kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LevelValue Level;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ScoreValue Score;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RankValue Rank;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TotalValue Total;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public AverageValue Average;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MinimumValue Minimum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MaximumValue Maximum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LimitValue Limit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ThresholdValue Threshold;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TimeoutValue Timeout;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RetriesValue Retries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DelayValue Delay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalValue Interval;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public AnchorValue Anchor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MarginValue Margin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PaddingValue Padding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BorderValue Border;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ThemeValue Theme;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StyleValue Style;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FontValue Font;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IconValue Icon;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ImageValue Image;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SoundValue Sound;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VideoValue Video;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LinkValue Link;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public AddressValue Address;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PathValue Path;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FormatValue Format;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EncodingValue Encoding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VersionValue Version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SectionValue Section;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegionValue Region;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ZoneValue Zone;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MarkerValue Marker;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NoteValue Note;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public QuotaValue Quota;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BudgetValue Budget;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BalanceValue Balance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CreditValue Credit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DebitValue Debit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CostValue Cost;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PriceValue Price;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DiscountValue Discount;

        /// <summary>
        /// Unlike the other slots, this one is typed StateHolder, a sealed class, so the struct
        /// stores only a reference. Copying MemberSlots copies that reference, and both copies then
        /// share one StateHolder instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StateHolder State;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CurrencyValue Currency;
    }

    /// <summary>
    /// Zero after construction; nothing in this class changes it.
    /// </summary>
    public uint Version;

    /// <summary>
    /// This is a field, not a property, so state.Slots.Name = x writes into this object's own
    /// storage. Through a property, the compiler rejects assigning to a member of the returned
    /// copy. Passing Slots to a method by value copies every slot, so pass it by ref when the
    /// method must change this state.
    /// </summary>
    public MemberSlots Slots;

    public HeaderBlock Header;

    /// <summary>
    /// Unsigned, so it cannot hold a negative value. It is zero after construction, and nothing
    /// here ties it to the length of Entries.
    /// </summary>
    public uint Length;

    /// <summary>
    /// Null until a caller assigns an array, so code that indexes it must set it first.
    /// </summary>
    public ItemEntry[] Entries;

    public CursorNode Cursor;

    /// <summary>
    /// Unsigned and zero after construction. No bound against Length or any array is kept here.
    /// </summary>
    public uint Offset;

    /// <summary>
    /// Cursor, Items and Current are three independent CursorNode fields. The class does not keep
    /// Current inside Items or equal to Cursor, so any such link is up to the code that writes
    /// them.
    /// </summary>
    public CursorNode[] Items;

    public CursorNode Current;

    /// <summary>
    /// Separator and Delimiter both start as '\0' until assigned. Nothing here stops them from
    /// holding the same character.
    /// </summary>
    public char Separator;

    public char Delimiter;

    /// <summary>
    /// Null until a caller assigns it, like the other array fields.
    /// </summary>
    public TagInfo[] Tags;

    /// <summary>
    /// The constructor leaves every field at its default. References are null, numbers are zero,
    /// characters are '\0', and each slot in Slots holds the default for its own type.
    /// </summary>
    public SlotTableState()
    {
    }
}
