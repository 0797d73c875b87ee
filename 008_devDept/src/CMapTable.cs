using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal sealed class CMapTable : INamedNode, IStreamWriter
{
    private readonly GlyphTableRecord content;

    private readonly ushort format;

    private readonly IReadOnlyList<IRecordSource> encodingRecords;

    public CMapTable(ushort version, GlyphTableRecord context, IReadOnlyList<IRecordSource> resourceIndices)
    {
        this.encodingRecords = resourceIndices;
        this.format = version;
        this.content = context;
    }

    public string Name()
    {
        return ResourceStrings.GetString(984704783);
    }

    public GlyphTableRecord GetContent()
    {
        return this.content;
    }

    public ushort GetFormat()
    {
        return this.format;
    }

    public IReadOnlyList<IRecordSource> GetEncodingRecords()
    {
        return this.encodingRecords;
    }

    /// <summary>
    /// Returns the first non-zero glyph over the encoding records in list order, since glyph 0
    /// means the code is unmapped. An empty record list gives false with glyphIndex 0.
    /// </summary>
    public bool TryGetGlyphIndex(int characterCode, out int glyphIndex)
    {
        glyphIndex = 0;

        if (GetEncodingRecords().Count == 0)
            return false;
        
        IRecordSource item = null;

        foreach (IRecordSource item2 in GetEncodingRecords())
        {
            glyphIndex = item2.GetCode(characterCode);

            if (glyphIndex != 0)
                return true;

            // Remembers the last record with flags 0 and a Windows source, used by the fallback
            // below.
            if ((item2.GetFlags() == 0) && (item2.GetSource() == EncodingFormat.Windows))
                item = item2;
        }

        // Fallback for codes 0 to 255 only: the code is retried at three fixed offsets. For
        // example, 65 is tried as 61505, then 61761, then 62017.
        if (item != null && characterCode >= 0 && characterCode <= 255)
        {
            glyphIndex = item.GetCode(characterCode + 61440);

            if (glyphIndex != 0)
                return true;

            glyphIndex = item.GetCode(characterCode + 61696);

            if (glyphIndex != 0)
                return true;

            glyphIndex = item.GetCode(characterCode + 61952);

            if (glyphIndex != 0)
                return true;
        }

        return false;
    }

    public void Write(System.IO.Stream aDestinationOutput)
    {
        int recordIndex = 0;
        int i;
        // Subtable offsets are stored relative to this start position, not to the stream origin.
        long position = aDestinationOutput.Position;
        StreamWriteExtensions.WriteUInt16BigEndian(aDestinationOutput, GetFormat());
        StreamWriteExtensions.WriteUInt16FromInt32(aDestinationOutput, GetEncodingRecords().Count);
        long[] offsetSlots = new long[GetEncodingRecords().Count];

        for (i = 0; i < GetEncodingRecords().Count; i++)
        {
            IRecordSource record = GetEncodingRecords()[i];
            StreamWriteExtensions.WriteUInt16BigEndian(aDestinationOutput, (ushort)record.GetSource());
            StreamWriteExtensions.WriteUInt16FromInt32(aDestinationOutput, record.GetFlags());
            // Remembers where each record's offset slot sits so it can be filled once the
            // subtables are written.
            offsetSlots[i] = aDestinationOutput.Position;
            StreamWriteExtensions.WriteUInt32BigEndian(aDestinationOutput, 0u);
        }

        long[] subtableOffsets = new long[GetEncodingRecords().Count];

        for (int j = 0; j < GetEncodingRecords().Count; j++)
        {
            IRecordSource record2 = GetEncodingRecords()[j];
            IStreamWriter writer = record2 as IStreamWriter;

            // Every record must also be able to write itself, or the table cannot be produced.
            if (!(record2 is IStreamWriter))
                throw new InvalidOperationException(ResourceStrings.GetString(984709609) + record2.GetType().Name + ResourceStrings.GetString(984722594));

            subtableOffsets[j] = aDestinationOutput.Position - position;
            writer.Write(aDestinationOutput);
        }

        // After the offsets are patched, the stream is returned to the end of the table so the
        // next writer appends after it.
        long position2 = aDestinationOutput.Position;

        while (recordIndex < offsetSlots.Length)
        {
            long value = subtableOffsets[recordIndex];
            aDestinationOutput.Seek(offsetSlots[recordIndex], SeekOrigin.Begin);
            StreamWriteExtensions.WriteInt64BigEndian(aDestinationOutput, value);
            recordIndex++;
        }

        aDestinationOutput.Seek(position2, SeekOrigin.Begin);
    }
}
