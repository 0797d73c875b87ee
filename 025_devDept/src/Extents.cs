/// <summary>
/// Stores a 2D box as minimum and maximum X and Y. Inflate moves every side outward by the amount,
/// or inward when the amount is negative.
/// </summary>
internal sealed class Extents
{
	public double MinX;

	public double MinY;

	public double MaxX;

	public double MaxY;

	public Extents()
	{
	}

	public Extents(double minX, double minY, double maxX, double maxY)
	{
		MinX = minX;
		MinY = minY;
		MaxX = maxX;
		MaxY = maxY;
	}

	public void Inflate(double amount)
	{
		MinX -= amount;
		MinY -= amount;
		MaxX += amount;
		MaxY += amount;
	}
}
