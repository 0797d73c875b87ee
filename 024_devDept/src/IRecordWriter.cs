/*
 * Contract that writes a header, positioned entries that each carry a generation number, and an
 * index of page offsets with a root key and an optional info key to a stream.
 */
using System.IO;

internal interface IRecordWriter
{
    void WriteHeader(Expression2 header, Stream stream);

    void WriteEntry(long position, int generation, byte[] data, Stream stream);

    void WriteIndex(System.Collections.Generic.IReadOnlyDictionary<PageKey, long> offsets, PageKey rootKey, Stream stream, PageKey? infoKey);
}
