/*
 * Wraps another stream and XORs each byte that is read or written with a mask built from the key
 * and the byte's absolute position. Because XOR undoes itself, the same transform both encodes and
 * decodes. Length, position, seeking and flushing pass straight to the wrapped stream.
 */
using System;
using System.Diagnostics;
using System.IO;

internal sealed class XorStream : Stream
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int key;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Stream baseStream;

	public XorStream(Stream a, int b)
	{
		this.SetBaseStream(a);
		this.key = b;
	}

	public Stream GetBaseStream()
	{
		return this.baseStream;
	}

	private void SetBaseStream(Stream a)
	{
		this.baseStream = a;
	}

	public override bool CanRead => this.GetBaseStream().CanRead;

	public override bool CanSeek => this.GetBaseStream().CanSeek;

	public override bool CanWrite => this.GetBaseStream().CanWrite;

	public override void Flush()
	{
		this.GetBaseStream().Flush();
	}

	public override long Length => this.GetBaseStream().Length;

	public override long Position
	{
		get
		{
			return this.GetBaseStream().Position;
		}
		set
		{
			this.GetBaseStream().Position = value;
		}
	}

	private byte Transform(byte a, long b)
	{
		// The mask is key OR position, cut to the low byte. For example, key 0x10 at position 3
		// gives 0x13, and 0x41 becomes 0x52.
		byte b2 = (byte)((long)this.key | b);
		return (byte)(a ^ b2);
	}

	public override void Write(byte[] a, int b, int c)
	{
		// The data is copied into a new buffer so the caller's buffer stays unchanged.
		byte[] array = new byte[c];
		Buffer.BlockCopy(a, b, array, 0, c);
		// The position is taken before the base write advances it. Reading Position needs a base
		// stream that supports it.
		long position = this.Position;
		for (int i = 0; i < c; i++)
		{
			array[i] = this.Transform(array[i], position + (long)i);
		}
		this.GetBaseStream().Write(array, 0, c);
	}

	public override int Read(byte[] a, int b, int c)
	{
		long position = this.Position;
		byte[] array = new byte[c];
		int num = this.GetBaseStream().Read(array, 0, c);
		// Only the bytes actually returned are transformed, so on a short read or at the end of
		// the stream the rest of the caller's buffer is left untouched.
		for (int i = 0; i < num; i++)
		{
			a[i + b] = this.Transform(array[i], position + (long)i);
		}
		return num;
	}

	public override long Seek(long a, SeekOrigin b)
	{
		return this.GetBaseStream().Seek(a, b);
	}

	public override void SetLength(long a)
	{
		this.GetBaseStream().SetLength(a);
	}
}
