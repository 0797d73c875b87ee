/// <summary>
/// Reader contract driven by characters: an end check, token reading, per-character glyph, number
/// and class lookups, and transforming a reference.
/// </summary>
internal interface ITextReader
{
    bool IsAtEnd();
    string ReadToken();
    bool TryGetCharValue(char c, out PdfRectangle glyph);
    bool TryReadNumber(char c, out double number);
    PdfMatrix GetContext();
    PdfReference Transform(IAttributeStore attributes, [DebugHidden] PdfReference value);
    byte GetCharClass(char c);
}
