/*
 * Decodes four parallel index lists, read from a ParameterBlock, into one flat list of
 * coordinates. A CoordinateDecoder built for the format byte turns each quadruple of indices into
 * a point.
 */
using System.Collections.Generic;

internal sealed class CoordinateBuilder
{
    private int format;
    private IList<int> firstIndices;
    private IList<int> secondIndices;
    private IList<int> thirdIndices;
    private IList<int> fourthIndices;
    private IList<double> coordinates;

    public CoordinateBuilder(int format, int count, IList<int> first, IList<int> second, IList<int> third, IList<int> fourth)
    {
        this.format = format;
        firstIndices = first;
        secondIndices = second;
        thirdIndices = third;
        fourthIndices = fourth;
        coordinates = new List<double>();
        CoordinateDecoder decoder = new CoordinateDecoder(this.format);
        // The loop runs over the fourth list's length, so the other three lists need at least as
        // many entries. Two quadruples give six values: x0, y0, z0, x1, y1, z1.
        for (int i = 0; i < fourthIndices.Count; i++)
        {
            devDept.Geometry.Point3D point = decoder.ToPoint(firstIndices[i], secondIndices[i], thirdIndices[i], fourthIndices[i]);
            coordinates.Add(point.X);
            coordinates.Add(point.Y);
            coordinates.Add(point.Z);
        }
    }

    public IList<double> GetCoordinates()
    {
        return coordinates;
    }

    public static CoordinateBuilder FromSource(ParameterBlock source)
    {
        ByteBuffer buffer = source.GetSource();
        // The reads happen in a fixed order on the same source: the format byte, the count, then
        // the four index lists in turn.
        int format = buffer.ReadAlignedByte();
        int count = buffer.ReadAlignedInt();
        IList<int> first = IndexReader.ReadMaskedIndices(source, ElementKind.Default);
        IList<int> second = IndexReader.ReadMaskedIndices(source, ElementKind.Default);
        IList<int> third = IndexReader.ReadMaskedIndices(source, ElementKind.Default);
        IList<int> fourth = IndexReader.ReadMaskedIndices(source, ElementKind.Default);
        return new CoordinateBuilder(format, count, first, second, third, fourth);
    }
}
