internal sealed class AxialSurface : bcj
{
    private readonly double[] coordinates;
    private readonly double[] weights;
    private readonly RangeSourceBase[] sources;
    private readonly bool[] flags;
    public AxialSurface(bool antiAlias, ValueDictionary dictionary, ChannelMapperBase mapper, System.Nullable<PdfRectangle> bounds, double[] domain, double[] coordinates, double[] weights, RangeSourceBase[] sources, bool[] flags) 
        : base(ShadingType.Axial, antiAlias, dictionary, mapper, bounds, domain)
    {
        this.coordinates = coordinates;
        this.weights = weights;
        this.sources = sources;
        this.flags = flags;
    }
    public double[] Coordinates()
    {
        return coordinates;
    }
    public double[] Weights()
    {
        return weights;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override RangeSourceBase[] Sources()
    {
        return sources;
    }
    public bool[] Flags()
    {
        return flags;
    }
}
