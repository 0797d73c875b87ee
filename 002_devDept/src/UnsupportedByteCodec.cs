/*
 * An IEncryptor whose Decode always throws NotSupportedException. Its IsReady returns the readonly
 * flag, which keeps its default of false.
 */
using System;
using System.Collections.Generic;

internal sealed class UnsupportedByteCodec : IEncryptor
{
    private readonly bool ready;

    public UnsupportedByteCodec()
    {
    }

    public bool IsReady()
    {
        return this.ready;
    }

    public byte[] Decode(IReadOnlyList<byte> data, PdfDictionary values, int count)
    {
        throw new NotSupportedException(StringTable.plg(-908916585));
    }
}
