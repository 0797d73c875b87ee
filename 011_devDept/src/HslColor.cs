/*
 * Keeps hue, saturation and lightness as fractions clamped to 0–1 and exposes them on a 0–240
 * scale. Conversion to System.Drawing.Color uses the two-term HSL formula with hue offsets of
 * ±1/3. Conversion from Color takes Color.GetHue divided by 360 plus GetBrightness and
 * GetSaturation, and the RGB constructors and SetFromRgb go through that path.
 */
using System.Drawing;

internal sealed class HslColor
{
	/// <summary>
	/// A default instance has all three at 1, which converts to white (255, 255, 255).
	/// </summary>
	double hue = 1d, saturation = 1d, lightness = 1d;

	#region Constructors
	
	public HslColor()
	{
	}

	public HslColor(Color color)
	{
		SetFromRgb(color.R, color.G, color.B);
	}

	public HslColor(int rv, int gv, int bv)
	{
		SetFromRgb(rv, gv, bv);
	}

	public HslColor(double hv, double sv, double lv)
	{
		SetHue(hv);
		SetSaturation(sv);
		SetLightness(lv);
	}
	
	#endregion Constructors
	
	#region Public Members
	
	public double GetHue()
	{
		return hue * 240d;
	}

	public void SetHue(double value)
	{
		// Example: SetHue(120) stores 0.5 and GetHue returns 120; inputs outside 0 to 240 clamp to
		// the ends.
		hue = Clamp(value / 240d);
	}

	public double GetSaturation()
	{
		return saturation * 240d;
	}

	public void SetSaturation(double value)
	{
		saturation = Clamp(value / 240d);
	}

	public double GetLightness()
	{
		return lightness * 240d;
	}

	public void SetLightness(double value)
	{
		lightness = Clamp(value / 240d);
	}
	
	#endregion Public Members
	
	#region Private Members
	
	private double Clamp(double value)
	{
		if (value < 0) value = 0;
		else if (value > 1) value = 1;
		return value;
	}
	
	#endregion Private Members
	
	#region Overrides
	
	public override string ToString()
	{
		return string.Format(StringResources.GetString(923234850), 
		                     GetHue(), GetSaturation(), GetLightness());
	}

	public string ToRgbString()
	{
		var c = (Color)this;
		return string.Format(StringResources.GetString(923234805),c.R,c.G,c.B);
	}
	
	#endregion Overrides 

	#region Conversions
	
	public static implicit operator Color(HslColor value)
	{
		double r = 0.0, g = 0.0, b = 0.0;
		// Zero lightness leaves black and zero saturation gives a grey of that lightness;
		// components are truncated, not rounded, when scaled to 0–255.
		if (value.lightness != 0)
		{
			if (value.saturation == 0) b = g = r = value.lightness;
			else
			{
				double t2 = ComputeUpperTerm(value);
				double t1 = 2 * value.lightness - t2;
				// Example: hue 0, saturation 1, lightness 0.5 give t2 = 1 and t1 = 0; red reads
				// hue 1/3 as 1, green reads 0 as 0, and blue wraps -1/3 to 2/3 as 0, giving (255,
				// 0, 0).
				r = HueToComponent(t1, t2, value.hue + (1.0 / 3.0));
				g = HueToComponent(t1, t2, value.hue);
				b = HueToComponent(t1, t2, value.hue - (1.0 / 3.0));
			}
		}
		return Color.FromArgb((int)(255 * r), (int)(255 * g), (int)(255 * b));
	}

	private static double HueToComponent(double t1, double t2, double hueValue)
	{
		hueValue = WrapUnit(hueValue);
		if (hueValue < 1.0 / 6) return t1 + (t2 - t1) * 6 * hueValue;
		if (hueValue < 1.0 / 2) return t2;
		if (hueValue < 2.0 / 3) return t1 + ((t2 - t1) * ((2.0 / 3) - hueValue) * 6);
		return t1;
	}
		
	private static double WrapUnit(double value)
	{
		// A single shift suffices because the ±1/3 offsets keep the hue within -1/3 to 4/3.
		if (value < 0.0) value += 1.0;
		else if (value > 1.0) value -= 1.0;
		return value;
	}

	private static double ComputeUpperTerm(HslColor color)
	{
		double t2;
		if (color.lightness < 0.5)
			t2 = color.lightness * (1.0 + color.saturation);
		else
			t2 = (color.lightness + color.saturation) - (color.lightness * color.saturation);

		return t2;
	}

	public static implicit operator HslColor(Color value)
	{
		var ret = new HslColor();
		ret.hue = value.GetHue() / 360.0;
		ret.lightness = value.GetBrightness();
		ret.saturation = value.GetSaturation();
		return ret;
	}

	public void SetFromRgb(int rv, int gv, int bv)
	{
		var c = (HslColor)Color.FromArgb(rv, gv, bv);
		hue = c.hue;
		saturation = c.saturation;
		lightness = c.lightness;
	}

	#endregion Conversions
}
