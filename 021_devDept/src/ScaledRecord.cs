/// <summary>
/// Wraps a VersionedHeader read from a snapshot; Read also reads a float that the constructor does
/// not keep, and Id returns the header version.
/// </summary>
internal sealed class ScaledRecord : RecordBase
{
    private VersionedHeader header;

    public ScaledRecord(VersionedHeader header, float scale)
    {
        this.header = header;
    }

    public int Id
    {
        get { return header.GetVersion(); }
    }

    public static ScaledRecord Read(EntitySnapshot snapshot)
    {
        return new ScaledRecord(VersionedHeader.ReadHeader(snapshot), snapshot.GetSource().ReadFloat32());
    }
}
