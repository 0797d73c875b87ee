/*
 * Code table built from (column, row, text) tuples handed straight to the base constructor.
 */
using System.Collections.Generic;

internal sealed class SimpleTupleTable : CodeTable
{
    public SimpleTupleTable(IReadOnlyList<(int c, int r, string t)> a) : base(a)
    {
    }
}
