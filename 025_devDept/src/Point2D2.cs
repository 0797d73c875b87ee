#pragma warning disable 0169, 1591
/// <summary>
/// Mutable 2D point. Both coordinates are 0 until SetPosition is called.
/// </summary>
internal sealed class MutablePoint2D
{
	public double X;
	public double Y;
	public MutablePoint2D()
	{
	}
	public void SetPosition(double x, double y)
	{
		this.X = x;
		this.Y = y;
	}
}
