/*
 * Stores red, green, blue and intensity values, a direction vector and a reach, with its
 * ChannelData key behind GetKey and SetKey.
 */
using System.Runtime.CompilerServices;

internal sealed class Light : ICurveKeyAccessor
{
	private ChannelData key;

	public double Red;

	public double Green;

	public double Blue;

	public double Intensity;

	public Vector33 Direction;

	public double Reach;

	public ChannelData GetKey()
	{
		return key;
	}

	public void SetKey(ChannelData value)
	{
		key = value;
	}

	public Light()
	{
	}
}
