/*
 * Recognizes a numeric token that starts with the given byte and continues through the reader,
 * collecting its text in a reusable buffer. Digits, '.', 'E', 'e' and signs are accepted, and a
 * run of consecutive signs keeps only the first. The collected text is first matched against
 * preset NumericObject values. It is then parsed as a decimal with the invariant culture. Finally,
 * if it holds either of two separator strings, it is split and summed part by part. Advance always
 * reports true.
 */
using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads a numeric token from the byte reader.
/// </summary>
internal sealed class NumberTokenParser : IEntryLookup
{
    /// <summary>
    /// The buffer is shared between calls and cleared after each collected token, so one parser
    /// instance must not serve two reads at once.
    /// </summary>
    private readonly StringBuilder TextBuffer = new StringBuilder();
    private readonly bool AdvanceAfterRead = true;

    public NumberTokenParser()
    {
    }

    public bool Advance() => AdvanceAfterRead;

    public bool TryResolve(byte first, ByteReader reader, out Expression2 result)
    {
        result = null;
        bool isSign = first == '-' || first == '+';
        // A byte that cannot start a number returns false at once, leaving the reader and the
        // buffer untouched.
        if ((first >= '0' && first <= '9') || first == '.' || isSign)
        {
            TextBuffer.Append((char)first);
        }
        else
        {
            return false;
        }

        bool lastWasSign = isSign;
        // The loop stops at the first byte that cannot belong to a number. That byte is not added
        // to the token.
        while (reader.Advance())
        {
            byte next = reader.GetCurrentByte();
            if (next == '+' || next == '-')
            {
                // A sign directly after another sign is dropped, so "--3" collects as "-3". A sign
                // after a digit is kept, so "1-2" stays "1-2".
                if (!lastWasSign)
                {
                    TextBuffer.Append((char)next);
                    lastWasSign = true;
                }
            }
            else if ((next >= '0' && next <= '9') || next == '.' || next == 'E' || next == 'e')
            {
                lastWasSign = false;
                TextBuffer.Append((char)next);
            }
            else
            {
                break;
            }
        }

        try
        {
            string text = TextBuffer.ToString();
            // The buffer is cleared before any matching or parsing, so it is empty for the next
            // token whatever the outcome.
            TextBuffer.Clear();

            // Presets are checked before parsing, which lets a lone "-" or ".", neither a valid
            // decimal, resolve to zero.
            Expression2 known = FindKnownValue(text);
            if (known != null)
            {
                result = known;
                return true;
            }

            decimal value;
            // NumberStyles.Any allows exponents, surrounding whitespace, thousands separators and
            // a currency symbol, so "1E3" parses as 1000. TrySumParts runs only when this parse
            // fails.
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value)
                || TrySumParts(text, out value))
            {
                result = new NumericObject(value);
                return true;
            }

            return false;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (OverflowException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns a shared preset object for the tokens listed here. For any other text it returns
    /// null, which sends the caller on to decimal parsing.
    /// </summary>
    private static Expression2 FindKnownValue(string text)
    {
        switch (text)
        {
            case "-":
            case ".":
            case "0":
                return NumericObject.Zero;
            case "1":
                return NumericObject.One;
            case "2":
                return NumericObject.Two;
            case "3":
                return NumericObject.Three;
            case "4":
                return NumericObject.Four;
            case "5":
                return NumericObject.Five;
            case "6":
                return NumericObject.Six;
            case "7":
                return NumericObject.Seven;
            case "8":
                return NumericObject.Eight;
            case "9":
                return NumericObject.Nine;
        }

        if (text == ResourceStrings.GetString(984653033))
        {
            return NumericObject.Zero;
        }

        if (text == ResourceStrings.GetString(984652821))
        {
            return NumericObject.MinusOne;
        }

        if (text == ResourceStrings.GetString(984652807))
        {
            return NumericObject.Ten;
        }

        if (text == ResourceStrings.GetString(984652812))
        {
            return NumericObject.Eleven;
        }

        if (text == ResourceStrings.GetString(984652849))
        {
            return NumericObject.Twelve;
        }

        if (text == ResourceStrings.GetString(984652840))
        {
            return NumericObject.Thirteen;
        }

        if (text == ResourceStrings.GetString(984652835))
        {
            return NumericObject.Fourteen;
        }

        if (text == ResourceStrings.GetString(984653018))
        {
            return NumericObject.Fifteen;
        }

        if (text == ResourceStrings.GetString(984653005))
        {
            return NumericObject.Sixteen;
        }

        if (text == ResourceStrings.GetString(984652996))
        {
            return NumericObject.Seventeen;
        }

        if (text == ResourceStrings.GetString(984653055))
        {
            return NumericObject.Eighteen;
        }

        if (text == ResourceStrings.GetString(984653046))
        {
            return NumericObject.Nineteen;
        }

        if (text == ResourceStrings.GetString(984652862))
        {
            return NumericObject.Twenty;
        }

        if (text == ResourceStrings.GetString(984652951))
        {
            return NumericObject.Hundred;
        }

        if (text == ResourceStrings.GetString(984652937))
        {
            return NumericObject.FiveHundred;
        }

        if (text == ResourceStrings.GetString(984653026))
        {
            return NumericObject.Thousand;
        }

        return null;
    }

    /// <summary>
    /// Splits on both separators with empty parts removed and adds up the parts; for example, parts
    /// "1.5" and "2" give 3.5. Any part that does not parse fails the whole sum.
    /// </summary>
    private static bool TrySumParts(string text, out decimal sum)
    {
        sum = 0m;
        string firstSeparator = ResourceStrings.GetString(984703788);
        string secondSeparator = ResourceStrings.GetString(984652931);
        // Text with neither separator fails before splitting, so plain malformed numbers are not
        // summed.
        if (!text.Contains(firstSeparator) && !text.Contains(secondSeparator))
        {
            return false;
        }

        string[] parts = text.Split(new[] { secondSeparator, firstSeparator }, StringSplitOptions.RemoveEmptyEntries);
        // Text made only of separators splits into no parts and returns false rather than a sum of
        // 0.
        if (parts.Length == 0)
        {
            return false;
        }

        foreach (string part in parts)
        {
            decimal value;
            if (!decimal.TryParse(part, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            sum += value;
        }

        return true;
    }
}
