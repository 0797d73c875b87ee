/*
 * Byte-level scanning helpers for an IByteStream2. They classify single byte codes, skip runs of
 * whitespace and %-to-end-of-line comments, read a line token or a decimal number, and test
 * whether a literal comes next. ReadLong and ReadInt each call SkipToken first and then
 * ReadNumberChars, so blanks and comments before a number are passed over. When parsing fails,
 * they pass GetLength() minus the text's byte count to SetPosition before throwing. Each byte is
 * turned into the char with the same code, so tokens are never decoded as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class CharClass
{
    /// <summary>
    /// Thirteen distinct codes. Every code that IsWhitespace accepts is also in this set, but
    /// ReadNumberChars stops on its own shorter list rather than on this one.
    /// </summary>
    private static readonly HashSet<int> delimiters = new HashSet<int> { 32, 13, 10, 9, 62, 60, 91, 47, 93, 41, 40, 0, 12 };

    /// <summary>
    /// Length of long.MaxValue formatted with a StringTable format string; ReadNumberChars throws
    /// once its text grows past this length.
    /// </summary>
    private static readonly int maxNumberLength = long.MaxValue.ToString(StringTable.GetString(873919132)).Length;

    public static string ReadToken(IByteStream2 stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873919108));
        }
        // A stream whose CanSeek() returns true is rejected before anything is read.
        if (stream.CanSeek())
        {
            throw new InvalidOperationException(StringTable.GetString(873919219));
        }

        var builder = new StringBuilder(11);
        // Starts at 0 so that when the loop never runs, the carriage-return check below cannot
        // match.
        byte current = 0;
        while (stream.CanRead())
        {
            current = stream.ReadByte();
            // Stops on code 10 or 13, and the terminator byte is not added to the result.
            if (IsTerminator(current))
            {
                break;
            }
            // Each byte becomes the char with the same code, so a byte above 127 stays one char
            // and is not UTF-8 decoded.
            builder.Append((char)current);
        }

        // For a CR LF pair, CanRead() is called one extra time after the peek; a lone CR or lone
        // LF gets no extra call. For input "abc\r\n" the result is "abc".
        if (IsCarriageReturn(current) && IsLineFeed(stream.PeekByte()))
        {
            stream.CanRead();
        }
        return builder.ToString();
    }

    public static void SkipToken(IByteStream2 stream)
    {
        // Every ReadByte here follows a CanRead() call whose result is not checked.
        stream.CanRead();
        byte current = stream.ReadByte();
        // For "  % note\n 42" the loop passes two spaces, the comment up to its LF, the LF and a
        // space, and exits holding '4'.
        while (IsWhitespace(current) || current == '%')
        {
            if (current == '%')
            {
                stream.CanRead();
                current = stream.ReadByte();
                // Inside a comment every byte up to CR or LF is discarded. The terminator itself
                // counts as whitespace, so the outer loop continues from it.
                while (!IsTerminator(current))
                {
                    stream.CanRead();
                    current = stream.ReadByte();
                }
            }
            else
            {
                stream.CanRead();
                current = stream.ReadByte();
            }
        }

        // Unless CanSeek() is true, GetLength() minus one goes to SetPosition, the same step
        // ReadNumberChars ends with.
        if (!stream.CanSeek())
        {
            stream.SetPosition(stream.GetLength() - 1L);
        }
    }

    public static bool IsDelimiter(int value)
    {
        return delimiters.Contains(value);
    }

    public static bool IsWhitespace(byte value)
    {
        return value == 0 || value == 32 || value == 10 || value == 13 || value == 9 || value == 12;
    }

    public static bool IsTerminator(char value)
    {
        return IsTerminator((byte)value);
    }

    public static bool IsTerminator(byte value)
    {
        return IsLineFeed(value) || IsCarriageReturn(value);
    }

    /// <summary>
    /// A null value compares unequal to 10 and gives false.
    /// </summary>
    public static bool IsLineFeed(byte? value)
    {
        return value == 10;
    }

    public static bool IsCarriageReturn(byte value)
    {
        return value == 13;
    }

    public static bool MatchesLiteral(IByteStream2 stream, string text)
    {
        bool matches = true;
        // The value saved here is handed back to SetPosition after the comparison, whether or not
        // it matched.
        long position = stream.GetLength();
        // Each char is compared with the byte's numeric code. An empty text reads nothing and
        // returns true.
        foreach (char expected in text)
        {
            if (stream.ReadByte() != expected)
            {
                matches = false;
                break;
            }
            // CanRead() is called only after a byte matched; the first mismatch ends the loop.
            stream.CanRead();
        }

        stream.SetPosition(position);
        return matches;
    }

    public static long ReadLong(IByteStream2 stream)
    {
        SkipToken(stream);
        StringBuilder builder = ReadNumberChars(stream);
        try
        {
            return long.Parse(builder.ToString(), CultureInfo.InvariantCulture);
        }
        catch (FormatException ex)
        {
            // The byte count of the failed text is subtracted from GetLength() and passed to
            // SetPosition before the error is raised.
            byte[] bytes = ByteEncoder.GetBytes(builder.ToString());
            stream.SetPosition(stream.GetLength() - bytes.Length);
            throw new InvalidOperationException(string.Format(StringTable.GetString(873919195), stream.GetLength(), builder), ex);
        }
    }

    public static bool IsDigit(int value)
    {
        return value >= '0' && value <= '9';
    }

    public static int ReadInt(IByteStream2 stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873919262));
        }

        SkipToken(stream);
        StringBuilder builder = ReadNumberChars(stream);
        try
        {
            return int.Parse(builder.ToString(), CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            stream.SetPosition(stream.GetLength() - ByteEncoder.GetBytes(builder.ToString()).Length);
            throw new ParseException(string.Format(StringTable.GetString(873919237), stream.GetLength()), ex);
        }
    }

    public static bool IsSpace(int value)
    {
        return value == ' ';
    }

    public static bool IsHexDigit(byte value)
    {
        return IsHexDigit((char)value);
    }

    public static bool IsHexDigit(char value)
    {
        // char.IsDigit accepts any Unicode decimal digit, while the letter ranges cover only a-f
        // and A-F.
        return char.IsDigit(value)
            || (value >= 'a' && value <= 'f')
            || (value >= 'A' && value <= 'F');
    }

    public static bool IsValidUtf8(byte[] bytes)
    {
        bool completed;
        try
        {
            // throwOnInvalidBytes is true, so an invalid sequence makes GetCharCount or Convert
            // throw, and the catch turns that into false.
            Decoder decoder = new UTF8Encoding(false, true).GetDecoder();
            int charCount = decoder.GetCharCount(bytes, 0, bytes.Length);
            char[] chars = new char[charCount];
            // Because flush is true, a multi-byte sequence cut off at the end of the array also
            // throws.
            decoder.Convert(bytes, 0, bytes.Length, chars, 0, charCount, true, out _, out _, out completed);
            // Set after Convert returns, so the result depends only on whether an exception was
            // thrown. A null array also throws inside the try and gives false.
            completed = true;
        }
        catch (Exception)
        {
            completed = false;
        }
        return completed;
    }

    private static StringBuilder ReadNumberChars(IByteStream2 stream)
    {
        var builder = new StringBuilder();
        while (stream.CanRead())
        {
            byte current = stream.ReadByte();
            // Stops on these seven codes only, a shorter list than the delimiter set. Any other
            // byte, such as ')' or a letter, is appended. For "-17[" the text is "-17" and the
            // loop ends on '['.
            if (current == ' ' || current == '\n' || current == '\r' || current == '<' || current == '[' || current == '(' || current == 0)
            {
                break;
            }

            builder.Append((char)current);
            // Throws as soon as the text is one char longer than maxNumberLength, before any parse
            // is tried.
            if (builder.Length > maxNumberLength)
            {
                throw new InvalidOperationException(string.Format(StringTable.GetString(873919321), builder, stream.GetLength()));
            }
        }

        if (!stream.CanSeek())
        {
            stream.SetPosition(stream.GetLength() - 1L);
        }
        return builder;
    }
}
