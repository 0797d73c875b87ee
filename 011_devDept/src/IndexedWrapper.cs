internal sealed class IndexedWrapper {
    private ArrayDescriptor descriptor;
    private int index;
    public IndexedWrapper(ArrayDescriptor descriptor, int index) {
        this.descriptor = descriptor;
        this.index = index;
    }
    public int GetDimension() {
        return descriptor.GetDimension();
    }
    public int[] GetShape() {
        return descriptor.GetShape();
    }
    public int[] GetStrides() {
        return descriptor.GetStrides();
    }
    public IndexedWrapper Clone() {
        return new IndexedWrapper(descriptor.Clone(), index);
    }
    public static IndexedWrapper FromSource(ParameterBlock source) {
        return new IndexedWrapper(ArrayDescriptor.Create(source), source.GetSource().GetIndex());
    }
}
