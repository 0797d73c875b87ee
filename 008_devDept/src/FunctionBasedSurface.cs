/// <summary>
/// A function-based shading that passes its first six arguments to the bcj base with
/// ShadingType.FunctionBased. It keeps the coefficient array, Catalog transform and section array
/// as given, and the getters return those same references.
/// </summary>
internal sealed class FunctionBasedSurface : bcj
{
    private readonly double[] coefficients;
    private readonly Catalog transform;
    private readonly RangeSourceBase[] sections;

    public FunctionBasedSurface(bool a, ValueDictionary b, ChannelMapperBase c, PdfRectangle? d, double[] e, double[] f, Catalog g, RangeSourceBase[] i) : base(ShadingType.FunctionBased, a, b, c, d, e)
    {
        this.coefficients = f;
        this.transform = g;
        this.sections = i;
    }

    public double[] GetCoefficients()
    {
        return coefficients;
    }

    public Catalog GetTransform()
    {
        return transform;
    }

    public override RangeSourceBase[] GetSections()
    {
        return sections;
    }
}
