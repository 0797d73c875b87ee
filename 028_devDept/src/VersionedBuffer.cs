/// <summary>
/// Pairs a new Buffer2 with a Revision starting at zero.
/// </summary>
internal sealed class VersionedBuffer
{
    public Buffer2 Storage;

    public int Revision;

    public VersionedBuffer()
    {
        Storage = new Buffer2();
    }
}
