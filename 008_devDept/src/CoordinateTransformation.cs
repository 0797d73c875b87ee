/*
 * Parses a table from a token source. It first reads a four-byte ASCII signature and rejects three
 * particular signatures with NotSupportedException. Otherwise it rewinds and reads, in order, a
 * header, a name list, a top-level index, a string list and a global index. It then builds one
 * section per name, so each read depends on the source position the previous one left behind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;





internal static class TableReader2
{
    public static FontTileCollection ReadTable(ITokenSource source)
    {
        string signature = ReadSignature(source);

        if (signature == ResourceStrings.GetString(984679239))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679270));
        }

        if (signature == ResourceStrings.GetString(984679288))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679216));
        }

        if (signature == ResourceStrings.GetString(984679277))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679414));
        }

        // Reading the signature advanced the source by four bytes, so it is rewound to position 0
        // before the header and string lists are read from the start.
        source.SkipTo(0);

        TableHeader header = ReadHeader(source);
        string[] names = ReadStrings(source);
        NodeItem topEntries = IndexReader.ReadIndex(source);
        string[] strings = ReadStrings(source);
        NodeItem globalEntries = IndexReader.ReadIndex(source);
        var sections = new Dictionary<string, TileQuery>();
        var reader = new SectionReader(new DictionaryParser(), new TokenBuilder());

        // Each name at index i is paired with topEntries[i]. A duplicate name overwrites the
        // earlier section in the dictionary.
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            sections[name] = reader.ReadSection(source, name, topEntries[i], strings, globalEntries);
        }

        return new FontTileCollection(header, sections);
    }

    private static string ReadSignature(ITokenSource source)
    {
        return source.ReadString(4, System.Text.Encoding.ASCII);
    }

    private static TableHeader ReadHeader(ITokenSource source)
    {
        byte major = source.ReadByte();
        byte minor = source.ReadByte();
        byte size = source.ReadByte();
        byte offsetSize = source.ReadUnsignedByte();
        return new TableHeader(major, minor, size, offsetSize);
    }

    private static string[] ReadStrings(ITokenSource source)
    {
        int[] offsets = IndexReader.ReadOffsets(source);

        // With no offsets, count would be -1 and the array allocation would fail, so an empty
        // result is returned instead.
        if (offsets.Length == 0)
        {
            return EmptyCollections<string>.GetEmpty();
        }

        // Offsets are boundaries, so n offsets give n-1 strings; for example, {1, 4, 6} yields
        // strings of lengths 3 and 2.
        int count = offsets.Length - 1;
        string[] strings = new string[count];

        for (int i = 0; i < count; i++)
        {
            int length = offsets[i + 1] - offsets[i];

            // A negative length means the offsets are not ascending. The error reports the length,
            // the string index and the source position.
            if (length < 0)
            {
                throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984678745), length, i, source.GetPosition()));
            }

            strings[i] = source.ReadString(length, System.Text.Encoding.ASCII);
        }

        return strings;
    }
}

