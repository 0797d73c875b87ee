/// <summary>
/// Writes a fixed four-byte version, then a big-endian table count, then three fields derived from
/// the count: search range, entry selector and range shift.
/// </summary>
internal sealed class HeaderWriter : IStreamLoader
{
    private readonly byte tableCount;

    public HeaderWriter(byte tableCount)
    {
        this.tableCount = tableCount;
    }

    private static readonly byte[] Version = new byte[]
    {
        0,
        1,
        0,
        0
    };

    public void Load(System.IO.Stream stream)
    {
        stream.Write(Version, 0, Version.Length);
        BinaryWriterHelper.WriteUInt16BigEndian(stream, (ushort)tableCount);
        // For 12 tables, the largest power of two not above 12 is 8, which gives searchRange 128,
        // entrySelector 3 and rangeShift 12 * 16 - 128 = 64.
        ushort maxPower = HighestPowerOfTwo(tableCount);
        ushort searchRange = (ushort)(maxPower * 16);
        ushort entrySelector = (ushort)System.Math.Log((double)maxPower, 2.0);
        ushort rangeShift = (ushort)(tableCount * 16 - searchRange);
        BinaryWriterHelper.WriteUInt16BigEndian(stream, searchRange);
        BinaryWriterHelper.WriteUInt16BigEndian(stream, entrySelector);
        BinaryWriterHelper.WriteUInt16BigEndian(stream, rangeShift);
    }

    /// <summary>
    /// Returns the largest power of two not exceeding count, trying exponents 0 through 15.
    /// </summary>
    private static ushort HighestPowerOfTwo(int count)
    {
        ushort result = 1;
        for (int exponent = 0; exponent < 16; exponent++)
        {
            ushort power = (ushort)(1 << exponent);
            if (power > count)
            {
                break;
            }

            result = power;
        }

        return result;
    }
}
