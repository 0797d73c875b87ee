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
        return descriptor.__n7ba2b0b6aa1c156d19c26807();
    }

    public override int[] GetShape() {
        return descriptor.__n2beb0e77f48f9a2d877d1d6e();
    }

    public override int[] GetStrides() {
        return descriptor.__nf9c51bfb465b52ce70785f8b();
    }

    public string GetName() {
        return name;
    }

    public override GraphNode CloneWith(GraphNode parent) {
        ModelNode clone = new ModelNode(descriptor.__nd411438cb279954ce1f57ca2(), flags, name, Codec.Copy(matrix), scale, Codec.Copy(firstPair), Codec.Copy(secondPair), Codec.Copy(thirdPair), Codec.Copy(extraMatrix));
        clone.SetDependencies(GetDependencies());
        clone.__n003764cfeacd6104e9086361(__nadde2a13a737439ad35409eb());
        clone.__n660c11a203f6d9dc850feeca(parent);
        foreach (GraphNode child in __n26a10fe0dceac3296ebf6991()) {
            clone.AddChild(child.CloneWith(clone));
        }
        return clone;
    }

    public static ModelNode Read(ParameterBlock block) {
        ByteBuffer buffer = block.GetSource();
        int flags;
        float[][] extraMatrix;
        ArrayDescriptor descriptor = ArrayDescriptor.uwo(block);
        flags = buffer.ReadAlignedInt();
        string name = buffer.ReadString();
        float[][] matrix = buffer.ReadFloatMatrix();
        float scale = buffer.ReadAlignedFloat();
        int[] firstPair = buffer.ReadIntPair();
        int[] secondPair = buffer.ReadIntPair();
        int[] thirdPair = buffer.ReadIntPair();
        extraMatrix = null;
        if ((flags & 1) != 0) {
            extraMatrix = buffer.ReadFloatMatrix();
        }
        return new ModelNode(descriptor, flags, name, matrix, scale, firstPair, secondPair, thirdPair, extraMatrix);
    }
}
