/*
 * Contract for reading tokens, delimited positions and numbers, a style, references and byte
 * values from text. The fallback passed to ResolveReference may be null.
 */
using System.Diagnostics.CodeAnalysis;

internal interface ITextScanner
{
    bool HasMore();
    string ReadToken();
    bool TryReadPosition(char delimiter, out RotatedRectangle position);
    bool TryReadNumber(char delimiter, out double value);
    TransformMatrix ReadStyle();
    KeyWrapper ResolveReference(IDataBuffer buffer, [AllowNull] KeyWrapper fallback);
    byte GetByteValue(char character);
}
