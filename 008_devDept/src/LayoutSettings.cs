/// <summary>
/// Immutable set of thirteen integer layout values built on SizedItem, which receives the record,
/// version and size. The values are three extents (width, height, depth), six edge values (left,
/// top, right, bottom, front, back), a three-axis offset and a padding. Every value is stored
/// exactly as passed, with no checks on sign or on how the edges relate to the extents, so callers
/// must supply consistent numbers. Each value is read only through its own getter.
/// </summary>
internal sealed class LayoutSettings : SizedItem
{
	private readonly int width;
	private readonly int height;
	private readonly int depth;
	private readonly int left;
	private readonly int top;
	private readonly int right;
	private readonly int bottom;
	private readonly int front;
	private readonly int back;
	private readonly int offsetX;
	private readonly int offsetY;
	private readonly int offsetZ;
	private readonly int padding;

	public LayoutSettings(GlyphTableRecord record, float version, int size, int width, int height, int depth, int left, int top, int right, int bottom, int front, int back, int offsetX, int offsetY, int offsetZ, int padding)
		: base(record, version, size)
	{
		this.width = width;
		this.height = height;
		this.depth = depth;
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
		this.front = front;
		this.back = back;
		this.offsetX = offsetX;
		this.offsetY = offsetY;
		this.offsetZ = offsetZ;
		this.padding = padding;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	public int GetDepth()
	{
		return depth;
	}

	public int GetLeft()
	{
		return left;
	}

	public int GetTop()
	{
		return top;
	}

	public int GetRight()
	{
		return right;
	}

	public int GetBottom()
	{
		return bottom;
	}

	public int GetFront()
	{
		return front;
	}

	public int GetBack()
	{
		return back;
	}

	public int GetOffsetX()
	{
		return offsetX;
	}

	public int GetOffsetY()
	{
		return offsetY;
	}

	public int GetOffsetZ()
	{
		return offsetZ;
	}

	public int GetPadding()
	{
		return padding;
	}
}
