/*
 * Integer helpers for octal digit values.
 */
using System;

internal static class OctalConverter
{
    public static short ToDigitValue(this char c)
    {
        // Digits 8 and 9 also pass; only characters outside '0' to '9' throw.
        if (c >= '0' && c <= '9')
        {
            return (short)(c - '0');
        }

        throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984727843), c));
    }

    public static int FromOctalDigits(short[] digits)
    {
        int result = 0;
        // Index 0 is the lowest digit: {3, 2, 1} gives 3 + 2*8 + 1*64 = 83.
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            result += digits[i] * Power(8, i);
        }

        return result;
    }

    public static int NormalizeOctal(int value)
    {
        return Convert.ToInt32(string.Format(ResourceStrings.GetString(984716616), value), 8);
    }

    private static int Power(int value, int exponent)
    {
        int result = 1;
        // Squaring: for 8^3, the odd exponent 3 makes result 8 and value 64, exponent 1 makes
        // result 512, and then 0 ends the loop.
        for (; exponent != 0; exponent >>= 1)
        {
            if ((exponent & 1) == 1)
            {
                result *= value;
            }

            value *= value;
        }

        return result;
    }
}
