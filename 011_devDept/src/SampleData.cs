/// <summary>
/// Holds a FontFile2 together with lower and upper X and Y bounds.
/// </summary>
internal sealed class SampleData
{
	public FontFile2 Location;
	public double LowerX;
	public double UpperX;
	public double LowerY;
	public double UpperY;
}
