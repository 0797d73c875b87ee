/*
 * Holds coefficients, a scale and an owner frame next to a channel key exposed through get and
 * set.
 */
using System;

internal sealed class ElementData : ICurveKeyAccessor
{
	private ChannelData key;
	public Frame2 Owner;
	public double[] Coefficients;
	public Double Scale;

	public ChannelData GetKey()
	{
		return key;
	}

	public void SetKey(ChannelData value)
	{
		key = value;
	}
} // ElementData
