/*
 * Describes a byte range in a stream by header, length and offset plus two flags, all fixed by the
 * constructor through private setters. ReadBytes moves the stream to the offset and reads exactly
 * the given length. ToString formats every field except the stream under invariant culture.
 */
using System.Globalization;
using System.IO;

internal sealed class StreamSegment
{
	private Stream stream;
	private ahq header;
	private uint length;
	private uint offset;
	private bool compressed;
	private bool signed;

	public StreamSegment(Stream pixelStream, ahq hash, uint pixelCount, uint pixelsOffset, bool isCopy = false, bool isCacheCopy = false)
	{
		this.SetStream(pixelStream);
		this.SetHeader(hash);
		this.SetLength(pixelCount);
		this.SetOffset(pixelsOffset);
		this.SetCompressed(isCopy);
		this.SetSigned(isCacheCopy);
	}

	public Stream GetStream()
	{
		return stream;
	}

	private void SetStream(Stream value)
	{
		stream = value;
	}

	public ahq GetHeader()
	{
		return header;
	}

	private void SetHeader(ahq value)
	{
		header = value;
	}

	public uint GetLength()
	{
		return length;
	}

	private void SetLength(uint value)
	{
		length = value;
	}

	public uint GetOffset()
	{
		return offset;
	}

	private void SetOffset(uint value)
	{
		offset = value;
	}

	public bool IsCompressed()
	{
		return compressed;
	}

	private void SetCompressed(bool value)
	{
		compressed = value;
	}

	public bool IsSigned()
	{
		return signed;
	}

	private void SetSigned(bool value)
	{
		signed = value;
	}

	public byte[] ReadBytes()
	{
		byte[] array = new byte[GetLength()];
		// Setting Position moves the shared stream, so it must be seekable, and other readers of
		// it see the new position.
		this.GetStream().Position = GetOffset();
		int total = checked((int)GetLength());
		int read = 0;
		// Read can return fewer bytes than asked: with length 10, reads of 6 then 4 fill the
		// array. A zero read before the array is full throws EndOfStreamException.
		while (read < total)
		{
			int n = this.GetStream().Read(array, read, total - read);
			if (n == 0)
			{
				throw new EndOfStreamException();
			}
			read += n;
		}
		return array;
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984736428), GetHeader(), GetLength(), GetOffset(), IsCompressed(), IsSigned());
	}
}
