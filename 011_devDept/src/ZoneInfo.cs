/// <summary>
/// Create reads, in order, an ExtendedHeader, a Packet and a short when the scale is at least 9.0,
/// and otherwise a Packet, a short and a MatrixBlock. Only the MatrixBlock is kept, so GetSource
/// returns null in the first case.
/// </summary>
internal sealed class ZoneInfo
{
    private MatrixBlock source;

    public ZoneInfo(ExtendedHeader a, Packet b, int c, MatrixBlock d)
    {

        this.source = d;
    }

    public MatrixBlock GetSource()
    {
        return this.source;
    }

    public static ZoneInfo Create(ParameterBlock a)
    {

        bool c;
        c = a.GetScale() >= 9.0d; if (c)
        {

            return new ZoneInfo(ExtendedHeader.Read(a), Packet.ReadPacket(a), a.GetSource().ReadAlignedShort(), null);
        }

        return new ZoneInfo(null, Packet.ReadPacket(a), a.GetSource().ReadAlignedShort(), MatrixBlock.Read(a));
    }
}
