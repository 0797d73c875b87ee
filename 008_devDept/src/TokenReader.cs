/*
 * Static helpers that scan bytes through a ByteReader: reading a line-terminated token, skipping
 * blanks and comment lines, parsing integers and classifying single bytes. Advance moves to the
 * next byte and GetCurrentByte returns it. SkipWhitespaceAndComments and ReadNumberChars seek back
 * one byte when they finish, so the byte that stopped them is read again by the next Advance.
 * ReadLong and ReadInt depend on this by calling the two in sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class TokenReader
{
    /// <summary>
    /// Used only by IsDelimiter. It holds the six values IsWhitespace accepts plus seven further
    /// byte values.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<System.Int32> Delimiters = new System.Collections.Generic.HashSet<System.Int32>
    {
        32,
        13,
        10,
        9,
        62,
        60,
        91,
        47,
        93,
        41,
        40,
        0,
        12
    };

    /// <summary>
    /// Upper bound for ReadNumberChars: the length of Int64.MaxValue formatted with a format string
    /// from ResourceStrings. A longer run throws before any parse is attempted.
    /// </summary>
    private static readonly System.Int32 MaxNumberLength = System.Int64.MaxValue.ToString(ResourceStrings.GetString(984728211)).Length;

    public static System.String ReadToken(ByteReader a)
    {
        if (a == null)
        {
            throw new System.ArgumentNullException("memory");
        }
        if (a.IsAtEnd())
        {
            throw new System.InvalidOperationException("Not ReadableSequentialAccessStructure.Already at EOF.");
        }
        // The token ends only at a line feed, a carriage return or the end of data, so spaces and
        // other delimiters stay inside it. The ending byte is consumed and not returned.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(11);
        byte b = 0;
        while (a.Advance())
        {
            b = a.GetCurrentByte();
            if (TokenReader.IsTerminator(b))
            {
                break;
            }
            stringBuilder.Append((char)b);
        }
        // A carriage return directly followed by a line feed counts as one line end. For
        // "ab\r\ncd", this call returns "ab" and leaves the next call to start at "c".
        if (TokenReader.IsCarriageReturn(b) && TokenReader.IsLineFeed(a.PeekNext()))
        {
            a.Advance();
        }
        return stringBuilder.ToString();
    }

    public static void SkipWhitespaceAndComments(ByteReader a)
    {
        // The first Advance moves onto the byte to test. Byte 37 starts a comment, which is
        // skipped up to the next line feed or carriage return; the outer loop then skips that byte
        // as whitespace.
        a.Advance();
        byte b = a.GetCurrentByte();
        while (TokenReader.IsWhitespace(b) || b == 37)
        {
            if (b == 37)
            {
                a.Advance();
                b = a.GetCurrentByte();
                while (!TokenReader.IsTerminator(b))
                {
                    a.Advance();
                    b = a.GetCurrentByte();
                }
            }
            else
            {
                a.Advance();
                b = a.GetCurrentByte();
            }
        }
        // Stepping back leaves the reader just before the first byte that is neither blank nor
        // comment, so the next Advance lands on it. At the end of data, no step back is made.
        if (!a.IsAtEnd())
        {
            a.Seek(a.GetPosition() - 1L);
        }
    }

    public static System.Boolean IsDelimiter(System.Int32 a)
    {
        return TokenReader.Delimiters.Contains(a);
    }

    public static System.Boolean IsWhitespace(byte a)
    {
        return a == 0 || a == 32 || a == 10 || a == 13 || a == 9 || a == 12;
    }

    public static System.Boolean IsTerminator(System.Char a)
    {
        return TokenReader.IsTerminator((byte)a);
    }

    public static System.Boolean IsTerminator(byte a)
    {
        return TokenReader.IsLineFeed(new System.Nullable<System.Byte>(a)) || TokenReader.IsCarriageReturn(a);
    }

    public static System.Boolean IsLineFeed(System.Nullable<System.Byte> a)
    {
        if (10 != a)
        {
            return false;
        }
        return true;
    }

    public static System.Boolean IsCarriageReturn(byte a)
    {
        return 13 == a;
    }

    public static System.Boolean MatchesAhead(ByteReader a, System.String b)
    {
        // Compares each character's code with the current byte, then always seeks back to the
        // starting position, so the reader does not move. An empty string matches.
        System.Boolean flag = true;
        System.Int64 position = a.GetPosition();
        foreach (System.Char c in b)
        {
            if (a.GetCurrentByte() != c)
            {
                flag = false;
                break;
            }
            a.Advance();
        }
        a.Seek(position);
        return flag;
    }

    public static System.Int64 ReadLong(ByteReader a)
    {
        TokenReader.SkipWhitespaceAndComments(a);
        System.Text.StringBuilder stringBuilder = TokenReader.ReadNumberChars(a);
        try
        {
            // Only FormatException is wrapped here. An OverflowException from Parse reaches the
            // caller unchanged, whereas ReadInt wraps every exception in ReaderException.
            return System.Int64.Parse(stringBuilder.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (System.FormatException ex)
        {
            // Moving back by the byte length of the text read returns the reader to where the
            // number began before the error is raised.
            a.Seek(a.GetPosition() - ByteEncoder.GetBytes(stringBuilder.ToString()).Length);
            throw new System.InvalidOperationException(System.String.Format("String '{1}' does not represent a valid signed integer at offset {0}.", a.GetPosition(), stringBuilder), ex);
        }
    }

    public static System.Boolean IsDigit(System.Int32 a)
    {
        // Accepts only the codes 48 to 57, which are the ASCII digits 0 to 9.
        if (a < 48)
        {
            return false;
        }
        if (a > 57)
        {
            return false;
        }
        return true;
    }

    public static System.Int32 ReadInt(ByteReader a)
    {
        if (a == null)
        {
            throw new System.ArgumentNullException("memory");
        }
        TokenReader.SkipWhitespaceAndComments(a);
        System.Text.StringBuilder stringBuilder = TokenReader.ReadNumberChars(a);
        try
        {
            return System.Int32.Parse(stringBuilder.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (System.Exception ex)
        {
            a.Seek(a.GetPosition() - ByteEncoder.GetBytes(stringBuilder.ToString()).Length);
            throw new ReaderException(System.String.Format("Cannot decode embedded CMAP file stream. Failed to decode unsigned integer. At offset: {0}", a.GetPosition()), ex);
        }
    }

    public static System.Boolean IsSpace(System.Int32 a)
    {
        return a == 32;
    }

    public static System.Boolean IsHexDigit(byte a)
    {
        return TokenReader.IsHexDigit((char)a);
    }

    public static System.Boolean IsHexDigit(System.Char a)
    {
        if (!System.Char.IsDigit(a) && (a < 'a' || a > 'f'))
        {
            if (a >= 'A')
            {
                return a <= 'F';
            }
            return false;
        }
        return true;
    }

    public static System.Boolean IsValidUtf8(byte[] a)
    {
        System.Boolean flag;
        try
        {
            // With throwOnInvalidBytes set, malformed input makes GetCharCount or Convert throw,
            // so reaching the end means the input is valid. The completed flag that Convert sets
            // is overwritten with true. An empty array counts as valid, and a null array ends in
            // the catch and returns false.
            System.Text.Decoder decoder = new System.Text.UTF8Encoding(false, true).GetDecoder();
            System.Int32 charCount = decoder.GetCharCount(a, 0, a.Length);
            System.Char[] array = new System.Char[charCount];
            decoder.Convert(a, 0, a.Length, array, 0, charCount, true, out System.Int32 _, out System.Int32 _, out flag);
            flag = true;
        }
        catch (System.Exception)
        {
            flag = false;
        }
        return flag;
    }

    private static System.Text.StringBuilder ReadNumberChars(ByteReader a)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        while (a.Advance())
        {
            byte b = a.GetCurrentByte();
            // The scan stops only at these seven byte values or at the end of data. Any other
            // byte, including a tab, is appended and left for Parse to reject.
            if (b == 32 || b == 10 || b == 13 || b == 60 || b == 91 || b == 40 || b == 0)
            {
                break;
            }
            stringBuilder.Append((char)b);
            if (stringBuilder.Length > TokenReader.MaxNumberLength)
            {
                throw new System.InvalidOperationException(System.String.Format("Number too long StringBuilder: {0} offset: {1}.", stringBuilder, a.GetPosition()));
            }
        }
        if (!a.IsAtEnd())
        {
            a.Seek(a.GetPosition() - 1L);
        }
        return stringBuilder;
    }
}
