internal sealed class MathUtil
{
    /// <summary>
    /// Length without trailing spaces; only ' ' is dropped, tabs and other whitespace count. Null
    /// or all spaces give 0, e.g. "ab  " gives 2.
    /// </summary>
    public static int TrimmedLength(string text)
    {
        if (text == null)
        {
            return 0;
        }
        int result = text.Length;
        var padding = ' ';
        for (int index = text.Length - 1; index > -1; index--)
        {
            if (text[index] != padding)
            {
                break;
            }
            result--;
        }

        return result;
    }

    public static int TrimmedLength(FixedWidthString value)
    {
        return value.TrimmedLength();
    }

    /// <summary>
    /// Null or empty text, or count below 1, gives an empty string; e.g. ("ab", 3) gives "ababab".
    /// </summary>
    public static string Repeat(string text, int count)
    {
        string result = string.Empty;
        if (string.IsNullOrEmpty(text) || count < 1)
        {
            return result;
        }

        var stringBuilder = new System.Text.StringBuilder(text.Length * count);
        for (int i = 0; i < count; i++)
        {
            stringBuilder.Append(text);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// A zero sign counts as positive. Math.Abs throws OverflowException for int.MinValue.
    /// </summary>
    public static int CopySign(int magnitude, int sign)
    {
        if (sign >= 0)
        {
            return System.Math.Abs(magnitude);
        }

        return -System.Math.Abs(magnitude);
    }

    /// <summary>
    /// -0f compares &gt;= 0, so a negative-zero sign gives a positive result, and a NaN sign gives
    /// a negative one.
    /// </summary>
    public static float CopySign(float magnitude, float sign)
    {
        if (sign >= 0f)
        {
            return System.Math.Abs(magnitude);
        }

        return -System.Math.Abs(magnitude);
    }

    public static double CopySign(double magnitude, double sign)
    {
        if (sign >= 0.0)
        {
            return System.Math.Abs(magnitude);
        }

        return -System.Math.Abs(magnitude);
    }

    /// <summary>
    /// Truncated remainder whose sign follows the dividend: Modulo(-7, 3) is -1, Modulo(7, -3) is
    /// 1. A zero divisor throws DivideByZeroException.
    /// </summary>
    public static int Modulo(int dividend, int divisor)
    {
        return dividend - (divisor * (dividend / divisor));
    }

    /// <summary>
    /// Same truncated rule, e.g. Remainder(-7.5, 2) is -1.5; a zero divisor yields NaN instead of
    /// throwing. The quotient is formed in float and only truncated in double.
    /// </summary>
    public static float Remainder(float dividend, float divisor)
    {
        return dividend - (divisor * System.Convert.ToSingle(System.Math.Truncate((double)(dividend / divisor))));
    }

    public static double Remainder(double dividend, double divisor)
    {
        return dividend - (divisor * System.Math.Truncate(dividend / divisor));
    }

    /// <summary>
    /// 1-based like the BASIC functions: 0 means no match. fromEnd picks the last match, e.g.
    /// "abcb" with "b" gives 4, otherwise 2. Empty characters give 0.
    /// </summary>
    public static int FirstIndexOfAny(string text, string characters, bool fromEnd)
    {
        int position = -1;
        if (!fromEnd)
        {
            position = text.IndexOfAny(characters.ToCharArray());
        }
        else
        {
            char[] array = text.ToCharArray();
            System.Array.Reverse(array);
            string reversed = new string(array);
            int reversedPosition = reversed.IndexOfAny(characters.ToCharArray());
            if (reversedPosition != -1)
            {
                // Reversed index 0 is the last character, index text.Length-1.
                position = text.Length - reversedPosition - 1;
            }
        }

        position++;
        return position;
    }

    public static int FirstIndexOfAny(string text, string characters)
    {
        return FirstIndexOfAny(text, characters, false);
    }

    public static int FirstIndexOfAny(FixedWidthString text, string characters, bool fromEnd)
    {
        return FirstIndexOfAny(text.ToString(), characters, fromEnd);
    }

    public static int FirstIndexOfAny(FixedWidthString text, string characters)
    {
        return FirstIndexOfAny(text.ToString(), characters);
    }

    /// <summary>
    /// 1-based, 0 when not found. IndexOf(string) and LastIndexOf(string) compare with the current
    /// culture.
    /// </summary>
    public static int IndexOfText(string text, string search, bool fromEnd)
    {
        int position = -1;
        if (!fromEnd)
        {
            position = text.IndexOf(search);
        }
        else
        {
            position = text.LastIndexOf(search);
        }

        position++;
        return position;
    }

    public static int IndexOfText(string text, string search)
    {
        return IndexOfText(text, search, false);
    }

    public static int IndexOfText(FixedWidthString text, string search, bool fromEnd)
    {
        return IndexOfText(text.ToString(), search, fromEnd);
    }

    public static int IndexOfText(FixedWidthString text, string search)
    {
        return IndexOfText(text.ToString(), search, false);
    }

    public static int IndexOfText(FixedWidthString text, FixedWidthString search, bool fromEnd)
    {
        return IndexOfText(text.ToString(), search.ToString(), fromEnd);
    }

    public static int IndexOfText(FixedWidthString text, FixedWidthString search)
    {
        return IndexOfText(text.ToString(), search.ToString());
    }

    /// <summary>
    /// Moves leading whitespace to the end while keeping the length: "  ab" becomes "ab  ". Any
    /// leading whitespace is removed but the padding is always spaces.
    /// </summary>
    public static string TrimStartPadRight(string text)
    {
        var stringBuilder = new System.Text.StringBuilder(text.Length);
        stringBuilder.Append(text.TrimStart());
        string value = new string(' ', text.Length - stringBuilder.Length);
        stringBuilder.Append(value);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Mirror of TrimStartPadRight: "ab  " becomes "  ab".
    /// </summary>
    public string TrimEndPadLeft(string text)
    {
        var stringBuilder = new System.Text.StringBuilder(text.Length);
        stringBuilder.Append(text.TrimEnd());
        string value = new string(' ', text.Length - stringBuilder.Length);
        stringBuilder.Insert(0, value);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// 1-based with an inclusive end, e.g. Mid("abcdef", 2, 4) is "bcd". Bounds outside the text
    /// throw from Substring.
    /// </summary>
    public static string Mid(string text, int start, int end)
    {
        start--;
        end--;
        int length = end - start + 1;
        return text.Substring(start, length);
    }

    public static string Mid(string text, int start)
    {
        return Mid(text, start, text.Length);
    }

    /// <summary>
    /// Overwrites a copy and assigns it back; the string length never changes.
    /// </summary>
    public static void SetMid(ref string text, int start, int end, string replacement)
    {
        char[] array = text.ToCharArray();
        SetMid(array, start, end, replacement.ToCharArray());
        text = new string(array);
    }

    public static void SetMid(ref string text, int start, int end, char replacement)
    {
        if (start != end)
        {
            new System.ArgumentException(StringResources.GetString(923172675));
        }

        SetMid(ref text, start, end, replacement.ToString());
    }

    public static void SetMid(ref string text, int start, string replacement)
    {
        int end = System.Math.Min(text.Length, replacement.Length);
        SetMid(ref text, start, end, replacement);
    }

    public static void SetMid(ref string text, string replacement)
    {
        SetMid(ref text, 1, replacement);
    }

    /// <summary>
    /// Sized from the 1-based bounds before they are shifted, giving the same slice as the string
    /// version.
    /// </summary>
    public static char[] Mid(char[] text, int start, int end)
    {
        char[] array = new char[end - start + 1];
        start--;
        end--;
        for (int i = start; i <= end; i++)
        {
            array[i - start] = text[i];
        }

        return array;
    }

    public static char[] Mid(char[] text, int start)
    {
        return Mid(text, start, text.Length);
    }

    /// <summary>
    /// Overwrites in place from the 1-based start through end inclusive, stopping at the end of the
    /// replacement or of the array, so the length never changes. E.g. "abcdef", 2, 4, "XYZW" gives
    /// "aXYZef". A start past the array writes nothing.
    /// </summary>
    public static void SetMid(char[] text, int start, int end, char[] replacement)
    {
        start--;
        int count = end - start;
        count = System.Math.Min(count, replacement.Length);
        count = System.Math.Min(count, text.Length - start);
        for (int i = 0; i < count; i++)
        {
            text[i + start] = replacement[i];
        }
    }

    public static void SetMid(char[] text, int start, char[] replacement)
    {
        SetMid(text, start, text.Length, replacement);
    }

    public static void SetMid(FixedWidthString text, int start, int end, FixedWidthString replacement)
    {
        SetMid(text.GetChars(), start, end, replacement.GetChars());
    }

    public static void SetMid(FixedWidthString text, int start, FixedWidthString replacement)
    {
        SetMid(text.GetChars(), start, replacement.GetChars());
    }

    public static void SetMid(FixedWidthString text, FixedWidthString replacement)
    {
        SetMid(text.GetChars(), 1, replacement.GetChars());
    }

    public static void SetMid(FixedWidthString text, int start, int end, string replacement)
    {
        SetMid(text.GetChars(), start, end, replacement.ToCharArray());
    }

    public static void SetMid(FixedWidthString text, int start, string replacement)
    {
        SetMid(text.GetChars(), start, replacement.ToCharArray());
    }

    public static void SetMid(FixedWidthString text, string replacement)
    {
        SetMid(text.GetChars(), 1, replacement.ToCharArray());
    }
}
