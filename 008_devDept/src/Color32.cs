using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Represents a 32-bit color with blue, green, red and alpha bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct Color32 : IEquatable<Color32>, IFormattable
{
    /// <summary>
    /// Field order fixes the memory layout, with Blue at the lowest address and Alpha at the
    /// highest. On a little-endian machine the four bytes read as an int equal ToArgb. The
    /// byte-array constructor, the indexer, ToBytes and the NativeResult conversions all depend on
    /// this order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Blue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Green;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Red;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Alpha;

    /// <summary>
    /// Constructs a new Color32. Initializes all components to <paramref name="value"/>.
    /// </summary>
    /// <param name="value">Value to initialize each component to.</param>
    public Color32(byte value)
    {
        // Alpha is set too, so this gives a grey whose opacity equals its brightness. An int
        // literal such as 255 binds to the int overload instead, so cast to byte to reach this
        // one.
        this.Alpha = this.Red = this.Green = this.Blue = value;
    }

    /// <summary>
    /// Constructs a new Color32 by converting from a float.
    /// </summary>
    /// <param name="value">Value to initialize each component to.</param>
    public Color32(float value)
    {
        // Convert clamps and truncates: 1.0 gives 255, 0.5 gives 127 and anything below 0 gives 0.
        // Alpha is converted the same way.
        this.Alpha = this.Red = this.Green = this.Blue = Convert(value);
    }

    /// <summary>
    /// Constructs a new Color32 from bytes.
    /// </summary>
    /// <param name="red">Red component.</param>
    /// <param name="green">Green component.</param>
    /// <param name="blue">Blue component.</param>
    /// <param name="alpha">Alpha component.</param>
    public Color32(byte red, byte green, byte blue, byte alpha)
    {
        this.Red = red;
        this.Green = green;
        this.Blue = blue;
        this.Alpha = alpha;
    }

    /// <summary>
    /// Constructs a new Color32 by converting from floats.
    /// </summary>
    /// <param name="red">Red component.</param>
    /// <param name="green">Green component.</param>
    /// <param name="blue">Blue component.</param>
    /// <param name="alpha">Alpha component.</param>
    public Color32(float red, float green, float blue, float alpha)
    {
        this.Red = Convert(red);
        this.Green = Convert(green);
        this.Blue = Convert(blue);
        this.Alpha = Convert(alpha);
    }

    /// <summary>
    /// Constructs a new Color32.
    /// </summary>
    /// <param name="value">The color to get all components from.</param>
    public Color32(ColorValue value)
    {
        this.Red = Convert(value.Red);
        this.Green = Convert(value.Green);
        this.Blue = Convert(value.Blue);
        this.Alpha = Convert(value.Alpha);
    }

    /// <summary>
    /// Constructs a new Color32.
    /// </summary>
    /// <param name="rgb">The vector to get red, green and blue from.</param>
    /// <param name="alpha">Alpha component.</param>
    public Color32(Vector3 rgb, float alpha)
    {
        this.Red = Convert(rgb.X);
        this.Green = Convert(rgb.Y);
        this.Blue = Convert(rgb.Z);
        this.Alpha = Convert(alpha);
    }

    /// <summary>
    /// Constructs a new Color32 from an unsigned integer.
    /// </summary>
    /// <param name="intValue">Packed ARGB value.</param>
    public Color32(uint intValue)
    {
        // mask off 8 bits per component
        Alpha = (byte)(intValue >> 3 * 8);
        // Each shift brings one channel to the low byte and the byte cast drops the rest:
        // 0x80FF4020 gives Alpha 0x80, Red 0xFF, Green 0x40, Blue 0x20.
        Red = (byte)(intValue >> 2 * 8);
        Green = (byte)(intValue >> 1 * 8);
        Blue = (byte)(intValue >> 0 * 8);
    }

    /// <summary>
    /// Constructs a new Color32 from a signed integer.
    /// </summary>
    /// <param name="intValue">Packed ARGB value.</param>
    public Color32(int intValue)
    {
        // mask off 8 bits per component
        Alpha = (byte)(intValue >> 3 * 8);
        // Shifting a negative value fills with sign bits, but the byte cast discards them. The
        // result matches the uint overload bit for bit, and -1 gives 255 in all four channels.
        Red = (byte)(intValue >> 2 * 8);
        Green = (byte)(intValue >> 1 * 8);
        Blue = (byte)(intValue >> 0 * 8);
    }

    /// <summary>
    /// Constructs a new Color32 from a float array.
    /// </summary>
    /// <param name="array">Values to initialize to.</param>
    public Color32(float[] array)
    {
        if (array == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984714477));
        }
        // Exactly four values are required; there is no default alpha for a three-element array.
        if (array.Length != 4)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984714470), ResourceStrings.GetString(984714395));
        }

        // Element order is Blue, Green, Red, Alpha, matching the fields and ToBytes rather than
        // the red-first order of the four-float constructor.
        Blue = Convert(array[0]);
        Green = Convert(array[1]);
        Red = Convert(array[2]);
        Alpha = Convert(array[3]);
    }

    /// <summary>
    /// Constructs a new Color32 from a byte array.
    /// </summary>
    /// <param name="array">Values to initialize to.</param>
    public Color32(byte[] array)
    {
        if (array == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984714580));
        }
        if (array.Length != 4)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984714569), ResourceStrings.GetString(984714395));
        }

        // Same Blue, Green, Red, Alpha order as the fields, so the output of ToBytes round-trips
        // through this constructor.
        Blue = array[0];
        Green = array[1];
        Red = array[2];
        Alpha = array[3];
    }

    /// <summary>
    /// Gets the component at the given index.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte this[int index]
    {
        get
        {
            // Index order follows the memory layout: 0 is Blue and 3 is Alpha. Any other index
            // throws instead of wrapping.
            switch (index)
            {
                case 0:
                    return Blue;
                case 1:
                    return Green;
                case 2:
                    return Red;
                case 3:
                    return Alpha;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984714562), ResourceStrings.GetString(984714615));
            }
        }
        set
        {
            switch (index)
            {
                case 0:
                    Blue = value;
                    return;
                case 1:
                    Green = value;
                    return;
                case 2:
                    Red = value;
                    return;
                case 3:
                    Alpha = value;
                    return;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984714559), ResourceStrings.GetString(984714615));
            }
        }
    }

    /// <summary>
    /// Packs the color to an int as ARGB.
    /// </summary>
    /// <returns>The ARGB color as an int.</returns>
    public int ToArgb()
    {
        int value = Blue;
        value |= Green << 8;
        value |= Red << 16;
        // Alpha above 127 sets the sign bit, so opaque colours pack to negative values; opaque
        // white is -1.
        value |= Alpha << 24;
        return value;
    }

    /// <summary>
    /// Packs the color to an int as ABGR.
    /// </summary>
    /// <returns>The ABGR color as an int.</returns>
    public int ToAbgr()
    {
        // Red and Blue swap places compared with ToArgb, so opaque red packs to 0xFF0000FF here
        // and to 0xFFFF0000 there.
        int value = Red;
        value |= Green << 8;
        value |= Blue << 16;
        value |= Alpha << 24;
        return value;
    }

    /// <summary>
    /// Converts the color to a <see cref="Vector3"/>. 1.0 corresponds to 255.
    /// </summary>
    public Vector3 ToRgbVector()
    {
        return new Vector3(Red / 255f, Green / 255f, Blue / 255f);
    }

    /// <summary>
    /// Converts the color to a <see cref="Color3f"/>. 1.0 corresponds to 255.
    /// </summary>
    public Color3f ToRgbFloat()
    {
        return new Color3f(Red / 255f, Green / 255f, Blue / 255f);
    }

    /// <summary>
    /// Converts the color to a <see cref="ColorValue"/>. 1.0 corresponds to 255.
    /// </summary>
    public ColorValue ToRgbaFloat()
    {
        return new ColorValue(Red / 255f, Green / 255f, Blue / 255f, Alpha / 255f);
    }

    /// <summary>
    /// Converts the color to a byte array.
    /// </summary>
    /// <returns>The byte array from the color.</returns>
    public byte[] ToBytes()
    {
        return new byte[] { Blue, Green, Red, Alpha };
    }

    /// <summary>
    /// Evaluates lightness.
    /// </summary>
    /// <returns>The lightness of this color in the range 0.0 to 1.0</returns>
    public float GetLightness()
    {
        float max, min;

        float r = Red / 255f;
        float g = Green / 255f;
        float b = Blue / 255f;

        max = r;
        min = r;

        if (g > max)
            max = g;
        if (b > max)
            max = b;

        if (g < min)
            min = g;
        if (b < min)
            min = b;

        // HSL lightness is the mean of the largest and smallest channel: pure red (255, 0, 0)
        // gives 0.5 and white gives 1.0.
        return (max + min) / 2f;
    }

    /// <summary>
    /// Evaluates hue.
    /// </summary>
    /// <returns>The hue of this color in the range 0.0 (red) to 360 (red)</returns>
    public float GetHue()
    {
        // Greys have no hue. Returning early also keeps delta from being zero in the divisions
        // below.
        if (Red == Green && Green == Blue)
        {
            return 0;
        }

        float h = 0.0f;

        var r = Red / 255f;
        var g = Green / 255f;
        var b = Blue / 255f;

        float max = r;
        float min = r;

        if (g > max)
        {
            max = g;
        }

        if (b > max)
        {
            max = b;
        }

        if (g < min)
        {
            min = g;
        }

        if (b < min)
        {
            min = b;
        }

        float delta;
        delta = max - min;

        // Ties resolve in red, green, blue order. The offsets 0, 2 and 4 pick the 60-degree
        // sector: (0, 255, 0) gives 2 + 0, then 120 after scaling.
        if (r == max)
        {
            h = (g - b) / delta;
        }
        else if (g == max)
        {
            h = 2 + (b - r) / delta;
        }
        else if (b == max)
        {
            h = 4 + (r - g) / delta;
        }

        h *= 60;
        // Only the red branch can go negative, when blue exceeds green: (255, 0, 255) gives -60,
        // which wraps to 300.
        if (h < 0.0f)
        {
            h = h + 360;
        }

        return h;
    }

    /// <summary>
    /// Evaluates saturation.
    /// </summary>
    /// <returns>The saturation of this color in the range 0.0 to 1.0</returns>
    public float GetSaturation()
    {
        float max, min;
        float s = 0.0f;

        float r = Red / 255f;
        float g = Green / 255f;
        float b = Blue / 255f;

        max = r;
        min = r;

        if (g > max)
            max = g;
        if (b > max)
            max = b;

        if (g < min)
            min = g;
        if (b < min)
            min = b;

        // Equal max and min means a grey with saturation 0. This also keeps both denominators
        // below from being zero.
        if (max != min)
        {
            float l = (max + min) / 2;

            // HSL saturation uses a different denominator on each side of half lightness: (255, 0,
            // 0) has lightness 0.5 and gives 1 / 1 = 1.
            if (l <= .5)
                s = (max - min) / (max + min);
            else
                s = (max - min) / (2 - max - min);
        }

        return s;
    }

    /// <summary>
    /// Creates a color from a packed ARGB int.
    /// </summary>
    public static Color32 FromArgb(int value)
    {
        return new Color32(value);
    }

    /// <summary>
    /// Creates a color from a packed ARGB int.
    /// </summary>
    public static Color32 FromArgb(uint value)
    {
        return new Color32(value);
    }

    /// <summary>
    /// Creates a color from a packed ABGR int.
    /// </summary>
    public static Color32 FromAbgr(int value)
    {
        // Red comes from the low byte here, the reverse of FromArgb, so FromAbgr(c.ToAbgr())
        // returns c.
        return new Color32((byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
    }

    /// <summary>
    /// Creates a color from a packed ABGR int.
    /// </summary>
    public static Color32 FromAbgr(uint value)
    {
        return FromAbgr((int)value);
    }

    /// <summary>
    /// Adds two colors.
    /// </summary>
    public static void Add(ref Color32 left, ref Color32 right, out Color32 result)
    {
        // Byte sums wrap rather than saturate: 200 + 100 stores 44.
        result.Alpha = (byte)(left.Alpha + right.Alpha);
        result.Red = (byte)(left.Red + right.Red);
        result.Green = (byte)(left.Green + right.Green);
        result.Blue = (byte)(left.Blue + right.Blue);
    }

    /// <summary>
    /// Adds two colors.
    /// </summary>
    public static Color32 Add(Color32 left, Color32 right)
    {
        return new Color32(
            (byte)(left.Red + right.Red),
            (byte)(left.Green + right.Green),
            (byte)(left.Blue + right.Blue),
            (byte)(left.Alpha + right.Alpha));
    }

    /// <summary>
    /// Subtracts two colors.
    /// </summary>
    public static void Subtract(ref Color32 left, ref Color32 right, out Color32 result)
    {
        // Differences wrap rather than stop at zero: 10 - 20 stores 246.
        result.Alpha = (byte)(left.Alpha - right.Alpha);
        result.Red = (byte)(left.Red - right.Red);
        result.Green = (byte)(left.Green - right.Green);
        result.Blue = (byte)(left.Blue - right.Blue);
    }

    /// <summary>
    /// Subtracts two colors.
    /// </summary>
    public static Color32 Subtract(Color32 left, Color32 right)
    {
        return new Color32(
            (byte)(left.Red - right.Red),
            (byte)(left.Green - right.Green),
            (byte)(left.Blue - right.Blue),
            (byte)(left.Alpha - right.Alpha));
    }

    /// <summary>
    /// Modulates two colors.
    /// </summary>
    public static void Modulate(ref Color32 left, ref Color32 right, out Color32 result)
    {
        // Dividing by 255 makes white the identity (255 * 255 / 255 = 255). The quotient is
        // truncated, so 128 * 128 gives 64.
        result.Alpha = (byte)(left.Alpha * right.Alpha / 255f);
        result.Red = (byte)(left.Red * right.Red / 255f);
        result.Green = (byte)(left.Green * right.Green / 255f);
        result.Blue = (byte)(left.Blue * right.Blue / 255f);
    }

    /// <summary>
    /// Modulates two colors.
    /// </summary>
    public static Color32 Modulate(Color32 left, Color32 right)
    {
        // Shifting by 8 divides by 256 rather than 255, so 255 * 255 gives 254 here, while the ref
        // overload and the * operator give 255.
        return new Color32(
            (byte)((left.Red * right.Red) >> 8),
            (byte)((left.Green * right.Green) >> 8),
            (byte)((left.Blue * right.Blue) >> 8),
            (byte)((left.Alpha * right.Alpha) >> 8));
    }

    /// <summary>
    /// Scales the color by a factor.
    /// </summary>
    public static void Scale(ref Color32 left, float right, out Color32 result)
    {
        // The product is truncated, not rounded or clamped: 101 * 0.5 gives 50. Factors outside 0
        // to 1 do not pass through Convert, unlike the float constructors.
        result.Alpha = (byte)(left.Alpha * right);
        result.Red = (byte)(left.Red * right);
        result.Green = (byte)(left.Green * right);
        result.Blue = (byte)(left.Blue * right);
    }

    /// <summary>
    /// Scales the color by a factor.
    /// </summary>
    public static Color32 Scale(Color32 left, float right)
    {
        return new Color32(
            (byte)(left.Red * right),
            (byte)(left.Green * right),
            (byte)(left.Blue * right),
            (byte)(left.Alpha * right));
    }

    /// <summary>
    /// Inverts the color.
    /// </summary>
    public static void Invert(ref Color32 color, out Color32 result)
    {
        // Alpha is inverted as well, so an opaque colour becomes fully transparent.
        result.Alpha = (byte)(255 - color.Alpha);
        result.Red = (byte)(255 - color.Red);
        result.Green = (byte)(255 - color.Green);
        result.Blue = (byte)(255 - color.Blue);
    }

    /// <summary>
    /// Inverts the color.
    /// </summary>
    public static Color32 Invert(Color32 color)
    {
        return new Color32(
            (byte)(255 - color.Red),
            (byte)(255 - color.Green),
            (byte)(255 - color.Blue),
            (byte)(255 - color.Alpha));
    }

    /// <summary>
    /// Clamps the color between a low and high color.
    /// </summary>
    public static void Clamp(ref Color32 value, ref Color32 min, ref Color32 max, out Color32 result)
    {
        byte alpha = value.Alpha;
        // The upper bound is applied before the lower, so when a channel of min exceeds the same
        // channel of max, min wins.
        alpha = alpha > max.Alpha ? max.Alpha : alpha;
        alpha = alpha < min.Alpha ? min.Alpha : alpha;

        byte r = value.Red;
        r = r > max.Red ? max.Red : r;
        r = r < min.Red ? min.Red : r;

        byte g = value.Green;
        g = g > max.Green ? max.Green : g;
        g = g < min.Green ? min.Green : g;

        byte b = value.Blue;
        b = b > max.Blue ? max.Blue : b;
        b = b < min.Blue ? min.Blue : b;

        result = new Color32(r, g, b, alpha);
    }

    /// <summary>
    /// Clamps the color between a low and high color.
    /// </summary>
    public static Color32 Clamp(Color32 value, Color32 min, Color32 max)
    {
        Clamp(ref value, ref min, ref max, out var result);
        return result;
    }

    /// <summary>
    /// Linearly interpolates between two colors.
    /// </summary>
    public static void Lerp(ref Color32 left, ref Color32 right, float amount, out Color32 result)
    {
        result.Blue = FloatMath.Lerp(left.Blue, right.Blue, amount);
        result.Green = FloatMath.Lerp(left.Green, right.Green, amount);
        result.Red = FloatMath.Lerp(left.Red, right.Red, amount);
        result.Alpha = FloatMath.Lerp(left.Alpha, right.Alpha, amount);
    }

    /// <summary>
    /// Linearly interpolates between two colors.
    /// </summary>
    public static Color32 Lerp(Color32 left, Color32 right, float amount)
    {
        Lerp(ref left, ref right, amount, out var result);
        return result;
    }

    /// <summary>
    /// Interpolates between two colors with a smoothed amount.
    /// </summary>
    public static void LerpSaturated(ref Color32 left, ref Color32 right, float amount, out Color32 result)
    {
        // The amount is reshaped by SmoothStep first and then passed to the plain Lerp.
        amount = FloatMath.SmoothStep(amount);
        Lerp(ref left, ref right, amount, out result);
    }

    /// <summary>
    /// Interpolates between two colors with a smoothed amount.
    /// </summary>
    public static Color32 LerpSaturated(Color32 left, Color32 right, float amount)
    {
        LerpSaturated(ref left, ref right, amount, out var result);
        return result;
    }

    /// <summary>
    /// Returns a <see cref="Color32"/> whose components are the maximum between corresponding 
    /// components of two <see cref="Color32"/>s.
    /// </summary>
    public static void Max(ref Color32 left, ref Color32 right, out Color32 result)
    {
        result.Alpha = left.Alpha > right.Alpha ? left.Alpha : right.Alpha;
        result.Red = left.Red > right.Red ? left.Red : right.Red;
        result.Green = left.Green > right.Green ? left.Green : right.Green;
        result.Blue = left.Blue > right.Blue ? left.Blue : right.Blue;
    }

    /// <summary>
    /// Returns a <see cref="Color32"/> whose components are the maximum between corresponding 
    /// components of two <see cref="Color32"/>s.
    /// </summary>
    public static Color32 Max(Color32 left, Color32 right)
    {
        Max(ref left, ref right, out var result);
        return result;
    }

    /// <summary>
    /// Returns a <see cref="Color32"/> whose components are the minimum between corresponding 
    /// components of two <see cref="Color32"/>s.
    /// </summary>
    public static void Min(ref Color32 left, ref Color32 right, out Color32 result)
    {
        result.Alpha = left.Alpha < right.Alpha ? left.Alpha : right.Alpha;
        result.Red = left.Red < right.Red ? left.Red : right.Red;
        result.Green = left.Green < right.Green ? left.Green : right.Green;
        result.Blue = left.Blue < right.Blue ? left.Blue : right.Blue;
    }

    /// <summary>
    /// Returns a <see cref="Color32"/> whose components are the minimum between corresponding 
    /// components of two <see cref="Color32"/>s.
    /// </summary>
    public static Color32 Min(Color32 left, Color32 right)
    {
        Min(ref left, ref right, out var result);
        return result;
    }

    /// <summary>
    /// Adjusts the contrast of a <see cref="Color32"/>. 
    /// </summary>
    /// <param name="value">The source color.</param>
    /// <param name="contrast">A factor by which to adjust the contrast.</param>
    /// <param name="result">When the method completes, contains the adjusted <see cref="Color32"/>.</param>
    public static void Contrast(ref Color32 value, float contrast, out Color32 result)
    {
        result.Alpha = value.Alpha;
        // Channels pivot around 0.5 and Convert clamps and truncates the result. Contrast 0 gives
        // 127 in every channel, and contrast 2 turns 0.75 into 1.0 (255). Alpha is copied
        // unchanged.
        result.Red = Convert(0.5f + contrast * (value.Red / 255f - 0.5f));
        result.Green = Convert(0.5f + contrast * (value.Green / 255f - 0.5f));
        result.Blue = Convert(0.5f + contrast * (value.Blue / 255f - 0.5f));
    }

    /// <summary>
    /// Adjusts the contrast of a <see cref="Color32"/>. 
    /// </summary>
    /// <param name="value">The source color.</param>
    /// <param name="contrast">A factor by which to adjust the contrast.</param>
    /// <returns>The adjusted <see cref="Color32"/>.</returns>
    public static Color32 Contrast(Color32 value, float contrast)
    {
        return new Color32(
            Convert(0.5f + contrast * (value.Red / 255f - 0.5f)),
            Convert(0.5f + contrast * (value.Green / 255f - 0.5f)),
            Convert(0.5f + contrast * (value.Blue / 255f - 0.5f)),
            value.Alpha);
    }

    /// <summary>
    /// Adjusts the saturation of a <see cref="Color32"/>. 
    /// </summary>
    /// <param name="value">The source color.</param>
    /// <param name="saturation">A factor by which to adjust the saturation.</param>
    /// <param name="result">When the method completes, contains the adjusted <see cref="Color32"/>.</param>
    public static void Saturate(ref Color32 value, float saturation, out Color32 result)
    {
        // The weights sum to 1.0, so a grey input yields its own level as grey. Saturation 0 gives
        // that grey and 1 keeps the colour up to truncation. Values above 1 push channels away
        // from the grey until Convert clamps them.
        float grey = (value.Red / 255f * 0.2125f) + (value.Green / 255f * 0.7154f) + (value.Blue / 255f * 0.0721f);

        result.Alpha = value.Alpha;
        result.Red = Convert(grey + saturation * (value.Red / 255f - grey));
        result.Green = Convert(grey + saturation * (value.Green / 255f - grey));
        result.Blue = Convert(grey + saturation * (value.Blue / 255f - grey));
    }

    /// <summary>
    /// Adjusts the saturation of a <see cref="Color32"/>. 
    /// </summary>
    /// <param name="value">The source color.</param>
    /// <param name="saturation">A factor by which to adjust the saturation.</param>
    /// <returns>The adjusted <see cref="Color32"/>.</returns>
    public static Color32 Saturate(Color32 value, float saturation)
    {
        float grey = (value.Red / 255f * 0.2125f) + (value.Green / 255f * 0.7154f) + (value.Blue / 255f * 0.0721f);

        return new Color32(
            Convert(grey + saturation * (value.Red / 255f - grey)),
            Convert(grey + saturation * (value.Green / 255f - grey)),
            Convert(grey + saturation * (value.Blue / 255f - grey)),
            value.Alpha);
    }

    /// <summary>
    /// Premultiplies a <see cref="Color32"/>.
    /// </summary>
    /// <param name="value">The color to premultiply.</param>
    /// <param name="result">When the method completes, contains the premultiplied <see cref="Color32"/>.</param>
    public static void Premultiply(ref Color32 value, out Color32 result)
    {
        // 65025 is 255 * 255, so one division brings Red into 0..1 and scales it by Alpha / 255.
        // Red 200 with Alpha 128 gives 0.394, which Convert maps back to 100.
        var premultiplier = value.Alpha / 65025f;

        result.Alpha = value.Alpha;
        result.Red = Convert(value.Red * premultiplier);
        result.Green = Convert(value.Green * premultiplier);
        result.Blue = Convert(value.Blue * premultiplier);
    }

    /// <summary>
    /// Premultiplies a <see cref="Color32"/>.
    /// </summary>
    /// <param name="value">The color to premultiply.</param>
    /// <returns>The premultiplied <see cref="Color32"/>.</returns>
    public static Color32 Premultiply(Color32 value)
    {
        Premultiply(ref value, out var result);
        return result;
    }

    /// <summary>
    /// Adds two colors.
    /// </summary>
    public static Color32 operator +(Color32 left, Color32 right)
    {
        return new Color32(
            (byte)(left.Red + right.Red), 
            (byte)(left.Green + right.Green), 
            (byte)(left.Blue + right.Blue), 
            (byte)(left.Alpha + right.Alpha));
    }

    /// <summary>
    /// Returns the color unchanged.
    /// </summary>
    public static Color32 operator +(Color32 value)
    {
        return value;
    }

    /// <summary>
    /// Subtracts two colors.
    /// </summary>
    public static Color32 operator -(Color32 left, Color32 right)
    {
        return new Color32(
            (byte)(left.Red - right.Red),
            (byte)(left.Green - right.Green), 
            (byte)(left.Blue - right.Blue),
            (byte)(left.Alpha - right.Alpha));
    }

    /// <summary>
    /// Negates the color.
    /// </summary>
    public static Color32 operator -(Color32 value)
    {
        return new Color32(
            (float)(-value.Red),
            (float)(-value.Green),
            (float)(-value.Blue),
            (float)(-value.Alpha));
    }

    /// <summary>
    /// Scales the color by a factor.
    /// </summary>
    public static Color32 operator *(float left, Color32 right)
    {
        return new Color32(
            (byte)(right.Red * left),
            (byte)(right.Green * left),
            (byte)(right.Blue * left),
            (byte)(right.Alpha * left));
    }

    /// <summary>
    /// Scales the color by a factor.
    /// </summary>
    public static Color32 operator *(Color32 left, float right)
    {
        return new Color32(
            (byte)(left.Red * right),
            (byte)(left.Green * right),
            (byte)(left.Blue * right),
            (byte)(left.Alpha * right));
    }

    /// <summary>
    /// Modulates two colors.
    /// </summary>
    public static Color32 operator *(Color32 left, Color32 right)
    {
        // Same divide-by-255 as the ref Modulate, so white leaves the other colour unchanged.
        return new Color32(
            (byte)(left.Red * right.Red / 255f),
            (byte)(left.Green * right.Green / 255f),
            (byte)(left.Blue * right.Blue / 255f),
            (byte)(left.Alpha * right.Alpha / 255f));
    }

    /// <summary>
    /// Tests for equality between two objects.
    /// </summary>
    /// <param name="left">The first value to compare.</param>
    /// <param name="right">The second value to compare.</param>
    /// <returns><c>true</c> if <paramref name="left"/> has the same value as <paramref name="right"/>; otherwise, <c>false</c>.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(Color32 left, Color32 right)
    {
        return left.EqualsComponents(ref right);
    }

    /// <summary>
    /// Tests for inequality between two objects.
    /// </summary>
    /// <param name="left">The first value to compare.</param>
    /// <param name="right">The second value to compare.</param>
    /// <returns><c>true</c> if <paramref name="left"/> does not have the same value as <paramref name="right"/>; otherwise, <c>false</c>.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(Color32 left, Color32 right)
    {
        return !left.EqualsComponents(ref right);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="Color32"/> to <see cref="Color3f"/>.
    /// </summary>
    /// <param name="value">The <see cref="Color32"/></param>
    public static explicit operator Color3f(Color32 value)
    {
        return new Color3f(value.Red / 255f, value.Green / 255f, value.Blue / 255f);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="Color32"/> to <see cref="Vector3"/>.
    /// </summary>
    /// <param name="value">The <see cref="Color32"/></param>
    public static explicit operator Vector3(Color32 value)
    {
        return new Vector3(value.Red / 255f, value.Green / 255f, value.Blue / 255f);
    }

    public static explicit operator ColorValue(Color32 value)
    {
        return new ColorValue(value.Red / 255f, value.Green / 255f, value.Blue / 255f, value.Alpha / 255f);
    }

    public static explicit operator TextureHandle(Color32 value)
    {
        // Channels become 0..1 floats with Red, Green, Blue, Alpha in X, Y, Z, W. The reverse
        // conversion goes back through Convert, which truncates.
        return new TextureHandle(value.Red / 255f, value.Green / 255f, value.Blue / 255f, value.Alpha / 255f);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="Vector3"/> to <see cref="Color32"/>.
    /// </summary>
    /// <param name="vector">The <see cref="Vector3"/></param>
    public static explicit operator Color32(Vector3 vector)
    {
        // Alpha is fixed at 1.0, which Convert turns into 255, fully opaque.
        return new Color32(vector.X, vector.Y, vector.Z, 1f);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="Color3f"/> to <see cref="Color32"/>.
    /// </summary>
    /// <param name="color">The <see cref="Color3f"/></param>
    public static explicit operator Color32(Color3f color)
    {
        // Also fully opaque, since the source has no alpha.
        return new Color32(color.Red, color.Green, color.Blue, 1f);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="ColorValue"/> to <see cref="Color32"/>.
    /// </summary>
    /// <param name="color">The <see cref="ColorValue"/></param>
    public static explicit operator Color32(ColorValue color)
    {
        return new Color32(color.Red, color.Green, color.Blue, color.Alpha);
    }

    public static explicit operator Color32(TextureHandle value)
    {
        return new Color32(value.X, value.Y, value.Z, value.W);
    }

    /// <summary>
    /// Converts a <see cref="Color2"/> to a <see cref="Color32"/>.
    /// </summary>
    public static implicit operator Color32(Color2 value)
    {
        return new Color32(value.R, value.G, value.B, value.A);
    }

    /// <summary>
    /// Converts a <see cref="Color32"/> to a <see cref="Color2"/>.
    /// </summary>
    public static implicit operator Color2(Color32 value)
    {
        return new Color2(value.Red, value.Green, value.Blue, value.Alpha);
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="Color32"/> to <see cref="System.Int32"/>.
    /// </summary>
    /// <param name="value">The color.</param>
    /// <returns>The color packed as ARGB.</returns>
    public static explicit operator int(Color32 value)
    {
        return value.ToArgb();
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="System.Int32"/> to <see cref="Color32"/>.
    /// </summary>
    /// <param name="value">The packed ARGB color.</param>
    public static explicit operator Color32(int value)
    {
        return new Color32(value);
    }

    /// <summary>
    /// Formats the color using the current culture.
    /// </summary>
    /// <returns>String.</returns>
    public override string ToString()
    {
        return ToFormattedString(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats the color using the given format.
    /// </summary>
    public string ToFormattedString(string format)
    {
        return ToString(format, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats the color using the given format provider.
    /// </summary>
    public string ToFormattedString(IFormatProvider formatProvider)
    {
        // Arguments are passed as Alpha, Red, Green, Blue, so the format's placeholders 0 to 3
        // refer to them in that order.
        return string.Format(formatProvider, ResourceStrings.GetString(984714079), Alpha, Red, Green, Blue);
    }

    /// <summary>
    /// Formats the color using the given format.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        // A null format falls back to default byte formatting instead of passing null to each
        // byte's ToString.
        if (format == null)
        {
            return ToFormattedString(formatProvider);
        }
        return string.Format(formatProvider, ResourceStrings.GetString(984714079), Alpha.ToString(format, formatProvider), Red.ToString(format, formatProvider), Green.ToString(format, formatProvider), Blue.ToString(format, formatProvider));
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    public override int GetHashCode()
    {
        // Combines the channels in field order. Colours equal under EqualsComponents always share
        // a hash, because both use the same four bytes.
        int hash = this.Blue.GetHashCode();
        hash = (hash * 397) ^ this.Green.GetHashCode();
        hash = (hash * 397) ^ this.Red.GetHashCode();
        hash = (hash * 397) ^ this.Alpha.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Determines whether the specified <see cref="Color32"/> is equal to this instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EqualsComponents(ref Color32 other)
    {
        return Red == other.Red
            && Green == other.Green
            && Blue == other.Blue
            && Alpha == other.Alpha;
    }

    /// <summary>
    /// Determines whether this instance and another specified <see cref="Color32"/> are equal.
    /// </summary>
    /// <param name="other">Another <see cref="Color32"/> object for comparison.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(Color32 other)
    {
        return EqualsComponents(ref other);
    }

    /// <summary>
    /// Determines whether this instance and another specified object are equal.
    /// </summary>
    /// <param name="value">Another object for comparison.</param>
    public override bool Equals(object value)
    {
        // Null or any other type, including a Color2, returns false; no conversion is attempted.
        if (!(value is Color32))
            return false;

        var strongValue = (Color32)value;
        return EqualsComponents(ref strongValue);
    }

    private static byte Convert(float value)
    {
        // Truncates rather than rounds, then clamps to 0..255: 0.5 gives 127, 1.5 gives 255 and
        // -0.2 gives 0.
        var integer = (int)(value * 255.0f);
        return (byte)(integer < 0 ? 0 : integer > 255 ? 255 : integer);
    }

    public static unsafe implicit operator NativeResult(Color32 value)
    {
        // Copies the four bytes as they sit in memory, so this only holds while NativeResult has
        // the same size. The Blue, Green, Red, Alpha field order decides which byte lands where.
        return *(NativeResult*)(&value);
    }

    public static unsafe implicit operator Color32(NativeResult value)
    {
        // Same raw copy in the other direction, with the same size and byte-order dependence.
        return *(Color32*)(&value);
    }
}
