/// <summary>
/// Builds an aet from a fixed run of big-endian 16-bit fields read at the record's sll() position:
/// twelve kept fields, four skipped, one that must be zero, and a final word.
/// </summary>
internal sealed class PathSegmentReader : INodeBuilder<aet>
{
    public PathSegmentReader()
    {
    }

    public aet Build(GlyphTableRecord a, BigEndianReader b, chm.ReadContext c)
    {
        b.Seek(a.sll());
        short d;
        ushort e = b.ReadUInt16();
        ushort f = b.ReadUInt16();
        short g = b.ReadInt16();
        short i = b.ReadInt16();
        short j = b.ReadInt16();
        ushort l = b.ReadUInt16();

        short m = b.ReadInt16();
        short n = b.ReadInt16();
        short p = b.ReadInt16();
        short q = b.ReadInt16();
        short r = b.ReadInt16();
        short s = b.ReadInt16();
        b.ReadInt16();
        b.ReadInt16();
        b.ReadInt16();
        b.ReadInt16();
        d = b.ReadInt16();

        // A nonzero value throws NotSupportedException before the final word is read.
        if (d != 0)
        {
            throw new System.NotSupportedException(ResourceStrings.GetString(984704033));
        }

        ushort t = b.ReadUInt16();
        return new aet(a, e, f, g, i, j, l, m, n, p, q, r, s, d, t);
    }
}
