internal sealed class XorStream : System.IO.Stream
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly int key;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.IO.Stream innerStream;

	public XorStream(System.IO.Stream stream, int streamKey)
	{
		SetInnerStream(stream);
		key = streamKey;
	}

	public System.IO.Stream GetInnerStream()
	{
		return innerStream;
	}

	private void SetInnerStream(System.IO.Stream stream)
	{
		innerStream = stream;
	}

	public override bool CanRead
	{
		get
		{
			return GetInnerStream().CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return GetInnerStream().CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return GetInnerStream().CanWrite;
		}
	}

	public override void Flush()
	{
		GetInnerStream().Flush();
	}

	public override long Length
	{
		get
		{
			return GetInnerStream().Length;
		}
	}

	public override long Position
	{
		get
		{
			return GetInnerStream().Position;
		}
		set
		{
			GetInnerStream().Position = value;
		}
	}

	private byte Transform(byte value, long position)
	{
		byte mask = (byte)((long)(uint)key | position);
		return (byte)(value ^  mask);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		byte[] array = new byte[count];
		System.Buffer.BlockCopy(buffer, offset, array, 0, count);

		long position = Position;
		for (int i = 0; i < count; i++) 
		{
			array[i] = Transform(array[i], position + (long)i);
		}

		GetInnerStream().Write(array, 0, count);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		long position = Position;
		byte[] array = new byte[count];

		int read = GetInnerStream().Read(array, 0, count);
		for (int i = 0; i < read; i++) 
		{
			buffer[i + offset] = Transform(array[i], position + (long)i);
		}

		return read;
	}

	public override long Seek(long offset, System.IO.SeekOrigin origin)
	{
		return GetInnerStream().Seek(offset, origin);
	}

	public override void SetLength(long value)
	{
		GetInnerStream().SetLength(value);
	}
}
