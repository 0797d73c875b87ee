/*
 * Data transform that rejects all work: Transform throws NotSupportedException for any input, and
 * IsComplete stays false because isComplete is never assigned.
 */
using System;
using System.Collections.Generic;

internal sealed class UnsupportedByteCodec : IDataTransform
{
    private readonly bool isComplete;

    public UnsupportedByteCodec()
    {
    }

    public bool IsComplete
    {
        get { return isComplete; }
    }

    public byte[] Transform(IReadOnlyList<byte> source, PropertyMap parameters, int count)
    {
        throw new NotSupportedException(StringTable.lha(873865187));
    }
}
