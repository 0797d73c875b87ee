using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

/// <summary>
/// The CMYK space has a single shared instance. Decoding and byte conversion pass their input
/// through unchanged.
/// </summary>
internal sealed class CmykColorSpace : ChannelMapperBase
{
    private CmykColorSpace()
        : base(ColorSpaceKind.DeviceCMYK)
    {
    }

    public static readonly CmykColorSpace Instance = new CmykColorSpace();

    public override int ChannelCount()
    {
        return 4;
    }

    internal override int MaxValue()
    {
        return ChannelCount();
    }

    /// <summary>
    /// Returns the caller's own array, not a copy.
    /// </summary>
    internal override double[] Decode(params double[] values)
    {
        return values;
    }

    public override IColorSource Encode(params double[] values)
    {
        // Exactly four components are required. A null array is reported as length 0.
        if (values == null || values.Length != ChannelCount())
        {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), ChannelCount(), values == null ? 0 : values.Length), ResourceStrings.GetString(984696619));
        }

        double cyan = values[0];
        double magenta = values[1];
        double yellow = values[2];
        double black = values[3];

        // Exact comparisons. Pure black (0,0,0,1) and pure white (0,0,0,0) reuse shared instances,
        // and every other combination gets a new CmykColor.
        if (cyan == 0d && magenta == 0d && yellow == 0d && black == 1d)
        {
            return CmykColor.GetBlack();
        }

        if (cyan == 0d && magenta == 0d && yellow == 0d && black == 0d)
        {
            return CmykColor.GetWhite();
        }

        return new CmykColor(cyan, magenta, yellow, black);
    }

    public override IColorSource GetInitialColor()
    {
        return CmykColor.GetBlack();
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> bytes)
    {
        return bytes;
    }
}
