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

    public bool Equals(Expression2 other) => other is ITextArgument argument && argument.GetItem() == GetItem();

    public override string ToString() => text;
}
