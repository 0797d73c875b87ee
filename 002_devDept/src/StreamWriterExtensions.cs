/*
 * Stream extension methods that encode text with ByteEncoder.ipj and write the bytes. The one-byte
 * separator and terminator are each taken once from the first encoded byte of a table string.
 * WriteNamedDecimal writes the value, separator, tag and terminator in that order.
 */
using System;
using System.IO;

/// <exclude/>
internal static class StreamWriterExtensions
{
	static readonly Byte separatorByte = ByteEncoder.ipj(StringTable.plg(-908921030))[0];
	static readonly Byte terminatorByte = ByteEncoder.ipj(StringTable.plg(-908909172))[0];

	public static void WriteText(this Stream self, string text, Boolean eol)
	{
		Byte[] arr = ByteEncoder.ipj(text);
		self.Write(arr, 0, arr.Length);
		if (eol) self.WriteSeparator();
	}

	public static void WriteHex(this Stream self, byte[] unicodeText)
	{
		// BitConverter.ToString gives two hex digits per byte joined by hyphens; a table string is
		// removed from that text, and the result is wrapped in two more table strings with no
		// separator after.
		String hexStream = System.BitConverter.ToString(unicodeText).Replace(StringTable.plg(-908932717), String.Empty);
		WriteText(self, StringTable.plg(-909074342) + hexStream + StringTable.plg(-908904416), false);
	}

	public static void WriteSeparator(this Stream self)
	{
		self.WriteByte(separatorByte);
	}

	public static void WriteTerminator(this Stream self)
	{
		self.WriteByte(terminatorByte);
	}

	public static void WriteDecimal(this Stream self, decimal value)
	{
		WriteText(self, value.ToString(StringTable.plg(-908914060), System.Globalization.CultureInfo.InvariantCulture), false);
	}

	public static void WriteNamedDecimal(this Stream self, decimal value, string tag)
	{
		WriteDecimal(self, value);
		self.WriteSeparator();
		WriteText(self, tag, false);
		self.WriteTerminator();
	}
}
