/// <summary>
/// Tensor-product patch shading that stores the grid sizes in u and v, a layer count, weights and
/// transforms. The base class receives the shading kind, flag, cache dictionary, color space,
/// bounds and background.
/// </summary>
internal sealed class TensorPatchSurface : ColorTransformBase
{
    private readonly int gridU;
    private readonly int gridV;
    private readonly int layers;
    private readonly double[] weights;
    private readonly Brush3[] transforms;

    public TensorPatchSurface(bool enabled, CachedValue cache, BindingResult colorSpace, RotatedRectangle? bounds, double[] background, int gridU, int gridV, int layers, double[] weights, Brush3[] transforms)
        : base(ShadingKind.TensorProductPatch, enabled, cache.GetDictionary(), colorSpace, bounds, background)
    {
        this.gridU = gridU;
        this.gridV = gridV;
        this.layers = layers;
        // The arrays are stored by reference, so a caller that changes them afterwards also
        // changes this shading.
        this.weights = weights;
        this.transforms = transforms;
    }

    public int GridU()
    {
        return gridU;
    }

    public int GridV()
    {
        return gridV;
    }

    public int Layers()
    {
        return layers;
    }

    public double[] Weights()
    {
        return weights;
    }

    public override Brush3[] GetTransforms()
    {
        return transforms;
    }
}
