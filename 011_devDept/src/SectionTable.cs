internal sealed class SectionTable {
    public uint count;
    public VpElement[] entries;
    public SectionTable() {
    }
}
