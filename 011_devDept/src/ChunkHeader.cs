using System;
using devDept.Eyeshot.v2025;

internal sealed class ChunkHeader
{
	private int version;

	private Identifier sectionInfo;

	private ByteBuffer stream;

	private int payloadLength;

	public ChunkHeader(int chunkVersion, Identifier info, int flags, ByteBuffer source)
	{
		// This overload aligns on the chunk version while the packed overload aligns on the
		// payload length; payload length stays zero here.
		source.Align(chunkVersion);
		version = chunkVersion;
		sectionInfo = info;
		stream = source;
	}

	public ChunkHeader(int chunkVersion, Identifier info, int flags, long compression, int method, int length, ByteBuffer source)
	{
		source.Align(length);
		version = chunkVersion;
		sectionInfo = info;
		payloadLength = length;
		stream = source;
	}

	public Identifier SectionInfo()
	{
		return sectionInfo;
	}

	public int Version()
	{
		return version;
	}

	public int PayloadLength()
	{
		return payloadLength;
	}

	public ByteBuffer Stream()
	{
		return stream;
	}

	public static ChunkHeader Read(ParameterBlock parameters, bool allowCompressed)
	{
		ByteBuffer source = parameters.GetSource();
		if (!parameters.GetNode().IsLinear() || !allowCompressed)
		{
			return new ChunkHeader(source.ReadAlignedInt(), Identifier.Read(parameters), source.ReadAlignedByte(), source);
		}

		int compression = source.ReadAlignedInt();
		// The stored length is one more than the packed byte count; a stored zero gives -1 and is
		// rejected below.
		int length = source.ReadAlignedInt() - 1;
		int method = source.ReadAlignedByte();
		// Only compression and method both equal to 2 are inflated; any other pair falls back to a
		// plain header read from the current position, after these three fields.
		if (compression != 2 || method != 2)
		{
			return new ChunkHeader(source.ReadAlignedInt(), Identifier.Read(parameters), source.ReadAlignedByte(), source);
		}

		if (length < 0)
		{
			throw new ArgumentException("Invalid compressed chunk length: " + length);
		}

		byte[] packed = ReadPacked(source, length);
		byte[] unpacked = Codec.Inflate(packed);
		ByteBuffer inflated = ByteBuffer.Create(unpacked.Length, source.owner);
		inflated.WriteBytes(unpacked, 0, unpacked.Length);
		inflated.Rewind();
		// The inflated buffer takes the source byte order so aligned reads decode the same way as
		// the outer stream.
		inflated.SetByteOrder(source.GetByteOrder());
		// The header fields are read through a cloned parameter block pointed at the inflated
		// buffer, so the caller's block keeps its original source.
		ParameterBlock inner = parameters.Clone();
		inner.SetSource(inflated);
		int chunkVersion = inflated.ReadAlignedInt();
		Identifier info = Identifier.Read(inner);
		int flags = inflated.ReadAlignedByte();
		return new ChunkHeader(chunkVersion, info, flags, compression, method, length, inflated);
	}

	private static byte[] ReadPacked(ByteBuffer source, int length)
	{
		const int blockSize = 81920;
		// Payloads up to one block are read in a single call; larger ones are copied block by
		// block so only one 81920-byte buffer is reused. For example, 200000 bytes arrive as
		// 81920, 81920 and 36160.
		if (length <= blockSize)
		{
			byte[] small = new byte[length];
			source.ReadBytes(small, 0, small.Length);
			return small;
		}

		using (System.IO.MemoryStream collected = new System.IO.MemoryStream())
		{
			byte[] block = new byte[blockSize];
			int remaining = length;
			while (remaining > 0)
			{
				int part = Math.Min(remaining, blockSize);
				source.ReadBytes(block, 0, part);
				collected.Write(block, 0, part);
				remaining -= part;
			}

			return collected.ToArray();
		}
	}
}
