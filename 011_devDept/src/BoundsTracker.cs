/// <summary>
/// Holds six independent double bounds, a minimum and a maximum for each of X, Y and Z, behind
/// plain getter and setter pairs that never check a minimum against its maximum. A new tracker
/// starts at the widest finite range, so any narrower limits must be set explicitly.
/// </summary>
internal sealed class BoundsTracker
{
	private double minX;
	private double maxX;
	private double minY;
	private double maxY;
	private double minZ;
	private double maxZ;

	public BoundsTracker()
	{
		SetMinX(double.MinValue);
		SetMaxX(double.MaxValue);
		SetMinY(double.MinValue);
		SetMaxY(double.MaxValue);
		SetMinZ(double.MinValue);
		SetMaxZ(double.MaxValue);
	}

	public double GetMinX()
	{
		return minX;
	}

	public void SetMinX(double value)
	{
		minX = value;
	}

	public double GetMaxX()
	{
		return maxX;
	}

	public void SetMaxX(double value)
	{
		maxX = value;
	}

	public double GetMinY()
	{
		return minY;
	}

	public void SetMinY(double value)
	{
		minY = value;
	}

	public double GetMaxY()
	{
		return maxY;
	}

	public void SetMaxY(double value)
	{
		maxY = value;
	}

	public double GetMinZ()
	{
		return minZ;
	}

	public void SetMinZ(double value)
	{
		minZ = value;
	}

	public double GetMaxZ()
	{
		return maxZ;
	}

	public void SetMaxZ(double value)
	{
		maxZ = value;
	}
}
