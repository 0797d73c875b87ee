/*
 * An element node backed by a GeometryBlock and two float arrays. Its count, sizes and offsets all
 * come from the block. Cloning copies the block and both arrays, reuses the source node's
 * dependency and mapping collections, and recursively clones the children under the new node.
 */
using System.Runtime.CompilerServices;

sealed class GeometryNode : ElementNode
{
    private GeometryBlock block;

    private float[] firstValues;

    private float[] secondValues;

    public GeometryNode(GeometryBlock block, float[] firstValues, float[] secondValues)
    {
        this.block = block;
        this.firstValues = firstValues;
        this.secondValues = secondValues;
    }

    [SpecialName]
    public override int GetCount()
    {
        return block.GetCount();
    }

    [SpecialName]
    public override int[] GetSizes()
    {
        return block.GetFirstIndices();
    }

    [SpecialName]
    public override int[] GetOffsets()
    {
        return block.GetOffsets();
    }

    public override ElementNode CloneUnder(ElementNode parent)
    {
        // The block and arrays are copied, but the dependency list and mapping table are passed by
        // reference. Later changes through either node affect both.
        GeometryNode obj = new GeometryNode(this.block.Clone(), ArrayCopier.Copy(this.firstValues), ArrayCopier.Copy(this.secondValues));
        obj.SetDependencies(GetDependencies());
        obj.SetMappings(GetMappings());
        obj.SetParent(parent);
        foreach (ElementNode item in GetChildren())
        {
            obj.AddChild(item.CloneUnder(obj));
        }
        return obj;
    }

    public static GeometryNode FromSource(DataSource source)
    {
        BinaryReader2 reader = source.GetReader();
        // C# evaluates arguments left to right, so the block is read from the source first, then
        // the plain float array, then the packed one. This matches the stream's layout.
        return new GeometryNode(GeometryBlock.Read(source), reader.ReadFloatArray(), reader.ReadPackedFloatArray());
    }
}
