/*
 * Position state over a byte buffer and a FileStream. The copy constructor makes a second cursor
 * over the same data.
 */
using System.IO;

internal sealed class StreamCursor
{
	public byte[] Buffer;

	public long Offset;

	public long Size;

	public long Total;

	public char OpenMark;

	public char CloseMark;

	public FileStream Stream;

	public DwgVersion LeftNode;

	public DwgVersion RightNode;

	/// <summary>
	/// Buffer and Stream are copied as references, so both cursors share the same bytes and stream.
	/// Offset and Size are values and change independently.
	/// </summary>
	public StreamCursor(StreamCursor other)
	{
		Buffer = other.Buffer;
		Total = other.Total;
		Offset = other.Offset;
		Size = other.Size;
		OpenMark = other.OpenMark;
		CloseMark = other.CloseMark;
		Stream = other.Stream;
		LeftNode = other.LeftNode;
		RightNode = other.RightNode;
	}

	public StreamCursor()
	{
	}
}
