/*
 * Parses a font's OpenType 'name' table, located by a GlyphTableRecord. It seeks to the table
 * start, skips the format field, and reads the record count and the string storage offset. It then
 * reads all fixed-size name records and decodes each record's string from storage, picking a text
 * encoding from its platform and encoding ids. Strings that cannot be found or decoded become null
 * entries. Finally three names are chosen by name id and passed, with all entries, to a NameTable.
 */
using System.Diagnostics;
using System.Text;

internal sealed class NameTableReader : INodeBuilder<NameTable>
{
    public NameTableReader()
    {
    }
    public NameTable Build(GlyphTableRecord record, BigEndianReader reader, TableParser.ReadContext context)
    {
        reader.Seek(record.GetOffset());
        // The format field is read only to step past it.
        reader.ReadUInt16();
        ushort count = reader.ReadUInt16();
        ushort stringStart = reader.ReadUInt16();
        // All records are read before any string, because ReadEntry seeks the reader away from the
        // record list.
        NameRecord[] records = new NameRecord[count];
        for (int i = 0; i < count; i++)
        {
            records[i] = NameRecord.Read(reader);
        }
        NameEntry[] entries = new NameEntry[count];
        // Record offsets are relative to string storage, which starts stringStart bytes into the
        // table: a table at 1000 with stringStart 66 puts a record offset of 10 at 1076.
        uint stringOffset = record.GetOffset() + stringStart;
        for (int i = 0; i < count; i++)
        {
            entries[i] = ReadEntry(records[i], reader, stringOffset);
        }
        // Name ids 4, 1 and 2 are the full name, family and subfamily ids of the OpenType naming
        // scheme.
        return new NameTable(record, FindName(4, entries), FindName(1, entries), FindName(2, entries), entries);
    }
    private static NameEntry ReadEntry(NameRecord record, BigEndianReader reader, uint stringOffset)
    {
        try
        {
            // Used for any platform not matched below, and for Windows or ISO encoding ids the
            // switch does not list.
            Encoding encoding = ByteEncoder.Encoding;
            switch (record.GetPlatformId())
            {
                case CharacterEncoding.Windows:
                    WindowsEncodingId encodingId = (WindowsEncodingId)record.GetEncodingId();
                    // The Symbol and Unicode BMP encoding ids both store UTF-16 big-endian text.
                    if (encodingId == WindowsEncodingId.Symbol || encodingId == WindowsEncodingId.UnicodeBmp)
                    {
                        encoding = Encoding.BigEndianUnicode;
                    }
                    break;
                case CharacterEncoding.Unicode:
                    encoding = Encoding.BigEndianUnicode;
                    break;
                case CharacterEncoding.Iso:
                    switch (record.GetEncodingId())
                    {
                        case 0:
                            encoding = Encoding.GetEncoding(ResourceStrings.GetString(984704153));
                            break;
                        case 1:
                            encoding = Encoding.GetEncoding(ResourceStrings.GetString(984704142));
                            break;
                    }
                    break;
            }
            uint offset = stringOffset + record.GetOffset();
            // An offset at or past the end of the data gives a null entry without seeking.
            if (offset >= reader.Length())
            {
                return null;
            }
            reader.Seek(offset);
            // A failed read also gives null rather than an exception.
            if (reader.TryReadString(record.GetLength(), encoding, out string value))
            {
                return record.ToEntry(value);
            }
            return null;
        }
        catch
        {
            // Any exception while choosing the encoding or reading the string becomes a null
            // entry, so one bad record does not stop the rest of the table.
            return null;
        }
    }
    /// <summary>
    /// A Windows entry with language 0x409 returns at once. Otherwise the last Windows match wins,
    /// then the last match from any platform, else null.
    /// </summary>
    private static string FindName(int nameId, NameEntry[] entries)
    {
        // For id 4 entries (Windows, language 0x407, "B") then (Unicode, "C"), windowsName ends as
        // "B" and anyName as "C", so "B" is returned.
        string windowsName = null;
        string anyName = null;
        for (int i = 0; i < entries.Length; i++)
        {
            NameEntry entry = entries[i];
            // Null entries left by failed reads are skipped here.
            if (entry != null && entry.GetNameId() == nameId)
            {
                if (entry.GetPlatformId() == CharacterEncoding.Windows && entry.GetLanguageId() == 0x409)
                {
                    return entry.GetValue();
                }
                if (entry.GetPlatformId() == CharacterEncoding.Windows)
                {
                    windowsName = entry.GetValue();
                }
                anyName = entry.GetValue();
            }
        }
        return windowsName ?? anyName;
    }
    /// <summary>
    /// Mirrors the six 16-bit fields of one name record in file order: platform, encoding,
    /// language, name id, string length and string offset in storage.
    /// </summary>
    private struct NameRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly CharacterEncoding platformId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort encodingId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort languageId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort nameId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort offset;
        private NameRecord(ushort platformId, ushort encodingId, ushort languageId, ushort nameId, ushort length, ushort offset)
        {
            this.platformId = (CharacterEncoding)platformId;
            this.encodingId = encodingId;
            this.languageId = languageId;
            this.nameId = nameId;
            this.length = length;
            this.offset = offset;
        }
        public CharacterEncoding GetPlatformId()
        {
            return platformId;
        }
        public ushort GetEncodingId()
        {
            return encodingId;
        }
        private ushort GetLanguageId()
        {
            return languageId;
        }
        private ushort GetNameId()
        {
            return nameId;
        }
        public ushort GetLength()
        {
            return length;
        }
        public ushort GetOffset()
        {
            return offset;
        }
        public NameEntry ToEntry(string value)
        {
            // Keeps the four ids together with the decoded string and drops length and offset.
            return new NameEntry(GetPlatformId(), GetEncodingId(), GetLanguageId(), GetNameId(), value);
        }
        public static NameRecord Read(BigEndianReader reader)
        {
            // Arguments are evaluated left to right, so the six reads fill the fields in file
            // order and use 12 bytes.
            return new NameRecord(reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16());
        }
    }
}
