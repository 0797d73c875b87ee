/*
 * Represents a table that pairs a platform id and a chunk with an ordered list of versioned
 * subtables, and can look up glyphs and write itself to a stream. Glyph lookup asks each subtable
 * in turn and treats 0 as "not found". Write emits big-endian header fields and one record per
 * subtable, each with a placeholder offset. It then writes the subtable bodies and seeks back to
 * fill in each offset.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class CmapTable : IDescribable, IStreamWriter
{
    #region Fields
    private readonly FourCcChunk chunk;
    private readonly ushort platformId;
    private readonly IReadOnlyList<IVersionedSource> subtables;
    #endregion
    public CmapTable(ushort platformId, FourCcChunk chunk, IReadOnlyList<IVersionedSource> subtables)
    {
        this.subtables = subtables;
        this.platformId = platformId;
        this.chunk = chunk;
    }
    #region Properties
    public string GetName()
    {
        return StringTable.lha(873879322);
    }
    #endregion
    #region Methods
    public FourCcChunk GetChannels()
    {
        return chunk;
    }
    public ushort GetPlatformId()
    {
        return platformId;
    }
    public IReadOnlyList<IVersionedSource> GetSubtables()
    {
        return subtables;
    }
    /// <summary>
    /// Returns the first nonzero glyph in list order; glyph stays 0 when nothing matches. The
    /// fallback is overwritten on each match, so the last version-0 Unicode subtable wins.
    /// </summary>
    public bool TryGetGlyph(int code, out int glyph)
    {
        glyph = 0;
        if (GetSubtables().Count == 0)
        {
            return false;
        }

        IVersionedSource fallback = null;
        foreach (var item in GetSubtables())
        {
            glyph = item.Lookup(code);
            if (glyph != 0)
            {
                return true;
            }

            if (item.GetVersion() == 0 && item.__n3a2a3a7867e13ccda44e76c5() == EncodingKind.Unicode)
            {
                fallback = item;
            }
        }

        // Codes 0..255 are retried in that subtable at three fixed offsets; for example code 65
        // tries 61505, then 61761, then 62017.
        if (fallback != null && code >= 0 && code <= 255)
        {
            glyph = fallback.Lookup(code + 61440);
            if (glyph != 0)
            {
                return true;
            }

            glyph = fallback.Lookup(code + 61696);
            if (glyph != 0)
            {
                return true;
            }

            glyph = fallback.Lookup(code + 61952);
            if (glyph != 0)
            {
                return true;
            }
        }

        return false;
    }
    public void Write(Stream stream)
    {
        var position = stream.Position;
        BinaryHelper.WriteUInt16BigEndianSigned(stream, GetPlatformId());
        BinaryHelper.WriteUInt16BigEndianSigned(stream, GetSubtables().Count);
        var array = new long[GetSubtables().Count];
        for (int i = 0; i < GetSubtables().Count; i++)
        {
            var subtable = GetSubtables()[i];
            BinaryHelper.WriteUInt16BigEndianSigned(stream, (ushort)subtable.__n3a2a3a7867e13ccda44e76c5());
            BinaryHelper.WriteUInt16BigEndianSigned(stream, subtable.GetVersion());
            // Remember where this record's offset placeholder sits so the third loop can patch it.
            array[i] = stream.Position;
            BinaryHelper.WriteUInt16BigEndian(stream, 0u);
        }

        var array2 = new long[GetSubtables().Count];
        for (int j = 0; j < GetSubtables().Count; j++)
        {
            var subtable2 = GetSubtables()[j];
            var flag = subtable2 as IStreamWriter;
            // A subtable that cannot write itself aborts with an exception, leaving the header and
            // earlier bodies already in the stream.
            if (!(subtable2 is IStreamWriter))
            {
                throw new InvalidOperationException(StringTable.lha(873878968) + subtable2.GetType().Name + StringTable.lha(873896049));
            }

            // Offsets are relative to the stream position when Write began, where the platform id
            // was written.
            array2[j] = stream.Position - position;
            flag.Write(stream);
        }

        // Save the end of the bodies so the stream can be left there after patching.
        var position2 = stream.Position;
        for (int k = 0; k < array.Length; k++)
        {
            var position3 = array2[k];
            stream.Seek(array[k], SeekOrigin.Begin);
            BinaryHelper.WriteUInt16BigEndian(stream, position3);
        }

        stream.Seek(position2, SeekOrigin.Begin);
    }
    #endregion
}
