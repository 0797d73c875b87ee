/*
 * Wraps a read-only list of (startPoint, vertrex, text) tuples, passing it unchanged to
 * TupleListBase.
 */
using System.Collections.Generic;

internal sealed class TripleList : TupleListBase
{
    public TripleList(IReadOnlyList<(int startPoint, int vertrex, string text)> source) : base(source)
    {
    }
}
