/// <summary>
/// sqrt(x * x + y * y) without needless overflow, as BufferSet computes it.
/// </summary>
internal sealed class NumericHelper
{
	public double Hypot(double x, double y)
	{
		return new BufferSet().Hypotenuse(x, y);
	}
}
