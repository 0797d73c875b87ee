/*
 * Small string helpers: a length-prefixed encoding, an integer parser that tolerates trailing dots
 * and a ';' suffix, and a cut after the first 'H'.
 */
using System;

internal sealed class TextCodec
{
	public static string EncodeLengthPrefixed(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		// For example, "abc" becomes "3", then the separator, then "abc". Null or empty text
		// yields an empty string, not "0".
		return text.Length.ToString() + StringLookup.GetString(1159773122) + text;
	}

	public static int ParseLengthValue(string text)
	{
		text = text.TrimEnd(new char[]
		{
			'.'
		});
		if (text.Contains(StringLookup.GetString(1159805276)))
		{
			text = text.Split(new char[]
			{
				';'
			})[0];
		}
		// Example: "12." becomes "12" and parses to 12. Non-numeric text makes int.Parse throw.
		return int.Parse(text);
	}

	public static string StripToHeader(string text)
	{
		// Without an 'H', IndexOf returns -1 and Substring(0) returns the whole text.
		return text.Substring(text.IndexOf('H') + 1);
	}
}
