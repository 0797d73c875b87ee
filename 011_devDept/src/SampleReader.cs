/*
 * Decodes raw bytes into Source as 4-byte floats or 8-byte doubles, chosen by Precision, and
 * passes the matching element width to the base class.
 */
using System;

internal sealed class SampleReader : BlockTransform
{
    protected ClampMode Precision = ClampMode.Single;

    public SampleReader(uint count, BufferAttribute attribute, ClampMode precision, ulong size)
        : base(count, attribute, (uint)(precision == ClampMode.Single ? 4 : 8), size)
    {
        Precision = precision;
    }

    public override ulong TransformBlock(byte[] data, ulong offset, ulong length)
    {
        // The number of values read is capped three times: by free space in Source, by length / (8
        // · width), and by what is left of Limit after Total. With width 4 and length 100, at most
        // 100 / 32 = 3 values are read.
        ulong count = Source.GetCapacity() - Source.GetCount();
        int width = Precision == ClampMode.Single ? 4 : 8;
        if (offset != 0ul)
        {
            // Only blocks starting at offset 0 are accepted.
            throw new Exception();
        }
        ulong available = (length - offset) / (ulong)(8L * width);
        if (count > available)
        {
            count = available;
        }
        if (count > Limit - Total)
        {
            count = Limit - Total;
        }
        if (Precision == ClampMode.Single)
        {
            for (int i = 0; i < (int)count; i++)
            {
                float value = BitConverter.ToSingle(data, i * 4);
                Source.AddSingle(value);
            }
        }
        else
        {
            for (int i = 0; i < (int)count; i++)
            {
                double value = BitConverter.ToDouble(data, i * 8);
                Source.AddDouble(value);
            }
        }
        Total += count;
        // Reports 8 · width bytes per value read, matching the divisor used for available.
        return count * 8ul * (ulong)width;
    }
}
