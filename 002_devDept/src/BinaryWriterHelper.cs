/// <summary>
/// Writes unsigned 32-bit and 16-bit values and signed 16-bit values to a stream in big-endian
/// order, most significant byte first. Each wider or differently signed overload casts to the
/// target type and forwards to the exact-width overload, which fills a small byte array and writes
/// it in one call. For example, 0x01020304 becomes bytes 01 02 03 04.
/// </summary>
static class BinaryWriterHelper
{
    public static void WriteUInt32BigEndian(this System.IO.Stream a, long b)
    {
        WriteUInt32BigEndian(a, (uint) b);
    }

    public static void WriteUInt32BigEndian(this System.IO.Stream a, uint b)
    {
        var c = new[] {(byte) (b >> 24), (byte) (b >> 16), (byte) (b >> 8), (byte) b};
        {
            a.Write(c, 0, 4);
        }
    }

    public static void WriteUInt16BigEndian(this System.IO.Stream a, int b)
    {
        WriteUInt16BigEndian(a, (ushort) b);
    }

    public static void WriteUInt16BigEndian(this System.IO.Stream a, ushort b)
    {
        var c = new[] {(byte) (b >> 8), (byte) b};
        {
            a.Write(c, 0, 2);
        }
    }

    public static void WriteInt16BigEndian(this System.IO.Stream a, ushort b)
    {
        WriteInt16BigEndian(a, (short) b);
    }

    public static void WriteInt16BigEndian(this System.IO.Stream a, short b)
    {
        var c = new[] {(byte) (b >> 8), (byte) b};
        {
            a.Write(c, 0, 2);
        }
    }
}
