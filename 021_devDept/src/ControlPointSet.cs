/*
 * Reads a set of control points from an entity snapshot's byte source: a leading kind byte selects
 * either four byte-sized indices or four SizeInfo records. The getters return the first and second
 * values of the start, middle and end records as two-element float arrays.
 */
using System;

internal sealed class ControlPointSet
{
    private SizeInfo _start;
    private SizeInfo _mid;
    private SizeInfo _end;

    /// <summary>
    /// Keeps only the start, middle and end SizeInfo; the indices and the extra record are accepted
    /// but not stored.
    /// </summary>
    public ControlPointSet(int? startIndex, int? midIndex, int? endIndex, int? extraIndex, SizeInfo start, SizeInfo mid, SizeInfo end, SizeInfo extra)
    {
        _start = start;
        _mid = mid;
        _end = end;
    }

    public float[] GetStartCoords()
    {
        return new float[] { _start.GetFirst(), _start.GetSecond() };
    }

    public float[] GetMidCoords()
    {
        return new float[] { _mid.GetFirst(), _mid.GetSecond() };
    }

    public float[] GetEndCoords()
    {
        return new float[] { _end.GetFirst(), _end.GetSecond() };
    }

    public static ControlPointSet Read(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();

        int? startIndex = null;
        int? midIndex = null;
        int? endIndex = null;
        int? extraIndex = null;

        SizeInfo start = null;
        SizeInfo mid = null;
        SizeInfo end = null;
        SizeInfo extra = null;

        int kind = buffer.ReadByteValue();

        if (kind != 0 && kind != 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966224825) + kind);
        }
        else
        {
            // Kind 1 supplies only indices and leaves every SizeInfo null, so the coordinate
            // getters need a set read with kind 0.
            if (kind == 1)
            {
                startIndex = buffer.ReadByteValue();
                midIndex = buffer.ReadByteValue();
                endIndex = buffer.ReadByteValue();
                extraIndex = buffer.ReadByteValue();
            }
            else
            {
                start = SizeInfo.Read(snapshot);
                mid = SizeInfo.Read(snapshot);
                end = SizeInfo.Read(snapshot);
                extra = SizeInfo.Read(snapshot);
            }
        }

        return new ControlPointSet(startIndex, midIndex, endIndex, extraIndex, start, mid, end, extra);
    }
}
