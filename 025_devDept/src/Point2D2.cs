#pragma warning disable 0169, 1591
/// <summary>
/// Mutable 2D point. Both coordinates are 0 until SetPosition is called.
/// </summary>
internal sealed class Point2DRecord
{
	public double X;
	public double Y;
	public Point2DRecord()
	{
	}
	public void SetPosition(double x, double y)
	{
		this.X = x;
		this.Y = y;
	}
}
