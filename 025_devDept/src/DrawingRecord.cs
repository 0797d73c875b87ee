/// <summary>
/// A plain record of positions, sizes, offsets, identifiers, styles and samples, exposed as public
/// fields with no checks. Only the handler is private and goes through GetHandler and SetHandler.
/// Each instance creates its own Settings record.
/// </summary>
internal sealed class DrawingRecord : IHandlerSlot
{
	Annotation _handler;

	public Vec3Store Origin;
	public Vec3Store Target;
	public Vec3Store Anchor;
	public double Length;
	public double Width;
	public double Height;
	public ushort Flags;
	public ushort Kind;
	public double OffsetX;
	public double OffsetY;
	public string Label;
	public BlockInfo Style;
	public ushort Index;
	public double Scale;
	public char Prefix;
	public uint FirstId;
	public uint SecondId;
	public uint ThirdId;
	public char Suffix;
	public ushort Priority;
	public char Marker;
	public BlockInfo Fallback;
	public uint Revision;
	public ushort Layer;
	public uint Stamp;
	public double MinValue;
	public double MaxValue;
	public char Code;
	public char Mode;
	public uint Serial;
	public double[] Samples;
	public EntryRecord Settings = new EntryRecord();

	public DrawingRecord() { }

	public Annotation GetHandler()
	{
		return _handler;
	}

	public void SetHandler(Annotation handler)
	{
		_handler = handler;
	}
}
