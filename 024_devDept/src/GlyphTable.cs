/*
 * Holds a chunk, a list of entries and a list of short codes, and writes the entries followed by
 * the codes to a stream through BinaryHelper's big-endian writers. Lookups by index clamp to the
 * last entry rather than failing past the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class GlyphTable : IDescribable, IStreamWriter
{
    private readonly FourCcChunk chunk;

    private readonly IReadOnlyList<GlyphEntry2> items;

    private readonly IReadOnlyList<short> codes;

    /// <summary>
    /// items and codes must not be null, while chunk is stored without a check.
    /// </summary>
    public GlyphTable(FourCcChunk chunk, IReadOnlyList<GlyphEntry2> items, IReadOnlyList<short> codes)
    {
        this.chunk = chunk;
        this.items = items ?? throw new ArgumentNullException(StringTable.lha(873876446));
        this.codes = codes ?? throw new ArgumentNullException(StringTable.lha(873876421));
    }

    [SpecialName]
    public string GetName()
    {
        return StringTable.lha(873879297);
    }

    [SpecialName]
    public FourCcChunk GetChannels()
    {
        return this.chunk;
    }

    public IReadOnlyList<GlyphEntry2> GetItems()
    {
        return this.items;
    }

    public IReadOnlyList<short> GetCodes()
    {
        return this.codes;
    }

    public ushort GetValueAt(int index)
    {
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873875504), StringTable.lha(873875519));
        }
        if (index < this.GetItems().Count)
        {
            return this.GetItems()[index].aacs();
        }
        // Past the end, the last entry answers: with 3 entries, index 5 returns the value of entry
        // 2.
        return this.GetItems()[this.GetItems().Count - 1].aacs();
    }

    /// <summary>
    /// No counts are written, so a reader must already know how many entries and codes follow. Each
    /// entry is written as aacs and then aact.
    /// </summary>
    public void Write(Stream stream)
    {
        for (int i = 0; i < this.GetItems().Count; ++i)
        {
            GlyphEntry2 entry = this.GetItems()[i];
            BinaryHelper.WriteUInt16BigEndianSigned(stream, entry.aacs());
            BinaryHelper.WriteInt16BigEndian(stream, entry.aact());
        }
        for (int i = 0; i < this.GetCodes().Count; ++i)
        {
            short code = this.GetCodes()[i];
            BinaryHelper.WriteInt16BigEndian(stream, code);
        }
    }
}
