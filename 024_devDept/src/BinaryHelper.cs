using System.Runtime.InteropServices;
internal static class BinaryHelper {
	public static void WriteInt64BigEndian(this global::System.IO.Stream stream, long value) {
		WriteUInt32BigEndian(stream, (uint)value);
	}
	/// <summary>
	/// Most significant byte first: 0x12345678 is written as 12 34 56 78.
	/// </summary>
	public static void WriteUInt32BigEndian(this global::System.IO.Stream stream, uint value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 24),
			(byte)(value >> 16),
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 4);
	}
	public static void WriteInt32BigEndian(this global::System.IO.Stream stream, int value) {
		WriteUInt16BigEndian(stream, (ushort)value);
	}
	public static void WriteUInt16BigEndian(this global::System.IO.Stream stream, ushort value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 2);
	}
	/// <summary>
	/// The cast keeps the bit pattern, so this writes the same two bytes as WriteUInt16BigEndian.
	/// </summary>
	public static void WriteUInt16BigEndianSigned(this global::System.IO.Stream stream, ushort value) {
		WriteInt16BigEndian(stream, (short)value);
	}
	public static void WriteInt16BigEndian(this global::System.IO.Stream stream, short value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 2);
	}
}
