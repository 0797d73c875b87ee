internal sealed class CharRecord {
    public DiffuseBinding header;
    public char marker;
    public Frame2 trailer;
    public CharRecord() {
    }
}
