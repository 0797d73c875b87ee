/// <summary>
/// Mutable data holder whose public fields other code reads and writes directly. Its only logic is
/// the ICurveKeyAccessor key pair. The table fields group sizes, per-row styles and per-border
/// lineweight, visibility and colour settings. Each border family repeats for title, header and
/// data rows across six edges. Only the colour fields are created on construction, so the arrays
/// start null and other fields hold their defaults until filled. Nothing in the class checks that
/// counts, flags and arrays agree, so whoever fills an instance must keep them consistent.
/// </summary>
internal sealed class ChannelState : ICurveKeyAccessor
{
    #region Fields
    /// <summary>
    /// Backing field for GetKey and SetKey; nothing else in this class reads or writes it.
    /// </summary>
    private ChannelData key;
    public Track TableStyle;
    public char Symbol;
    public Frame2 Modulation;
    public uint Bank;
    public char Channel;
    public uint Program;
    public Vector33 InsertionPoint;
    public Vector33 Decay;
    public char ScaleKind;
    public double Rotation;
    public Vector33 Extrusion;
    public char HasAttributes;
    public uint AttributeCount;
    public ushort TableValueFlag;
    public Vector33 HorizontalDirection;
    /// <summary>
    /// Nothing here ties ColumnCount and RowCount to the lengths of ColumnWidths and RowHeights,
    /// e.g. looping to a ColumnCount of 3 over a two-element ColumnWidths would throw.
    /// </summary>
    public uint ColumnCount;
    public uint RowCount;
    /// <summary>
    /// CellCount and Cells are separate fields; setting one never updates the other, and Cells
    /// stays null until assigned.
    /// </summary>
    public ulong CellCount;
    public double[] ColumnWidths;
    public double[] RowHeights;
    public HeaderRecord[] Cells;
    /// <summary>
    /// Each Has... char is paired with the flags word after it; both are plain fields, and nothing
    /// here interprets the flag bits.
    /// </summary>
    public char HasTableOverrides;
    public uint TableOverrideFlags;
    public char TitleSuppressed;
    public char HeaderSuppressed;
    public ushort FlowDirection;
    public double HorizontalCellMargin;
    public double VerticalCellMargin;
    public char TitleRowFillNone;
    public char HeaderRowFillNone;
    public char DataRowFillNone;
    public ushort TitleRowAlignment;
    public ushort HeaderRowAlignment;
    public ushort DataRowAlignment;
    public Frame2 TitleTextStyle;
    public Frame2 HeaderTextStyle;
    public Frame2 DataTextStyle;
    public double TitleRowHeight;
    public double HeaderRowHeight;
    public double DataRowHeight;
    public char HasBorderColorOverrides;
    public uint BorderColorOverrideFlags;
    public char HasBorderLineweightOverrides;
    public uint BorderLineweightOverrideFlags;
    /// <summary>
    /// Eighteen lineweight fields follow: for each of title, header and data, three horizontal
    /// edges (top, inside, bottom), then three vertical edges (left, inside, right). The visibility
    /// block below uses the same order.
    /// </summary>
    public ushort TitleHorizontalTopLineweight;
    public ushort TitleHorizontalInsideLineweight;
    public ushort TitleHorizontalBottomLineweight;
    public ushort TitleVerticalLeftLineweight;
    public ushort TitleVerticalInsideLineweight;
    public ushort TitleVerticalRightLineweight;
    public ushort HeaderHorizontalTopLineweight;
    public ushort HeaderHorizontalInsideLineweight;
    public ushort HeaderHorizontalBottomLineweight;
    public ushort HeaderVerticalLeftLineweight;
    public ushort HeaderVerticalInsideLineweight;
    public ushort HeaderVerticalRightLineweight;
    public ushort DataHorizontalTopLineweight;
    public ushort DataHorizontalInsideLineweight;
    public ushort DataHorizontalBottomLineweight;
    public ushort DataVerticalLeftLineweight;
    public ushort DataVerticalInsideLineweight;
    public ushort DataVerticalRightLineweight;
    public char HasBorderVisibilityOverrides;
    public uint BorderVisibilityOverrideFlags;
    public ushort TitleHorizontalTopVisibility;
    public ushort TitleHorizontalInsideVisibility;
    public ushort TitleHorizontalBottomVisibility;
    public ushort TitleVerticalLeftVisibility;
    public ushort TitleVerticalInsideVisibility;
    public ushort TitleVerticalRightVisibility;
    public ushort HeaderHorizontalTopVisibility;
    public ushort HeaderHorizontalInsideVisibility;
    public ushort HeaderHorizontalBottomVisibility;
    public ushort HeaderVerticalLeftVisibility;
    public ushort HeaderVerticalInsideVisibility;
    public ushort HeaderVerticalRightVisibility;
    public ushort DataHorizontalTopVisibility;
    public ushort DataHorizontalInsideVisibility;
    public ushort DataHorizontalBottomVisibility;
    public ushort DataVerticalLeftVisibility;
    public ushort DataVerticalInsideVisibility;
    public ushort DataVerticalRightVisibility;
    public Frame2 BlockHeader;
    /// <summary>
    /// FirstAttribute, LastAttribute and the Attributes array are stored apart from AttributeCount
    /// and HasAttributes, and nothing keeps them in step.
    /// </summary>
    public Frame2 FirstAttribute;
    public Frame2 LastAttribute;
    public Frame2[] Attributes;
    public Frame2 SeqEnd;
    public Frame2 Bus;
    public Frame2 Send;
    public Frame2 Return;
    public ushort Insert;
    public Vector33 Anchor;
    public uint Position;
    public uint Frame;
    public uint Block;
    public double Scale;
    /// <summary>
    /// Length, Capacity and Total are independent; nothing here stops Length from exceeding
    /// Capacity.
    /// </summary>
    public uint Length;
    public uint Capacity;
    public uint Total;
    /// <summary>
    /// Sequences and Modifiers stay null until assigned, so iterating them on a fresh instance
    /// throws NullReferenceException.
    /// </summary>
    public Record[] Sequences;
    public uint Revision;
    public ListEntry[] Modifiers;
    /// <summary>
    /// Each colour field gets its own TextStyle2 instance per ChannelState, so editing one colour
    /// never affects another colour or another object.
    /// </summary>
    public TextStyle2 TitleRowColor = new TextStyle2 ();
    public TextStyle2 HeaderRowColor = new TextStyle2 ();
    public TextStyle2 DataRowColor = new TextStyle2 ();
    public TextStyle2 TitleRowFillColor = new TextStyle2 ();
    public TextStyle2 HeaderRowFillColor = new TextStyle2 ();
    public TextStyle2 DataRowFillColor = new TextStyle2 ();
    public TextStyle2 TitleHorizontalTopColor = new TextStyle2 ();
    public TextStyle2 TitleHorizontalInsideColor = new TextStyle2 ();
    public TextStyle2 TitleHorizontalBottomColor = new TextStyle2 ();
    public TextStyle2 TitleVerticalLeftColor = new TextStyle2 ();
    public TextStyle2 TitleVerticalInsideColor = new TextStyle2 ();
    public TextStyle2 TitleVerticalRightColor = new TextStyle2 ();
    public TextStyle2 HeaderHorizontalTopColor = new TextStyle2 ();
    public TextStyle2 HeaderHorizontalInsideColor = new TextStyle2 ();
    public TextStyle2 HeaderHorizontalBottomColor = new TextStyle2 ();
    public TextStyle2 HeaderVerticalLeftColor = new TextStyle2 ();
    public TextStyle2 HeaderVerticalInsideColor = new TextStyle2 ();
    public TextStyle2 HeaderVerticalRightColor = new TextStyle2 ();
    public TextStyle2 DataHorizontalTopColor = new TextStyle2 ();
    public TextStyle2 DataHorizontalInsideColor = new TextStyle2 ();
    public TextStyle2 DataHorizontalBottomColor = new TextStyle2 ();
    public TextStyle2 DataVerticalLeftColor = new TextStyle2 ();
    public TextStyle2 DataVerticalInsideColor = new TextStyle2 ();
    public TextStyle2 DataVerticalRightColor = new TextStyle2 ();

    #endregion

    #region Constructors
    #endregion

    #region Methods
    /// <summary>
    /// Returns the key as last set, or the field's default if SetKey was never called.
    /// </summary>
    public ChannelData GetKey()
    {
        return key;
    }

    /// <summary>
    /// Stores the value as given, with no validation.
    /// </summary>
    public void SetKey(ChannelData value)
    {
        key = value;
    }
    #endregion
}
