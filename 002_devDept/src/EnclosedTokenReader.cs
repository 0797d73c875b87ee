/*
 * Parses a hex-string token. The caller passes the byte just read, and the rest of the token is
 * consumed from the reader. Parsing declines at once unless that byte is '<'. Digits are gathered
 * up to '>' and wrapped in a ByteStringValue.
 */
using System.Collections.Generic;

/// <summary>
/// Reads a hex string of the form &lt;...&gt;, skipping characters that CharUtil.IsWhitespace accepts.
/// </summary>
internal sealed class EnclosedTokenReader : IVisibilityTester
{
    /// <summary>
    /// This field is never assigned, so CanEdit reports false.
    /// </summary>
    private readonly bool canEdit;

    public EnclosedTokenReader()
    { }

    public bool CanEdit()
    {
        return canEdit;
    }

    public bool TryGetEntry(byte value, IStreamReader reader, out Expression2 entry)
    {
        entry = null;
        if (value != '<')
        {
            return false;
        }

        var chars = new List<char>();
        // If the reader runs out before a '>' appears, the loop ends and the digits gathered so
        // far still form a successful token.
        while (reader.CanSeek())
        {
            byte current = reader.ReadByte();
            if (!CharUtil.IsWhitespace(current))
            {
                if (current == '>')
                {
                    break;
                }

                if (!IsHexDigit(current))
                {
                    // Any byte that is not whitespace and not a hex digit fails the whole token
                    // and leaves entry null.
                    return false;
                }

                // Digits are stored as characters and are not yet paired into bytes.
                chars.Add((char)current);
            }
        }

        entry = new ByteStringValue(chars);
        return true;
    }

    private static bool IsHexDigit(byte value)
    {
        return (value >= '0' && value <= '9')
            || (value >= 'a' && value <= 'f')
            || (value >= 'A' && value <= 'F');
    }
}
