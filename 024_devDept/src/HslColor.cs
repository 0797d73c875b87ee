/*
 * Stores a color as hue, saturation and luminosity fractions between 0 and 1, while its getters
 * and setters use a 0–240 scale and clamp out-of-range input. Conversion to Color uses the
 * two-term HSL formula with HueToRgb per channel; conversion from Color takes System.Drawing's
 * hue, saturation and brightness, and SetRgb reuses that path.
 */
using System.Drawing;

internal sealed class HslColor
{
	/// <summary>The hue, in the range 0–1.</summary>
	private double hue = 1.0;

	/// <summary>The saturation, in the range 0–1.</summary>
	private double saturation = 1.0;

	/// <summary>The luminosity, in the range 0–1.</summary>
	private double luminosity = 1.0;

	public HslColor()
	{
	}

	public HslColor(Color color)
	{
		SetRgb(color.R, color.G, color.B);
	}

	public HslColor(int red, int green, int blue)
	{
		SetRgb(red, green, blue);
	}

	public HslColor(double hueValue, double saturationValue, double luminosityValue)
	{
		SetHue(hueValue);
		SetSaturation(saturationValue);
		SetLuminosity(luminosityValue);
	}

	/// <summary>Gets the hue on a scale of 0 through 240.</summary>
	public double GetHue()
	{
		return hue * 240.0;
	}

	public void SetHue(double value)
	{
		// For example, SetHue(300) gives 1.25, which clamps to 1, so GetHue then returns 240.
		hue = Clamp(value / 240.0);
	}

	/// <summary>Gets the saturation on a scale of 0 through 240.</summary>
	public double GetSaturation()
	{
		return saturation * 240.0;
	}

	public void SetSaturation(double value)
	{
		saturation = Clamp(value / 240.0);
	}

	/// <summary>Gets the luminosity on a scale of 0 through 240.</summary>
	public double GetLuminosity()
	{
		return luminosity * 240.0;
	}

	public void SetLuminosity(double value)
	{
		luminosity = Clamp(value / 240.0);
	}

	private double Clamp(double value)
	{
		if (value < 0.0)
		{
			value = 0.0;
		}
		else if (value > 1.0)
		{
			value = 1.0;
		}
		return value;
	}

	/// <summary>Convert this object into a human readable string.</summary>
	/// <returns>Returns a <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.</returns>
	public override string ToString()
	{
		return string.Format("Hue = {0}, Saturation = {1}, Luminosity = {2}", GetHue(), GetSaturation(), GetLuminosity());
	}

	public string ToRgbString()
	{
		Color color = (Color)this;
		return string.Format("{0} {1} {2}", color.R, color.G, color.B);
	}

	public static implicit operator Color(HslColor hsl)
	{
		double red = 0.0;
		double green = 0.0;
		double blue = 0.0;
		// Zero luminosity skips both branches and yields black whatever the hue or saturation.
		if (hsl.luminosity != 0.0)
		{
			if (hsl.saturation == 0.0)
			{
				double gray = hsl.luminosity;
				blue = gray;
				green = gray;
				red = gray;
			}
			else
			{
				double q = GetUpperTerm(hsl);
				double p = 2.0 * hsl.luminosity - q;
				// Worked case: hue 0, saturation 1, luminosity 0.5 gives q = 1 and p = 0; red uses
				// t = 1/3 and returns q, green uses t = 0 and returns 0, blue wraps -1/3 to 2/3
				// and returns p, so the result is pure red (255, 0, 0).
				red = HueToRgb(p, q, hsl.hue + 1.0 / 3.0);
				green = HueToRgb(p, q, hsl.hue);
				blue = HueToRgb(p, q, hsl.hue - 1.0 / 3.0);
			}
		}
		// The casts truncate, so a channel of 0.5 becomes 127 rather than 128.
		return Color.FromArgb((int)(255.0 * red), (int)(255.0 * green), (int)(255.0 * blue));
	}

	private static double HueToRgb(double p, double q, double t)
	{
		t = WrapHue(t);
		if (t < 1.0 / 6.0)
		{
			return p + (q - p) * 6.0 * t;
		}
		if (t < 0.5)
		{
			return q;
		}
		if (t < 2.0 / 3.0)
		{
			return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
		}
		return p;
	}

	private static double WrapHue(double value)
	{
		// One wrapping step is enough because the callers shift hue by at most one third.
		if (value < 0.0)
		{
			value += 1.0;
		}
		else if (value > 1.0)
		{
			value -= 1.0;
		}
		return value;
	}

	private static double GetUpperTerm(HslColor hsl)
	{
		double q;
		if (hsl.luminosity < 0.5)
		{
			q = hsl.luminosity * (1.0 + hsl.saturation);
		}
		else
		{
			q = hsl.luminosity + hsl.saturation - hsl.luminosity * hsl.saturation;
		}
		return q;
	}

	public static implicit operator HslColor(Color color)
	{
		return new HslColor
		{
			hue = (double)color.GetHue() / 360.0,
			luminosity = color.GetBrightness(),
			saturation = color.GetSaturation()
		};
	}

	public void SetRgb(int red, int green, int blue)
	{
		// Color.FromArgb throws ArgumentException for any component outside 0–255.
		HslColor converted = (HslColor)Color.FromArgb(red, green, blue);
		hue = converted.hue;
		saturation = converted.saturation;
		luminosity = converted.luminosity;
	}
}
