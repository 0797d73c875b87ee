using System;

/// <summary>
/// An RGB working space: its reference white (XYZ), the chromaticities (x, y) of its red, green
/// and blue primaries, and the companding curve that turns linear components into encoded ones.
/// Standard is sRGB (D65 white).
/// </summary>
internal sealed class ColorSpace3
{
    /// <summary>sRGB: D65 white, the ITU-R BT.709 primaries and the sRGB curve.</summary>
    public static readonly ColorSpace3 Standard = new ColorSpace3((0.95047, 1.0, 1.08883), (0.64, 0.33), (0.30, 0.60), (0.15, 0.06), SrgbCompanding);

    private readonly Func<double, double> companding;

    public ColorSpace3((double, double, double) whitePoint, (double, double) red, (double, double) green, (double, double) blue, Func<double, double> companding)
    {
        WhitePoint = whitePoint;
        Red = red;
        Green = green;
        Blue = blue;
        this.companding = companding;
    }

    /// <summary>Reference white in XYZ, Y = 1.</summary>
    public (double, double, double) WhitePoint { get; }

    public (double, double) Red { get; }

    public (double, double) Green { get; }

    public (double, double) Blue { get; }

    /// <summary>The curve from a linear component (0..1) to its encoded value.</summary>
    public Func<double, double> GetCompanding()
    {
        return companding;
    }

    private static double SrgbCompanding(double v)
    {
        return v <= 0.0031308 ? 12.92 * v : 1.055 * Math.Pow(v, 1.0 / 2.4) - 0.055;
    }
}
