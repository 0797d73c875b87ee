/*
 * Parses a font name table. It seeks to the table offset held in the tag, reads the record count
 * and string-storage offset, reads every record, then decodes each record's string from storage.
 * The decoded entries are returned in an akd together with the strings chosen for name IDs 4, 1
 * and 2.
 */
using System.Text;

sealed class FontNameTableParser : IResultFactory<akd>
{
    public FontNameTableParser()
    {
    }

    public akd __nadd827942c71f5675d061b4d(FourCcTag tag, BitReader reader, Serialization2.ReadOptions options)
    {
        reader.htq(tag.GetSecondValue());
        // The first ushort is read and discarded.
        reader.hti();
        ushort count = reader.hti();
        ushort stringOffset = reader.hti();
        NameRecord[] records = new NameRecord[count];

        // All records are read before any string, because ReadName seeks into storage and moves
        // the reader away from the record array.
        for (int i = 0; i < count; i++)
        {
            records[i] = NameRecord.Read(reader);
        }

        ari[] names = new ari[count];
        // Record offsets are relative to storage. A table at 1000 with stringOffset 200 puts
        // storage at 1200, so a record offset of 30 is read at 1230.
        uint storageOffset = tag.GetSecondValue() + stringOffset;

        for (int i = 0; i < count; i++)
        {
            names[i] = ReadName(records[i], reader, storageOffset);
        }

        return new akd(tag, FindName(4, names), FindName(1, names), FindName(2, names), names);
    }

    /// <summary>
    /// Returns null instead of throwing in three cases. These are an offset not below htf(), a
    /// failed htl read, and any exception, such as an encoding that cannot be obtained.
    /// </summary>
    private static ari ReadName(NameRecord record, BitReader reader, uint storageOffset)
    {
        try
        {
            // Starts from ByteEncoder.Encoding. Only the platform and encoding-ID cases below
            // switch to big-endian UTF-16 or a named encoding; every other case keeps the default.
            Encoding encoding = ByteEncoder.Encoding;

            switch (record.GetPlatform())
            {
                case TextEncoding.Windows:
                    cim encodingId = (cim)record.GetEncodingId();
                    if (encodingId == cim.Symbol
                     || encodingId == cim.UnicodeBmp)
                    {
                        encoding = Encoding.BigEndianUnicode;
                    }
                    break;
                case TextEncoding.Unicode:
                    encoding = Encoding.BigEndianUnicode;
                    break;
                case TextEncoding.Iso:
                    switch (record.GetEncodingId())
                    {
                        case 0:
                            encoding = Encoding.GetEncoding(StringTable.plg(-908899208));
                            break;
                        case 1:
                            encoding = Encoding.GetEncoding(StringTable.plg(-908899217));
                            break;
                    }
                    break;
            }

            uint offset = storageOffset + record.GetOffset();

            if (offset >= reader.htf())
            {
                return null;
            }

            reader.htq(offset);
            string value;

            if (reader.htl(record.GetLength(), encoding, out value))
            {
                return record.ToEntry(value);
            }

            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Considers only entries whose npz() equals nameId, skipping null entries from failed reads.
    /// An entry with Windows npw() and npy() 0x409 is returned at once. Otherwise the result is the
    /// last Windows entry, then the last entry of any platform, then null.
    /// </summary>
    private static string FindName(int nameId, ari[] names)
    {
        string windowsName = null;
        string anyName = null;

        for (int i = 0; i < names.Length; i++)
        {
            ari entry = names[i];

            if (entry == null || entry.npz() != nameId)
            {
                continue;
            }

            if (entry.npw() == TextEncoding.Windows && entry.npy() == 0x409)
            {
                return entry.nqa();
            }

            if (entry.npw() == TextEncoding.Windows)
            {
                windowsName = entry.nqa();
            }

            anyName = entry.nqa();
        }

        return windowsName ?? anyName;
    }

    /// <summary>
    /// One fixed-size name record as read from the table. ToEntry pairs its fields with the decoded
    /// string.
    /// </summary>
    private struct NameRecord
    {
        private readonly TextEncoding platform;
        private readonly ushort encodingId;
        private readonly ushort languageId;
        private readonly ushort nameId;
        private readonly ushort length;
        private readonly ushort offset;

        private NameRecord(ushort platform, ushort encodingId, ushort languageId, ushort nameId, ushort length, ushort offset)
        {
            this.platform = (TextEncoding)platform;
            this.encodingId = encodingId;
            this.languageId = languageId;
            this.nameId = nameId;
            this.length = length;
            this.offset = offset;
        }

        public TextEncoding GetPlatform()
        {
            return platform;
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

        public ari ToEntry(string value)
        {
            return new ari(GetPlatform(), GetEncodingId(), GetLanguageId(), GetNameId(), value);
        }

        public static NameRecord Read(BitReader reader)
        {
            // Arguments are evaluated left to right, so the six ushorts are read in field order:
            // platform, encoding, language, name ID, length, offset.
            return new NameRecord(reader.hti(), reader.hti(), reader.hti(), reader.hti(), reader.hti(), reader.hti());
        }
    }
}
