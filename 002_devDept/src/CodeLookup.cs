/// <summary>
/// Octal helpers: the escaped character codes of PDF strings (\101) and the code tables written as
/// octal numbers (101 for code 65).
/// </summary>
internal static class CodeLookup
{
    public static short ToDigit(char c) => (short)(c - '0');

    /// <summary>
    /// The code of up to three octal digits held most recent first: { 1, 0, 1 } is 101 octal, 65.
    /// </summary>
    public static int ToCode(short[] digits)
    {
        int code = 0;
        int weight = 1;
        for (int i = 0; i < digits.Length; i++)
        {
            code += digits[i] * weight;
            weight *= 8;
        }

        return code;
    }

    /// <summary>
    /// Reads the decimal digits of an octal number written as an int: 101 gives 65.
    /// </summary>
    public static int ToKey(int octal)
    {
        int code = 0;
        int weight = 1;
        while (octal > 0)
        {
            code += octal % 10 * weight;
            octal /= 10;
            weight *= 8;
        }

        return code;
    }
}
