/*
 * Converts a byte array to uppercase hexadecimal text, two characters per byte with the high
 * nibble first; an empty attribute usable only on parameters is declared alongside.
 */
#region

using System;
using System.Text;

#endregion

internal static class HexEncoder
{
	private static readonly Char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

	public static String ToHexString(Byte[] bytes)
	{
		if (bytes == null)
			throw new ArgumentNullException(ResourceStrings.GetString(984677943));

		// Null input throws before any output is built, and the capacity is exact at two
		// characters per byte.
		var result = new StringBuilder(bytes.Length * 2);
		foreach (Byte b in bytes)
			result.Append(HexDigits[HighNibble(b)]).Append(HexDigits[LowNibble(b)]);
		return result.ToString();
	}

	private static Int32 HighNibble(Byte b)
	{
		// Example: 0x3C gives high nibble 3 and low nibble 12, written as 3C.
		return (b & 0xF0) >> 4;
	}

	private static Int32 LowNibble(Byte b)
	{
		return b & 0xF;
	}
}

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterMarkerAttribute2 : Attribute
{
}
