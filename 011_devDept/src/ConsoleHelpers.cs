/*
 * Fills fixed-width, right-aligned text fields and reads input for them: each writer clears the
 * FixedWidthString to its width, builds the text, then places it with MathUtil.SetMid. A number
 * too long for its field shows as asterisks across the whole width.
 */
using System;

internal sealed class ConsoleHelpers
{
    public static void ReadTruncatedLine(FixedWidthString target, int width)
    {
        var text = Console.ReadLine();
        if (text.Length > width)
        {
            text = text.Substring(0, width);
        }

        target.Clear(width);
        MathUtil.SetMid(target, text);
    }

    public static void WriteZeroPaddedInt(FixedWidthString target, int value, int width, int minDigits)
    {
        target.Clear(width);
        char[] pattern = new char[width];
        for (int i = 0; i < pattern.Length; i++)
        {
            pattern[i] = '#';
        }

        // minDigits must be at most width; after the reverse the zeros end the pattern, so width 5
        // with minDigits 2 gives "###00" and 7 becomes "   07".
        for (int i = 0; i < minDigits; i++)
        {
            pattern[i] = '0';
        }

        Array.Reverse(pattern);
        string format = new string(pattern);
        string text = value.ToString(format);
        if (text.Length > width)
        {
            text = new string('*', width);
        }
        else
        {
            text = new string(' ', width - text.Length) + text;
        }

        MathUtil.SetMid(target, text);
    }

    public static void WriteFormattedFloat(FixedWidthString target, float value, int width, int decimals)
    {
        target.Clear(width);
        string text = string.Empty;
        // Width 7 with 2 decimals gives the format "####.00", so 3.14159 becomes "   3.14" and 0.5
        // becomes "    .50" because '#' drops the leading zero.
        if (width <= decimals + 2)
        {
            text = new string('*', width);
        }
        else
        {
            char[] pattern = new char[width];
            for (int i = 0; i < pattern.Length; i++)
            {
                pattern[i] = '#';
            }

            for (int i = 0; i < decimals; i++)
            {
                pattern[i] = '0';
            }

            pattern[decimals] = '.';
            Array.Reverse(pattern);
            string format = new string(pattern);
            text = value.ToString(format);
        }

        if (text.Length > width)
        {
            text = new string('*', width);
        }
        else
        {
            text = new string(' ', width - text.Length) + text;
        }

        MathUtil.SetMid(target, text);
    }

    public static bool TryParseScaled(FixedWidthString source, int length, int decimals, out float value)
    {
        string text = source.Substring(1, length).ToString();
        // The scale applies even when parsing fails; without the marker string, "12345" with 2
        // decimals gives 123.45.
        bool result = float.TryParse(text, out value);
        if (!text.Contains(StringResources.GetString(923163917)))
        {
            value *= (float)Math.Pow(10.0, -decimals);
        }

        return result;
    }

    public static void WriteTimestamps(FixedWidthString time, FixedWidthString date)
    {
        // One DateTime.Now reading feeds both fields, so time and date describe the same instant.
        DateTime now = DateTime.Now;
        time.Clear(8);
        date.Clear(10);
        MathUtil.SetMid(time, now.ToString(StringResources.GetString(923172707)));
        MathUtil.SetMid(date, now.ToString(StringResources.GetString(923172692)));
    }
}
