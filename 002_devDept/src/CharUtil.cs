/// <summary>
/// Byte tests of the PDF syntax: white space, digits, delimiters, and matching a keyword at the
/// reader's position.
/// </summary>
internal static class CharUtil
{
    /// <summary>
    /// NUL, tab, line feed, form feed, carriage return and space.
    /// </summary>
    public static bool IsWhitespace(int c) => c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;

    public static bool IsDigit(int c) => c >= '0' && c <= '9';

    /// <summary>
    /// White space or one of the delimiters ( ) &lt; &gt; [ ] { } / %, the bytes that may end a token.
    /// </summary>
    public static bool IsSeparator(int c) =>
        IsWhitespace(c) || c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%';

    /// <summary>
    /// True when the bytes from the reader's current byte on spell token. The reader is put back
    /// where it was either way.
    /// </summary>
    public static bool MatchToken(IStreamReader reader, string token)
    {
        long start = reader.GetPosition();
        bool found = true;
        for (int i = 0; i < token.Length; i++)
        {
            if (reader.ReadByte() != token[i])
            {
                found = false;
                break;
            }

            if (i < token.Length - 1 && !reader.CanSeek())
            {
                found = false;
                break;
            }
        }

        reader.Seek(start);
        return found;
    }

    /// <summary>
    /// Reads the rest of the line after the reader's current byte: it moves on byte by byte
    /// (CanSeek moves to the next byte, ReadByte gives the current one) up to a carriage return or
    /// line feed, and returns the bytes before it as text. A line feed right after a carriage
    /// return is taken too.
    /// </summary>
    public static string ReadLine(IStreamReader reader)
    {
        var text = new System.Text.StringBuilder();
        while (reader.CanSeek())
        {
            byte b = reader.ReadByte();
            if (b == 10)
                break;
            if (b == 13)
            {
                if (reader.PeekByte() == 10)
                    reader.CanSeek();
                break;
            }
            text.Append((char)b);
        }
        return text.ToString();
    }
}
