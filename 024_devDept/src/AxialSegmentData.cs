/// <summary>
/// Passes ShadingKind.Axial and the shared inputs to the base, and keeps four caller-supplied
/// arrays. The getters return those same array references without copying, so a change made by
/// either side is visible to both.
/// </summary>
internal sealed class AxialSegmentData : ColorTransformBase
{
    readonly double[] innerValues;
    readonly double[] outerValues;
    readonly Brush3[] normalValues;
    readonly bool[] normalFlags;

    public AxialSegmentData(bool reverseLines, PropertyMap vertices, BindingResult indices, RotatedRectangle? measure, double[] distances, double[] inner, double[] outer, Brush3[] normals, bool[] normalsMask) : base(ShadingKind.Axial, reverseLines, vertices, indices, measure, distances)
    {
        innerValues = inner;
        outerValues = outer;
        normalValues = normals;
        normalFlags = normalsMask;
    }
    public double[] GetPrimaryValues()
    {
        return innerValues;
    }
    public double[] GetSecondaryValues()
    {
        return outerValues;
    }
    override public Brush3[] GetTransforms()
    {
        return normalValues;
    }
    public bool[] GetFlags()
    {
        return normalFlags;
    }
}
