using System;

internal sealed class StringMatcher
{
	public StringMatcher()
	{
	}
	/// <summary>
	/// Compares only the first characters, so both strings must be non-empty or Substring throws.
	/// </summary>
	public bool IsSameInitial(string first, string second)
	{
		bool result = false;
		int num = 0;
		int num2 = 0;
		first = first.Substring(0, 1);
		second = second.Substring(0, 1);
		result = first == second;
		if (result)
		{
			return result;
		}
		int num3 = Convert.ToInt32('Z');
		num = Convert.ToInt32(Convert.ToChar(first));
		num2 = Convert.ToInt32(Convert.ToChar(second));
		if (num3 == 90 || num3 == 122)
		{
			// ASCII a–z are folded to upper case by subtracting 32: 'b' (98) becomes 'B' (66).
			// Other characters must match exactly.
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
			if (num >= 129 && num <= 137 || (num >= 145 && num <= 153) || (num >= 162 && num <= 169))
			{
				num += 64;
			}
			if (num2 >= 129 && num2 <= 137 || (num2 >= 145 && num2 <= 153) || (num2 >= 162 && num2 <= 169))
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
		result = num == num2;
		return result;
	}
}
