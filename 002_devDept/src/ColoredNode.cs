/*
 * A grid node that stores a column and row position and two connection values, writing them after
 * the base element's fields and reading them back from a split text line. Reading calls Link on
 * the column and row values against the component list, but not on the connection values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class ColoredNode : ElementBase2
{
    public int ColumnIndex;
    public int RowIndex;
    int left_connection;
    int right_connection;
    int code;

    /// <summary>
    /// Builds a node at the given column and row, with both connection values reset to zero and a
    /// fixed entity type of 118.
    /// </summary>
    public ColoredNode(Int32 columnIndex, Int32 rowIndex, int c1, bool side1, string n1, Color color1)
        : base(StringTable.Get(-908933875), side1, n1, color1)
    {
        this.ColumnIndex = columnIndex;
        this.RowIndex = rowIndex;
        this.code = c1;
        left_connection = 0;
        right_connection = 0;
        EntityType = 118;
        EntityLabel = StringTable.Get(-908591424);
    }

    /// <summary>
    /// Passes every argument to the base constructor, so ColumnIndex, RowIndex and the connection
    /// values keep their default of zero.
    /// </summary>
    public ColoredNode (Int32 columnIndex, Int32 rowIndex, int c1, int c2
		, bool side1, bool side2, int end)
        : base (columnIndex, rowIndex, c1, c2, side1, side2, end)
    {
        // Do Nothing
    }

    /// <summary>
    /// Writes the base fields, then column, row, left and right connection in that order, with ';'
    /// closing the record; ReadParameters must read in the same order.
    /// </summary>
    public override void WriteParameters(Dictionary<string, int> xmap)
    {
        base.WriteParameters(xmap);
        WriteValue(this.ColumnIndex, ',');
        WriteValue(this.RowIndex, ',');
        WriteValue(this.left_connection, ',');
        WriteValue(this.right_connection, ';');
    }

    public override void ReadParameters(string line, List<ElementBase2> components)
    {
        // Field 0 is skipped; fields 1 to 4 hold column, row, left and right connection, matching
        // the order WriteParameters uses.
        string[] words = ElementBase2.SplitFields(line);
        this.ColumnIndex = SerialHelper.ParseLeadingInt(words[1]);
        Link(this.ColumnIndex, components);
        this.RowIndex = SerialHelper.ParseLeadingInt(words[2]);
        Link(this.RowIndex, components);
        this.left_connection = SerialHelper.ParseLeadingInt(words[3]);
        this.right_connection = SerialHelper.ParseLeadingInt(words[4]);
        return;
    } // End ReadParameters
}
