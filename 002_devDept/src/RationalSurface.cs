/// <summary>
/// Stores a rational B-spline surface as two knot vectors, two degrees and a grid of
/// four-dimensional control points carrying weights. It converts the surface to and from a
/// comma-separated parameter record. WriteParameters and ReadParameters share one field order: the
/// grid's upper indices, the degrees, the flags, the knots, all weights, all coordinates, then the
/// four parameter-range values.
/// </summary>
internal sealed class RationalSurface : ElementBase2
{
    private double[] uKnots;

    private double[] vKnots;

    private int uDegree;

    private int vDegree;

    private devDept.Geometry.Point4D[,] controlPoints;

    private int form;

    private bool uClosed;

    private bool vClosed;

    private int polynomial;

    private bool uPeriodic;

    private bool vPeriodic;

    private double uStart;

    private double uEnd;

    private double vStart;

    private double vEnd;

    /// <summary>
    /// The parameter range defaults to the first and last knot, and the closed and periodic flags
    /// default to false. Both knot arrays must therefore be non-empty.
    /// </summary>
    public RationalSurface(int uDegree, double[] uKnots, int vDegree, double[] vKnots, devDept.Geometry.Point4D[,] controlPoints, string layerName) : base(StringTable.GetString(-908933875), false, layerName, System.Drawing.Color.Black)
    {
        this.uKnots = uKnots;
        this.vKnots = vKnots;
        this.uDegree = uDegree;
        this.vDegree = vDegree;
        this.controlPoints = controlPoints;
        uClosed = false;
        vClosed = false;
        polynomial = 0;
        uPeriodic = false;
        vPeriodic = false;
        uStart = uKnots[0];
        uEnd = uKnots[uKnots.Length - 1];
        vStart = vKnots[0];
        vEnd = vKnots[vKnots.Length - 1];
        EntityType = 128;
        EntityLabel = StringTable.GetString(-908964370);
    }

    /// <summary>
    /// Works like the first constructor but takes explicit closed flags, polynomial value, range,
    /// visibility and colour. The periodic flags still start false.
    /// </summary>
    public RationalSurface(int uDegree, double[] uKnots, int vDegree, double[] vKnots, devDept.Geometry.Point4D[,] controlPoints, bool uClosed, bool vClosed, int polynomial, double uStart, double uEnd, double vStart, double vEnd, bool hidden, string layerName, System.Drawing.Color color) : base(StringTable.GetString(-908933875), hidden, layerName, color)
    {
        this.uKnots = uKnots;
        this.vKnots = vKnots;
        this.uDegree = uDegree;
        this.vDegree = vDegree;
        this.controlPoints = controlPoints;
        this.uClosed = uClosed;
        this.vClosed = vClosed;
        this.polynomial = polynomial;
        uPeriodic = false;
        vPeriodic = false;
        this.uStart = uStart;
        this.uEnd = uEnd;
        this.vStart = vStart;
        this.vEnd = vEnd;
        EntityType = 128;
        EntityLabel = StringTable.GetString(-908964370);
    }

    /// <summary>
    /// Leaves every surface field at its default for ReadParameters to fill.
    /// </summary>
    public RationalSurface(int typeNumber, int parameterPointer, int lineCount, int formNumber, bool hidden, bool subordinate, int level) : base(typeNumber, parameterPointer, lineCount, formNumber, hidden, subordinate, level)
    {
    }

    /// <summary>
    /// Hands out the stored arrays themselves, so changes made through them alter this surface.
    /// </summary>
    public void GetData(out double[] uKnotValues, out double[] vKnotValues, out int uDegreeValue, out int vDegreeValue, out devDept.Geometry.Point4D[,] points)
    {
        uKnotValues = uKnots;
        vKnotValues = vKnots;
        uDegreeValue = uDegree;
        vDegreeValue = vDegree;
        points = controlPoints;
    }

    public override void WriteParameters(System.Collections.Generic.Dictionary<string, int> map)
    {
        base.WriteParameters(map);
        // Writes upper indices, one less than the point count in each direction; ReadParameters
        // adds the one back.
        WriteValue(controlPoints.GetLength(0) - 1, ',');
        WriteValue(controlPoints.GetLength(1) - 1, ',');
        WriteValue(uDegree, ',');
        WriteValue(vDegree, ',');
        WriteValue(uClosed, ',');
        WriteValue(vClosed, ',');
        // Three literal zeros fill the fields that ReadParameters reads into polynomial, uPeriodic
        // and vPeriodic.
        WriteValue(0, ',');
        WriteValue(0, ',');
        WriteValue(0, ',');
        int index;
        for (index = 0; index < uKnots.Length; index++)
        {
            WriteValue(uKnots[index], ',');
        }

        for (index = 0; index < vKnots.Length; index++)
        {
            WriteValue(vKnots[index], ',');
        }

        int row, column;
        // All weights are written before any coordinates, with the v index in the outer loop and
        // the u index inner; ReadParameters walks the same order.
        for (column = 0; column < controlPoints.GetLength(1); column++)
        {
            for (row = 0; row < controlPoints.GetLength(0); row++)
            {
                WriteValue(controlPoints[row, column].W, ',');
            }
        }

        for (column = 0; column < controlPoints.GetLength(1); column++)
        {
            for (row = 0; row < controlPoints.GetLength(0); row++)
            {
                devDept.Geometry.Point3D point = controlPoints[row, column].Euclid;
                // Coordinates are written as Euclid, meaning divided by the weight. ReadParameters
                // multiplies them back.
                WriteValue(point.X, ',');
                WriteValue(point.Y, ',');
                WriteValue(point.Z, ',');
            }
        }

        // The v end value closes the record with a semicolon instead of a comma.
        WriteValue(uStart, ',');
        WriteValue(uEnd, ',');
        WriteValue(vStart, ',');
        WriteValue(vEnd, ';');
    }

    public override void ReadParameters(string data, System.Collections.Generic.List<ElementBase2> entities)
    {
        // fields[0] is not read here; the counts start at fields[1].
        string[] fields = ElementBase2.SplitFields(data);
        // The ten fields at indices 0 to 9 must be present, since the knots begin at index 10.
        if (fields.Length < 10)
        {
            throw new System.FormatException();
        }

        int uUpper = SerialHelper.ParseLeadingInt(fields[1]);
        int vUpper = SerialHelper.ParseLeadingInt(fields[2]);
        int uDegreeValue = SerialHelper.ParseLeadingInt(fields[3]);
        int vDegreeValue = SerialHelper.ParseLeadingInt(fields[4]);
        if (uUpper < 0 || vUpper < 0 || uDegreeValue < 0 || vDegreeValue < 0)
        {
            throw new System.FormatException();
        }

        // Counts are widened to long so that the size check below cannot overflow int.
        long uCount = (long)uUpper + 1L;
        long vCount = (long)vUpper + 1L;
        long pointCount = uCount * vCount;
        long uKnotCount = uCount + uDegreeValue + 1L;
        long vKnotCount = vCount + vDegreeValue + 1L;
        // Worked example: a 4 by 3 grid with degrees 3 and 2 needs 8 u knots, 6 v knots, 12
        // weights and 36 coordinates, so 10 + 8 + 6 + 48 + 4 = 76 fields. Testing pointCount first
        // keeps 4 * pointCount within range for the second test.
        if (pointCount > fields.Length || 10L + uKnotCount + vKnotCount + 4L * pointCount + 4L > fields.Length)
        {
            throw new System.FormatException();
        }

        controlPoints = new devDept.Geometry.Point4D[uUpper + 1, vUpper + 1];
        uDegree = uDegreeValue;
        vDegree = vDegreeValue;
        // Flags are read as integers, and any non-zero value means true.
        uClosed = System.Convert.ToBoolean(SerialHelper.ParseLeadingInt(fields[5]));
        vClosed = System.Convert.ToBoolean(SerialHelper.ParseLeadingInt(fields[6]));
        polynomial = SerialHelper.ParseLeadingInt(fields[7]);
        uPeriodic = System.Convert.ToBoolean(SerialHelper.ParseLeadingInt(fields[8]));
        vPeriodic = System.Convert.ToBoolean(SerialHelper.ParseLeadingInt(fields[9]));
        // Each knot count is point count plus degree plus one, the same counts the size check
        // used.
        uKnots = new double[controlPoints.GetLength(0) + uDegree + 1];
        vKnots = new double[controlPoints.GetLength(1) + vDegree + 1];
        int cursor = 10;
        int index;
        for (index = 0; index < uKnots.Length; index++)
        {
            uKnots[index] = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
        }

        for (index = 0; index < vKnots.Length; index++)
        {
            vKnots[index] = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
        }

        int row, column;
        for (column = 0; column < controlPoints.GetLength(1); column++)
        {
            for (row = 0; row < controlPoints.GetLength(0); row++)
            {
                controlPoints[row, column] = new devDept.Geometry.Point4D();
                controlPoints[row, column].W = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
            }
        }

        for (column = 0; column < controlPoints.GetLength(1); column++)
        {
            for (row = 0; row < controlPoints.GetLength(0); row++)
            {
                // For a weight of 2 and a written X of 1.5, the stored X is 3.
                double weight = controlPoints[row, column].W;
                controlPoints[row, column].X = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]) * weight;
                controlPoints[row, column].Y = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]) * weight;
                controlPoints[row, column].Z = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]) * weight;
            }
        }

        // The last four fields give the parameter range, u first and then v.
        uStart = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
        uEnd = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
        vStart = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
        vEnd = devDept.Geometry.Utility.DoubleParseIges(fields[cursor++]);
    }
}
