/*
 * Reads a name token that starts with '/'. Bytes are collected until whitespace or one of '{',
 * '<', '/', '[', '(', and the text is turned into an expression through ComponentTypes.FromString.
 */
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class NameTokenParser : IEntryLookup
{
    private readonly bool advance = true;

    [SpecialName]
    public bool Advance()
    {
        return advance;
    }

    public bool TryResolve(byte token, ByteReader reader, out Expression2 result)
    {
        result = null;
        if (token != '/')
        {
            return false;
        }

        StringBuilder name = new StringBuilder();
        while (reader.Advance())
        {
            byte current = reader.GetCurrentByte();
            if (TokenReader.IsWhitespace(current) || current == '{' || current == '<' || current == '/' || current == '[' || current == '(')
            {
                break;
            }
            // Each byte becomes one char with the same code, so no multi-byte decoding takes
            // place.
            name.Append((char)current);
        }
        result = ComponentTypes.FromString(name.ToString());
        return true;
    }
}
