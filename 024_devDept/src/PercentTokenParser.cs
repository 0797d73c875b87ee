using System.Text;

/// <summary>
/// Reads a token that starts with '%' and runs up to the first byte CharClass.IsTerminator accepts; the rest
/// of the line becomes a keyword.
/// </summary>
internal sealed class PercentTokenParser : IValueReader
{
    #region Private fields

    private readonly bool isAtEnd = true;

    #endregion

    #region Methods

    public bool IsAtEnd() => isAtEnd;

    public bool TryReadValue(byte first, IByteStream2 stream, out Expression2 value)
    {
        value = null;

        if (first != '%')
        {
            return false;
        }

        var text = new StringBuilder();
        // The end of the stream also ends the token, so a trailing token without a terminator is
        // still returned.
        while (stream.CanRead() && !CharClass.IsTerminator(stream.ReadByte()))
        {
            text.Append((char)stream.ReadByte());
        }

        // The leading '%' is not part of the text; an immediate terminator yields an empty
        // keyword.
        value = new PdfKeyword(text.ToString());
        return true;
    }

    #endregion
}
