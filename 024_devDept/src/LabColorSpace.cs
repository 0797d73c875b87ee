using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A color space based on the CIE 1976 Lab color space (same as https://en.wikipedia.org/wiki/Lab_color_space).
/// </summary>
internal sealed class LabColorSpace : BindingResult
{
    /// <summary>
    /// Built once from the white point in the constructor and reused for every XYZ to RGB
    /// conversion.
    /// </summary>
    private readonly ColorTransform mCIEXYZColorSpace;

    private readonly IReadOnlyList<double> mn;
    private readonly IReadOnlyList<double> mDomain;
    private readonly IReadOnlyList<double> mRange;
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="n">A vector of three values [Xn, Yn, Zn] giving the tristimulus value of the white point of the color space.</param>
    /// <param name="domain">A vector of parameter values of the color space [u, v, w]. If null, [0, 0, 0] is used.</param>
    /// <param name="range">A vector of four numbers [astart, aend, bstart, bend] defining the range of a and b components of the color space. If null, [-100 100 -100 100] is used.</param>
    public LabColorSpace([NonLocalized] IReadOnlyList<double> n, [AllowNull] IReadOnlyList<double> domain, [AllowNull] IReadOnlyList<double> range) : base(ColorSpaceKind.Lab)
    {
        // n
        mn = (n?.Select(e => e).ToArray()) ?? throw new ArgumentNullException(nameof(n));

        // Checked after copying so the stored array is what gets validated; a null n has already
        // thrown above.
        if (WhitePoint().Count != 3)
            throw new ArgumentOutOfRangeException(nameof(n), n, string.Format("Lab color space argument should have 3 components. The argument has {0} values.", n.Count));

        // domain
        mDomain = (domain?.Select(e => e).ToArray()) ?? new double[3];

        // A null domain becomes three zeros, so this only fails for a caller-supplied list of the
        // wrong length.
        if (Offsets().Count != 3)
            throw new ArgumentOutOfRangeException(nameof(domain), domain, string.Format("Lab color space argument should have 3 components. The argument has {0} values.", domain.Count));

        // range
        mRange = (range?.Select(e => e).ToArray()) ?? new double[]{ -100, 100, -100, 100 };

        // A null range becomes [-100, 100, -100, 100], so this only fails for a caller-supplied
        // list whose length is not four.
        if (Ranges().Count != 4)
            throw new ArgumentOutOfRangeException(nameof(range), range, string.Format("Lab color space range should have 2 ranges of components [[1,2],[3,4]]. The 'range' argument has {0} values.", range.Count));
        
        // Must run last, after the white point has been validated as three components.
        mCIEXYZColorSpace = new ColorTransform(new ValueTuple<double, double, double>(WhitePoint()[0], WhitePoint()[1], WhitePoint()[2]), ColorSpace3.Standard);
    }

    public override int ChannelCount()
    {
        return 3;
    }

    internal override int Precision()
    {
        return ChannelCount();
    }

    /// <summary>
    /// A vector of three values [Xn, Yn, Zn] giving the tristimulus value of the white point of the color space.
    /// </summary>
    public IReadOnlyList<double> WhitePoint()
    {
        return mn;
    }

    /// <summary>
    /// A vector of parameter values of the color space [u, v, w].
    /// </summary>
    public IReadOnlyList<double> Offsets()
    {
        return mDomain;
    }
    
    /// <summary>
    /// A vector of four numbers [astart, aend, bstart, bend] defining the range of a* and b* components of the color space.
    /// </summary>
    public IReadOnlyList<double> Ranges()
    {
        return mRange;
    }

    private RgbColor2 ToColor(ValueTuple<double, double, double> lab)
    {
        var rgb = ApplyCurve(lab.Item1, lab.Item2, lab.Item3);
        return new RgbColor2(rgb[0], rgb[1], rgb[2]);
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> sourceBytes)
    {
        var bytes = new List<byte>();

        // Input is packed as three bytes per pixel; each byte is mapped from 0..255 onto its
        // component's range before conversion: L onto 0..100, a and b onto their Ranges() bounds.
        for (int i = 0; i < sourceBytes.Count; i += 3)
        {
            var rgb = ApplyCurve((sourceBytes[i + 0] * 100 / 255.0), Ranges()[0] + (sourceBytes[i + 1] * (Ranges()[1] - Ranges()[0]) / 255.0), Ranges()[2] + (sourceBytes[i + 2] * (Ranges()[3] - Ranges()[2]) / 255.0));
            bytes.Add(ToByteScale(rgb[0]));
            bytes.Add(ToByteScale(rgb[1]));
            bytes.Add(ToByteScale(rgb[2]));
        }

        return bytes;
    }
    
    /// <summary>
    /// Inverse of the CIE Lab f function: above the 6/29 breakpoint (0.2069) it cubes, below it
    /// uses the linear segment 3*(6/29)^2*(t - 4/29).
    /// </summary>
    private static double InverseBlockfunction(double t)
    {
        return t > 0.20689655172413793 ? t * t * t : 0.12841854934601665 * (t - 0.13793103448275862);
    }

    /// <summary>
    /// d is [L, a, b]; a and b are passed with the a and b bounds from Ranges() before use.
    /// </summary>
    internal override double[] ApplyCurve(params double[] d)
    {
        var a_ = Brush3.Clamp(d[1], Ranges()[0], Ranges()[1]);
        var c_ = Brush3.Clamp(d[2], Ranges()[2], Ranges()[3]);

        // Standard Lab to XYZ: for L = 100, a = b = 0, fy = fx = fz = 1, so XYZ equals the white
        // point.
        var fy = (d[0] + 16) / 116;
        var fx = fy + a_ / 500;
        var fz = fy - c_ / 200;

        var a = WhitePoint()[0] * InverseBlockfunction(fx);
        var b = WhitePoint()[1] * InverseBlockfunction(fy);
        var c = WhitePoint()[2] * InverseBlockfunction(fz);

        var (fromCIEXYZ2sRGB0, fromCIEXYZ2sRGB1, fromCIEXYZ2sRGB2) = mCIEXYZColorSpace.Convert(new ValueTuple<double, double, double>(a, b, c));

        return new [] { fromCIEXYZ2sRGB0, fromCIEXYZ2sRGB1, fromCIEXYZ2sRGB2 };
    }

    public override IPointSource ToPointSource(params double[] ds)
    {
        // Exactly three components are required; null reports a length of 0 in the message.
        if (ds == null || ds.Length != ChannelCount())
            throw new ArgumentException($"Invalid dimension for {nameof(ds)}. Require an array of {ChannelCount()} components, but actually {ds?.Length ?? 0}.", nameof(ds));
        else
            return ToColor(new ValueTuple<double, double, double>(ds[0], ds[1], ds[2]));
    }

    public override IPointSource CreateState()
    {
        // Black is L = 0 with a and b taken from zero and the range bounds, so it stays valid when
        // zero lies outside the a or b range.
        var a = Brush3.Clamp(0, Ranges()[0], Ranges()[1]);
        var b = Brush3.Clamp(0, Ranges()[2], Ranges()[3]);
        return ToColor(new ValueTuple<double, double, double>(0, a, b));
    }
}
