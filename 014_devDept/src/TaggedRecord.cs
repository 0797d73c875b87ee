/// <summary>
/// Mutable holder for an index, a byte array, a long and an int of flags. GetHeader returns what
/// SetPayload stored and GetLength what SetTimestamp stored, so each pair shares one field despite
/// the names. The array is kept by reference.
/// </summary>
internal sealed class TaggedRecord : IChunkInfo
{
    private int index;
    private byte[] payload;
    private long timestamp;
    private int flags;

    public int GetIndex()
    {
        return this.index;
    }
    public void SetIndex(int value)
    {
        this.index = value;
    }

    public byte[] GetHeader()
    {
        return this.payload;
    }
    public void SetPayload(byte[] value)
    {
        this.payload = value;
    }

    public long GetLength()
    {
        return this.timestamp;
    }
    public void SetTimestamp(long value)
    {
        this.timestamp = value;
    }

    public int GetFlags()
    {
        return flags;
    }
    public void SetFlags(int value)
    {
        flags = value;
    }
}
