/*
 * Maps three lists of integer coordinates linearly onto float ranges taken from a ControlPointSet
 * and returns them interleaved as x, y, z triples. Read consumes the snapshot in a fixed order: a
 * ControlPointSet, three byte values, then either one byte-kind sequence for mode 0 or four Int32
 * sequences for mode 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CoordinateScaler
{
    private ControlPointSet points;
    private IList<int> xValues;
    private IList<int> yValues;
    private IList<int> zValues;

    public CoordinateScaler(ControlPointSet points, int first, int second, IList<int> xValues, IList<int> yValues,
        IList<int> zValues, IList<int> extraValues, IList<int> packedValues)
    {
        this.points = points;
        this.xValues = xValues;
        this.yValues = yValues;
        this.zValues = zValues;
    }

    /// <summary>
    /// Each axis maps its minimum to range[0] and its maximum to range[1]; for an x range of [0,
    /// 10] and values 2 to 6, scale is 2.5 and offset −5, so 4 becomes 5. Min on an empty list
    /// throws.
    /// </summary>
    public IList<float> BuildScaledPoints()
    {
        float[] xRange = points.GetStartCoords();
        float xSpan = xRange[1] - xRange[0];
        float xMin = xValues.Min();
        int xMax = xValues.Max();
        // If all values on an axis are equal, the scale is zero and every value maps to the start
        // of the range.
        float xScale = xMax == xMin ? 0f : xSpan / (xMax - xMin);
        float xOffset = xRange[0] - xScale * xMin;

        float[] yRange = points.GetMidCoords();
        float ySpan = yRange[1] - yRange[0];
        float yMin = yValues.Min();
        int yMax = yValues.Max();
        float yScale = yMax == yMin ? 0f : ySpan / (yMax - yMin);
        float yOffset = yRange[0] - yScale * yMin;

        float[] zRange = points.GetEndCoords();
        float zSpan = zRange[1] - zRange[0];
        float zMin = zValues.Min();
        int zMax = zValues.Max();
        float zScale = zMax == zMin ? 0f : zSpan / (zMax - zMin);
        float zOffset = zRange[0] - zScale * zMin;

        IList<float> xs = new List<float>();
        for (int i = 0; i < xValues.Count; i++)
        {
            xs.Add(xScale * xValues[i] + xOffset);
        }
        IList<float> ys = new List<float>();
        for (int i = 0; i < yValues.Count; i++)
        {
            ys.Add(yScale * yValues[i] + yOffset);
        }
        IList<float> zs = new List<float>();
        for (int i = 0; i < zValues.Count; i++)
        {
            zs.Add(zScale * zValues[i] + zOffset);
        }

        // The result holds three floats per x entry, so the y and z lists must be at least as long
        // as the x list.
        IList<float> result = new List<float>();
        for (int i = 0; i < xValues.Count; i++)
        {
            result.Add(xs[i]);
            result.Add(ys[i]);
            result.Add(zs[i]);
        }
        return result;
    }

    public static CoordinateScaler Read(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        ControlPointSet pointSet = ControlPointSet.Read(snapshot);
        int first = buffer.ReadByteValue();
        int second = buffer.ReadByteValue();
        int mode = buffer.ReadByteValue();
        // Any mode other than 0 or 1 throws an ArgumentException whose message ends with the mode
        // value.
        if (mode != 0 && mode != 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966224759) + mode.ToString());
        }

        IList<int> xs = null;
        IList<int> ys = null;
        IList<int> zs = null;
        IList<int> extra = null;
        IList<int> packed = null;
        if (mode == 0)
        {
            packed = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Byte);
        }
        else
        {
            // The four Int32 sequences are read in x, y, z, extra order, which must match the
            // order they were stored in.
            xs = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
            ys = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
            zs = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
            extra = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
        }
        return new CoordinateScaler(pointSet, first, second, xs, ys, zs, extra, packed);
    }
}
