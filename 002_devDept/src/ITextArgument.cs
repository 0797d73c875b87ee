using System;

/// <summary>
/// A string object of a PDF file, ( ... ) or &lt; ... &gt;, decoded to text, with the encoding its
/// bytes were in.
/// </summary>
internal sealed class ITextArgument : IEquatableLookup<string>, Expression2, IEquatable<Expression2>
{
    /// <summary>
    /// Default is one byte per character; Unicode and BigEndianUnicode are UTF-16 text that began
    /// with the FF FE or FE FF mark.
    /// </summary>
    public enum StringEncoding
    {
        Default,
        Unicode,
        BigEndianUnicode
    }

    readonly string text;
    readonly StringEncoding encoding;

    public ITextArgument(string text, StringEncoding encoding)
    {
        this.text = text ?? string.Empty;
        this.encoding = encoding;
    }

    public string GetItem() => text;

    public StringEncoding GetEncoding() => encoding;

    /// <summary>
    /// The bytes written for the text: one byte per character by default, UTF-16 little-endian for
    /// Unicode, and the FE FF mark followed by UTF-16 big-endian for BigEndianUnicode.
    /// </summary>
    public byte[] GetEncodedBytes()
    {
        switch (encoding)
        {
            case StringEncoding.Unicode:
                return System.Text.Encoding.Unicode.GetBytes(text);
            case StringEncoding.BigEndianUnicode:
                byte[] bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(text);
                byte[] marked = new byte[bytes.Length + 2];
                marked[0] = 0xFE;
                marked[1] = 0xFF;
                Array.Copy(bytes, 0, marked, 2, bytes.Length);
                return marked;
            default:
                return ByteEncoder.GetBytes(text);
        }
    }

    public bool Equals(Expression2 other) => other is ITextArgument argument && argument.GetItem() == GetItem();

    public override string ToString() => text;
}
