/*
 * Decodes big-endian integers, 16.16 fixed-point numbers, fixed-length strings and dates from a
 * ByteReader, which owns the read position. Scalar reads fill a shared scratch buffer through
 * TryFill and assemble the value most significant byte first. Array reads repeat the scalar reads
 * in order, so each element advances the position in turn.
 */
using System;

internal sealed class BigEndianReader
{
	private readonly ByteReader reader;

	/// <summary>
	/// Every scalar read reuses this buffer, so its contents are only meaningful until the next
	/// call.
	/// </summary>
	private readonly byte[] buffer = new byte[16];

	public BigEndianReader(byte[] data)
		: this((ByteReader)new ByteSequenceReader(data))
	{
	}

	public BigEndianReader(ByteReader source)
	{
		if (source == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984710664));
		}
		this.reader = source;
	}

	public long Position()
	{
		return this.reader.GetPosition();
	}

	public long Length()
	{
		return this.reader.GetLength();
	}

	public float ReadFixed()
	{
		// The signed integer part is read first, then the unsigned fraction divided by 65536.
		// Bytes 00 01 80 00 give 1 + 32768/65536 = 1.5, and FF FF 80 00 give -1 + 0.5 = -0.5.
		return this.ReadInt16() + this.ReadUInt16() / 65536f;
	}

	public short ReadInt16()
	{
		this.TryFill(this.buffer, 2);
		// The sum is an int, and the short cast keeps its low 16 bits, so FF FE gives 65534 and
		// then -2.
		return (short)((this.buffer[0] << 8) + this.buffer[1]);
	}

	public ushort ReadUInt16()
	{
		this.TryFill(this.buffer, 2);
		return (ushort)((this.buffer[0] << 8) + this.buffer[1]);
	}

	public byte ReadByte()
	{
		this.TryFill(this.buffer, 1);
		return this.buffer[0];
	}

	public string ReadTag()
	{
		string c;
		bool found = this.TryReadString(4, global::System.Text.Encoding.UTF8, out c);
		if (found)
		{
			return c;
		}
		// Reached when fewer than four bytes could be read; the message includes the reader
		// position at that point.
		throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984710717), this.reader.GetPosition()));
	}

	public bool TryReadString(int count, global::System.Text.Encoding encoding, out string c)
	{
		c = null;
		if (encoding == null)
		{
			// A null encoding returns false before any bytes are consumed.
			return false;
		}
		byte[] array = new byte[count];
		bool flag = this.TryFill(array, count);
		if (flag)
		{
			c = encoding.GetString(array, 0, array.Length);
			return true;
		}
		return false;
	}

	public uint ReadUInt32()
	{
		this.TryFill(this.buffer, 4);
		return (uint)((int)this.buffer[0] << 24) + ((uint)this.buffer[1] << 16) + (uint)(this.buffer[2] << 8) + this.buffer[3];
	}

	public int ReadInt32()
	{
		this.TryFill(this.buffer, 4);
		return (this.buffer[0] << 24) + (this.buffer[1] << 16) + (this.buffer[2] << 8) + this.buffer[3];
	}

	public long ReadInt64()
	{
		long high = this.ReadInt32();
		int low = this.ReadInt32();
		// The mask keeps the low word unsigned. A low word of -1 becomes 4294967295 instead of
		// subtracting one from the shifted high word.
		return (high << 32) + (low & 0xFFFFFFFFL);
	}

	public global::System.DateTime ReadMacDate()
	{
		long seconds = this.ReadInt64();
		// The value counts seconds from midnight on 1 January 1904, UTC.
		global::System.DateTime epoch = new global::System.DateTime(1904, 1, 1, 0, 0, 0, global::System.DateTimeKind.Utc);
		try
		{
			return epoch.AddSeconds(seconds);
		}
		catch (global::System.ArgumentOutOfRangeException)
		{
			// A result outside the DateTime range is reported as DateRangeException carrying the
			// raw seconds.
			throw new DateRangeException(string.Format(ResourceStrings.GetString(984710857), seconds));
		}
	}

	public void Seek(long offset)
	{
		this.reader.Seek(offset);
	}

	public int ReadSByte()
	{
		this.TryFill(this.buffer, 1);
		int num = this.buffer[0];
		if (num > 127)
		{
			// Maps bytes 128 to 255 onto -128 to -1, so byte 200 returns -56.
			return num - 256;
		}
		return num;
	}

	public ushort[] ReadUInt16Array(int count)
	{
		ushort[] array = new ushort[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = this.ReadUInt16();
		}
		return array;
	}

	public byte[] ReadBytes(int count)
	{
		// The array is freshly allocated, so if the source ends early its tail stays zero.
		byte[] array = new byte[count];
		this.TryFill(array, count);
		return array;
	}

	public uint[] ReadUInt32Array(int count)
	{
		uint[] array = new uint[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = this.ReadUInt32();
		}
		return array;
	}

	public short[] ReadInt16Array(int count)
	{
		short[] array = new short[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = this.ReadInt16();
		}
		return array;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984710847), this.Position(), this.reader.GetLength());
	}

	private bool TryFill(byte[] target, int count)
	{
		// Success requires ReadInto to report at least count bytes.
		if (this.reader.ReadInto(target, count) < count)
		{
			return false;
		}
		return true;
	}
}
