using System;

/// <summary>Compares the first letters of strings.</summary>
internal sealed class FirstLetterComparer
{
	/// <summary>Checks whether first character of two strings is the same, ignoring case.</summary>
	/// <param name="a">First string.</param>
	/// <param name="b">Second string (to compare first against).</param>
	/// <returns>True if characters are the same (using a case insensitive rule), false otherwise.</returns>
	public bool CompareFirstLetter(string a, string b)
	{
		bool isSame = false;
		int codeA = 0;
		int codeB = 0;
		int zCode = 0;
		a = a.Substring(0, 1);
		b = b.Substring(0, 1);
		isSame = a == b;
		if (isSame)
		{
			return isSame;
		}
		zCode = Convert.ToInt32('Z');
		codeA = Convert.ToInt32(Convert.ToChar(a));
		codeB = Convert.ToInt32(Convert.ToChar(b));
		// Maps ASCII lowercase to uppercase by subtracting 32. Example: 'b' is 98, becomes 66, and
		// matches 'B'.
		if (zCode == 90 || zCode == 122)
		{
			if (codeA >= 97 && codeA <= 122)
			{
				codeA -= 32;
			}
			if (codeB >= 97 && codeB <= 122)
			{
				codeB -= 32;
			}
		}
		else if (zCode == 233 || zCode == 169)
		{
			if ((codeA >= 129 && codeA <= 137) || (codeA >= 145 && codeA <= 153) || (codeA >= 162 && codeA <= 169))
			{
				codeA += 64;
			}
			if ((codeB >= 129 && codeB <= 137) || (codeB >= 145 && codeB <= 153) || (codeB >= 162 && codeB <= 169))
			{
				codeB += 64;
			}
		}
		else if (zCode == 218 || zCode == 250)
		{
			if (codeA >= 225 && codeA <= 250)
			{
				codeA -= 32;
			}
			if (codeB >= 225 && codeB <= 250)
			{
				codeB -= 32;
			}
		}
		// Characters outside the handled ranges match only when their codes are equal.
		isSame = (codeA == codeB);
		return isSame;
	}
}
