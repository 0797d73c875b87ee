using System;

/// <summary>
/// Provides methods to traverse a byte buffer bit by bit.
/// </summary>
internal sealed class BitReader2
{
    private long numberOfBits;
    private long bitPosition;
    private BinaryReader2 buffer;
    private BinaryReader2.ByteOrder bitOrder;

    /// <summary>
    /// The bit count is eight times the value returned by wwb(); for example, 10 gives 80 bits.
    /// </summary>
    public BitReader2(BinaryReader2 buffer) : this(buffer, (long)buffer.wwb() << 3)
    {
    }

    public BitReader2(BinaryReader2 buffer, long numberOfBits)
    {
        this.buffer = buffer;
        this.numberOfBits = numberOfBits;
        bitPosition = 0;
        // Reading starts at bit 0 in most-significant-bit-first order until SetBitOrder changes
        // it.
        bitOrder = BinaryReader2.ByteOrder.BitOrderMsb;
    }

    /// <summary>
    /// Sets the bit order to be used.
    /// </summary>
    /// <param name="order">The bit order.</param>
    public void SetBitOrder(BinaryReader2.ByteOrder order)
    {
        bitOrder = order;
    }

    /// <summary>
    /// Gets an unsigned integer composed by the next bits in the buffer.
    /// </summary>
    /// <param name="bits">Number of bits to be retrieved before incrementing the current position.</param>
    /// <returns>An unsigned integer.</returns>
    /// <remarks>
    /// The bit order used to compose the unsigned integer is the one set in the most recent call to <see cref="SetBitOrder"/>.
    /// </remarks>
    public int ReadBits(int bits)
    {
        // Zero or negative widths return 0 without checking bounds or moving the position.
        if (bits <= 0)
            return 0;

        int result = 0;

        // A field spanning more than four bytes cannot be assembled in an int, so it goes through
        // the 64-bit path. For example, 30 bits starting at bit offset 5 span (5 + 30 + 7) / 8 = 5
        // bytes.
        if (GetByteCount(bitPosition, bits) > 4)
            result = (int)ReadLongBitsAt(bitPosition, bits, 32);
        else
            result = ReadBitsAt(bitPosition, bits, 32);

        return result;
    }

    /// <summary>
    /// Gets an signed integer composed by the next bits in the buffer.
    /// </summary>
    /// <param name="bits">Number of bits to be retrieved before incrementing the current position.</param>
    /// <returns>An signed integer.</returns>
    /// <remarks>
    /// The bit order used to compose the signed integer is the one set in the most recent call to <see cref="SetBitOrder"/>.
    /// </remarks>
    public int ReadSignedBits(int bits)
    {
        // Shifting left and then arithmetically right sign-extends the top bit that was read. For
        // example, the 4 bits 1110 become 0xE0000000 and then -2.
        return (int)((uint)ReadBits(bits) << 32 - bits) >> 32 - bits;
    }

    /// <summary>
    /// Gets the position the bits are read from.
    /// </summary>
    public long GetBitPosition()
    {
        return bitPosition;
    }

    /// <summary>
    /// Sets the current position; bits are always read from the current position.
    /// </summary>
    /// <param name="position">The position to be seek to.</param>
    public void SetBitPosition(long position)
    {
        bitPosition = position;
    }

    /// <summary>
    /// Returns the bits from the current position without changing the current position.
    /// </summary>
    /// <param name="bits">Number of bits to retrieve, or -1 for all the bits.</param>
    /// <returns>The bits as a string.</returns>
    public string ToBitString(long bits)
    {
        long currentPosition = bitPosition;

        var builder = new System.Text.StringBuilder();
        long position = bitPosition;

        // A count of -1 dumps the whole stream from bit 0; any other count is turned into an
        // exclusive end position.
        if (bits == -1)
        {
            bits = numberOfBits;
            position = 0;
        }
        else
        {
            bits += position;
        }

        for (long i = position; i < bits; i++)
        {
            // A space goes between each group of eight bits, counted from the start position.
            if (i > 0 && (i - position) % 8 == 0)
                builder.Append(' ');

            builder.Append(ReadBitsAt(i, 1, 1) == 1 ? "1" : "0");
        }

        // Restore current position before exit.
        bitPosition = currentPosition;
        return builder.ToString();
    }

    private int GetMask32(int bits)
    {
        return (int)(uint.MaxValue >> 32 - bits);
    }

    private long GetMask64(int bits)
    {
        return (int)(ulong.MaxValue >> 64 - bits);
    }

    /// <summary>
    /// Number of bytes to be read from the byte stream.
    /// </summary>
    /// <param name="position">Position where to start reading.</param>
    /// <param name="bits">Number of bits being read.</param>
    /// <returns>The number of bytes.</returns>
    private int GetByteCount(long position, int bits)
    {
        // This is the number of bytes the field touches. For example, offset 6 within a byte plus
        // 5 bits gives (6 + 5 + 7) / 8 = 2 bytes.
        return (int)((position % 8 + bits + 7) / 8);
    }

    /// <summary>
    /// Shifts the value according to the most recent call to <see cref="SetBitOrder"/>.
    /// </summary>
    /// <param name="value">Byte stream.</param>
    /// <param name="position">Original position.</param>
    /// <param name="bits">Number of bits to be shifted.</param>
    /// <returns>Bytes after shifting.</returns>
    private int ShiftInt(int value, long position, int bits)
    {
        long shift;

        // In MSB order this drops the bits after the field's end in its last byte. For example,
        // position 3 with 4 bits leaves 7 - (4 + 3 + 7) % 8 = 1 trailing bit. In LSB order it
        // drops the bits before the field's start in its first byte.
        if (bitOrder == BinaryReader2.ByteOrder.BitOrderMsb)
            shift = 7 - (bits + position + 7) % 8;
        else
            shift = position % 8;

        return value >> (int)shift;
    }

    /// <summary>
    /// Shifts the value according to the most recent call to <see cref="SetBitOrder"/>.
    /// </summary>
    /// <param name="value">Byte stream.</param>
    /// <param name="position">Original position.</param>
    /// <param name="bits">Number of bits to be shifted.</param>
    /// <returns>Bytes after shifting.</returns>
    private long ShiftLong(long value, long position, int bits)
    {
        long shift;

        if (bitOrder == BinaryReader2.ByteOrder.BitOrderMsb)
            shift = 7 - (bits + position + 7) % 8;
        else
            shift = position % 8;

        return value >> (int)shift;
    }

    /// <summary>
    /// Checks a read operation to consistency with the buffer's length.
    /// </summary>
    /// <param name="position">Position to start reading.</param>
    /// <param name="bits">Number of bits to be read.</param>
    /// <param name="type">Types of data supported by the read operation.</param>
    private void CheckRead(long position, int bits, int type)
    {
        // Each read must fit the declared width and end at or before numberOfBits; anything else
        // throws ArgumentException.
        if (bits < 1)
            throw new ArgumentException("Expect number of bits on #bit#" + bits.ToString() + "#");

        if (position < 0)
            throw new ArgumentException("Expect position on #bit#" + position.ToString() + "#");

        switch (type)
        {
            case 1:
            case 8:
            case 16:
            case 32:
            case 64:
                if (bits > type)
                    throw new ArgumentException("Bits now to reading maps into a byte array, given #fname#" + bits.ToString() +
                        "# with the numner of bits set to #fname#" + type.ToString() + "# because of the #fname#" + position.ToString() + "#");
                if (position + bits > numberOfBits)
                    throw new ArgumentException("Invalid position or number of bits #bit#" + (position + bits).ToString() + "# and #bit#" + numberOfBits.ToString());
                break;

            default:
                throw new ArgumentException("'" + type.ToString() + "' is not a valid system type");
        }
    }

    /// <summary>
    /// Reads a set of bytes from a given position using the most recent bit order.
    /// </summary>
    /// <param name="numberOfBytes">Number of bytes to read.</param>
    /// <param name="position">Position to start reading.</param>
    /// <returns>Bytes being read.</returns>
    private int ReadInt32(int numberOfBytes, int position)
    {
        int endianCompositeInteger = 0;
        int bits = 0;

        // In LSB order the first byte lands lowest; otherwise the first byte lands highest.
        for (int shift = 0; shift < numberOfBytes; shift++)
        {
            buffer.wwh(position++);
            bits = 0xFF & buffer.wwk();

            if (bitOrder == BinaryReader2.ByteOrder.BitOrderLsb)
                endianCompositeInteger |= bits << (shift << 3);
            else
                endianCompositeInteger = (bits << ((numberOfBytes - shift - 1) << 3)) | endianCompositeInteger;
        }

        return endianCompositeInteger;
    }

    /// <summary>
    /// Reads a set of bytes from a given position using the most recent bit order.
    /// </summary>
    /// <param name="numberOfBytes">Number of bytes to read.</param>
    /// <param name="position">Position to start reading.</param>
    /// <returns>Bytes being read.</returns>
    private long ReadInt64(int numberOfBytes, int position)
    {
        long endianCompositeInteger = 0;
        long bits = 0;

        for (int shift = 0; shift < numberOfBytes; shift++)
        {
            buffer.wwh(position++);
            bits = 0xFF & buffer.wwk();

            if (bitOrder == BinaryReader2.ByteOrder.BitOrderLsb)
                endianCompositeInteger |= bits << (shift << 3);
            else
                endianCompositeInteger = (bits << ((numberOfBytes - shift - 1) << 3)) | endianCompositeInteger;
        }

        return endianCompositeInteger;
    }

    /// <summary>
    /// Reads a number of bits from a given position.
    /// </summary>
    /// <param name="position">Position to start reading.</param>
    /// <param name="bits">Number of bits to read.</param>
    /// <param name="type">Type of system.</param>
    /// <returns>An unsigned integer.</returns>
    private int ReadBitsAt(long position, int bits, int type)
    {
        CheckRead(position, bits, type);

        int bytes = GetByteCount(position, bits);
        int littleEngianInteger = ReadInt32(bytes, (int)(position >> 3));
        // The mask keeps only the requested low bits after the shift.
        int bitSeries = GetMask32(bits) & ShiftInt(littleEngianInteger, position, bits);

        // Every read moves the position to just past the field, which is why ToBitString restores
        // it.
        bitPosition = position + bits;
        return bitSeries;
    }

    /// <summary>
    /// Reads a number of bits from a given position.
    /// </summary>
    /// <param name="position">Position to start reading.</param>
    /// <param name="bits">Number of bits to read.</param>
    /// <param name="type">Type of system.</param>
    /// <returns>An unsigned integer.</returns>
    private long ReadLongBitsAt(long position, int bits, int type)
    {
        CheckRead(position, bits, type);

        int bytes = GetByteCount(position, bits);
        long littleEngianInteger = ReadInt64(bytes, (int)(position >> 3));
        long bitSeries = GetMask64(bits) & ShiftLong(littleEngianInteger, position, bits);

        bitPosition = position + bits;
        return bitSeries;
    }

    /// <summary>
    /// Gets the number of bits in the stream.
    /// </summary>
    public long GetBitLength()
    {
        return numberOfBits;
    }
}
