/// <summary>
/// Reads a name token after a leading '/' and returns it as an interned string.
/// </summary>
internal sealed class PathTokenParser : IValueReader
{
    public PathTokenParser()
    {
    }

    #region Private fields

    private readonly bool isAtEnd = true;

    #endregion

    #region Methods

    public bool IsAtEnd() => isAtEnd;

    public bool TryReadValue(byte first, IByteStream2 stream, out Expression2 value)
    {
        value = null;

        // Any other first byte returns false with value null.
        if (first != '/')
        {
            return false;
        }

        var text = new System.Text.StringBuilder();
        // Reading stops at stream end, whitespace, or '{', '<', '/', '[' or '('. The leading '/'
        // arrives as first and is not added to the text.
        while (stream.CanRead())
        {
            if (CharClass.IsWhitespace(stream.ReadByte()) ||
                stream.ReadByte() == '{' ||
                stream.ReadByte() == '<' ||
                stream.ReadByte() == '/' ||
                stream.ReadByte() == '[' ||
                stream.ReadByte() == '(')
            {
                break;
            }

            text.Append((char)stream.ReadByte());
        }

        // A delimiter right after '/' yields an empty name, and this still returns true.
        value = InternedString.Intern(text.ToString());
        return true;
    }

    #endregion
}
