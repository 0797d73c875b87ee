/*
 * Reads bit fields of up to 32 bits from a ByteBuffer at any bit offset, keeping a cursor counted
 * in bits. Each read checks the range, builds a value from only the bytes the field touches in the
 * chosen byte order, shifts the field down and masks it, then moves the cursor to the field's end.
 */
using System;
using System.Text;

internal sealed class BitReader
{
	private long bitLength;
	private long bitPosition;
	private ByteBuffer buffer;
	private ByteBuffer.ByteOrder byteOrder;
	/// <summary>
	/// The default length is the buffer capacity in bytes times 8, so 10 bytes give 80 bits.
	/// </summary>
	public BitReader(ByteBuffer source)
		: this(source, (long)source.GetCapacity() << 3)
	{
	}
	public BitReader(ByteBuffer source, long length)
	{
		buffer = source;
		bitLength = length;
		bitPosition = 0L;
		byteOrder = ByteBuffer.ByteOrder.BigEndian;
	}
	public void SetBitOrder(ByteBuffer.ByteOrder order)
	{
		byteOrder = order;
	}
	public int ReadBits(int count)
	{
		if (count <= 0)
		{
			return 0;
		}
		int num = 0;
		// A field starting 3 bits into a byte with 30 bits spans (3 + 30 + 7) / 8 = 5 bytes, more
		// than an int holds, so it is built as a long and narrowed afterwards.
		if (ByteCount(bitPosition, count) > 4)
		{
			num = (int)ReadLongBits(bitPosition, count, 32);
		}
		else
		{
			num = ReadIntBits(bitPosition, count, 32);
		}
		return num;
	}
	public int ReadSignedBits(int count)
	{
		// Moving the field's top bit to bit 31 and shifting back arithmetically copies it upward,
		// so the 4-bit pattern 1010 (10) reads as -6.
		return ReadBits(count) << 32 - count >> 32 - count;
	}
	public long GetBitPosition()
	{
		return bitPosition;
	}
	public void SetBitPosition(long position)
	{
		bitPosition = position;
	}
	public string ToBitString(long count)
	{
		long savedPosition = bitPosition;
		StringBuilder stringBuilder = new StringBuilder();
		long start = bitPosition;
		count += start;
		// The sum is -1 only when count equals -1 minus the cursor, e.g. -1 at position 0; every
		// bit from 0 to bitLength is then rendered.
		if (count == -1)
		{
			count = bitLength;
			start = 0L;
		}
		for (long bitIndex = start; bitIndex < count; bitIndex++)
		{
			if (bitIndex > 0 && (bitIndex - start) % 8 == 0)
			{
				stringBuilder.Append(' ');
			}
			stringBuilder.Append((ReadIntBits(bitIndex, 1, 1) == 1) ? StringResources.Resolve(923159821) : StringResources.Resolve(923162260));
		}
		bitPosition = savedPosition;
		return stringBuilder.ToString();
	}
	private int IntMask(int count)
	{
		// The unsigned shift leaves the low count bits set: count 5 gives 0x1F.
		return -1 >>> 32 - count;
	}
	private long LongMask(int count)
	{
		return (int)(-1L >>> 64 - count);
	}
	private int ByteCount(long position, int count)
	{
		return (int)((position % 8 + count + 7) / 8);
	}
	private int ShiftInt(int value, long position, int count)
	{
		// For the enum's zero value the shift drops the unused bits after the field in its last
		// byte, otherwise the position % 8 bits before it; position 13 with count 6 ends at bit
		// 18, (6 + 13 + 7) % 8 = 2, so the shift is 7 - 2 = 5.
		long num = ((byteOrder != 0) ? (position % 8) : (7 - (count + position + 7) % 8));
		return value >> (int)num;
	}
	private long ShiftLong(long value, long position, int count)
	{
		long num = ((byteOrder != 0) ? (position % 8) : (7 - (count + position + 7) % 8));
		return value >> (int)num;
	}
	/// <summary>
	/// Throws ArgumentException for a count below 1, a negative position, a width other than 1, 8,
	/// 16, 32 or 64, a count above width, or a field ending past bitLength.
	/// </summary>
	private void Validate(long position, int count, int width)
	{
		if (count < 1)
		{
			throw new ArgumentException(StringResources.Resolve(923152220) + count + StringResources.Resolve(923152189));
		}
		if (position < 0)
		{
			throw new ArgumentException(StringResources.Resolve(923152155) + position + StringResources.Resolve(923152134));
		}
		switch (width)
		{
		default:
			throw new ArgumentException(StringResources.Resolve(923152106) + width + StringResources.Resolve(923152071));
		case 64:
		case 32:
		case 16:
		case 8:
		case 1:
			if (count > width)
			{
				throw new ArgumentException(StringResources.Resolve(923152026) + count + StringResources.Resolve(923152007) + width + StringResources.Resolve(923151988) + position + StringResources.Resolve(923151953));
			}
			if (position + count > bitLength)
			{
				throw new ArgumentException(StringResources.Resolve(923151944) + (position + count) + StringResources.Resolve(923172826) + bitLength);
			}
			break;
		}
	}
	private int ReadInt(int byteCount, int offset)
	{
		int value = 0;
		int byteValue = 0;
		for (int i = 0; i < byteCount; i++)
		{
			buffer.SetPosition(offset++);
			byteValue = 0xFF & buffer.ReadByte();
			// Little-endian makes the first byte lowest, otherwise highest: bytes 0x12 then 0x34
			// give 0x3412 or 0x1234.
			if (byteOrder == ByteBuffer.ByteOrder.LittleEndian)
			{
				value |= byteValue << i * 8;
			}
			else
			{
				value = (byteValue << (byteCount - i - 1) * 8) | value;
			}
		}
		return value;
	}
	private long ReadLong(int byteCount, int offset)
	{
		long value = 0L;
		long byteValue = 0L;
		for (int i = 0; i < byteCount; i++)
		{
			buffer.SetPosition(offset++);
			byteValue = 0xFF & buffer.ReadByte();
			if (byteOrder == ByteBuffer.ByteOrder.LittleEndian)
			{
				value |= byteValue << i * 8;
			}
			else
			{
				value = byteValue << (byteCount - i - 1) * 8 | value;
			}
		}
		return value;
	}
	private int ReadIntBits(long position, int count, int width)
	{
		Validate(position, count, width);
		int byteCount = ByteCount(position, count);
		int input = ReadInt(byteCount, (int)(position >> 3));
		int result = IntMask(count) & ShiftInt(input, position, count);
		bitPosition = position + count;
		return result;
	}
	private long ReadLongBits(long position, int count, int width)
	{
		Validate(position, count, width);
		int byteCount = ByteCount(position, count);
		long input = ReadLong(byteCount, (int)(position >> 3));
		long result = LongMask(count) & ShiftLong(input, position, count);
		bitPosition = position + count;
		return result;
	}
	public long GetBitLength()
	{
		return bitLength;
	}
}
