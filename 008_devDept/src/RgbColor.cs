/*
 * An immutable color in the DeviceRGB color space with value equality over its three components.
 * Components are stored as given and are not clamped. Black and White use 0 and 1 for every
 * component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class RgbColor : IColorSource, IEquatable<RgbColor>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double red;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double green;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double blue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ColorSpaceKind colorSpace = ColorSpaceKind.DeviceRGB;

    public RgbColor(double red, double green, double blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RgbColor Black = new RgbColor(0d, 0d, 0d);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RgbColor White = new RgbColor(1d, 1d, 1d);

    public ColorSpaceKind CreateSource()
    {
        return colorSpace;
    }

    public double Red()
    {
        return red;
    }

    public double Green()
    {
        return green;
    }

    public double Blue()
    {
        return blue;
    }

    public ValueTuple<double, double, double> GetColorTriple()
    {
        return new ValueTuple<double, double, double>(Red(), Green(), Blue());
    }

    /// <summary>
    /// Returns false for null or for any object that is not an RgbColor.
    /// </summary>
    public override bool Equals(object obj)
    {
        RgbColor other = obj as RgbColor;
        return !(other is null) && Equals(other);
    }

    /// <summary>
    /// The components are compared as exact doubles, so 0.1 + 0.2 and 0.3 count as different. The
    /// overloaded != here goes through EqualityComparer, which tests nulls by reference and calls
    /// back into this method only for two non-null colors.
    /// </summary>
    public bool Equals(RgbColor other)
    {
        return other != null && Red() == other.Red() && Green() == other.Green() && Blue() == other.Blue();
    }

    /// <summary>
    /// Hashes the same three components that Equals compares, so equal colors get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        return new ValueTuple<double, double, double>(Red(), Green(), Blue()).GetHashCode();
    }

    /// <summary>
    /// Two null references compare equal, and a null reference and a color compare unequal.
    /// </summary>
    public static bool operator ==(RgbColor left, RgbColor right)
    {
        return EqualityComparer<RgbColor>.Default.Equals(left, right);
    }

    public static bool operator !=(RgbColor left, RgbColor right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984701280), Red(), Green(), Blue());
    }
}
