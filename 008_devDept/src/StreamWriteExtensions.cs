using System.IO;

/// <summary>
/// Writes integers to a stream in big-endian byte order, as font tables store them.
/// </summary>
internal static class StreamWriteExtensions
{
	public static void WriteUInt16BigEndian(Stream stream, ushort value)
	{
		stream.WriteByte((byte)(value >> 8));
		stream.WriteByte((byte)value);
	}

	public static void WriteInt16BigEndian(Stream stream, short value)
	{
		WriteUInt16BigEndian(stream, (ushort)value);
	}

	/// <summary>
	/// Only the low 16 bits of the value are written.
	/// </summary>
	public static void WriteUInt16FromInt32(Stream stream, int value)
	{
		WriteUInt16BigEndian(stream, (ushort)value);
	}

	public static void WriteInt16FromUInt16(Stream stream, ushort value)
	{
		WriteUInt16BigEndian(stream, value);
	}

	public static void WriteUInt32BigEndian(Stream stream, uint value)
	{
		WriteUInt16BigEndian(stream, (ushort)(value >> 16));
		WriteUInt16BigEndian(stream, (ushort)value);
	}

	public static void WriteInt64BigEndian(Stream stream, long value)
	{
		WriteUInt32BigEndian(stream, (uint)((ulong)value >> 32));
		WriteUInt32BigEndian(stream, (uint)value);
	}
}
