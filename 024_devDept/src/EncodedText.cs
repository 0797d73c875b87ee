/*
 * Wraps a non-null string together with a text encoding and converts it to bytes in that encoding.
 * Equality compares the encoding and the text ordinally, and only against other EncodedText
 * instances.
 */
using System;
using System.Text;

internal sealed partial class EncodedText : IValueProvider<string>, Expression2, IEquatable<Expression2>
{
    #region Fields
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly string text;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TextEncoding encoding;
    #endregion
    /// <summary>
    /// How the text is written: Literal is one byte per character, Unicode is UTF-16
    /// little-endian, Utf16BigEndian is UTF-16 big-endian after the FE FF mark.
    /// </summary>
    public enum TextEncoding
    {
        Literal,
        Unicode,
        Utf16BigEndian
    }
    public EncodedText(string text, TextEncoding encoding = default)
    {
        // A null text is rejected here, so every later member can use the text without a null
        // check.
        this.text = text ?? throw new ArgumentNullException(StringTable.lha(873973762));
        this.encoding = encoding;
    }
    #region Properties
    public string MaybeInvalidBase64 => text;
    public string GetValue() => text;
    #endregion
    #region Methods
    public TextEncoding GetByteOrder()
    {
        return encoding;
    }
    /// <summary>
    /// Encoding.GetBytes writes no byte-order mark. Unicode therefore yields bare UTF-16LE, and the
    /// big-endian case prepends FE FF itself; for example "A" becomes FE FF 00 41. Literal, and any
    /// other enum value, goes through ByteEncoder.
    /// </summary>
    public byte[] GetBytes()
    {
        switch (GetByteOrder())
        {
            case TextEncoding.Unicode:
                return Encoding.Unicode.GetBytes(MaybeInvalidBase64);
            case TextEncoding.Utf16BigEndian:
                byte[] textBytes = Encoding.BigEndianUnicode.GetBytes(MaybeInvalidBase64);
                byte[] markedBytes = new byte[textBytes.Length + 2];
                markedBytes[0] = 0xfe;
                markedBytes[1] = 0xff;
                Array.Copy(textBytes, 0, markedBytes, 2, textBytes.Length);
                return markedBytes;
            default:
                return ByteEncoder.GetBytes(MaybeInvalidBase64);
        }
    }
    /// <summary>
    /// Any object that is not an EncodedText, including null, compares unequal.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other is EncodedText b && GetByteOrder().Equals(b.GetByteOrder()) && MaybeInvalidBase64.Equals(b.MaybeInvalidBase64);
    }
    /// <summary>
    /// Wraps the text between two table strings.
    /// </summary>
    public override string ToString()
    {
        return StringTable.lha(873896057) + MaybeInvalidBase64 + StringTable.lha(873896033);
    }
    #endregion
}
