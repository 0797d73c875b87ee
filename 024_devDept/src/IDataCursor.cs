/*
 * A cursor that advances with MoveNext and exposes the current key, decimal value and kind, plus
 * index-based lookups of names, entries and path lists.
 */
using System.Collections.Generic;

internal interface IDataCursor
{
    InternedString GetKey();

    bool MoveNext();

    decimal GetDecimal();

    FormatSpec GetKind();

    int ReadIndex(IByteStream2 stream, out int index);

    bool TryGetName(int index, out string name);

    GlyphEntry GetEntry(int index);

    TransformMatrix GetRange();

    bool TryGetItems(int index, out IReadOnlyList<VectorPath> items);

    bool TryGetChildren(int index, out IReadOnlyList<VectorPath> children);
}
