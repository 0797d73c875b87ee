/*
 * Holds the values needed to build a CharStringResult: a position, a length, a PDF dictionary
 * context, a glyph resolver and entries keyed by offset and index. Callers set fields and add
 * entries in any order, then call Build to bundle them.
 */
using System.Collections.Generic;

internal sealed class GlyphBuildState
{
    private long _position;
    private long _length;
    private PdfDictionary _context;
    private GlyphSource _resolver;
    private readonly Dictionary<CompositeKey, long> _entries = new Dictionary<CompositeKey, long>();

    public long GetPosition() {
        return _position;
    }

    public void SetPosition(long position) {
        _position = position;
    }

    public long GetLength() {
        return _length;
    }

    public void SetLength(long length) {
        _length = length;
    }

    public PdfDictionary GetContext() {
        return _context;
    }

    public void SetContext(PdfDictionary context) {
        _context = context;
    }

    public GlyphSource GetResolver() {
        return _resolver;
    }

    public void SetResolver(GlyphSource resolver) {
        _resolver = resolver;
    }

    /// <summary>
    /// The first value stored for a key wins, and later duplicates are ignored.
    /// </summary>
    public void AddEntry(long offset, int index, long value) {
        CompositeKey key = new CompositeKey(offset, index);
        if (!_entries.ContainsKey(key)) {
            _entries[key] = value;
        }
    }

    /// <summary>
    /// Fields never set reach the result as 0 or null.
    /// </summary>
    public CharStringResult Build() {
        return new CharStringResult(_entries, GetPosition(), GetLength(), GetContext(), GetResolver());
    }
}
