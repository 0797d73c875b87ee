/// <summary>
/// Group node: id, child ids and attribute ids all come from the array descriptor.
/// </summary>
internal sealed class ReferenceNode3 : GraphNode {
    private ArrayDescriptor descriptor;
    public ReferenceNode3(ArrayDescriptor descriptor) {
        this.descriptor = descriptor;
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
    public override GraphNode CloneWith(GraphNode newParent) {
        ReferenceNode3 copy = new ReferenceNode3(descriptor.Clone());
        copy.SetDependencies(GetDependencies());
        copy.SetMappings(GetMappings());
        copy.SetParent(newParent);
        foreach (GraphNode child in GetChildren()) {
            copy.AddChild(child.CloneWith(copy));
        }
        return copy;
    }
    public static ReferenceNode3 Read(ParameterBlock source) {
        return new ReferenceNode3(ArrayDescriptor.Read(source));
    }
}
