/// <summary>
/// Helpers for length-prefixed strings and count fields.
/// </summary>
internal sealed class StringUtility
{
	/// <summary>
	/// Creates a string to identify a symbol
	/// </summary>
	public static string PrefixWithLength(string s)
	{
		if (string.IsNullOrEmpty(s))
			return string.Empty;

		// For example, abc gives 3, the separator, then abc; null or empty gives an empty string.
		return s.Length.ToString() + StringResolver.Lookup(966180959) + s;
	}

	public static int ParseCount(string substring)
	{
		substring = substring.TrimEnd(new char[] { '.' });
		if (substring.Contains(StringResolver.Lookup(965877374)))
			substring = substring.Split(';')[0];

		return int.Parse(substring);
	}
}
