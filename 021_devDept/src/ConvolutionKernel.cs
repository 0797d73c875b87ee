/// <summary>
/// An image convolution kernel made of an integer weight grid, a divisor, an offset and an Absolute
/// flag. Rows and Columns are taken from the grid's bounds. The static constructor builds five 3x3
/// presets: BoxBlur's nine ones sum to its divisor of 9, Sharpen's weights sum to 3 to match its
/// divisor of 3, and EdgeDetect and SobelHorizontal sum to 0 and carry an offset of 127. The copy
/// constructor and Clone share the same Weights array reference rather than duplicating the grid.
/// </summary>
internal struct ConvolutionKernel
{
	public static readonly ConvolutionKernel Identity;
	public static readonly ConvolutionKernel BoxBlur;
	public static readonly ConvolutionKernel Sharpen;
	public static readonly ConvolutionKernel EdgeDetect;
	public static readonly ConvolutionKernel SobelHorizontal;

	public readonly int[,] Weights;
	public readonly int Divisor;
	public readonly int Offset;
	public readonly int Rows;
	public readonly int Columns;
	public readonly bool Absolute;

	public ConvolutionKernel(int[,] weights, int divisor, int offset)
	{
		Weights = weights;
		Divisor = divisor;
		Offset = offset;
		Rows = weights.GetUpperBound(0) + 1;
		Columns = weights.GetUpperBound(1) + 1;
		Absolute = false;
	}

	public ConvolutionKernel(int[,] weights, int divisor, int offset, bool absolute)
	{
		Weights = weights;
		Divisor = divisor;
		Offset = offset;
		Rows = weights.GetUpperBound(0) + 1;
		Columns = weights.GetUpperBound(1) + 1;
		Absolute = absolute;
	}

	public ConvolutionKernel(ConvolutionKernel other)
	{
		Weights = other.Weights;
		Divisor = other.Divisor;
		Offset = other.Offset;
		Rows = other.Rows;
		Columns = other.Columns;
		Absolute = other.Absolute;
	}

	static ConvolutionKernel()
	{
		int[,] identityWeights = new int[3, 3];
		identityWeights[1, 1] = 1;
		Identity = new ConvolutionKernel(identityWeights, 1, 0);
		BoxBlur = new ConvolutionKernel(new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }, 9, 0);
		Sharpen = new ConvolutionKernel(new int[,] { { 0, -2, 0 }, { -2, 11, -2 }, { 0, -2, 0 } }, 3, 0);
		EdgeDetect = new ConvolutionKernel(new int[,] { { -1, 0, -1 }, { 0, 4, 0 }, { -1, 0, -1 } }, 1, 127);
		SobelHorizontal = new ConvolutionKernel(new int[,] { { 1, 2, 1 }, { 0, 0, 0 }, { -1, -2, -1 } }, 1, 127);
	}

	public ConvolutionKernel Clone()
	{
		return new ConvolutionKernel(this);
	}
}
