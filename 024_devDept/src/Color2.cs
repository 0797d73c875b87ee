/*
 * An immutable 8-bit RGBA color that also records whether it was built as a gray level. The
 * one-level constructor copies the level into all three channels and sets the flag. The
 * three-channel constructor makes the color opaque and not gray. The five-argument constructor
 * takes every field as given. Equality and hashing cover all five fields, so the gray flag counts
 * toward identity.
 */
using System.Diagnostics;

internal readonly struct Color2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte red;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte green;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte blue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte alpha;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool gray;

    public Color2(byte r, byte g, byte b, byte a, bool isGray)
    {
        red = r;
        green = g;
        blue = b;
        alpha = a;
        gray = isGray;
    }

    public Color2(byte r, byte g, byte b)
    {
        red = r;
        green = g;
        blue = b;
        alpha = byte.MaxValue;
        gray = false;
    }

    /// <summary>
    /// Color2(128) and Color2(128, 128, 128) have the same channels and alpha but a different gray
    /// flag, so Equals and IsEqualTo both return false for them.
    /// </summary>
    public Color2(byte level)
    {
        red = level;
        green = level;
        blue = level;
        alpha = byte.MaxValue;
        gray = true;
    }

    public byte GetRed()
    {
        return red;
    }

    public byte GetGreen()
    {
        return green;
    }

    public byte GetBlue()
    {
        return blue;
    }

    public byte GetAlpha()
    {
        return alpha;
    }

    public bool IsGray()
    {
        return gray;
    }

    public override bool Equals(object obj)
    {
        if (obj is Color2)
        {
            Color2 other = (Color2)obj;

            return IsGray() == other.IsGray() && GetAlpha() == other.GetAlpha() && GetRed() == other.GetRed() && GetGreen() == other.GetGreen() && GetBlue() == other.GetBlue();
        }
        else
        {
            return false;
        }
    }

    public bool IsEqualTo(Color2 other)
    {
        return GetRed() == other.GetRed() && GetGreen() == other.GetGreen() && GetBlue() == other.GetBlue() && GetAlpha() == other.GetAlpha() && IsGray() == other.IsGray();
    }

    public override int GetHashCode()
    {
        // Multiplies by 397 and XORs in each next field, over the same five fields Equals
        // compares, so equal colors hash alike.
        return (((GetRed().GetHashCode() * 397 ^ GetGreen().GetHashCode()) * 397 ^ GetBlue().GetHashCode()) * 397 ^ GetAlpha().GetHashCode()) * 397 ^ IsGray().GetHashCode();
    }

    public override string ToString()
    {
        // Only the four channel values reach the format, so two colors that differ only in the
        // gray flag print the same.
        return string.Format(StringTable.GetString(873961785), GetRed(), GetGreen(), GetBlue(), GetAlpha());
    }
}
