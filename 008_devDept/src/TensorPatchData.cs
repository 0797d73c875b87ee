/*
 * Holds the data of a tensor-product patch shading. The base receives
 * ShadingType.TensorProductPatch, the flag, the dictionary from controlPointsData, the attributes,
 * the transformation and the knots. This class keeps the u, v and weight sizes, the weights and
 * the pre-split point sources. The getters and ControlPointArray return the stored values and
 * arrays as given, with no check against each other.
 */
using System;

internal sealed class TensorPatchData : BSplinePatchData
{
    private readonly int uknotsSize;
    private readonly int vknotsSize;
    private readonly int weightSize;
    private readonly double[] weights;
    private readonly RangeSourceBase[] pointsDataPreSplit;

    public TensorPatchData(
        bool selfIntersect, ByteSequenceValue controlPointsData, ChannelMapperBase attributes, Nullable<PdfRectangle> transformation, double[] knots,
        int uknotsSize, int vknotsSize, int weightsSize, double[] weights, RangeSourceBase[] pointsDataPreSplit)
        : base(ShadingType.TensorProductPatch, selfIntersect, controlPointsData.GetDictionary(), attributes, transformation, knots)
    {
        this.uknotsSize = uknotsSize;
        this.vknotsSize = vknotsSize;
        // weightSize is stored from the weightsSize argument and is not derived from
        // weights.Length.
        this.weightSize = weightsSize;
        this.weights = weights;
        this.pointsDataPreSplit = pointsDataPreSplit;
    }

    public int GetSizeU()
    {
        return uknotsSize;
    }

    public int GetSizeV()
    {
        return vknotsSize;
    }

    public int GetSizeW()
    {
        return weightSize;
    }

    public double[] GetWeights()
    {
        return weights;
    }

    public override RangeSourceBase[] ControlPointArray
    {
        get { return pointsDataPreSplit; }
    }
}
