using System;
using System.IO;

internal sealed class XorStream : ByteSource
{
	public XorStream(Stream a, int b)
	{
		this.stream = a;
		this.key = (b ^ -559030707);
	}

	public Stream GetStream()
	{
		return this.stream;
	}

	public override bool CanRead()
	{
		return this.GetStream().CanRead;
	}

	public override bool CanSeek()
	{
		return this.GetStream().CanSeek;
	}

	public override bool CanWrite()
	{
		return this.GetStream().CanWrite;
	}

	public override void Flush2()
	{
		this.GetStream().Flush();
	}

	public override long Length()
	{
		return this.GetStream().Length;
	}

	public override long Position()
	{
		return this.GetStream().Position;
	}

	public override void Position(long a)
	{
		this.GetStream().Position = a;
	}

	/// <summary>
	/// Only the low byte of key ^ position reaches the mask. Applying the same XOR again restores
	/// the byte, so Write2 and Read2 share this routine.
	/// </summary>
	private byte XorByte(byte a, uint b)
	{
		byte b2 = (byte)((long)this.key ^ (long)((ulong)b));
		return (byte)(a ^ b2);
	}

	public override void Write2(byte[] a, int b, int c)
	{
		// The mask depends on the absolute stream position, truncated to 32 bits, so writes must
		// land where Position reports. Positions past 4 GiB wrap the mask sequence.
		uint num = (uint)this.Position();
		// Masks into a new array so the caller's buffer stays unchanged.
		byte[] array = new byte[c];
		for (uint num2 = 0u; num2 < (uint)c; num2 += 1u)
		{
			array[(int)num2] = this.XorByte(a[(int)((uint)b + num2)], num + num2);
		}
		this.GetStream().Write(array, 0, c);
	}

	public override int Read2(byte[] a, int b, int c)
	{
		// Takes the position before reading. The mask index then advances only over the bytes
		// actually returned, so a short read stays aligned with the next call.
		uint num = (uint)this.Position();
		int num2 = this.GetStream().Read(a, b, c);
		int num3 = b + num2;
		int num4 = b;
		while (num4 < num3)
		{
			a[num4] = this.XorByte(a[num4], num++);
			num4++;
		}
		return num2;
	}

	/// <summary>
	/// Maps 0, 1 and 2 to Begin, Current and End. Any other value throws ArgumentException.
	/// </summary>
	public override long Seek2(long a, int b)
	{
		SeekOrigin origin;
		switch (b)
		{
		case 0:
			origin = SeekOrigin.Begin;
			break;
		case 1:
			origin = SeekOrigin.Current;
			break;
		case 2:
			origin = SeekOrigin.End;
			break;
		default:
			throw new ArgumentException();
		}
		return this.GetStream().Seek(a, origin);
	}

	public override void SetLength2(long a)
	{
		this.GetStream().SetLength(a);
	}

	private readonly int key;

	private readonly Stream stream;
}
