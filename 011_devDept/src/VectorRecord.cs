using System;
using System.Collections.Generic;

internal sealed class VectorRecord
{
    private int size;

    private long offset;

    private int[] values;

    public VectorRecord(int a, long b, int[] c)
    {
        size = a;
        offset = b;
        values = c;
    }

    public int GetSize()
    {
        return size;
    }

    public int[] GetValues()
    {
        return values;
    }

    public VectorRecord Clone()
    {
        return new VectorRecord(size, offset, Codec.Copy(values));
    }

    /// <summary>
    /// Layout: an int count, a short version when the scale is 9 or more (only version 1 accepted),
    /// an unsigned position, an int length, then length ints. A negative length is rejected before
    /// any reads of items.
    /// </summary>
    public static VectorRecord Read(ParameterBlock a)
    {
        ByteBuffer buffer = a.GetSource();
        int count = buffer.ReadAlignedInt();
        int version = -1;
        if (a.GetScale() >= 9d)
        {
            version = buffer.ReadAlignedShort();
            if (version != 1)
            {
                throw new ArgumentException(StringResources.GetString(923153188) + version);
            }
        }

        long position = buffer.ReadAlignedUInt();
        int length = buffer.ReadAlignedInt();
        if (length < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(a));
        }

        List<int> items = new List<int>();
        for (int i = 0; i < length; i++)
        {
            items.Add(buffer.ReadAlignedInt());
        }

        int[] array = items.ToArray();
        return new VectorRecord(count, position, array);
    }
}
