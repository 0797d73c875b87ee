/*
 * Describes one chunk inside a stream by its FourCC owner, byte length, absolute offset and two
 * flags, and reads that chunk's bytes on demand. The accessors return the constructor's values
 * unchanged. The stream is held by reference and may be shared, and ReadBytes seeks it to the
 * offset on every call, so its Position changes as a side effect.
 */
using System.Globalization;
using System.IO;

internal sealed class StreamChunk
{
	#region Fields
	private Stream _stream;
	private SharpDX.Multimedia.FourCC _owner;
	private uint _length;
	private uint _offset;
	private bool _isPrimary;
	private bool _isSecondary;
	#endregion Fields

	#region Constructors
	public StreamChunk(Stream stream, SharpDX.Multimedia.FourCC owner, uint length, uint offset, bool isPrimary = false, bool isSecondary = false)
	{
		_stream = stream;
		_owner = owner;
		_length = length;
		_offset = offset;
		_isPrimary = isPrimary;
		_isSecondary = isSecondary;
	}
	#endregion Constructors

	#region Properties
	public Stream Stream()
	{
		return _stream;
	}

	public SharpDX.Multimedia.FourCC Owner()
	{
		return _owner;
	}

	public uint Length()
	{
		return _length;
	}

	public uint Offset()
	{
		return _offset;
	}

	public bool IsPrimary()
	{
		return _isPrimary;
	}

	public bool IsSecondary()
	{
		return _isSecondary;
	}
	#endregion Properties

	#region Methods
	public byte[] ReadBytes()
	{
		// Lengths above int.MaxValue overflow the cast to int. Reads are repeated until Length
		// bytes arrive or the stream ends.
		byte[] buffer = new byte[(int)Length()];
		Stream().Position = Offset();
		int total = 0;
		while (total < buffer.Length)
		{
			int read = Stream().Read(buffer, total, buffer.Length - total);
			// If the stream ends early, the returned array still has Length entries and its unread
			// tail stays zero.
			if (read == 0)
				break;
			total += read;
		}
		return buffer;
	}

	public override string ToString()
	{
		// Invariant culture formats the numbers the same way on every machine.
		return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}",
			Owner(), Length(), Offset(), IsPrimary(), IsSecondary());
	}
	#endregion Methods
}
