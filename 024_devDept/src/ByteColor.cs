/*
 * A four-byte color held in memory as Blue, Green, Red, Alpha, built from bytes, from floats in
 * 0..1, from packed integers or from arrays. Float inputs pass through ToByte, which scales by
 * 255, truncates and clamps. Float outputs divide each byte by 255. Static helpers come in ref/out
 * and by-value pairs that compute the same per-channel results, and the byte arithmetic casts
 * directly without clamping. Equality, hashing and formatting work on the four bytes, and the
 * ByteQuad conversions reinterpret the raw memory.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout with Size = 4 makes the field order below the byte order in memory, and the
/// pointer casts to and from ByteQuad copy those four bytes as they lie.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal unsafe struct ByteColor : IEquatable<ByteColor>, IFormattable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Blue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Green;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Red;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Alpha;

	/// <summary>
	/// Sets all four channels, alpha included, to the same byte.
	/// </summary>
	public ByteColor(byte value)
	{
		Alpha = Red = Green = Blue = value;
	}

	/// <summary>
	/// Every channel, alpha included, gets ToByte(value), so 0.5f gives 127 in each.
	/// </summary>
	public ByteColor(float value)
	{
		Alpha = Red = Green = Blue = ToByte(value);
	}

	public ByteColor(byte red, byte green, byte blue, byte alpha)
	{
		Red = red;
		Green = green;
		Blue = blue;
		Alpha = alpha;
	}

	/// <summary>
	/// Components are expected in 0..1, and ToByte clamps anything outside, so 1.2f becomes 255 and
	/// -0.3f becomes 0.
	/// </summary>
	public ByteColor(float red, float green, float blue, float alpha)
	{
		Red = ToByte(red);
		Green = ToByte(green);
		Blue = ToByte(blue);
		Alpha = ToByte(alpha);
	}

	public ByteColor(FloatArrayBuffer color)
	{
		// The four fields read here map to red, green, blue and alpha in that order, each scaled
		// by ToByte.
		Red = ToByte(color.dje_zP8MFKSSY_ejd);
		Green = ToByte(color.dje_z39QLZFY4_ejd);
		Blue = ToByte(color.dje_zJM9UTCX6_ejd);
		Alpha = ToByte(color.dje_z883H79R3_ejd);
	}

	public ByteColor(FloatVector3 color, float alpha)
	{
		Red = ToByte(color.dje_zP8MFKSSY_ejd);
		Green = ToByte(color.dje_z39QLZFY4_ejd);
		Blue = ToByte(color.dje_zJM9UTCX6_ejd);
		Alpha = ToByte(alpha);
	}

	/// <summary>
	/// Alpha comes from the top byte and blue from the bottom, so 0x80FF0000 gives Red 255 at Alpha
	/// 128.
	/// </summary>
	public ByteColor(uint argb)
	{
		Alpha = (byte)(argb >> 24);
		Red = (byte)(argb >> 16);
		Green = (byte)(argb >> 8);
		Blue = (byte)argb;
	}

	/// <summary>
	/// This unpacks the same way as the uint overload. The arithmetic shift of a negative int only
	/// changes bits above the byte each cast keeps, so the results match.
	/// </summary>
	public ByteColor(int argb)
	{
		Alpha = (byte)(argb >> 24);
		Red = (byte)(argb >> 16);
		Green = (byte)(argb >> 8);
		Blue = (byte)argb;
	}

	public ByteColor(float[] values)
	{
		// A null array throws ArgumentNullException, and any length other than four throws
		// ArgumentOutOfRangeException, both before any channel is set.
		if (values == null)
			throw new ArgumentNullException(StringTable.GetString(873905210));
		if (values.Length != 4)
			throw new ArgumentOutOfRangeException(StringTable.GetString(873905185), StringTable.GetString(873905196));

		// Array order is Blue, Green, Red, Alpha, which matches memory and the indexer, not the
		// red-first order of the float constructor.
		Blue = ToByte(values[0]);
		Green = ToByte(values[1]);
		Red = ToByte(values[2]);
		Alpha = ToByte(values[3]);
	}

	public ByteColor(byte[] values)
	{
		if (values == null)
			throw new ArgumentNullException(StringTable.GetString(873905235));
		if (values.Length != 4)
			throw new ArgumentOutOfRangeException(StringTable.GetString(873905246), StringTable.GetString(873905196));

		// This uses the same Blue-first order as ToBytes, so new ByteColor(c.ToBytes()) equals c.
		Blue = values[0];
		Green = values[1];
		Red = values[2];
		Alpha = values[3];
	}

	/// <summary>
	/// Index 0..3 maps to Blue, Green, Red, Alpha, the memory order, and any other index throws
	/// ArgumentOutOfRangeException in both get and set.
	/// </summary>
	[IndexerName("Component")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte this[int index]
	{
		get
		{
			switch (index)
			{
				case 0: return Blue;
				case 1: return Green;
				case 2: return Red;
				case 3: return Alpha;
				default:
					throw new ArgumentOutOfRangeException(StringTable.GetString(873905221), StringTable.GetString(873905328));
			}
		}
		set
		{
			switch (index)
			{
				case 0: Blue = value; break;
				case 1: Green = value; break;
				case 2: Red = value; break;
				case 3: Alpha = value; break;
				default:
					throw new ArgumentOutOfRangeException(StringTable.GetString(873905288), StringTable.GetString(873905328));
			}
		}
	}

	/// <summary>
	/// Packs as 0xAARRGGBB, so Red 0x11, Green 0x22, Blue 0x33 and Alpha 0x44 give 0x44112233. The
	/// int constructor unpacks this same layout.
	/// </summary>
	public int PackArgb()
	{
		return Blue | Green << 8 | Red << 16 | Alpha << 24;
	}

	/// <summary>
	/// Swaps red and blue relative to PackArgb, so the same color gives 0x44332211, and
	/// FromIntBytes unpacks this layout.
	/// </summary>
	public int PackBgra()
	{
		return Red | Green << 8 | Blue << 16 | Alpha << 24;
	}

	/// <summary>
	/// Drops alpha and scales each channel to 0..1 by dividing by 255.
	/// </summary>
	public FloatVector3 ToColor3()
	{
		return new FloatVector3(Red / 255f, Green / 255f, Blue / 255f);
	}

	public ColorRgb ToVector3()
	{
		return new ColorRgb(Red / 255f, Green / 255f, Blue / 255f);
	}

	public FloatArrayBuffer ToColor4()
	{
		return new FloatArrayBuffer(Red / 255f, Green / 255f, Blue / 255f, Alpha / 255f);
	}

	/// <summary>
	/// Allocates a new array on every call, in Blue, Green, Red, Alpha order.
	/// </summary>
	public byte[] ToBytes()
	{
		return new byte[] { Blue, Green, Red, Alpha };
	}

	/// <summary>
	/// Returns HSL lightness, the average of the largest and smallest of red, green and blue in
	/// 0..1, ignoring alpha. Pure red (255, 0, 0) gives 0.5.
	/// </summary>
	public float GetLightness()
	{
		float r = Red / 255f;
		float g = Green / 255f;
		float b = Blue / 255f;
		float max = r;
		float min = r;

		if (g > max) max = g;
		if (b > max) max = b;
		if (g < min) min = g;
		if (b < min) min = b;

		return (max + min) / 2f;
	}

	public float GetHue()
	{
		// Greys return 0, and this guard also keeps delta below from being zero.
		if (Red == Green && Green == Blue)
			return 0f;

		float r = Red / 255f;
		float g = Green / 255f;
		float b = Blue / 255f;
		float hue = 0f;
		float max = r;
		float min = r;

		if (g > max) max = g;
		if (b > max) max = b;
		if (g < min) min = g;
		if (b < min) min = b;

		float delta = max - min;

		// The largest channel picks the sector: red gives (g - b) / delta, green adds 2 and blue
		// adds 4. A tie goes to the earlier test, red before green.
		if (r == max)
			hue = (g - b) / delta;
		else if (g == max)
			hue = 2f + (b - r) / delta;
		else if (b == max)
			hue = 4f + (r - g) / delta;

		// For example, (255, 0, 255) takes the red branch, giving (0 - 1) / 1 = -1, times 60 is
		// -60, which wraps to 300 degrees.
		hue *= 60f;
		if (hue < 0f)
			hue += 360f;

		return hue;
	}

	public float GetSaturation()
	{
		float r = Red / 255f;
		float g = Green / 255f;
		float b = Blue / 255f;
		float saturation = 0f;
		float max = r;
		float min = r;

		if (g > max) max = g;
		if (b > max) max = b;
		if (g < min) min = g;
		if (b < min) min = b;

		// Greys keep saturation 0. Otherwise the range is divided by max + min when lightness is
		// at most 0.5, and by 2 - max - min above that, so pure red gives 1 / 1 = 1.
		if (max != min)
		{
			if ((max + min) / 2f <= 0.5)
				saturation = (max - min) / (max + min);
			else
				saturation = (max - min) / (2f - max - min);
		}

		return saturation;
	}

	public static ByteColor FromInt(int argb)
	{
		return new ByteColor(argb);
	}

	public static ByteColor FromInt(uint argb)
	{
		return new ByteColor(argb);
	}

	/// <summary>
	/// Low byte goes to red and high byte to alpha, which undoes PackBgra: 0x44332211 gives Red
	/// 0x11, Green 0x22, Blue 0x33, Alpha 0x44.
	/// </summary>
	public static ByteColor FromIntBytes(int value)
	{
		return new ByteColor((byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
	}

	/// <summary>
	/// The cast to int keeps the same 32 bits, so the unpacking is identical.
	/// </summary>
	public static ByteColor FromIntBytes(uint value)
	{
		return FromIntBytes((int)value);
	}

	/// <summary>
	/// Per-channel sums are cast to byte, which keeps the low eight bits in the default unchecked
	/// context, so 200 + 100 gives 44.
	/// </summary>
	public static void Add(ref ByteColor left, ref ByteColor right, out ByteColor result)
	{
		result.Alpha = (byte)(left.Alpha + right.Alpha);
		result.Red = (byte)(left.Red + right.Red);
		result.Green = (byte)(left.Green + right.Green);
		result.Blue = (byte)(left.Blue + right.Blue);
	}

	public static ByteColor Add(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red + right.Red), (byte)(left.Green + right.Green), (byte)(left.Blue + right.Blue), (byte)(left.Alpha + right.Alpha));
	}

	/// <summary>
	/// Differences wrap the same way, so 10 - 20 gives 246.
	/// </summary>
	public static void Subtract(ref ByteColor left, ref ByteColor right, out ByteColor result)
	{
		result.Alpha = (byte)(left.Alpha - right.Alpha);
		result.Red = (byte)(left.Red - right.Red);
		result.Green = (byte)(left.Green - right.Green);
		result.Blue = (byte)(left.Blue - right.Blue);
	}

	public static ByteColor Subtract(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red - right.Red), (byte)(left.Green - right.Green), (byte)(left.Blue - right.Blue), (byte)(left.Alpha - right.Alpha));
	}

	/// <summary>
	/// The product of two channels is divided by 255 and truncated: 128 * 128 / 255 = 64.25 gives
	/// 64, and a channel of 255 leaves the other operand unchanged.
	/// </summary>
	public static void Multiply(ref ByteColor left, ref ByteColor right, out ByteColor result)
	{
		result.Alpha = (byte)(left.Alpha * right.Alpha / 255f);
		result.Red = (byte)(left.Red * right.Red / 255f);
		result.Green = (byte)(left.Green * right.Green / 255f);
		result.Blue = (byte)(left.Blue * right.Blue / 255f);
	}

	public static ByteColor Multiply(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red * right.Red / 255f), (byte)(left.Green * right.Green / 255f), (byte)(left.Blue * right.Blue / 255f), (byte)(left.Alpha * right.Alpha / 255f));
	}

	/// <summary>
	/// Each channel, alpha included, is multiplied by scale and cast straight to byte without going
	/// through ToByte, so 200 * 0.5 gives 100.
	/// </summary>
	public static void Scale(ref ByteColor value, float scale, out ByteColor result)
	{
		result.Alpha = (byte)(value.Alpha * scale);
		result.Red = (byte)(value.Red * scale);
		result.Green = (byte)(value.Green * scale);
		result.Blue = (byte)(value.Blue * scale);
	}

	public static ByteColor Scale(ByteColor value, float scale)
	{
		return new ByteColor((byte)(value.Red * scale), (byte)(value.Green * scale), (byte)(value.Blue * scale), (byte)(value.Alpha * scale));
	}

	/// <summary>
	/// Each channel, alpha included, is subtracted from 255, so 0 becomes 255 and 100 becomes 155.
	/// </summary>
	public static void Invert(ref ByteColor value, out ByteColor result)
	{
		result.Alpha = (byte)(255 - value.Alpha);
		result.Red = (byte)(255 - value.Red);
		result.Green = (byte)(255 - value.Green);
		result.Blue = (byte)(255 - value.Blue);
	}

	public static ByteColor Invert(ByteColor value)
	{
		return new ByteColor((byte)(255 - value.Red), (byte)(255 - value.Green), (byte)(255 - value.Blue), (byte)(255 - value.Alpha));
	}

	/// <summary>
	/// Each channel is limited to max first and then to min, so where a min channel exceeds the max
	/// channel the min value wins.
	/// </summary>
	public static void Clamp(ref ByteColor value, ref ByteColor min, ref ByteColor max, out ByteColor result)
	{
		byte alpha = value.Alpha;
		alpha = alpha > max.Alpha ? max.Alpha : alpha;
		alpha = alpha < min.Alpha ? min.Alpha : alpha;

		byte red = value.Red;
		red = red > max.Red ? max.Red : red;
		red = red < min.Red ? min.Red : red;

		byte green = value.Green;
		green = green > max.Green ? max.Green : green;
		green = green < min.Green ? min.Green : green;

		byte blue = value.Blue;
		blue = blue > max.Blue ? max.Blue : blue;
		blue = blue < min.Blue ? min.Blue : blue;

		result = new ByteColor(red, green, blue, alpha);
	}

	public static ByteColor Clamp(ByteColor value, ByteColor min, ByteColor max)
	{
		Clamp(ref value, ref min, ref max, out ByteColor result);
		return result;
	}

	/// <summary>
	/// Each channel is interpolated separately through MathHelpers.Lerp with the same amount.
	/// </summary>
	public static void Lerp(ref ByteColor start, ref ByteColor end, float amount, out ByteColor result)
	{
		result.Blue = MathHelpers.Lerp(start.Blue, end.Blue, amount);
		result.Green = MathHelpers.Lerp(start.Green, end.Green, amount);
		result.Red = MathHelpers.Lerp(start.Red, end.Red, amount);
		result.Alpha = MathHelpers.Lerp(start.Alpha, end.Alpha, amount);
	}

	public static ByteColor Lerp(ByteColor start, ByteColor end, float amount)
	{
		Lerp(ref start, ref end, amount, out ByteColor result);
		return result;
	}

	public static void LerpClamped(ref ByteColor start, ref ByteColor end, float amount, out ByteColor result)
	{
		// The amount is reshaped by MathHelpers.SmoothStep before the per-channel Lerp, so the
		// result follows the reshaped amount, not the raw one.
		amount = MathHelpers.SmoothStep(amount);
		Lerp(ref start, ref end, amount, out result);
	}

	public static ByteColor LerpClamped(ByteColor start, ByteColor end, float amount)
	{
		LerpClamped(ref start, ref end, amount, out ByteColor result);
		return result;
	}

	/// <summary>
	/// Takes the larger value per channel, so the result can mix both inputs: red and green of (10,
	/// 200) and (50, 100) give (50, 200).
	/// </summary>
	public static void Max(ref ByteColor left, ref ByteColor right, out ByteColor result)
	{
		result.Alpha = left.Alpha > right.Alpha ? left.Alpha : right.Alpha;
		result.Red = left.Red > right.Red ? left.Red : right.Red;
		result.Green = left.Green > right.Green ? left.Green : right.Green;
		result.Blue = left.Blue > right.Blue ? left.Blue : right.Blue;
	}

	public static ByteColor Max(ByteColor left, ByteColor right)
	{
		Max(ref left, ref right, out ByteColor result);
		return result;
	}

	public static void Min(ref ByteColor left, ref ByteColor right, out ByteColor result)
	{
		result.Alpha = left.Alpha < right.Alpha ? left.Alpha : right.Alpha;
		result.Red = left.Red < right.Red ? left.Red : right.Red;
		result.Green = left.Green < right.Green ? left.Green : right.Green;
		result.Blue = left.Blue < right.Blue ? left.Blue : right.Blue;
	}

	public static ByteColor Min(ByteColor left, ByteColor right)
	{
		Min(ref left, ref right, out ByteColor result);
		return result;
	}

	/// <summary>
	/// Moves each color channel toward or away from 0.5 in 0..1 space and keeps alpha. Contrast 0
	/// gives 127 everywhere, and a channel of 255 at contrast 2 reaches 1.5, which ToByte clamps to
	/// 255.
	/// </summary>
	public static void Contrast(ref ByteColor value, float contrast, out ByteColor result)
	{
		result.Alpha = value.Alpha;
		result.Red = ToByte(0.5f + contrast * (value.Red / 255f - 0.5f));
		result.Green = ToByte(0.5f + contrast * (value.Green / 255f - 0.5f));
		result.Blue = ToByte(0.5f + contrast * (value.Blue / 255f - 0.5f));
	}

	public static ByteColor Contrast(ByteColor value, float contrast)
	{
		return new ByteColor(
			ToByte(0.5f + contrast * (value.Red / 255f - 0.5f)),
			ToByte(0.5f + contrast * (value.Green / 255f - 0.5f)),
			ToByte(0.5f + contrast * (value.Blue / 255f - 0.5f)),
			value.Alpha);
	}

	public static void Saturate(ref ByteColor value, float saturation, out ByteColor result)
	{
		// Grey is a weighted sum of the channels in 0..1 with weights 0.2125, 0.7154 and 0.0721,
		// which add up to 1.
		float grey = value.Red / 255f * 0.2125f + value.Green / 255f * 0.7154f + value.Blue / 255f * 0.0721f;

		result.Alpha = value.Alpha;
		// Each channel moves away from grey by the saturation factor: 0 gives grey, 1 gives back
		// the input up to truncation, and values above 1 push further, with ToByte clamping.
		result.Red = ToByte(grey + saturation * (value.Red / 255f - grey));
		result.Green = ToByte(grey + saturation * (value.Green / 255f - grey));
		result.Blue = ToByte(grey + saturation * (value.Blue / 255f - grey));
	}

	public static ByteColor Saturate(ByteColor value, float saturation)
	{
		float grey = value.Red / 255f * 0.2125f + value.Green / 255f * 0.7154f + value.Blue / 255f * 0.0721f;

		return new ByteColor(
			ToByte(grey + saturation * (value.Red / 255f - grey)),
			ToByte(grey + saturation * (value.Green / 255f - grey)),
			ToByte(grey + saturation * (value.Blue / 255f - grey)),
			value.Alpha);
	}

	public static void Premultiply(ref ByteColor value, out ByteColor result)
	{
		// Dividing alpha by 255 * 255 = 65025 leaves a fraction that ToByte scales by 255 again,
		// so each channel becomes channel * alpha / 255, truncated. Red 200 at Alpha 128 gives
		// 100.
		float factor = value.Alpha / 65025f;

		result.Alpha = value.Alpha;
		result.Red = ToByte(value.Red * factor);
		result.Green = ToByte(value.Green * factor);
		result.Blue = ToByte(value.Blue * factor);
	}

	public static ByteColor Premultiply(ByteColor value)
	{
		Premultiply(ref value, out ByteColor result);
		return result;
	}

	/// <summary>
	/// These are the same wrapping byte sums as Add.
	/// </summary>
	public static ByteColor operator +(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red + right.Red), (byte)(left.Green + right.Green), (byte)(left.Blue + right.Blue), (byte)(left.Alpha + right.Alpha));
	}

	public static ByteColor operator +(ByteColor value)
	{
		return value;
	}

	public static ByteColor operator -(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red - right.Red), (byte)(left.Green - right.Green), (byte)(left.Blue - right.Blue), (byte)(left.Alpha - right.Alpha));
	}

	public static ByteColor operator -(ByteColor value)
	{
		return new ByteColor((float)(-value.Red), (float)(-value.Green), (float)(-value.Blue), (float)(-value.Alpha));
	}

	/// <summary>
	/// This uses the same direct cast as Scale, and the float may be on either side.
	/// </summary>
	public static ByteColor operator *(float scale, ByteColor value)
	{
		return new ByteColor((byte)(value.Red * scale), (byte)(value.Green * scale), (byte)(value.Blue * scale), (byte)(value.Alpha * scale));
	}

	public static ByteColor operator *(ByteColor value, float scale)
	{
		return new ByteColor((byte)(value.Red * scale), (byte)(value.Green * scale), (byte)(value.Blue * scale), (byte)(value.Alpha * scale));
	}

	public static ByteColor operator *(ByteColor left, ByteColor right)
	{
		return new ByteColor((byte)(left.Red * right.Red / 255f), (byte)(left.Green * right.Green / 255f), (byte)(left.Blue * right.Blue / 255f), (byte)(left.Alpha * right.Alpha / 255f));
	}

	/// <summary>
	/// Compares all four bytes through ComponentsEqual.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(ByteColor a, ByteColor b)
	{
		return a.ComponentsEqual(ref b);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(ByteColor a, ByteColor b)
	{
		return a.ComponentsEqual(ref b) == false;
	}

	public static explicit operator ColorRgb(ByteColor value)
	{
		return new ColorRgb(value.Red / 255f, value.Green / 255f, value.Blue / 255f);
	}

	public static explicit operator FloatVector3(ByteColor value)
	{
		return new FloatVector3(value.Red / 255f, value.Green / 255f, value.Blue / 255f);
	}

	public static explicit operator FloatArrayBuffer(ByteColor value)
	{
		return new FloatArrayBuffer(value.Red / 255f, value.Green / 255f, value.Blue / 255f, value.Alpha / 255f);
	}

	/// <summary>
	/// Passes all four channels, each divided by 255, to EdgeInsets in red, green, blue, alpha
	/// order.
	/// </summary>
	public static explicit operator EdgeInsets(ByteColor value)
	{
		return new EdgeInsets(value.Red / 255f, value.Green / 255f, value.Blue / 255f, value.Alpha / 255f);
	}

	/// <summary>
	/// Alpha is fixed at 1f, which ToByte turns into 255, and the three fields read map to red,
	/// green and blue.
	/// </summary>
	public static explicit operator ByteColor(FloatVector3 value)
	{
		return new ByteColor(value.dje_zP8MFKSSY_ejd, value.dje_z39QLZFY4_ejd, value.dje_zJM9UTCX6_ejd, 1f);
	}

	public static explicit operator ByteColor(ColorRgb value)
	{
		return new ByteColor(value.Red, value.Green, value.Blue, 1f);
	}

	public static explicit operator ByteColor(FloatArrayBuffer value)
	{
		return new ByteColor(value.dje_zP8MFKSSY_ejd, value.dje_z39QLZFY4_ejd, value.dje_zJM9UTCX6_ejd, value.dje_z883H79R3_ejd);
	}

	public static explicit operator ByteColor(EdgeInsets value)
	{
		return new ByteColor(value.dje_z3N3NFRA3_ejd, value.dje_zVGGXPPEM_ejd, value.dje_z4CKNCVDF_ejd, value.dje_zNRFBEJ2H_ejd);
	}

	public static implicit operator ByteColor(Rgba value)
	{
		return new ByteColor(value.rjp, value.rjq, value.rjr, value.rjs);
	}

	public static implicit operator Rgba(ByteColor value)
	{
		return new Rgba(value.Red, value.Green, value.Blue, value.Alpha);
	}

	/// <summary>
	/// Packs as 0xAARRGGBB through PackArgb, and the cast from int unpacks the same layout, so the
	/// two round-trip.
	/// </summary>
	public static explicit operator int(ByteColor value)
	{
		return value.PackArgb();
	}

	public static explicit operator ByteColor(int value)
	{
		return new ByteColor(value);
	}

	public override string ToString()
	{
		return Format(CultureInfo.CurrentCulture);
	}

	public string Format(string format)
	{
		return ToString(format, CultureInfo.CurrentCulture);
	}

	/// <summary>
	/// Fills a string-table template with the byte values in Alpha, Red, Green, Blue order.
	/// </summary>
	public string Format(IFormatProvider formatProvider)
	{
		return string.Format(formatProvider, StringTable.GetString(873905768), Alpha, Red, Green, Blue);
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		// A null format falls back to the provider-only form. Otherwise each byte is formatted
		// with the given format before filling the same template.
		if (format == null)
			return Format(formatProvider);

		return string.Format(formatProvider, StringTable.GetString(873905768),
			Alpha.ToString(format, formatProvider),
			Red.ToString(format, formatProvider),
			Green.ToString(format, formatProvider),
			Blue.ToString(format, formatProvider));
	}

	public override int GetHashCode()
	{
		// Mixes the channels with multiplier 397 and XOR, so colors equal under ComponentsEqual
		// always hash the same.
		return ((Blue.GetHashCode() * 397 ^ Green.GetHashCode()) * 397 ^ Red.GetHashCode()) * 397 ^ Alpha.GetHashCode();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool ComponentsEqual(ref ByteColor other)
	{
		return Red == other.Red && Green == other.Green && Blue == other.Blue && Alpha == other.Alpha;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool Equals(ByteColor other)
	{
		return ComponentsEqual(ref other);
	}

	public override bool Equals(object obj)
	{
		// Null or any other type returns false.
		if (!(obj is ByteColor other))
			return false;

		return ComponentsEqual(ref other);
	}

	/// <summary>
	/// Scales by 255, truncates toward zero and clamps to 0..255, so 0.999f gives 254, 1.5f gives
	/// 255 and -0.1f gives 0.
	/// </summary>
	private static byte ToByte(float component)
	{
		int value = (int)(component * 255f);
		return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
	}

	/// <summary>
	/// Reinterprets the four bytes in place through pointers, in memory order Blue, Green, Red,
	/// Alpha, and maps no field by name.
	/// </summary>
	public static implicit operator ByteQuad(ByteColor value)
	{
		return *(ByteQuad*)(&value);
	}

	/// <summary>
	/// The reverse reinterpretation, where the four bytes read from ByteQuad become Blue, Green,
	/// Red, Alpha.
	/// </summary>
	public static implicit operator ByteColor(ByteQuad value)
	{
		return *(ByteColor*)(&value);
	}
}
