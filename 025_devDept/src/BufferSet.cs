using System;

/// <summary>
/// sqrt(x * x + y * y) computed without needless overflow or underflow. The routines call it
/// under two names.
/// </summary>
internal sealed class BufferSet
{
	public double Hypotenuse(double x, double y)
	{
		double xabs = Math.Abs(x);
		double yabs = Math.Abs(y);
		double w = Math.Max(xabs, yabs);
		double z = Math.Min(xabs, yabs);
		if (z == 0.0)
			return w;
		return w * Math.Sqrt(1.0 + (z / w) * (z / w));
	}

	public double Hypot(double x, double y)
	{
		return Hypotenuse(x, y);
	}
}
