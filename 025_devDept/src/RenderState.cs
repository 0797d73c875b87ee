#pragma warning disable 1591

/// <summary>
/// A plain holder for layout and drawing values. The fields carry no checks. Options is created
/// here and is never null on a new instance; the other reference fields start null.
/// </summary>
internal sealed class GridLayoutState
{
	private Annotation layout;
	public Vec3Store Origin;
	public double ScaleX;
	public double ScaleY;
	public ushort Columns;
	public ushort Rows;
	public Vec3Store StartPoint;
	public Vec3Store EndPoint;
	public double MinX;
	public double MinY;
	public double MaxX;
	public double MaxY;
	public double OffsetX;
	public double OffsetY;
	public Vertex3 HeadStyle;
	public Vertex3 TailStyle;
	public Vertex3 LeftStyle;
	public Vertex3 RightStyle;
	public ushort Width;
	public ushort Height;
	public uint FirstId;
	public uint SecondId;
	public string Label;
	public char PrefixChar;
	public char SuffixChar;
	public char SeparatorChar;
	public Vec3Store Center;
	public Vec3Store Pivot;
	public Vec3Store Anchor;
	public double Tolerance;
	public ushort Depth;
	public ushort Level;
	public char StartChar;
	public char EndChar;
	public double Angle;
	public double Radius;
	public BlockInfo PrimaryBlock;
	public BlockInfo[] Blocks;
	public BlockInfo HeaderBlock;
	public BlockInfo FooterBlock;
	public BlockInfo LeftBlock;
	public BlockInfo RightBlock;
	public BlockInfo TopBlock;
	public BlockInfo BottomBlock;
	public BlockInfo CornerBlock;
	public EntryRecord Options = new EntryRecord();

	/// <summary>
	/// Layout is kept behind accessors, while every other field is public.
	/// </summary>
	public Annotation GetLayout()
	{
		return layout;
	}

	public void SetLayout(Annotation value)
	{
		layout = value;
	}
}
