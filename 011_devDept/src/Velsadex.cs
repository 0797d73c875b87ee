// ReSharper disable All

internal sealed class StyleEntryRecord : ISurfaceKeyAccessor
{
	/// <summary>
	/// Backing field for the ISurfaceKeyAccessor handle; it is reached only through GetHandle and
	/// SetHandle and stays null until SetHandle is called.
	/// </summary>
	private ChunkData handle;
	public uint Id;
	public char Flag;
	/// <summary>
	/// A fresh record leaves Style null, because the parameterless constructor does not create a
	/// TextStyle2 here, unlike ConfigBlock4.
	/// </summary>
	public TextStyle2 Style;
	public double Weight;
	public char Variant;
	public uint Offset;
	public uint Length;
	public char Kind;
	public uint Level;
	public ushort Order;
	public char Marker;

	public StyleEntryRecord()
	{
	}

	public ChunkData GetHandle() 	{
		return handle;
	}

	/// <summary>
	/// Stores the value as given with no null or duplicate check, so a later GetHandle returns
	/// exactly this reference.
	/// </summary>
	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

/// <summary>
/// All state is public fields with no checks; the constructor sets nothing, so the Frame2 slots,
/// both arrays and the strings start null.
/// </summary>
internal sealed class RecordBlock : MarkerBase
{
	public uint Count;
	public char Tag;
	public ushort Version;
	public char Mode;
	public char Prefix;
	public char Suffix;
	public char Symbol;
	public char Code;
	public uint Flags;
	public Vector33 Source;
	public string Title;
	public uint Revision;
	public string Name;
	public uint Checksum;
	public string Comment;
	public ushort Width;
	public char Style;
	public char Group;
	public Frame2 Primary;
	public Frame2 Secondary;
	public Frame2 Tertiary;
	/// <summary>
	/// Nothing here ties Items or Extras to Count, so a caller must not assume Count equals either
	/// array's length.
	/// </summary>
	public Frame2[] Items;
	public Frame2 Active;
	public Frame2[] Extras;
	public Frame2 Default;

	public RecordBlock()
	{
	}
}

internal sealed class MeshData : ICurveKeyAccessor
{
	/// <summary>
	/// Backing field for the ICurveKeyAccessor key, read and written only through GetKey and
	/// SetKey.
	/// </summary>
	private ChannelData key;
	public ushort Format;
	public char Shade;
	public uint Stride;
	/// <summary>
	/// Vertices, Anchors, Indices, Bones and Weights are separate arrays; nothing here keeps their
	/// lengths matched or checks that Indices stay inside Vertices.
	/// </summary>
	public Vector33[] Vertices;
	public uint Flags;
	public Vector33[] Anchors;
	public uint Generation;
	public uint[] Indices;
	public uint Span;
	public AqxElement[] Bones;
	public uint Mark;
	public double[] Weights;
	public char Depth;
	public char Phase;

	public MeshData()
	{
	}

	public ChannelData GetKey() 	{
		return key;
	}

	/// <summary>
	/// Replaces the key with no validation; passing null clears it.
	/// </summary>
	public void SetKey(ChannelData value) 	{
		key = value;
	}
}

internal sealed class LayerGroup : ISurfaceKeyAccessor
{
	private ChunkData handle;
	/// <summary>
	/// Count is stored on its own and is not derived from Names or Entries, so updating one array
	/// does not update it.
	/// </summary>
	public uint Count;
	public ushort Priority;
	public char Kind;
	public string[] Names;
	public Frame2[] Entries;
	public char Visibility;

	public LayerGroup()
	{
	}

	public ChunkData GetHandle() 	{
		return handle;
	}

	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

/// <summary>
/// Sequential layout keeps these fields in declaration order when the object is marshaled, so
/// reordering, inserting or retyping a field changes that layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class FileHeader2
{
	public ulong Magic;
	public uint Version;
	public uint Size;
	public uint Offset;
	public uint Reserved;
	public uint Crc;
	/// <summary>
	/// Extent sits after the six integer fields, so its offset depends on every field above it.
	/// </summary>
	public TimeRange Extent;

	public FileHeader2()
	{
	}
}

internal sealed class KeyedLineSegment : ICurveKeyAccessor
{
	/// <summary>
	/// Backing field for the ICurveKeyAccessor key; Start and End are plain values with no ordering
	/// rule between them.
	/// </summary>
	private ChannelData key;
	public Vector33 Start;
	public Vector33 End;

	public KeyedLineSegment()
	{
	}

	public ChannelData GetKey() 	{
		return key;
	}

	public void SetKey(ChannelData value) 	{
		key = value;
	}
}

internal sealed class DiffuseBinding : ISurfaceKeyAccessor
{
	private ChunkData handle;
	/// <summary>
	/// Diffuse starts null and is the only payload besides the handle.
	/// </summary>
	public HeaderBlock2 Diffuse;

	public DiffuseBinding()
	{
	}

	public ChunkData GetHandle() 	{
		return handle;
	}

	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

/// <summary>
/// Being a struct, each assignment or argument pass copies every field; SetHandle on a copy, or
/// through an ISurfaceKeyAccessor reference, which boxes a copy, leaves the original unchanged.
/// </summary>
internal struct PackedValue : ISurfaceKeyAccessor
{
	/// <summary>
	/// Each field is marked DebuggerBrowsable Never, so debugger variable views hide it even though
	/// code can still read it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ChunkData handle;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Part;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public char Shift;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public char Mask;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Span;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Text;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Alignment;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Ratio;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Flags;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Frame2[] Slots;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Frame2 Head;

	/// <summary>
	/// Marked readonly so that calling it on a readonly PackedValue does not force the compiler to
	/// make a defensive copy.
	/// </summary>
	public readonly ChunkData GetHandle() 	{
		return handle;
	}

	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

internal sealed class ChunkTable : ISurfaceKeyAccessor
{
	private ChunkData handle;
	public ushort Priority;
	public uint Capacity;
	public uint Used;
	public uint Limit;
	public Frame2[] Chunks;
	/// <summary>
	/// Stats is created with each ChunkTable, so it is never null unless a caller assigns null;
	/// Capacity, Used and Limit are not checked against each other or against Chunks.
	/// </summary>
	public TreeNode4 Stats = new TreeNode4();

	public ChunkTable()
	{
	}

	public ChunkData GetHandle() 	{
		return handle;
	}

	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

internal sealed class Sequence : ISurfaceKeyAccessor
{
	private ChunkData handle;
	public Frame2 Anchor;
	public uint Step;
	public char Opening;
	public char Closing;
	/// <summary>
	/// Records starts null; Step, Opening and Closing are not applied to it by anything in this
	/// class.
	/// </summary>
	public RecordBlock3[] Records;

	public Sequence()
	{
	}

	public ChunkData GetHandle() 	{
		return handle;
	}

	public void SetHandle(ChunkData value) 	{
		handle = value;
	}
}

internal sealed class ConfigBlock4 : MarkerBase
{
	public char LeftBracket;
	public char RightBracket;
	public char LeftParen;
	public char RightParen;
	public char Comma;
	public char Colon;
	public char Semicolon;
	public char Dot;
	public char Dash;
	public char Plus;
	public char Star;
	public ushort ColumnWidth;
	public ushort RowHeight;
	public char Separator;
	public char Terminator;
	public ushort OffsetX;
	public ushort OffsetY;
	public ushort OffsetZ;
	public char Escape;
	public ushort Indent;
	public ushort Margin;
	public ushort Spacing;
	public ushort Padding;
	public ushort Tabs;
	public ushort Repeat;
	public ushort Gap;
	public ushort Border;
	public ushort Inset;
	public ushort Outset;
	public double Scale;
	public double Rotation;
	public double Pitch;
	public double Yaw;
	public double Roll;
	public double Fov;
	public double Near;
	public double Far;
	public double Aspect;
	public double Gamma;
	public double Exposure;
	public ushort Samples;
	public char Mode;
	public char Quality;
	public double Opacity;
	public double Brightness;
	public double Contrast;
	public double Saturation;
	public double Hue;
	public double Sharpness;
	public double Speed;
	public double Damping;
	public string Title;
	public string Description;
	public string Author;
	public string Version;
	public string Keywords;
	public double Timeout;
	public ushort Retries;
	public ushort Delay;
	public ushort Interval;
	public ushort Batch;
	public ushort Threshold;
	public ushort Limit;
	public ushort Quota;
	public ushort Capacity;
	public ushort Window;
	public ushort Stride;
	public ushort Depth;
	public char Layer;
	public char Channel;
	public double Bias;
	public string Prefix;
	public double Energy;
	public string Suffix;
	public short Sign;
	public short Offset;
	public char Grade;
	/// <summary>
	/// The eight Frame2 references start null, unlike the four style fields below.
	/// </summary>
	public Frame2 PrimaryRef;
	public Frame2 SecondaryRef;
	public Frame2 TertiaryRef;
	public Frame2 QuaternaryRef;
	public Frame2 QuinaryRef;
	public Frame2 SenaryRef;
	public Frame2 SeptenaryRef;
	public Frame2 OctonaryRef;
	/// <summary>
	/// Each ConfigBlock4 gets its own four TextStyle2 instances from the parameterless constructor,
	/// so every style field begins at zero or null and changing one block's style never affects
	/// another block.
	/// </summary>
	public TextStyle2 TitleStyle = new TextStyle2();
	public TextStyle2 BodyStyle = new TextStyle2();
	public TextStyle2 CaptionStyle = new TextStyle2();
	public TextStyle2 FooterStyle = new TextStyle2();

	public ConfigBlock4()
	{
	}
}

internal sealed class TextStyle2
{
	public short Size;
	public ushort Leading;
	public ushort Tracking;
	public uint Color;
	public int Kerning;
	public string FontName;
	public string FontFamily;
	public Frame2 Font;
	public uint Background;
	public char Underline;
	public char Strikethrough;

	public TextStyle2()
	{
	}

	/// <summary>
	/// Only size is required; every optional argument defaults to zero, null or '\0', the same
	/// values the parameterless constructor leaves, so new TextStyle2(0) matches new TextStyle2().
	/// For example, new TextStyle2(12, color: 5) yields Size 12, Color 5 and defaults for
	/// everything else.
	/// </summary>
	public TextStyle2(short size, ushort leading = 0, ushort tracking = 0, uint color = 0, int kerning = 0, string fontName = null, string fontFamily = null, Frame2 font = null, uint background = 0, char underline = '\0', char strikethrough = '\0')
	{
		Size=size;
		Leading=leading;
		Tracking=tracking;
		Color=color;
		Kerning=kerning;
		FontName=fontName;
		FontFamily=fontFamily;
		// Font is stored as the caller's reference, so a Frame2 passed here can be shared between
		// several styles.
		Font=font;
		Background=background;
		Underline=underline;
		Strikethrough=strikethrough;
	}
}

/// <summary>
/// Both fields start null after construction; nothing in the class links Position to Frame.
/// </summary>
internal sealed class Anchor
{
	public ChunkEntry2 Position;
	public Frame2 Frame;

	public Anchor()
	{
	}
}
