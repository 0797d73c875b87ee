/// <summary>
/// Holds a link to its owning chunk. The handle starts as null and is only set through SetHandle.
/// The array fields also start as null until they are assigned, so check them before use.
/// </summary>
internal sealed class RecordEntry : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public string Title;

    public string Path;

    public uint Width;

    public Frame2[] Tiles;

    public uint Height;

    public Frame2[] Slots;

    public string Label;

    public uint Left;

    public uint Top;

    public uint Right;

    public uint Bottom;

    public uint Depth;

    public string Tag;

    public DataHeader Anchor;

    public string Caption;

    public uint Flags;

    public uint Version;

    public CategoryEntry[] Extras;

    public RecordEntry()
    {
    }

    /// <summary>
    /// SpecialName flags these accessors as special-named members for tools and compilers. Keep the
    /// attribute on both methods so the pair stays consistent.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
internal sealed class MaterialWeight
{
    public MaterialDesc Origin;

    public Vector33 Direction;

    public double Weight;

    public MaterialWeight()
    {
    }
}
internal sealed class PlayerState : MarkerBase
{
    public double PosX;

    public double PosY;

    public double PosZ;

    public Point2D3 Hitbox;

    public Vector33 Forward;

    public Vector33 Up;

    public double Speed;

    public double Stamina;

    public double Health;

    public double Mana;

    public char KeyUp;

    public char KeyDown;

    public char KeyLeft;

    public char KeyRight;

    public double Scale;

    public double Rotation;

    public Point2D3 Sensor;

    public Point2D3 Spawn;

    public char Mode;

    public ushort Level;

    public char Stage;

    public char Phase;

    public char Tier;

    public Point2D3 Target;

    public char Symbol;

    public char Glyph;

    public ushort Score;

    public double Momentum;

    public Point2D3 Spawn2;

    public Point2D3 Exit;

    public char Shading;

    public char Tint;

    public Vector33 Offset;

    public Vector33 Offset2;

    public Vector33 Offset3;

    public double Elapsed;

    public ushort Lives;

    public ushort Bonus;

    public ushort Credits;

    public Frame2 Bounds;

    public Frame2 Area;

    public Frame2 Region;

    public Frame2 Zone;

    public Frame2 Extent;

    /// <summary>
    /// Each instance gets its own TextStyle2, so Settings is never null after construction and is
    /// never shared between players.
    /// </summary>
    public TextStyle2 Settings = new TextStyle2();

    public PlayerState()
    {
    }
}
/// <summary>
/// Because this is a struct, SetHandle only changes the copy it is called on. Call it through a
/// variable, array element or ref, not through a copy returned from a property or a method, or the
/// handle set there is lost.
/// </summary>
internal struct OptionalValue : ISurfaceKeyAccessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TextStyle2 Meta;

    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
/// <summary>
/// Sequential layout keeps the fields in the order they are declared, so moving, adding or removing
/// a field changes that layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NativeHeader2
{
    public Material2 Header;

    public char Flag;

    public uint Offset;

    public ushort Code;

    public uint Count;

    public uint Capacity;

    public Vector33[] Items;

    public char Marker;

    public Vector33 Left;

    public Vector33 Right;

    public Vector33 Top;

    public Vector33 Bottom;

    public double Scale;

    public char Prefix;

    public char Suffix;

    public char Separator;

    public NativeHeader2()
    {
    }
}
internal sealed class SoundChannel : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public double Volume;

    public char Channel;

    public string Sound;

    public char Pan;

    public char Gain;

    public char Kind;

    public double[] Samples;

    public ushort Frames;

    /// <summary>
    /// Attack and Release each start as their own Marker2 instance, so they are non-null after
    /// construction.
    /// </summary>
    public Marker2 Attack = new Marker2();

    public Marker2 Release = new Marker2();

    public SoundChannel()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
internal sealed class AnchoredTextRecord
{
    public Anchor Source;

    public string Text;

    public Point2D3 Style;

    public char Red;

    public char Green;

    public double Threshold;

    public char Shade;

    public char Blend;

    public ushort Rank;

    public char Tone;

    public ushort Order;

    public char Alt;

    public char Bias;

    public char Edge;

    public char Corner;

    public Vector33 Direction;

    public AnchoredTextRecord()
    {
    }
}
internal sealed class LabelHolder : ICurveKeyAccessor
{
    /// <summary>
    /// Null until SetKey is called. The constructor does not set the owning channel.
    /// </summary>
    private ChannelData key;

    public string Caption;

    public LabelHolder()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChannelData GetKey()
    {
        return key;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetKey(ChannelData a)
    {
        key = a;
    }
}
internal sealed class WaveData : MarkerBase
{
    public double Duration;

    public char Quality;

    public char Format;

    public AudioClip[] Clips;

    public double[] Envelope2;

    public char Channels;

    /// <summary>
    /// Both strings start empty rather than null, so code that reads them needs no null check
    /// unless something later assigns null.
    /// </summary>
    public string Name = string.Empty;

    public string Description = string.Empty;

    public WaveData()
    {
    }
}
internal sealed class Sprite : ICurveKeyAccessor
{
    private ChannelData key;

    public double Scale;

    public char Layer;

    public Vector33 Min;

    public Vector33 Max;

    public ushort Width;

    public char Mask;

    public ushort Stride;

    public Bundle[] Frames2;

    public Frame2 Clip;

    public Sprite()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChannelData GetKey()
    {
        return key;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetKey(ChannelData a)
    {
        key = a;
    }
}
internal sealed class Link
{
    private ChannelData owner;

    public char Letter;

    public Vector33 Position;

    public Link()
    {
    }

    /// <summary>
    /// Unlike the other link accessors, these carry no SpecialName attribute and are not part of
    /// ICurveKeyAccessor.
    /// </summary>
    public ChannelData GetOwner()
    {
        return owner;
    }

    public void SetOwner(ChannelData a)
    {
        owner = a;
    }
}
internal sealed class Segment4
{
    public MaterialDesc Source;

    public Vector33 Start;

    public Vector33 Finish;

    public double Length;

    public Segment4()
    {
    }
}
internal sealed class TextBuffer : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public char Begin;

    public char End;

    public char[] Chars;

    public char[] Buffer;

    public uint Length2;

    public ChunkInfo[] Runs;

    public TextBuffer()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
