internal sealed class StubEntity : ColumnSource
{
    protected ulong index;

    protected ulong flags;

    protected TypedDataWriter vertices;

    protected bool isClosed;

    protected long offset;

    protected double tolerance;

    protected double scale;

    public StubEntity(bool u, uint addrRead, BufferAttribute cSym, long chunkSize, double chunkRatio, double fanoutRatio, ulong start) : base(addrRead)
    {
        this.flags = start;
        this.vertices = cSym.Data;
        this.isClosed = u;
        this.offset = chunkSize;
        this.tolerance = chunkRatio;
        this.scale = fanoutRatio;
    }
}
