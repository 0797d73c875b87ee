/*
 * Turns a byte stream into a ProfileResolver that holds an archive header and a dictionary of
 * named sections. The four-byte signature is checked first, and any of three rejected signatures
 * raises NotSupportedException. Otherwise the stream is rewound and read strictly in sequence:
 * header, section names, section chunks, reference names, reference chunks. Every read advances
 * the same stream, so the call order cannot change. Each section is then loaded with the shared
 * reference tables.
 */
using System;
using System.Collections.Generic;

internal static class ProfileArchiveReader
{
    public static ProfileResolver ReadArchive(ByteStream stream)
    {
        string signature = ReadSignature(stream);
        // The signature is compared with three looked-up values in turn, and any match stops the
        // read before anything else is parsed.
        if (signature == StringTable.Lookup(-908890406))
        {
            throw new NotSupportedException(StringTable.Lookup(-908890821));
        }
        if (signature == StringTable.Lookup(-908890419))
        {
            throw new NotSupportedException(StringTable.Lookup(-908890875));
        }
        if (signature == StringTable.Lookup(-908890432))
        {
            throw new NotSupportedException(StringTable.Lookup(-908890805));
        }

        // The header read must start at offset 0, so the bytes the signature check consumed are
        // read again as header bytes.
        stream.Seek(0);
        ArchiveHeader header = ReadHeader(stream);
        string[] sectionNames = ReadNames(stream);
        SectionHandle sectionHandle = PackedBufferReader.ReadChunks(stream);
        // The reference tables are read only after the section chunks because the stream is
        // consumed sequentially.
        string[] referenceNames = ReadNames(stream);
        SectionHandle referenceHandle = PackedBufferReader.ReadChunks(stream);

        Dictionary<string, Section> dictionary = new Dictionary<string, Section>();
        SectionLoader loader = new SectionLoader(new CommandTranslator(), new SectionResolver());

        for (int i = 0; i < sectionNames.Length; i++)
        {
            string text = sectionNames[i];
            // Name i pairs with chunk i of sectionHandle. If a name appears twice, the later load
            // replaces the earlier entry.
            dictionary[text] = loader.Load(stream, text, sectionHandle[i], referenceNames, referenceHandle);
        }

        return new ProfileResolver(header, dictionary);
    }

    private static string ReadSignature(ByteStream stream)
    {
        return stream.ReadString(4, ByteEncoder.Encoding);
    }

    private static ArchiveHeader ReadHeader(ByteStream stream)
    {
        byte first = stream.ReadByte();
        byte second = stream.ReadByte();
        byte third = stream.ReadByte();
        // The fourth header value uses ReadFlagByte, not ReadByte.
        byte fourth = stream.ReadFlagByte();
        return new ArchiveHeader(first, second, third, fourth);
    }

    private static string[] ReadNames(ByteStream stream)
    {
        // N+1 offsets describe N names. For offsets [0, 3, 7], the names have lengths 3 and 4. No
        // offsets gives an empty array, and a single offset gives zero names.
        int[] offsets = PackedBufferReader.ReadOffsets(stream);
        if (offsets.Length == 0)
        {
            return EmptyArray<string>.Get();
        }

        int count = offsets.Length - 1;
        string[] names = new string[count];
        for (int j = 0; j < count; j++)
        {
            int length = offsets[j + 1] - offsets[j];
            // A negative length means the offsets decrease, so the method throws with the length,
            // the name index and the stream position.
            if (length < 0)
            {
                throw new InvalidOperationException(string.Format(StringTable.Lookup(-908891924), length, j, stream.GetPosition()));
            }

            // Names are read back to back from the current position, so the offsets decide only
            // the lengths.
            names[j] = stream.ReadString(length, ByteEncoder.Encoding);
        }

        return names;
    }
}
