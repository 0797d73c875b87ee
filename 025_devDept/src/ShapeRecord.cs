/// <summary>
/// Plain data holder whose fields are all public and set by other code; the empty constructor
/// leaves each one at its default value of zero, '\0' or null.
/// </summary>
internal sealed class ShapeRecord : ContextHolderBase
{
	public uint Flags;
	public char Tag;
	public ushort Width;
	public char Mode;
	public char Code;
	public char Prefix;
	public char Suffix;
	public char Separator;
	public uint Offset;
	public Vec3Store Shape;
	public string Label;
	public uint Length;
	public string Title;
	public uint Size;
	public string Description;
	public ushort Limit;
	public char Marker;
	public char Sign;
	public BlockInfo Head;
	public BlockInfo Tail;
	public BlockInfo Middle;
	public BlockInfo[] Items;
	public BlockInfo Primary;
	public BlockInfo[] Secondary;
	public BlockInfo Fallback;

	public ShapeRecord()
	{
	}
}
