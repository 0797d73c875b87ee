/*
 * Holds a colour as three float components and offers component-wise arithmetic, blending,
 * clamping and packing to 32-bit integers. Most operations come in two forms: one writes into a
 * ref/out result, and a by-value form either repeats the arithmetic or calls the ref form.
 * Equality compares components exactly. Conversions to FloatVector3 and bfi let the same three
 * floats move between vector and colour types.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout with 4-byte packing keeps Red, Green and Blue contiguous in that order, and
/// the pointer casts to and from bfi rely on that.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct ColorRgb : IEquatable<ColorRgb>, IFormattable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Red;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Green;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Blue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly ColorRgb Black = new ColorRgb(0f, 0f, 0f);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly ColorRgb White = new ColorRgb(1, 1, 1);
    /// <summary>
    /// Indices 0, 1 and 2 map to Red, Green and Blue. Any other index throws
    /// ArgumentOutOfRangeException in both the getter and the setter.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Component")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return Red;
                case 1:
                    return Green;
                case 2:
                    return Blue;
            }
            throw new ArgumentOutOfRangeException(StringTable.lha(873905890), StringTable.lha(873905897));
        }

        set
        {
            switch (index)
            {
                case 0:
                    Red = value;
                    break;
                case 1:
                    Green = value;
                    break;
                case 2:
                    Blue = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(StringTable.lha(873905954), StringTable.lha(873905897));
            }
        }
    }


    public ColorRgb(float value)
    {
        Red = Green = Blue = value;
    }

    public ColorRgb(float x, float y, float z)
    {
        this.Red = x;
        this.Green = y;
        this.Blue = z;
    }

    public ColorRgb(FloatVector3 r)
    {
        Red = r.dje_zP8MFKSSY_ejd;
        Green = r.dje_z39QLZFY4_ejd;
        Blue = r.dje_zJM9UTCX6_ejd;
    }

    /// <summary>
    /// Reads red from bits 0-7, green from bits 8-15 and blue from bits 16-23, each scaled to 0..1.
    /// Bits 24-31 are ignored. For example, 0x0000FF gives (1, 0, 0).
    /// </summary>
    public ColorRgb(int rgb)
    {
        Blue = (rgb >> 16 & 255) / 255f;
        Green = (rgb >> 8 & 255) / 255f;
        Red = (rgb & 255) / 255f;
    }

    /// <summary>
    /// The array must hold exactly three elements. A null array throws ArgumentNullException and
    /// any other length throws ArgumentOutOfRangeException.
    /// </summary>
    public ColorRgb(float[] v)
    {
        if (v == null)
            throw new ArgumentNullException(StringTable.lha(873905738));

        if (v.Length != 3)
            throw new ArgumentOutOfRangeException(StringTable.lha(873905841), StringTable.lha(873905852));

        Red = v[0];
        Green = v[1];
        Blue = v[2];
    }

    /// <summary>
    /// Packs in the same byte order the int constructor reads, with 255 in the top byte. Each
    /// component is multiplied by 255 and truncated, so 0.5 becomes 127 and reads back through the
    /// int constructor as about 0.498.
    /// </summary>
    public int ToRgbaInt()
    {
        uint rb = ((uint)(Red * 255f)) & 0xff;
        uint gb = ((uint)(Green * 255f)) & 0xff;
        uint bb = ((uint)(Blue * 255f)) & 0xff;

        return (int)rb | ((int)gb << 8) | ((int)bb << 16) | (255 << 24);
    }

    /// <summary>
    /// Uses the same scaling as ToRgbaInt but puts red in bits 16-23 and blue in bits 0-7, so (1,
    /// 0, 0) packs as 0xFFFF0000.
    /// </summary>
    public int ToArgbInt()
    {
        uint rb = ((uint)(Red * 255f)) & 0xff;
        uint gb = ((uint)(Green * 255f)) & 0xff;
        uint bb = ((uint)(Blue * 255f)) & 0xff;

        return (int)bb | ((int)gb << 8) | ((int)rb << 16) | (255 << 24);
    }

    public FloatVector3 ToVector()
    {
        return new FloatVector3(Red, Green, Blue);
    }

    public float[] ToArray()
    {
        return new float[] { Red, Green, Blue };
    }

    public static void Add(ref ColorRgb a, ref ColorRgb b, out ColorRgb result)
    {
        result.Red = a.Red + b.Red;
        result.Green = a.Green + b.Green;
        result.Blue = a.Blue + b.Blue;
    }

    public static ColorRgb Add(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red + b.Red, a.Green + b.Green, a.Blue + b.Blue);
    }

    public static void Subtract(ref ColorRgb a, ref ColorRgb b, out ColorRgb result)
    {
        result.Red = a.Red - b.Red;
        result.Green = a.Green - b.Green;
        result.Blue = a.Blue - b.Blue;
    }
    public static ColorRgb Subtract(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red - b.Red, a.Green - b.Green, a.Blue - b.Blue);
    }
    public static void Multiply(ref ColorRgb a, ref ColorRgb b, out ColorRgb result)
    {
        result.Red = a.Red * b.Red;
        result.Green = a.Green * b.Green;
        result.Blue = a.Blue * b.Blue;
    }
    public static ColorRgb Multiply(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red * b.Red, a.Green * b.Green, a.Blue * b.Blue);
    }
    public static void Scale(ref ColorRgb a, float b, out ColorRgb result)
    {
        result.Red = a.Red * b;
        result.Green = a.Green * b;
        result.Blue = a.Blue * b;
    }

    public static ColorRgb Scale(ColorRgb a, float b)
    {
        return new ColorRgb(a.Red * b, a.Green * b, a.Blue * b);
    }

    public static void Complement(ref ColorRgb a, out ColorRgb result)
    {
        result.Red = 1f - a.Red;
        result.Green = 1f - a.Green;
        result.Blue = 1f - a.Blue;
    }

    public static ColorRgb Complement(ColorRgb a)
    {
        return new ColorRgb(1f - a.Red, 1f - a.Green, 1f - a.Blue);
    }

    /// <summary>
    /// Each component is first capped at max and then raised to min. When a min component is
    /// greater than its max component, the min value wins.
    /// </summary>
    public static void Clamp(ref ColorRgb value1, ref ColorRgb min, ref ColorRgb max, out ColorRgb result)
    {
        float x = value1.Red;
        x = (x > max.Red) ? max.Red : x;
        x = (x < min.Red) ? min.Red : x;

        float y = value1.Green;
        y = (y > max.Green) ? max.Green : y;
        y = (y < min.Green) ? min.Green : y;

        float z = value1.Blue;
        z = (z > max.Blue) ? max.Blue : z;
        z = (z < min.Blue) ? min.Blue : z;

        result = new ColorRgb(x, y, z);
    }

    public static ColorRgb Clamp(ColorRgb a, ColorRgb min, ColorRgb max)
    {
        ColorRgb result;
        Clamp(ref a, ref min, ref max, out result);
        return result;
    }

    public static void Lerp(ref ColorRgb start, ref ColorRgb end, float amount, out ColorRgb result)
    {
        result.Red = MathHelpers.Lerp(start.Red, end.Red, amount);
        result.Green = MathHelpers.Lerp(start.Green, end.Green, amount);
        result.Blue = MathHelpers.Lerp(start.Blue, end.Blue, amount);
    }

    public static ColorRgb Lerp(ColorRgb a, ColorRgb b, float amount)
    {
        ColorRgb result;
        Lerp(ref a, ref b, amount, out result);
        return result;
    }

    /// <summary>
    /// Passes amount through MathHelpers.SmoothStep and blends with the returned value rather than
    /// with amount itself.
    /// </summary>
    public static void LerpClamped(ref ColorRgb start, ref ColorRgb end, float amount, out ColorRgb result)
    {
        amount = MathHelpers.SmoothStep(amount);
        Lerp(ref start, ref end, amount, out result);
    }
    public static ColorRgb LerpClamped(ColorRgb start, ColorRgb end, float amount)
    {
        ColorRgb result;
        LerpClamped(ref start, ref end, amount, out result);
        return result;
    }

    public static void Max(ref ColorRgb a, ref ColorRgb b, out ColorRgb result)
    {
        result.Red = a.Red > b.Red ? a.Red : b.Red;
        result.Green = a.Green > b.Green ? a.Green : b.Green;
        result.Blue = a.Blue > b.Blue ? a.Blue : b.Blue;
    }

    public static ColorRgb Max(ColorRgb a, ColorRgb b)
    {
        ColorRgb result;
        Max(ref a, ref b, out result);
        return result;
    }


    public static void Min(ref ColorRgb a, ref ColorRgb b, out ColorRgb result)
    {
        result.Red = a.Red < b.Red ? a.Red : b.Red;
        result.Green = a.Green < b.Green ? a.Green : b.Green;
        result.Blue = a.Blue < b.Blue ? a.Blue : b.Blue;
    }
    public static ColorRgb Min(ColorRgb a, ColorRgb b)
    {
        ColorRgb result;
        Min(ref a, ref b, out result);
        return result;
    }

    /// <summary>
    /// Scales each component's distance from 0.5 by b. With b = 1 the colour is unchanged, with b =
    /// 0 every component becomes 0.5, and with b = 2 a component of 0.75 becomes 1.0.
    /// </summary>
    public static void Contrast(ref ColorRgb a, float b, out ColorRgb result)
    {
        result.Red = 0.5f + b * (a.Red - 0.5f);
        result.Green = 0.5f + b * (a.Green - 0.5f);
        result.Blue = 0.5f + b * (a.Blue - 0.5f);
    }

    public static ColorRgb Contrast(ColorRgb a, float b)
    {
        return new ColorRgb(0.5f + b * (a.Red - 0.5f), 0.5f + b * (a.Green - 0.5f), 0.5f + b * (a.Blue - 0.5f));
    }

    /// <summary>
    /// Blends between a weighted grey and the original colour. The weights sum to 1, so white stays
    /// white. With b = 0 the result is pure grey, with b = 1 it is the input, and b above 1 pushes
    /// components further from grey.
    /// </summary>
    public static void Desaturate(ref ColorRgb a, float b, out ColorRgb result)
    {
        float grey = (a.Red * 0.2125f) + (a.Green * 0.7154f) + (a.Blue * 0.0721f);

        result.Red = grey + b * (a.Red - grey);
        result.Green = grey + b * (a.Green - grey);
        result.Blue = grey + b * (a.Blue - grey);
    }

    /// <summary>
    /// Repeats the ref overload's arithmetic instead of calling it, so any change to the weights
    /// must be made in both places.
    /// </summary>
    public static ColorRgb Desaturate(ColorRgb a, float b)
    {
        float grey = (a.Red * 0.2125f) + (a.Green * 0.7154f) + (a.Blue * 0.0721f);

        return new ColorRgb(grey + b * (a.Red - grey), grey + b * (a.Green - grey), grey + b * (a.Blue - grey));
    }

    public static void Multiply(ref ColorRgb a, float b, out ColorRgb result)
    {
        result.Red = a.Red * b;
        result.Green = a.Green * b;
        result.Blue = a.Blue * b;
    }

    public static ColorRgb Multiply(ColorRgb a, float b)
    {
        ColorRgb result;
        Multiply(ref a, b, out result);
        return result;
    }



    public static ColorRgb operator +(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red + b.Red, a.Green + b.Green, a.Blue + b.Blue);
    }
    public static ColorRgb operator +(ColorRgb a)
    {
        return a;
    }
    public static ColorRgb operator -(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red - b.Red, a.Green - b.Green, a.Blue - b.Blue);
    }
    public static ColorRgb operator -(ColorRgb a)
    {
        return new ColorRgb(-a.Red, -a.Green, -a.Blue);
    }
    public static ColorRgb operator *(float a, ColorRgb b)
    {
        return new ColorRgb(b.Red * a, b.Green * a, b.Blue * a);
    }
    public static ColorRgb operator *(ColorRgb a, float b)
    {
        return new ColorRgb(a.Red * b, a.Green * b, a.Blue * b);
    }
    public static ColorRgb operator *(ColorRgb a, ColorRgb b)
    {
        return new ColorRgb(a.Red * b.Red, a.Green * b.Green, a.Blue * b.Blue);
    }
    /// <summary>
    /// Compares all three components as exact floats. A NaN component makes the colour unequal even
    /// to itself.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(ColorRgb a, ColorRgb b)
    {
        return a.ComponentsEqual(ref b);
    }
    [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(ColorRgb a, ColorRgb b)
    {
        return !a.ComponentsEqual(ref b);
    }
    /// <summary>
    /// Passes the three components with 1.0 as the fourth value.
    /// </summary>
    public static explicit operator dje_zA2FF6KM8S2R6MF2_ejd(ColorRgb a)
    {
        return new dje_zA2FF6KM8S2R6MF2_ejd(a.Red, a.Green, a.Blue, 1.0f);
    }
    public static implicit operator FloatVector3(ColorRgb a)
    {
        return new FloatVector3(a.Red, a.Green, a.Blue);
    }
    /// <summary>
    /// The implicit conversions run in both directions, so a FloatVector3 and a ColorRgb can stand
    /// in for each other without a cast.
    /// </summary>
    public static implicit operator ColorRgb(FloatVector3 a)
    {
        return new ColorRgb(a.dje_zP8MFKSSY_ejd, a.dje_z39QLZFY4_ejd, a.dje_zJM9UTCX6_ejd);
    }
    public static explicit operator ColorRgb(int rgb)
    {
        return new ColorRgb(rgb);
    }
    /// <summary>
    /// Uses the current culture, so the decimal separator depends on machine settings.
    /// </summary>
    public override string ToString()
    {
        return Format(CultureInfo.CurrentCulture);
    }

    public string FormatSpec(string format)
    {
        return ToString(format, CultureInfo.CurrentCulture);
    }

    public string Format(IFormatProvider formatProvider)
    {
        return string.Format(formatProvider, StringTable.lha(873905961), Red, Green, Blue);
    }

    /// <summary>
    /// A null format falls back to Format. Otherwise each component is formatted with format first,
    /// and the three strings fill the same table pattern.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        if (format is null)
            return Format(formatProvider);

        return string.Format(formatProvider, StringTable.lha(873905961), Red.ToString(format, formatProvider), Green.ToString(format, formatProvider), Blue.ToString(format, formatProvider));
    }

    /// <summary>
    /// Multiplying by 397 between steps makes component order affect the hash.
    /// </summary>
    public override int GetHashCode()
    {
        return (Red.GetHashCode() * 397 ^ Green.GetHashCode()) * 397 ^ Blue.GetHashCode();
    }
    [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ComponentsEqual(ref ColorRgb value)
    {
        return Red == value.Red && Green == value.Green && Blue == value.Blue;
    }

    [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(ColorRgb value)
    {
        return ComponentsEqual(ref value);
    }

    /// <summary>
    /// Returns false for null and for any boxed value that is not a ColorRgb.
    /// </summary>
    public override bool Equals(object value)
    {
        if (!(value is ColorRgb))
            return false;
        ColorRgb v = (ColorRgb)value;
        return ComponentsEqual(ref v);
    }

    /// <summary>
    /// Reinterprets the struct's memory as bfi without converting fields. This is correct only
    /// while bfi has the same layout as three packed floats.
    /// </summary>
    public unsafe static implicit operator bfi(ColorRgb v)
    {
        return *(bfi*)&v;
    }
    /// <summary>
    /// The reverse reinterpretation, which carries the same layout requirement.
    /// </summary>
    public unsafe static implicit operator ColorRgb(bfi v)
    {
        return *(ColorRgb*)&v;
    }
}
