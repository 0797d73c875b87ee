/*
 * Lookup contract whose glyph and width Try methods each have an overload that takes a function
 * mapping an int to a nullable int.
 */
using System;

internal interface IPropertyLookup
{
    ViewOptions GetViewOptions();
    bool TryGetCharValue(int code, out PdfRectangle glyph);
    bool TryGetCharValue(int code, Func<int, int?> map, out PdfRectangle glyph);
    bool TryGetWidth(int code, Func<int, int?> map, out double width);
    bool TryGetWidth(int code, out double width);
    int GetLength();
}
