/*
 * Reads bit fields of 1 to 32 bits from a ByteBuffer at a bit cursor, in big- or little-endian
 * byte order. ReadBits chooses an int or a long path by how many bytes the field touches. Both
 * paths validate the bounds, gather the bytes with ReadWord or ReadLongWord, shift the field down
 * with the Align methods, mask it and move the cursor past it. Every byte read first sets the
 * shared ByteBuffer's own position, so the buffer is left wherever the last read ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal sealed class BitReader
{
    /// <summary>
    /// Total number of readable bits; Validate rejects any field that would end past it.
    /// </summary>
    private long bitLength;

    /// <summary>
    /// Bit cursor counted from the buffer start; every successful read leaves it just after the
    /// field.
    /// </summary>
    private long position;

    private ByteBuffer buffer;

    private ByteBuffer.Endianness endianness;

    /// <summary>
    /// Capacity in bytes shifted left by 3 gives bits, e.g. 10 bytes become 80 bits.
    /// </summary>
    public BitReader(ByteBuffer source) : this(source, (long)source.GetCapacity() << 3)
    {
    }

    public BitReader(ByteBuffer source, long length)
    {
        buffer = source;
        bitLength = length;
        position = 0L;
        // Defaults to big-endian until SetEndianness changes it; the setting steers both byte
        // assembly and bit alignment.
        endianness = ByteBuffer.Endianness.BigEndian;
    }

    public void SetEndianness(ByteBuffer.Endianness value)
    {
        endianness = value;
    }

    public int ReadBits(int count)
    {
        if (count <= 0)
        {
            return 0;
        }

        int result = 0;
        // A field touching 5 bytes no longer fits an int word, e.g. 32 bits at bit offset 1 span
        // (1+32+7)/8 = 5 bytes, so it is gathered as a long and truncated after masking.
        if (GetByteSpan(position, count) > 4)
        {
            result = (int)ReadLongBits(position, count, 32);
        }
        else
        {
            result = ReadIntBits(position, count, 32);
        }

        return result;
    }

    public int ReadSignedBits(int count)
    {
        // Sign-extends: the left shift puts the field's top bit at bit 31 and the arithmetic right
        // shift copies it back down, so the 4 bits 1010 give -6.
        return ReadBits(count) << (32 - count) >> (32 - count);
    }

    public long GetPosition()
    {
        return position;
    }

    public void SetPosition(long value)
    {
        position = value;
    }

    public string ToBitString(long count)
    {
        long savedPosition = position;
        StringBuilder builder = new StringBuilder();
        long start = position;
        count += start;
        // The whole stream from bit 0 is dumped only when count plus the position equals -1, as
        // with count -1 at position 0.
        if (count == -1L)
        {
            count = bitLength;
            start = 0L;
        }

        for (long bit = start; bit < count; bit++)
        {
            // Inserts a space after each group of 8 bits, counted from start.
            if (bit > 0L && (bit - start) % 8L == 0L)
            {
                builder.Append(' ');
            }

            // Each bit is read through ReadIntBits, which moves the cursor; that is why the saved
            // position is restored after the loop.
            builder.Append(ReadIntBits(bit, 1, 1) == 1 ? StringResolver.Lookup(966180458) : StringResolver.Lookup(966180423));
        }

        position = savedPosition;
        return builder.ToString();
    }

    private int GetMask(int count)
    {
        // Sets the low count bits: count 5 gives 0x1F and count 32 gives all 32 bits.
        return (int)(uint.MaxValue >> (32 - count));
    }

    private long GetLongMask(int count)
    {
        return (int)(ulong.MaxValue >> (64 - count));
    }

    private int GetByteSpan(long bitPosition, int count)
    {
        // Bytes covered by the field: 12 bits starting at bit offset 5 give (5+12+7)/8 = 3.
        return (int)((bitPosition % 8L + count + 7L) / 8L);
    }

    private int AlignBits(int value, long bitPosition, int count)
    {
        long shift;
        if (endianness == ByteBuffer.Endianness.BigEndian)
        {
            // Big-endian fields are numbered from the top bit, so the shift drops the unused bits
            // after the field's last bit; bits 5 to 16 end at the top bit of the third byte,
            // giving (12+5+7)%8 = 0 and a shift of 7.
            shift = 7L - (count + bitPosition + 7L) % 8L;
        }
        else
        {
            // Little-endian fields start at the low end of their first byte, so only the leading
            // offset is dropped.
            shift = bitPosition % 8L;
        }

        return value >> (int)shift;
    }

    private long AlignLongBits(long value, long bitPosition, int count)
    {
        long shift;
        if (endianness == ByteBuffer.Endianness.BigEndian)
        {
            shift = 7L - (count + bitPosition + 7L) % 8L;
        }
        else
        {
            shift = bitPosition % 8L;
        }

        return value >> (int)shift;
    }

    private void Validate(long bitPosition, int count, int width)
    {
        if (count < 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966224586) + count.ToString() + StringResolver.Lookup(966224553));
        }

        if (bitPosition < 0L)
        {
            throw new ArgumentException(StringResolver.Lookup(966224523) + bitPosition.ToString() + StringResolver.Lookup(966224528));
        }

        // Only widths 1, 8, 16, 32 and 64 pass; count may not exceed the width, and the field must
        // end within bitLength.
        switch (width)
        {
            case 1:
            case 8:
            case 16:
            case 32:
            case 64:
                if (count > width)
                {
                    throw new ArgumentException(StringResolver.Lookup(966224396) + count.ToString() + StringResolver.Lookup(966224415) + width.ToString() + StringResolver.Lookup(966223330) + bitPosition.ToString() + StringResolver.Lookup(966223301));
                }

                if (bitPosition + count > bitLength)
                {
                    throw new ArgumentException(StringResolver.Lookup(966223326) + (bitPosition + count).ToString() + StringResolver.Lookup(966179966) + bitLength.ToString());
                }

                return;
        }

        throw new ArgumentException(StringResolver.Lookup(966224508) + width.ToString() + StringResolver.Lookup(966224479));
    }

    private int ReadWord(int byteCount, int byteOffset)
    {
        int result = 0;
        int value = 0;
        for (int i = 0; i < byteCount; i++)
        {
            buffer.SetPosition(byteOffset++);
            // Masking with 255 keeps just the byte's 8 bits before it is shifted into place.
            value = 255 & buffer.ReadByte();
            if (endianness == ByteBuffer.Endianness.LittleEndian)
            {
                // Little-endian puts the first byte in the lowest 8 bits; big-endian puts it
                // highest.
                result |= value << (i << 3);
            }
            else
            {
                result = (value << ((byteCount - i - 1) << 3)) | result;
            }
        }

        return result;
    }

    private long ReadLongWord(int byteCount, int byteOffset)
    {
        long result = 0L;
        long value = 0L;
        for (int i = 0; i < byteCount; i++)
        {
            buffer.SetPosition(byteOffset++);
            value = 255 & buffer.ReadByte();
            if (endianness == ByteBuffer.Endianness.LittleEndian)
            {
                result |= value << (i << 3);
            }
            else
            {
                result = (value << ((byteCount - i - 1) << 3)) | result;
            }
        }

        return result;
    }

    private int ReadIntBits(long bitPosition, int count, int width)
    {
        Validate(bitPosition, count, width);
        int byteCount = GetByteSpan(bitPosition, count);
        int word = ReadWord(byteCount, (int)(bitPosition >> 3));
        // The mask also clears sign bits that the arithmetic shift pulls in when a 4-byte
        // big-endian word has its top bit set.
        int result = GetMask(count) & AlignBits(word, bitPosition, count);
        position = bitPosition + count;
        return result;
    }

    private long ReadLongBits(long bitPosition, int count, int width)
    {
        Validate(bitPosition, count, width);
        int byteCount = GetByteSpan(bitPosition, count);
        long word = ReadLongWord(byteCount, (int)(bitPosition >> 3));
        long result = GetLongMask(count) & AlignLongBits(word, bitPosition, count);
        position = bitPosition + count;
        return result;
    }

    public long GetBitLength()
    {
        return bitLength;
    }
}
