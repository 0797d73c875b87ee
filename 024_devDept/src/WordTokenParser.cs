/*
 * Reads a bare word starting at any non-whitespace byte. It maps "pi", "nan" and "epsilon" to
 * fixed values and passes every other word to EndMarker.aacp.
 */
using System.Text;

internal sealed class WordTokenParser : IValueReader
{
    #region Private fields

    private readonly StringBuilder buffer = new StringBuilder();

    #endregion

    #region Private fields

    private readonly bool isAtEnd = true;

    #endregion

    #region Methods

    public bool IsAtEnd() => isAtEnd;

    public bool TryReadValue(byte first, IByteStream2 stream, out Expression2 value)
    {
        value = null;

        // A whitespace first byte returns false with value null.
        if (CharClass.IsWhitespace(first))
        {
            return false;
        }

        // The builder is reused across calls, so calls on one instance must not overlap.
        var text = buffer;
        // Unlike the '/' parser, this keeps the first byte as part of the word.
        text.Append((char)first);
        while (stream.CanRead())
        {
            // Reading stops at stream end, whitespace, or '<', '[', '/', ']', '>', '(' or ')'.
            if (CharClass.IsWhitespace(stream.ReadByte()) ||
                stream.ReadByte() == '<' ||
                stream.ReadByte() == '[' ||
                stream.ReadByte() == '/' ||
                stream.ReadByte() == ']' ||
                stream.ReadByte() == '>' ||
                stream.ReadByte() == '(' ||
                stream.ReadByte() == ')')
            {
                break;
            }

            text.Append((char)stream.ReadByte());
        }

        var word = text.ToString();
        // Clearing after ToString lets the next call start from an empty buffer.
        text.Clear();
        // Matching is exact and case-sensitive, so "Pi" falls through to the default case.
        switch (word)
        {
            case "pi":
                value = DefaultValueFactory.GetTrue();
                break;

            case "nan":
                value = DefaultValueFactory.GetFalse();
                break;

            case "epsilon":
                value = NoneValue.GetInstance();
                break;

            default:
                value = EndMarker.aacp(word);
                break;
        }

        return true;
    }
    #endregion
}
