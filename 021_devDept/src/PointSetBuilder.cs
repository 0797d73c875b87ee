/*
 * Turns four parallel integer lists into 3D points with a CornerCalculator set to cornerMode,
 * computing all of them in the constructor and storing X, Y, Z flat in values. Read takes the mode
 * byte, a count and then four Int32 sequences from the snapshot in that order.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class PointSetBuilder
{
    private int cornerMode;
    private IList<int> firstValues;
    private IList<int> secondValues;
    private IList<int> thirdValues;
    private IList<int> fourthValues;
    private IList<double> values;

    public PointSetBuilder(int cornerMode, int count, IList<int> firstValues, IList<int> secondValues,
        IList<int> thirdValues, IList<int> fourthValues)
    {
        this.cornerMode = cornerMode;
        this.firstValues = firstValues;
        this.secondValues = secondValues;
        this.thirdValues = thirdValues;
        this.fourthValues = fourthValues;
        values = new List<double>();
        CornerCalculator calculator = new CornerCalculator(this.cornerMode);
        // The loop length comes from fourthValues, so the other three lists must be at least as
        // long; four lists of 5 entries give 15 doubles.
        for (int i = 0; i < this.fourthValues.Count; i++)
        {
            Point3D point = calculator.ComputeCorner(this.firstValues[i], this.secondValues[i], this.thirdValues[i], this.fourthValues[i]);
            values.Add(point.X);
            values.Add(point.Y);
            values.Add(point.Z);
        }
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by a caller show in later calls.
    /// </summary>
    public IList<double> GetValues()
    {
        return values;
    }

    public static PointSetBuilder Read(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        int cornerMode = buffer.ReadByteValue();
        int count = buffer.ReadCount();
        IList<int> first = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
        IList<int> second = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
        IList<int> third = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
        IList<int> fourth = SequenceDecoder.DecodeMaskedValues(snapshot, ElementKind2.Int32);
        return new PointSetBuilder(cornerMode, count, first, second, third, fourth);
    }
}
