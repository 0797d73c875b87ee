internal sealed class WrappedNode : GraphNode {
    private IndexedWrapper inner;
    public WrappedNode(IndexedWrapper inner) {
        this.inner = inner;
    }
    public override int Count() {
        return inner.GetDimension();
    }
    public override int[] GetShape() {
        return inner.GetShape();
    }
    public override int[] GetStrides() {
        return inner.GetStrides();
    }
    /// <summary>
    /// The clone gets a copy of the wrapped descriptor, but it shares the dependency list and
    /// mapping dictionary objects with this node, so changes to either show in both. Children are
    /// cloned recursively and re-parented to the copy.
    /// </summary>
    public override GraphNode CloneWith(GraphNode newParent) {
        WrappedNode copy = new WrappedNode(inner.Clone());
        copy.SetDependencies(GetDependencies());
        copy.SetMappings(GetMappings());
        copy.SetParent(newParent);
        foreach (GraphNode child in GetChildren()) {
            copy.AddChild(child.CloneWith(copy));
        }
        return copy;
    }
    public static WrappedNode Wrap(ParameterBlock source) {
        return new WrappedNode(IndexedWrapper.FromSource(source));
    }
}
