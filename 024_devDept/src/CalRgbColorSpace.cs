using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents a calibrated RGB color space built from a white point, an optional black point,
/// per-channel gamma and a 3×3 matrix. The constructor checks each list's length, fills in defaults
/// for missing lists and builds one ColorTransform from the white point. That transform uses
/// GammaDecode as its decode step and the matrix as its base matrix. Every conversion, whether of
/// one color, a byte buffer or the initial state, goes through that transform.
/// </summary>
internal sealed class CalRgbColorSpace : BindingResult
{
    private readonly ColorTransform converter;
    private readonly System.Collections.Generic.IReadOnlyList<double> whitePoint;
    private readonly System.Collections.Generic.IReadOnlyList<double> blackPoint;
    private readonly System.Collections.Generic.IReadOnlyList<double> gamma;
    private readonly System.Collections.Generic.IReadOnlyList<double> matrix;

    public CalRgbColorSpace(
        [NonLocalized] System.Collections.Generic.IReadOnlyList<double> whitePoint,
        [AllowNull] System.Collections.Generic.IReadOnlyList<double> blackPoint,
        [AllowNull] System.Collections.Generic.IReadOnlyList<double> gamma,
        [AllowNull] System.Collections.Generic.IReadOnlyList<double> matrix)
        : base(ColorSpaceKind.CalRGB)
    {
        // The white point has no default and must hold exactly three values; the other lists fall
        // back to all zeros, all ones and an identity matrix.
        this.whitePoint = whitePoint ?? throw new System.ArgumentNullException(StringTable.lha(873887395));
        if (this.WhitePoint().Count != 3)
        {
            throw new System.ArgumentOutOfRangeException(StringTable.lha(873887406), whitePoint, string.Format(StringTable.lha(873887282), whitePoint.Count));
        }

        this.blackPoint = blackPoint ?? new double[] { 0, 0, 0 };
        if (this.BlackPoint().Count != 3)
        {
            throw new System.ArgumentOutOfRangeException(StringTable.lha(873887381), blackPoint, string.Format(StringTable.lha(873887282), blackPoint.Count));
        }

        this.gamma = gamma ?? new double[] { 1, 1, 1 };
        if (this.Gamma().Count != 3)
        {
            throw new System.ArgumentOutOfRangeException(StringTable.lha(873887360), gamma, string.Format(StringTable.lha(873887282), gamma.Count));
        }

        this.matrix = matrix ?? new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        if (this.Matrix().Count != 9)
        {
            throw new System.ArgumentOutOfRangeException(StringTable.lha(873887375), matrix, string.Format(StringTable.lha(873887482), matrix.Count));
        }

        var transform = new ColorTransform((this.WhitePoint()[0], this.WhitePoint()[1], this.WhitePoint()[2]), ColorSpace3.Standard)
        {
            // GammaDecode raises each component to its channel's gamma: with gamma 2.2 an input of
            // 0.5 becomes about 0.218, while gamma 1 leaves it unchanged.
            DecodeFunction = this.GammaDecode,
        };
        // The nine values are stored row by row but passed in the order 0, 3, 6, 1, 4, 7, 2, 5, 8,
        // so Matrix3x32 receives them column by column.
        transform.SetBaseMatrix(new Matrix3x32(this.Matrix()[0], this.Matrix()[3], this.Matrix()[6], this.Matrix()[1], this.Matrix()[4], this.Matrix()[7], this.Matrix()[2], this.Matrix()[5], this.Matrix()[8]));
        this.converter = transform;
    }

    /// <inheritdoc/>
    public override int ChannelCount()
    {
        return 3;
    }

    /// <inheritdoc/>
    internal override int Precision()
    {
        return this.ChannelCount();
    }

    public System.Collections.Generic.IReadOnlyList<double> WhitePoint()
    {
        return whitePoint;
    }

    public System.Collections.Generic.IReadOnlyList<double> BlackPoint()
    {
        return blackPoint;
    }

    public System.Collections.Generic.IReadOnlyList<double> Gamma()
    {
        return gamma;
    }

    public System.Collections.Generic.IReadOnlyList<double> Matrix()
    {
        return matrix;
    }

    private RgbColor2 ToColor((double Londbdoniki, double Languyharjip, double Tardreadu) rgb)
    {
        var (L, u, v) = this.converter.Convert((rgb.Londbdoniki, rgb.Languyharjip, rgb.Tardreadu));
        return new RgbColor2(L, u, v);
    }

    /// <inheritdoc/>
    internal override System.Collections.Generic.IReadOnlyList<byte> TransformBytes(System.Collections.Generic.IReadOnlyList<byte> inputBuffer)
    {
        var output = new System.Collections.Generic.List<byte>();
        // Bytes are read in triples, so the buffer length must be a multiple of three. Each byte
        // is divided by 255 before the curve, so 255, 128 and 0 become 1.0, about 0.502 and 0.0.
        for (int i = 0; i < inputBuffer.Count; i += 3)
        {
            var r = this.ApplyCurve(inputBuffer[i] / 255.0, inputBuffer[i + 1] / 255.0, inputBuffer[i + 2] / 255.0);
            output.Add(ToByteScale(r[0]));
            output.Add(ToByteScale(r[1]));
            output.Add(ToByteScale(r[2]));
        }

        return output;
    }

    /// <inheritdoc/>
    internal override double[] ApplyCurve(params double[] valuesBuffer)
    {
        // Only the first three values are used, so the buffer must hold at least three.
        var (L, u, v) = this.converter.Convert((valuesBuffer[0], valuesBuffer[1], valuesBuffer[2]));
        return new[] { L, u, v };
    }

    /// <inheritdoc/>
    public override IPointSource ToPointSource(params double[] v)
    {
        // Exactly three components are required; a null array is reported with a length of 0 in
        // the message.
        if (v == null || v.Length != this.ChannelCount())
        {
            throw new System.ArgumentException(string.Format(StringTable.lha(873887358), this.ChannelCount(), v == null ? 0 : v.Length), StringTable.lha(873887546));
        }

        return this.ToColor((v[0], v[1], v[2]));
    }

    /// <inheritdoc/>
    public override IPointSource CreateState()
    {
        // The initial state is the transform's result for an all-zero input.
        return this.ToColor((0, 0, 0));
    }

    private (double R, double G, double B) GammaDecode((double L, double U, double V) lmn)
    {
        return (System.Math.Pow(lmn.L, this.Gamma()[0]), System.Math.Pow(lmn.U, this.Gamma()[1]), System.Math.Pow(lmn.V, this.Gamma()[2]));
    }
}
