/*
 * Maps one contiguous run of codes, starting at firstCode, to 16-bit glyph ids, stored as a format
 * 6 cmap subtable in big-endian form. ReadTable discards two leading 16-bit values and then reads
 * the first code, the count and that many ids. Write emits the format, length and language fields,
 * then the first code, the id count and the ids. Lookups outside the run return glyph 0.
 */
using System;
using System.IO;

internal sealed class TrimmedCmapSubtable : IRecordSource, IStreamWriter
{
    private readonly int entryCount;
    private readonly ushort[] glyphIds;
    private readonly EncodingFormat source;
    private readonly ushort flags;
    private readonly int firstCode;
    private readonly int lastCode;

    public TrimmedCmapSubtable(EncodingFormat source, ushort flags, int firstCode, int entryCount, ushort[] glyphIds)
    {
        this.firstCode = firstCode;
        this.entryCount = entryCount;
        this.glyphIds = glyphIds ?? throw new ArgumentNullException(ResourceStrings.GetString(984709620));
        // Inclusive last code: firstCode 32 with 3 entries gives 34.
        this.lastCode = firstCode + entryCount - 1;
        this.source = source;
        this.flags = flags;
    }

    public EncodingFormat GetSource()
    {
        return source;
    }

    public ushort GetFlags()
    {
        return flags;
    }

    public int GetFirstCode()
    {
        return firstCode;
    }

    public int GetLastCode()
    {
        return lastCode;
    }

    /// <summary>
    /// The first test lets through firstCode+entryCount, one past lastCode. The index check against
    /// the array length then returns 0 for it; with firstCode 32 and 3 ids, code 35 gives index 3
    /// and returns 0.
    /// </summary>
    public int GetCode(int code)
    {
        if (code < GetFirstCode() || code > GetFirstCode() + entryCount)
        {
            return 0;
        }

        int index = code - GetFirstCode();
        if (index < 0 || index >= glyphIds.Length)
        {
            return 0;
        }

        return glyphIds[index];
    }

    public static TrimmedCmapSubtable ReadTable(BigEndianReader reader, EncodingFormat source, ushort flags)
    {
        // Both values are read only to advance the reader to the first code.
        reader.ReadUInt16();
        reader.ReadUInt16();
        ushort firstCode = reader.ReadUInt16();
        ushort entryCount = reader.ReadUInt16();
        ushort[] glyphIds = reader.ReadUInt16Array(entryCount);
        return new TrimmedCmapSubtable(source, flags, firstCode, entryCount, glyphIds);
    }

    public void Write(Stream stream)
    {
        StreamWriteExtensions.WriteUInt16BigEndian(stream, 6);
        // Ten bytes for five 16-bit header fields plus two per id: 3 ids give 16. The cast keeps
        // only the low 16 bits of larger totals.
        ushort length = (ushort)(10 + 2 * glyphIds.Length);
        StreamWriteExtensions.WriteUInt16BigEndian(stream, length);
        // The language field is always written as 0. The count on the next lines comes from the id
        // array's length, not from entryCount.
        StreamWriteExtensions.WriteUInt16BigEndian(stream, 0);
        StreamWriteExtensions.WriteUInt16FromInt32(stream, GetFirstCode());
        StreamWriteExtensions.WriteUInt16FromInt32(stream, glyphIds.Length);
        for (int i = 0; i < glyphIds.Length; i++)
        {
            StreamWriteExtensions.WriteUInt16BigEndian(stream, glyphIds[i]);
        }
    }
}
