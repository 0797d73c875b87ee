/// <summary>
/// Reads the bytes of a PagedFile from start to start + size as one UTF-8 string, fetching them in
/// chunks and growing one buffer. position advances with every read, so a second ReadAllText call
/// returns an empty string.
/// </summary>
internal sealed class StreamDrainer
{
	private PagedFile file;
	private ulong start;
	private ulong size;
	private ulong position;

	public StreamDrainer(PagedFile file, ulong start, ulong size)
	{
		this.file = file;
		this.start = start;
		position = start;
		this.size = size;
	}

	public string ReadAllText()
	{
		int length;
		long chunk;
		byte[] dataBuffer = new byte[49152];
		chunk = ReadChunk(ref dataBuffer, dataBuffer.LongLength);
		length = (int)chunk;
		while (chunk != 0)
		{
			byte[] innerBuffer = new byte[49152];
			// Later reads ask for at most the previous chunk's length, so the 49152-byte buffers
			// are never overrun.
			chunk = ReadChunk(ref innerBuffer, chunk);
			System.Array.Resize(ref dataBuffer, length + (int)chunk);
			System.Array.Copy(innerBuffer, 0, dataBuffer, length, (int)chunk);
			length += (int)chunk;
		}
		return System.Text.Encoding.UTF8.GetString(dataBuffer, 0, length);
	}

	private long ReadChunk(ref byte[] buffer, long count)
	{
		if (position > start + size)
		{
			return 0L;
		}
		long remaining = (long)(start + size - position);
		if (remaining <= 0)
		{
			return 0L;
		}
		long requested = count;
		long available = 0L;
		available = remaining;
		long toRead = System.Math.Min(requested, available);
		// Seeks before every read, so the file's position may change between calls.
		file.SeekTo(position, PagedFile.AddressSpace.Logical);
		file.ReadBytes(ref buffer, toRead, 0L);
		position += (ulong)toRead;
		return toRead;
	}
}
