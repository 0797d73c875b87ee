/// <summary>
/// Parses a parenthesized literal string from a byte stream into an ITextArgument, handling nested
/// parentheses, backslash escapes, octal codes and escaped line breaks. It then picks an encoding
/// from a leading byte-order mark. TryGetEntry runs a per-character loop whose flags carry state
/// from byte to byte, and it hands escapes to AppendEscape, octal digits to ShiftDigit and end
/// detection to CheckStringEnd. One StringBuilder field is reused across calls and is cleared
/// before a parse returns.
/// </summary>
internal sealed class LiteralStringParser : IVisibilityTester
{
    private readonly bool _parseAsUnicode;
    private readonly System.Text.StringBuilder _buffer = new System.Text.StringBuilder();

    public LiteralStringParser()
    {
    }

    public bool CanEdit()
    {
        return _parseAsUnicode;
    }

    public bool TryGetEntry(byte t, IStreamReader r, out Expression2 v)
    {
        v = null;

        if (r == null) return false;

        // Only an opening parenthesis (byte 40) starts a literal; it has already been consumed,
        // which is why the depth starts at 1.
        if (t != 40) return false;

        System.Text.StringBuilder sb = _buffer;

        char ch;
        // A backslash sets lastWasWhiteSpaceEscape so that the next character is treated as an
        // escape. An escaped line break sets lastWasBs, which skips the white space after it.
        // hasOverflow means an octal code is being collected in seq, with seqn digits so far.
        bool lastWasBs = false;
        int bsBracketDepth = 1;
        short[] seq = new short[3];
        int seqn = 0;
        bool lastWasWhiteSpaceEscape = false;
        bool hasOverflow = false;

        #region Parse the whole string.
        // The loop runs while r.CanSeek() holds and stops early once the depth reaches 0; if input
        // runs out first, the text gathered so far is still returned with true.
        while (r.CanSeek())
        {
            ch = (char)r.ReadByte(); //get the char

            // While an octal code is open, each octal digit is shifted into seq. The code is
            // emitted after three digits or at the first non-octal character, and that character
            // then falls through to the switch rather than being dropped.
            if (hasOverflow)
            {
                // octal codes are up to 3 digits long
                var ansiCode = ch >= 0x30 && ch <= 0x37;

                if (ansiCode)
                {
                    #region Shift values & place char in last space

                    ShiftDigit(ch, seqn, seq);
                    seqn++;

                    #endregion
                }

                // reached the end of 3 digits or the next char is not an octal digit
                if (seqn == 3 || !ansiCode)
                {
                    int result = CodeLookup.ToCode(seq);
                    sb.Append((char) result);

                    seq[0] = seq[1] = seq[2] = 0;
                    seqn = 0;
                    hasOverflow = false;
                }

                if (ansiCode) continue;
            }

            switch (ch)
            {
                // An escaped parenthesis leaves the depth unchanged. An unescaped one lowers it
                // and is kept only while still nested, so the final closing parenthesis is not
                // appended.
                case ')':
                    lastWasBs = false;
                    if (!lastWasWhiteSpaceEscape)
                        bsBracketDepth--;
                    lastWasWhiteSpaceEscape = false;
                    if (bsBracketDepth > 0)
                        sb.Append(ch);

                    bsBracketDepth = CheckStringEnd(bsBracketDepth, r);
                    break;
                case '(':
                    lastWasBs = false;
                    if (!lastWasWhiteSpaceEscape)
                        bsBracketDepth++;
                    lastWasWhiteSpaceEscape = false;
                    sb.Append(ch);
                    break;
                // A doubled backslash appends a single backslash; a lone backslash only arms the
                // escape for the next character.
                case '\\':
                    lastWasBs = false;
                    if (lastWasWhiteSpaceEscape)
                    {
                        sb.Append(ch);
                        lastWasWhiteSpaceEscape = false;
                    }
                    else
                    {
                        lastWasWhiteSpaceEscape = true;
                    }
                    break;
                default:
                    if (lastWasBs)
                    {
                        // white space after an escaped line break is skipped
                        if (CharUtil.IsWhitespace(ch))
                        {
                            continue;
                        }

                        lastWasBs = false;
                        sb.Append(ch);
                    }
                    else
                    {
                        if (lastWasWhiteSpaceEscape)
                        {
                            AppendEscape(ch, sb, seq, ref hasOverflow, ref seqn, ref lastWasBs);

                            lastWasWhiteSpaceEscape = false;
                        }
                        else
                        {
                            sb.Append(ch);
                        }
                    }
                    break;
            }

            if (bsBracketDepth <= 0) break;
        }
        #endregion

        #region Detect the right unicode char encoding.
        string str;
        ITextArgument.StringEncoding enc;
        // A 0xFE 0xFF prefix selects big-endian UTF-16 and 0xFF 0xFE selects little-endian. The
        // characters are turned back into bytes and decoded, and Substring(1) drops the decoded
        // mark character.
        if (sb.Length >= 2)
        {
            if (sb[0] == 0xFE && sb[1] == 0xFF) //0xFEFF sequence means it is in BIG ENDIAN
            {
                var buffer = ByteEncoder.GetBytes(sb.ToString());
                str = System.Text.Encoding.BigEndianUnicode.GetString(buffer);
                str = str.Substring(1);//  to remove FEFF
                enc = ITextArgument.StringEncoding.BigEndianUnicode;
            }
            else if (sb[0] == 0xFF && sb[1] == 0xFE) //0xFFFE sequence means it is in LITTLE ENDIAN
            {
                var buffer = ByteEncoder.GetBytes(sb.ToString());
                str = System.Text.Encoding.Unicode.GetString(buffer);
                str = str.Substring(1);//  to remove FFFE
                enc = ITextArgument.StringEncoding.Unicode;
            }
            else
            {
                str = sb.ToString();
                enc = ITextArgument.StringEncoding.Default;//if no start bytes are defined we can consider as Default encoding
            }
        }
        else
        {
            str = sb.ToString();
            enc = ITextArgument.StringEncoding.Default; //Default
        }
        #endregion

        sb.Clear();

        v = new ITextArgument(str, enc);

        return true;
    }

    /// <summary>
    /// Moves the digits already held up one slot and writes the new digit to seq[0], so seq[0] is
    /// always the latest digit. For \123, seq goes from {1,0,0} to {2,1,0} to {3,2,1}.
    /// </summary>
    private static void ShiftDigit(char c, int seqn, short[] seq)
    {
        for (int i = seqn; i > 0; i--)
        {
            seq[i] = seq[i - 1];
        }

        short shortValue = CodeLookup.ToDigit(c);
        seq[0] = shortValue;
    }

    private static void AppendEscape(char c0, System.Text.StringBuilder sb, short[] seq, ref bool hasOverflow, ref int seqIndex, ref bool lastWasBs)
    {
        switch (c0)
        {
            case 'n':
                sb.Append('\n');
                break;
            case 'r':
                sb.Append('\r');
                break;
            case 't':
                sb.Append('\t');
                break;
            case 'b':
                sb.Append('\x0008');
                break;
            case 'f':
                sb.Append('\x000C');
                break;
            case '\n':
            case '\r':
                lastWasBs = true;
                break;
            default:
                if (c0 >= 0x30 && c0 <= 0x37) //0-7 Start octal code parsing
                {
                    seq[0] = CodeLookup.ToDigit(c0);
                    hasOverflow = true;
                    seqIndex = 1;
                }
                else
                    sb.Append(c0);
                break;
        }
    }

    /// <summary>
    /// Peeks three bytes after a closing parenthesis and seeks back if any were read. If the first
    /// is a carriage return and it is followed by a line feed and '/', or by '/' or '&gt;' in the
    /// second place, or by '&gt;' in the third, the depth becomes 0 and the string ends even with
    /// parentheses still open. Fewer than three bytes never end it here.
    /// </summary>
    private static int CheckStringEnd(int bsBracketDepth, IStreamReader r)
    {
        int bsBracketDepthTemp = bsBracketDepth;
        byte[] buffer = new byte[3];

        long pos = r.GetPosition();
        int counter = r.Read(buffer, null);

        if (counter == 3 && buffer[0] == 0x0D)
        {
            if ((buffer[1] == 0x0A && buffer[2] == 0x2F) ||
                (buffer[2] == 0x3E || buffer[1] == 0x2F || buffer[1] == 0x3E))
            {
                bsBracketDepthTemp = 0;
            }
        }

        if (counter > 0)
            r.Seek(pos);

        return bsBracketDepthTemp;
    }
}

internal static class StringExtensions
{
    /// <summary>
    /// Throws for a negative index. A null s matches only a null p at index 0, and an index past
    /// the last character returns false, so an empty s never matches. Otherwise the result is
    /// string.StartsWith on the suffix, which compares with the current culture and throws on a
    /// null p.
    /// </summary>
    public static bool StartsWithAt(this string s, string p, System.Int32 t)
    {
        if (t < 0)
            throw new System.ArgumentOutOfRangeException(
            "index",
            string.Format("The index must not be negative ({0})", t));

        if (s == null)
            return p == null && t == 0;

        if (t > s.Length - 1)
            return false;

        return s.Substring(t).StartsWith(p);
    }
}
