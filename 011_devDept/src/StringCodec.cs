/*
 * Static helpers that write and read a length-prefixed string form and cut text after a marker
 * character.
 */
using System;

internal sealed class StringCodec
{
	public StringCodec()
	{
	}

	public static string PrefixWithLength(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		return text.Length.ToString() + StringResources.GetString(923159378) + text;
	}

	public static int ParseLengthPrefix(string text)
	{
		text = text.TrimEnd('.');
		if (text.Contains(StringResources.GetString(923196362)))
		{
			text = text.Split(';')[0];
		}
		return int.Parse(text);
	}

	public static string StripBeforeMarker(string text)
	{
		// Without an 'H', IndexOf gives -1 and the whole string is returned.
		int index = text.IndexOf('H');
		return text.Substring(index + 1);
	}
}
