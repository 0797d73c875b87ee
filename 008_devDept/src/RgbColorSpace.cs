/*
 * Singleton device RGB channel mapper with three channels. It passes channel values and sample
 * bytes through unchanged and builds colors only from exactly three components.
 */
using System;
using System.Collections.Generic;

internal sealed class RgbColorSpace : ChannelMapperBase
{
	private RgbColorSpace() : base(ColorSpaceKind.DeviceRGB)
	{
	}

	public static readonly RgbColorSpace Instance = new RgbColorSpace();

	public override int ChannelCount()
	{
		return 3;
	}

	internal override int MaxValue()
	{
		// Reports the channel count, 3, as the maximum value.
		return ChannelCount();
	}

	internal override double[] Decode(params double[] values)
	{
		return values;
	}

	public override IColorSource Encode(params double[] values)
	{
		// Null or any count other than three throws; the message receives the expected count and
		// the actual length, with 0 for null.
		if (values == null || values.Length != ChannelCount())
		{
			throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), ChannelCount(), values == null ? 0 : values.Length), ResourceStrings.GetString(984696778));
		}
		double red = values[0];
		double green = values[1];
		double blue = values[2];
		// Exact all-0 and all-1 inputs return the shared Black and White instances; any other
		// triple, such as (1, 0, 0), gets a new RgbColor.
		if (red == 0d && green == 0d && blue == 0d)
		{
			return RgbColor.Black;
		}
		if (red == 1d && green == 1d && blue == 1d)
		{
			return RgbColor.White;
		}
		return new RgbColor(red, green, blue);
	}

	public override IColorSource GetInitialColor()
	{
		return RgbColor.Black;
	}

	internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> samples)
	{
		return samples;
	}
}
