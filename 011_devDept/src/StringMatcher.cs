/*
 * Tells whether two strings start with the same letter, ignoring letter case by folding character
 * codes.
 */
using System;

internal sealed class StringMatcher
{
	public StringMatcher()
	{
	}
	public bool IsSameInitial(string first, string second)
	{
		bool result = false;
		int firstCode = 0;
		int secondCode = 0;
		// Both strings need at least one character, since Substring(0, 1) throws on an empty
		// string.
		first = first.Substring(0, 1);
		second = second.Substring(0, 1);
		result = first == second;
		if (result)
		{
			return result;
		}
		int zCode = Convert.ToInt32('Z');
		firstCode = Convert.ToInt32(Convert.ToChar(first));
		secondCode = Convert.ToInt32(Convert.ToChar(second));
		// The code of 'Z' picks the folding rule; with 90 or 122, codes 97 to 122 drop by 32, so
		// "apple" and "Axe" compare 65 with 65 and match, while the other branches fold other code
		// ranges.
		if (zCode == 90 || zCode == 122)
		{
			if (firstCode >= 97 && firstCode <= 122)
			{
				firstCode -= 32;
			}
			if (secondCode >= 97 && secondCode <= 122)
			{
				secondCode -= 32;
			}
		}
		else if (zCode == 233 || zCode == 169)
		{
			if (firstCode >= 129 && firstCode <= 137 || (firstCode >= 145 && firstCode <= 153) || (firstCode >= 162 && firstCode <= 169))
			{
				firstCode += 64;
			}
			if (secondCode >= 129 && secondCode <= 137 || (secondCode >= 145 && secondCode <= 153) || (secondCode >= 162 && secondCode <= 169))
			{
				secondCode += 64;
			}
		}
		else if (zCode == 218 || zCode == 250)
		{
			if (firstCode >= 225 && firstCode <= 250)
			{
				firstCode -= 32;
			}
			if (secondCode >= 225 && secondCode <= 250)
			{
				secondCode -= 32;
			}
		}
		result = firstCode == secondCode;
		return result;
	}
}
