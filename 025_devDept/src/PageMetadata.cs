/// <summary>
/// Holds major, minor and build numbers, a label that starts empty, edition and channel characters
/// and a block. Container and the explicit BindableBase root-node accessors read and write the same
/// field.
/// </summary>
sealed class PageMetadata : BindableBase {
    OwnerRef container;
    public ushort MajorVersion;
    public string Label = string.Empty;
    public ushort MinorVersion;
    public char Edition;
    public ushort BuildNumber;
    public char Channel;
    public BlockInfo Block;
    public PageMetadata() { }

    public OwnerRef Container {
        get => container;
        set => container = value;
    }

    OwnerRef BindableBase.GetRootNode() { return Container; }
    void BindableBase.SetRootNode(OwnerRef value) { Container = value; }
}
