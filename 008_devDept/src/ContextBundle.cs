/// <summary>
/// Bundles five context values given once at construction and exposes each of them unchanged, one
/// getter per value.
/// </summary>
internal sealed class ContextBundle {
    private readonly XObjectKind scope;
    private readonly ByteSequenceValue target;
    private readonly Catalog descriptor;
    private readonly SignatureProvider provider;
    private readonly ChannelMapperBase resolution;
    internal ContextBundle(XObjectKind scope, ByteSequenceValue target, Catalog descriptor, SignatureProvider provider, ChannelMapperBase resolution) {
        this.scope = scope;
        // Target is the only argument checked here, so a null target throws while the other four
        // values may stay null.
        this.target = target ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984656263));
        this.descriptor = descriptor;
        this.provider = provider;
        this.resolution = resolution;
    }
    public XObjectKind GetScope() {
        return scope;
    }
    [PreserveAttribute]
    public ByteSequenceValue Target {
        get {
            return target;
        }
    }
    public Catalog GetDescriptor() {
        return descriptor;
    }
    public SignatureProvider GetProvider() {
        return provider;
    }
    public ChannelMapperBase GetResolution() {
        return resolution;
    }
}
