/// <summary>
/// One entry of a font file's table directory: the four-letter tag of a table, its checksum,
/// and where the table starts and how long it is.
/// </summary>
internal sealed class GlyphTableRecord
{
    private readonly string tag;
    private readonly uint checksum;
    private readonly uint offset;
    private readonly uint length;

    public GlyphTableRecord(string tag, uint checksum, uint offset, uint length)
    {
        this.tag = tag;
        this.checksum = checksum;
        this.offset = offset;
        this.length = length;
    }

    /// <summary>
    /// A record for a table that is not written yet: tag only, the rest zero.
    /// </summary>
    public static GlyphTableRecord CreateEmpty(string tag)
    {
        return new GlyphTableRecord(tag, 0u, 0u, 0u);
    }

    /// <summary>The table's tag.</summary>
    public string GetTag()
    {
        return tag;
    }

    /// <summary>The table's checksum.</summary>
    public uint GetChecksum()
    {
        return checksum;
    }

    /// <summary>Where the table starts in the font file.</summary>
    public uint sll()
    {
        return offset;
    }

    /// <summary>The table's length in bytes.</summary>
    public uint GetLength()
    {
        return length;
    }

    public uint GetOffset()
    {
        return offset;
    }

    /// <summary>
    /// Writes the record as the directory holds it: the tag's four bytes, then checksum, offset
    /// and length as big-endian 32-bit numbers.
    /// </summary>
    public void Write(System.IO.Stream stream)
    {
        for (int i = 0; i < 4; i++)
            stream.WriteByte(i < tag.Length ? (byte)tag[i] : (byte)' ');
        WriteUInt32(stream, checksum);
        WriteUInt32(stream, offset);
        WriteUInt32(stream, length);
    }

    private static void WriteUInt32(System.IO.Stream stream, uint value)
    {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    public override string ToString()
    {
        return tag + " " + offset + " " + length;
    }
}
