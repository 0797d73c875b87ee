/// <summary>
/// Token and number reader over text. IsAtEnd guards further reads.
/// </summary>
internal interface ITextReader
{
    bool IsAtEnd();
    string ReadToken();
    bool TryGetCharValue(char c, out GlyphInfo glyph);
    bool TryReadNumber(char c, out double number);
    Matrix GetContext();
    /// <summary>
    /// The value parameter carries DebugHidden, so it stays out of debugger views.
    /// </summary>
    IntegerValue Transform(IAttributeStore attributes, [DebugHidden] IntegerValue value);
    byte GetCharClass(char c);
}
