/*
 * Builds a table over the given columns, first writing one table text at cell (0, 0) and then each
 * tuple's text at its column and row.
 */
using System.Collections.Generic;

internal sealed class TableFromTuples : TableBase
{
    public TableFromTuples(IReadOnlyList<(int c, int r, string t)> a, IReadOnlyList<TableBase.TableColumn> b) : base(b)
    {
        maw(0, 0, StringTable.plg(-908918652));
        foreach ((int column, int row, string text) in a)
        {
            maw(column, row, text);
        }
    }
}
