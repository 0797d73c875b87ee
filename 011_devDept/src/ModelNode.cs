/// <summary>
/// Holds one node of a model graph read from a ParameterBlock: an array descriptor that answers
/// Count, GetShape and GetStrides, plus flags, a name, float matrices, a scale and three int pairs.
/// Read pulls the fields from the block's buffer in a fixed order and reads the extra matrix only
/// when flags bit 0 is set. CloneWith builds a copy, passes this node's dependencies and mappings
/// to it, and clones every child under the new node.
/// </summary>
internal sealed class ModelNode : GraphNode {
    private ArrayDescriptor descriptor;
    private int flags;
    private string name;
    private float[][] matrix;
    private float scale;
    private int[] firstPair;
    private int[] secondPair;
    private int[] thirdPair;
    private float[][] extraMatrix;

    public ModelNode(ArrayDescriptor descriptor, int flags, string name, float[][] matrix, float scale, int[] firstPair, int[] secondPair, int[] thirdPair, float[][] extraMatrix) {
        this.descriptor = descriptor;
        this.flags = flags;
        this.name = name;
        this.matrix = matrix;
        this.scale = scale;
        this.firstPair = firstPair;
        this.secondPair = secondPair;
        this.thirdPair = thirdPair;
        this.extraMatrix = extraMatrix;
    }

    public override int Count() {
        return descriptor.GetOrder();
    }

    public override int[] GetShape() {
        return descriptor.GetIndices();
    }

    public override int[] GetStrides() {
        return descriptor.GetOffsets();
    }

    public string GetName() {
        return name;
    }

    public override GraphNode CloneWith(GraphNode parent) {
        // Each array goes through Codec.Copy and the descriptor is cloned before the new node is
        // built.
        ModelNode clone = new ModelNode(descriptor.Clone(), flags, name, Codec.Copy(matrix), scale, Codec.Copy(firstPair), Codec.Copy(secondPair), Codec.Copy(thirdPair), Codec.Copy(extraMatrix));
        clone.SetDependencies(GetDependencies());
        clone.SetMappings(GetMappings());
        clone.SetParent(parent);
        foreach (GraphNode child in GetChildren()) {
            // Children are cloned recursively, with the new node as their parent.
            clone.AddChild(child.CloneWith(clone));
        }
        return clone;
    }

    public static ModelNode Read(ParameterBlock block) {
        ByteBuffer buffer = block.GetSource();
        int flags;
        float[][] extraMatrix;
        ArrayDescriptor descriptor = ArrayDescriptor.Read(block);
        flags = buffer.ReadAlignedInt();
        string name = buffer.ReadString();
        float[][] matrix = buffer.ReadFloatMatrix();
        float scale = buffer.ReadAlignedFloat();
        int[] firstPair = buffer.ReadIntPair();
        int[] secondPair = buffer.ReadIntPair();
        int[] thirdPair = buffer.ReadIntPair();
        extraMatrix = null;
        // Without flags bit 0 the stream holds no extra matrix, and the field stays null.
        if ((flags & 1) != 0) {
            extraMatrix = buffer.ReadFloatMatrix();
        }
        return new ModelNode(descriptor, flags, name, matrix, scale, firstPair, secondPair, thirdPair, extraMatrix);
    }
}
