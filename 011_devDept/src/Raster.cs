/// <summary>
/// Holds an array descriptor, a float array and a count; the descriptor supplies the order, index
/// and offset arrays. Copy clones the descriptor and passes the values through Codec.Copy, while
/// Read takes the descriptor, then a float array and an aligned int from the block's buffer, in
/// that order.
/// </summary>
internal sealed class Raster
{
    private ArrayDescriptor descriptor;
    private float[] values;
    private int count;

    public Raster(ArrayDescriptor descriptor, float[] values, int count)
    {
        this.descriptor = descriptor;
        this.values = values;
        this.count = count;
    }

    public int GetKind()
    {
        return descriptor.GetOrder();
    }

    public int[] GetVertices()
    {
        return descriptor.GetIndices();
    }

    public int[] GetFaces()
    {
        return descriptor.GetOffsets();
    }

    public Raster Copy()
    {
        return new Raster(descriptor.Clone(), Codec.Copy(values), count);
    }

    public static Raster Read(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();

        return new Raster(ArrayDescriptor.Read(block), buffer.ReadFloatArray(), buffer.ReadAlignedInt());
    }

}
