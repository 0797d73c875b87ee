using System;

internal sealed class CharComparer
{
	/// <summary>
	/// Compares two character arrays, looking at no more than the given number of characters.
	/// </summary>
	/// <param name="a">First array</param>
	/// <param name="b">Second array</param>
	/// <param name="index">Maximum number of characters to compare.</param>
	/// <returns></returns>
	public static int CompareCharsLimited(char[] a, char[] b, int index)
	{
		if (a == null || b == null)
			throw new ArgumentNullException();
		int mu1 = Math.Min(a.Length, index);
		int mu2 = Math.Min(b.Length, index);
		int min = Math.Min(mu1, mu2);
		for (int i = 0; i < min; ++i)
			if (a[i] != b[i])
				return a[i] - b[i];
		// When the prefixes match up to the limit, the array shorter within the limit sorts first.
		// Arrays both at least index long compare equal, so "abc" and "abd" with index 2 give 0.
		return mu1 - mu2;
	}
}
