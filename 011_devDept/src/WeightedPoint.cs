/*
 * Pairs a planar center and integer level with a weight; the three-argument constructor uses
 * weight 0.
 */
#region WeightedPoint
internal sealed class WeightedPoint
{
	#region Constructor

	public WeightedPoint(double xCoord, double yCoord, int level) :
		this(xCoord, yCoord, level, 0d)
	{ }

	public WeightedPoint(double xCoord, double yCoord, int level, double weight)
	{
		Center = new PlanePoint(xCoord, yCoord);
		Level = level;
		Weight = weight;
	}
	#endregion

	#region Weight
	public double GetWeight()
	{
		return Weight;
	}

	public void SetWeight(double value)
	{
		// Only negative values throw; NaN passes the check, and the constructor and direct field
		// writes do not go through it.
		if (value < 0)
			throw new System.ArgumentException(StringResources.GetString(923151710));

		Weight = value;
	}
	#endregion

	#region DATA MEMBERS

	internal PlanePoint Center;
	internal int Level;
	internal double Weight;
	#endregion
}
#endregion
