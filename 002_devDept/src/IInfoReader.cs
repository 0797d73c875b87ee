/*
 * Read-only accessors for glyph, size, offset, bytes, license state, amounts and color space, with
 * boolean status checks.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface IInfoReader {
    PdfRectangle GetGlyph();
    int GetWidth();
    int GetHeight();
    global::ColorSpaceKind? GetExpiry();
    int GetOffset();
    global::System.Collections.Generic.IReadOnlyList<byte> GetBytes();
    LicenseState GetState();
    bool IsActive();
    global::System.Collections.Generic.IReadOnlyList<decimal> GetAmounts();
    bool IsValid();
    bool IsComplete();
    ColorSpace GetColorSpace();
    /// <summary>
    /// Try-style getters return a bool and hand the value back through an out parameter.
    /// </summary>
    bool TryGetBytes(out global::System.Collections.Generic.IReadOnlyList<byte> value);
    bool TryGetBuffer(out byte[] value);
}
