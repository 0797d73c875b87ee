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
		bool flag = false;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		a = a.Substring(0, 1);
		b = b.Substring(0, 1);
		flag = a == b;
		if (flag)
		{
			return flag;
		}
		num3 = Convert.ToInt32('Z');
		num = Convert.ToInt32(Convert.ToChar(a));
		num2 = Convert.ToInt32(Convert.ToChar(b));
		// Maps ASCII lowercase to uppercase by subtracting 32. Example: 'b' is 98, becomes 66, and
		// matches 'B'.
		if (num3 == 90 || num3 == 122)
		{
			if (num >= 97 && num <= 122)
			{
				num -= 32;
			}
			if (num2 >= 97 && num2 <= 122)
			{
				num2 -= 32;
			}
		}
		else if (num3 == 233 || num3 == 169)
		{
			if ((num >= 129 && num <= 137) || (num >= 145 && num <= 153) || (num >= 162 && num <= 169))
			{
				num += 64;
			}
			if ((num2 >= 129 && num2 <= 137) || (num2 >= 145 && num2 <= 153) || (num2 >= 162 && num2 <= 169))
			{
				num2 += 64;
			}
		}
		else if (num3 == 218 || num3 == 250)
		{
			if (num >= 225 && num <= 250)
			{
				num -= 32;
			}
			if (num2 >= 225 && num2 <= 250)
			{
				num2 -= 32;
			}
		}
		// Characters outside the handled ranges match only when their codes are equal.
		flag = (num == num2);
		return flag;
	}
}
