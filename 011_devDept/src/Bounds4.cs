/// <summary>
/// Holds an axis-aligned rectangle as minimum and maximum X and Y; the default constructor leaves
/// all four at zero.
/// </summary>
internal sealed class Bounds4
{
	public double MinX;
	public double MinY;
	public double MaxX;
	public double MaxY;

	public Bounds4()
	{
	}

	public Bounds4(double minX, double minY, double maxX, double maxY)
	{
		MinX = minX;
		MinY = minY;
		MaxX = maxX;
		MaxY = maxY;
	}

	/// <summary>
	/// Moves every side outward by amount, so width and height each grow by twice it; a negative
	/// amount shrinks the box.
	/// </summary>
	public void Inflate(double amount)
	{
		MinX -= amount;
		MinY -= amount;
		MaxX += amount;
		MaxY += amount;
	}
}
