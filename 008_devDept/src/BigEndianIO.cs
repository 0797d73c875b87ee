/*
 * Reads and writes 32-bit integers with the most significant byte first, from a stream or from a
 * byte array at an offset. Stream reads go through a byte helper that throws when the stream ends
 * early. The eight-byte reader instead reports a short read by returning false.
 */
using System;

internal static class BigEndianIO
{
    public static int ReadBigEndianInt32(System.IO.Stream stream)
    {
        // C# evaluates operands left to right, so the first byte read lands in the top eight bits;
        // bytes FF FF FF FE give -2 because the shifted top byte sets the sign bit.
        return (ReadByte(stream) << 24) + (ReadByte(stream) << 16) + (ReadByte(stream) << 8) + ReadByte(stream);
    }

    public static int ReadBigEndianInt32(byte[] array, int offset)
    {
        // Needs offset through offset+3 inside the array; there is no check other than the array
        // indexer's own.
        return (array[offset] << 24) + (array[1 + offset] << 16) + (array[2 + offset] << 8) + array[3 + offset];
    }

    public static void WriteBigEndianInt32(System.IO.Stream stream, int value)
    {
        // The casts keep only the low eight bits of each shifted value, so the int is written high
        // byte first; 258 becomes 00 00 01 02.
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)(value));
    }

    private static byte ReadByte(System.IO.Stream stream)
    {
        int value = stream.ReadByte();
        // Stream.ReadByte returns -1 at end of stream, so a value truncated partway through fails
        // here with the current position in the message.
        if (value == -1)
        {
            throw new System.InvalidOperationException(String.Format(ResourceStrings.GetString(984653989), stream.Position));
        }
        return (byte)value;
    }

    public static bool TryReadEightBytes(System.IO.Stream stream, out byte[] record)
    {
        record = new byte[8];
        // Returns true only when this single Read call delivers all eight bytes; the array is
        // allocated and returned even when the read is short.
        return stream.Read(record, 0, 8) == 8;
    }
}
