/*
 * Groups three PointRecords, exposes each one's X and Y as a fresh two-element float array, and
 * checks that all three share one index value.
 */
using System;

internal sealed class CoordinateTriple
{
    PointRecord first;
    PointRecord second;
    PointRecord third;
    public CoordinateTriple(PointRecord a, PointRecord b, PointRecord c)
    {
        first = a;
        second = b;
        third = c;
    }
    public float[] GetFirstCoordinates()
    {
        return new float[] { first.GetX(), first.GetY() };
    }
    public float[] GetSecondCoordinates()
    {
        return new float[] { second.GetX(), second.GetY() };
    }
    public float[] GetThirdCoordinates()
    {
        return new float[] { third.GetX(), third.GetY() };
    }
    public int GetCommonValue()
    {
        int a = first.GetIndex();
        int b = second.GetIndex();
        int c = third.GetIndex();
        // All three indices must be equal; any mismatch throws ArgumentException.
        if (a != b || a != c)
            throw new ArgumentException("nodes have different dimension");
        return a;
    }
    public static CoordinateTriple Create(DataSource a)
    {
        // Reads the three records back to back from the same source, in first, second, third
        // order.
        return new CoordinateTriple(PointRecord.Read(a), PointRecord.Read(a), PointRecord.Read(a));
    }
}
