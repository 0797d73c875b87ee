/// <summary>
/// Holds integer width, height and depth that only the constructors assign, since the setters are
/// private; the two-argument constructor sets depth to 0.
/// </summary>
internal sealed class GridDimensions : Base2
{
	private int width;

	private int height;

	private int depth;

	public int Width
	{
		get
		{
			return width;
		}
		private set
		{
			width = value;
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
		private set
		{
			height = value;
		}
	}

	public int Depth
	{
		get
		{
			return depth;
		}
		private set
		{
			depth = value;
		}
	}

	public GridDimensions(int width, int height)
		: this(width, height, 0)
	{
	}

	public GridDimensions(int width, int height, int depth)
	{
		Width = width;
		Height = height;
		Depth = depth;
	}
}
