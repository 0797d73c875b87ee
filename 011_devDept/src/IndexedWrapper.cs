internal sealed class IndexedWrapper {
    private ArrayDescriptor descriptor;
    private int index;
    public IndexedWrapper(ArrayDescriptor descriptor, int index) {
        this.descriptor = descriptor;
        this.index = index;
    }
    public int GetDimension() {
        return descriptor.GetOrder();
    }
    public int[] GetShape() {
        return descriptor.GetIndices();
    }
    public int[] GetStrides() {
        return descriptor.GetOffsets();
    }
    public IndexedWrapper Clone() {
        return new IndexedWrapper(descriptor.Clone(), index);
    }
    public static IndexedWrapper FromSource(ParameterBlock source) {
        return new IndexedWrapper(ArrayDescriptor.Read(source), source.GetSource().ReadAlignedInt());
    }
}
