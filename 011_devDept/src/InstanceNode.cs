using System;

internal sealed class InstanceNode : GraphNode
{
    private VectorRecord vector;

    private int length;

    public InstanceNode(VectorRecord vector, int length)
    {
        this.vector = vector;
        this.length = length;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int Count()
    {
        return this.vector.GetSize();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        int[] shape = new int[1];
        shape[0] = this.length;
        return shape;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return this.vector.GetValues();
    }

    /// <summary>
    /// The vector is cloned, while dependencies and attributes are passed as returned. Children are
    /// cloned recursively with the new node as their parent.
    /// </summary>
    public override GraphNode CloneWith(GraphNode parent)
    {
        InstanceNode clone = new InstanceNode(this.vector.Clone(), this.length);
        clone.SetDependencies(this.GetDependencies());
        clone.SetMappings(this.GetMappings());
        clone.SetParent(parent);
        foreach (GraphNode current in this.GetChildren())
        {
            clone.AddChild(current.CloneWith(clone));
        }
        return clone;
    }

    public static InstanceNode Read(ParameterBlock block)
    {
        VectorRecord vector = VectorRecord.Read(block);
        ByteBuffer source = block.GetSource();
        int version = -1;
        // The version field is present only when the block scale is 9.0 or higher, and only
        // version 1 is accepted.
        if (block.GetScale() >= 9.0D)
        {
            version = Convert.ToInt32(source.ReadAlignedShort());
            if (version != 1)
            {
                throw new System.ArgumentException(StringResources.GetString(923153188) + version.ToString());
            }
        }
        int length = Convert.ToInt32(block.GetSource().ReadAlignedInt());
        return new InstanceNode(vector, length);
    }
}
