/*
 * Pairs a CipherOptions with its own copy of a byte range taken from key at construction, so later
 * changes to the caller's array do not reach it; CopyData returns a fresh clone on each call. The
 * offset and length must lie inside key, or Array.Copy throws.
 */
using System;

internal sealed class OffsetByteSource : CipherOptions
{
    private readonly CipherOptions inner;
    private readonly byte[] data;

    public OffsetByteSource(CipherOptions macAlg, byte[] key) : this(macAlg, key, 0, key.Length) { }

    public OffsetByteSource(CipherOptions macAlg, byte[] key, int offset, int length)
    {
        if (macAlg == null)
            throw new ArgumentNullException(StringTable.GetString(1542152902));
        if (key == null)
            throw new ArgumentNullException(StringTable.GetString(1542154498));

        inner = macAlg;

        data = new byte[length];
        Array.Copy(key, offset, data, 0, length);
    }

    public byte[] CopyData()
    {
        return (byte[])data.Clone();
    }

    public CipherOptions GetInner()
    {
        return inner;
    }
}
