/*
 * A row and column pair used as a value key: both Equals overloads and both operators compare the
 * two fields, and Empty is the default value (0, 0).
 */
using System;

internal struct CellIndex : IEquatable<CellIndex>
{
    public int Row;
    public int Column;

    public static readonly CellIndex Empty;
    public CellIndex(int row, int column)
    {
        Row = row;
        Column = column;
    }

    public bool Equals(CellIndex other)
    {
        return Row == other.Row && Column == other.Column;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        return obj is CellIndex && Equals((CellIndex)obj);
    }

    public override int GetHashCode()
    {
        // Row is scaled by 397 before the XOR so that swapped pairs hash apart: (1, 0) gives 397
        // while (0, 1) gives 1.
        return (Row * 397) ^ Column;
    }

    public static bool operator ==(CellIndex left, CellIndex right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(CellIndex left, CellIndex right)
    {
        return !left.Equals(right);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984711259), Row, Column);
    }
}
