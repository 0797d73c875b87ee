/// <summary>
/// AxisScaleSegment holds a start value, the limits given by Minimum and Maximum, and separate scale factors
/// for the two axes.
/// </summary>
internal sealed class AxisScaleSegment
{
	public dje_zT9AHTVDVPL7LP8JNTSYJ98AE2RY2BPLA7W_ejd Start;

	public ChildHandler Minimum;

	public ChildHandler Maximum;

	/// <summary>
	/// These are double, so a scale of zero or NaN is not rejected here.
	/// </summary>
	public double ScaleX;

	public double ScaleY;
}
