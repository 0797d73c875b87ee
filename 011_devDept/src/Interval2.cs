/// <summary>
/// Mutable pair of doubles, Low and High, with no check on their order.
/// </summary>
internal sealed class Interval2
{
	public double Low;
	public double High;
}
