internal sealed class NurbsCurveEntity : Entity2
{
    private double[] knots;
    private int degree;
    private devDept.Geometry.Point4D[] controlPoints;
    private int subType;
    private bool closed;
    private bool periodic;
    private int option;
    private bool rational;
    private double startParameter;
    private double endParameter;
    /// <summary>
    /// Constructor for Spline
    /// </summary>
    public NurbsCurveEntity(int degree, double[] knots, devDept.Geometry.Point4D[] controlPoints, int subType, bool closed, bool periodic, int option, bool rational, bool visible, string layerName, System.Drawing.Color color, bool reserved) : base(StringResources.GetString(923234295), visible, layerName, color)
    {
        // The knots are copied, so the caller's array can change afterwards. The control point
        // array is stored by reference.
        this.knots = new double[knots.Length];
        knots.CopyTo(this.knots, 0);
        this.degree = degree;
        this.controlPoints = controlPoints;
        this.subType = subType;
        this.closed = closed;
        this.periodic = periodic;
        this.option = option;
        this.rational = rational;
        // The parameter range defaults to the full knot span, from the first knot to the last.
        startParameter = knots[0];
        endParameter = knots[knots.Length - 1];
        isFlagged = 126;
        label = StringResources.GetString(923180748);
    }
    public NurbsCurveEntity(int code, int layer, int colorIndex, int lineWeight, bool visible, bool locked, int groupId) : base(code, layer, colorIndex, lineWeight, visible, locked, groupId)
    {
    }
    /// <summary>
    /// Returns Spline information.
    /// </summary>
    public void GetNurbsData(out int degree, out double[] knots, out devDept.Geometry.Point4D[] controlPoints, out double startParameter, out double endParameter)
    {
        degree = this.degree;
        knots = this.knots;
        controlPoints = this.controlPoints;
        startParameter = this.startParameter;
        endParameter = this.endParameter;
    }
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> table)
    {
        base.WriteFlagEntry(table);
        // Record layout: last point index, degree, closed, periodic, two zero fields, knots, all
        // weights, then the Euclidean x, y, z of each point, the start and end parameters, and
        // three fixed trailing values. ProcessChildren reads the same order.
        AppendNumber(controlPoints.GetLength(0) - 1, ',');
        AppendNumber(degree, ',');
        AppendFlag(closed, ',');
        AppendFlag(periodic, ',');
        AppendNumber(0, ',');
        AppendNumber(0, ',');
        for (int i = 0; i < knots.Length; i++)
        {
            AppendFloat(knots[i], ',');
        }
        for (int i = 0; i < controlPoints.Length; i++)
        {
            AppendFloat(controlPoints[i].W, ',');
        }
        for (int i = 0; i < controlPoints.GetLength(0); i++)
        {
            // Points are held in homogeneous form, weight times coordinate, so the record stores
            // them divided back to Euclidean values.
            devDept.Geometry.Point3D point = controlPoints[i].Euclid;
            AppendFloat(point.X, ',');
            AppendFloat(point.Y, ',');
            AppendFloat(point.Z, ',');
        }
        AppendFloat(startParameter, ',');
        AppendFloat(endParameter, ',');
        AppendFloat(0d, ',');
        AppendFloat(0d, ',');
        AppendFloat(1d, ';');
    }
    public override void ProcessChildren(string record, System.Collections.Generic.List<Entity2> children)
    {
        int position;
        string[] fields = Entity2.SplitFields(record);
        // The field holds the last point index, hence the + 1.
        long pointCount = (long)StringCodec.ParseLengthPrefix(fields[1]) + 1L;
        if (pointCount < 0L || pointCount > fields.Length)
        {
            throw new System.IO.InvalidDataException();
        }
        controlPoints = new devDept.Geometry.Point4D[pointCount];
        degree = StringCodec.ParseLengthPrefix(fields[2]);
        // A degree of -1 means the record carries no curve data. controlPoints is left allocated
        // but unfilled, and the other fields are left unchanged.
        if (degree == -1)
        {
            return;
        }
        // Field count check: 7 header fields, n + degree + 1 knots, n weights plus 3n coordinates,
        // and 2 parameters. For n = 4 and degree = 3 this needs 7 + 8 + 16 + 2 = 33 fields.
        if (degree < 0 || 7L + (pointCount + degree + 1L) + 4L * pointCount + 2L > fields.Length)
        {
            throw new System.IO.InvalidDataException();
        }
        closed = System.Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[3]));
        periodic = System.Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[4]));
        option = StringCodec.ParseLengthPrefix(fields[5]);
        rational = System.Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[6]));
        knots = new double[controlPoints.GetLength(0) + degree + 1];
        position = 7;
        int pointIndex, weightIndex;
        for (int knotIndex = 0; knotIndex < knots.Length; knotIndex++)
        {
            knots[knotIndex] = devDept.Geometry.Utility.DoubleParse(fields[position++]);
        }
        // All the weights come before any of the coordinates, so they are read first. The
        // coordinates below are then multiplied by the weight of their own point.
        for (weightIndex = 0; weightIndex < controlPoints.GetLength(0); weightIndex++)
        {
            controlPoints[weightIndex] = new devDept.Geometry.Point4D();
            controlPoints[weightIndex].W = devDept.Geometry.Utility.DoubleParse(fields[position++]);
        }
        for (pointIndex = 0; pointIndex < controlPoints.GetLength(0); pointIndex++)
        {
            double weight = controlPoints[pointIndex].W;
            controlPoints[pointIndex].X = devDept.Geometry.Utility.DoubleParse(fields[position++]) * weight;
            controlPoints[pointIndex].Y = devDept.Geometry.Utility.DoubleParse(fields[position++]) * weight;
            controlPoints[pointIndex].Z = devDept.Geometry.Utility.DoubleParse(fields[position++]) * weight;
        }
        startParameter = devDept.Geometry.Utility.DoubleParse(fields[position++]);
        endParameter = devDept.Geometry.Utility.DoubleParse(fields[position++]);
    }
    /// <summary>
    /// Adjusts spline control points and knots in order to delete multiple knots..
    /// </summary>
    public void TrimRedundantKnots(int degree, ref double[] knots, ref devDept.Geometry.Point4D[] points)
    {
        int multiplicity = 1;
        int i, j, k;
        // Counts the leading run of equal knots, stopping two knots short of the end. For degree 3
        // and knots 0,0,0,0,0,1,... the multiplicity is 5, so 1 knot and 1 point are dropped from
        // the front.
        for (k = 0; k < knots.Length - 2; k++)
        {
            if (knots[k] != knots[k + 1])
            {
                break;
            }
            multiplicity = multiplicity + 1;
        }
        int last;
        if (multiplicity > degree + 1)
        {
            int excess = multiplicity - degree - 1;
            int knotCount = knots.Length - excess;
            double[] newKnots = new double[knotCount];
            int pointCount = points.Length - excess;
            devDept.Geometry.Point4D[] newPoints = new devDept.Geometry.Point4D[pointCount];
            for (i = 0; i < knotCount; i++)
            {
                // The front case shifts both arrays left by excess. The back case below keeps the
                // prefix and drops the tail.
                newKnots[i] = knots[i + excess];
                if (i < pointCount)
                {
                    newPoints[i] = points[i + excess];
                }
            }
            knots = newKnots;
            points = newPoints;
        }
        multiplicity = 1;
        // The trailing run is counted on the knots as they are after any front trimming.
        for (last = knots.Length - 1; last > 0; last--)
        {
            if (knots[last] != knots[last - 1])
            {
                break;
            }
            multiplicity = multiplicity + 1;
        }
        if (multiplicity > degree + 1)
        {
            int excess = multiplicity - degree - 1;
            int knotCount = knots.Length - excess;
            double[] newKnots = new double[knotCount];
            int pointCount = points.Length - excess;
            devDept.Geometry.Point4D[] newPoints = new devDept.Geometry.Point4D[pointCount];
            for (j = 0; j < knotCount; j++)
            {
                newKnots[j] = knots[j];
                if (j < pointCount)
                {
                    newPoints[j] = points[j];
                }
            }
            knots = newKnots;
            points = newPoints;
        }
    }
    /// <summary>
    /// Drops any point whose span to the next point is within tolerance. The last point is always
    /// kept. The method returns true when at least one point was dropped. It needs at least one
    /// point, because count - 1 sizes an array.
    /// </summary>
    public static bool RemoveDuplicatePoints(System.Collections.Generic.IList<devDept.Geometry.Point4D> points, out System.Collections.Generic.List<devDept.Geometry.Point4D> filtered, out System.Collections.Generic.List<double> parameters)
    {
        int i, count, j;
        double totalLength;
        double[] spanLengths;
        double tolerance;
        bool removed = false;
        count = points.Count;
        totalLength = 0d;
        spanLengths = new double[count - 1];
        //  Collect length of spans
        for (i = 0; i < count - 1; i++)
        {
            spanLengths[i] = points[i].DistanceTo((devDept.Geometry.Point3D)points[i + 1]);
            totalLength = totalLength + spanLengths[i];
        }
        // The tolerance is relative to the total polyline length and floored at 1e-12, so a
        // degenerate input of all-coincident points still compares against a positive value.
        tolerance = totalLength * devDept.Geometry.Utility.also;
        // Compute a local tolerance for the spans
        if (tolerance < 1e-12)
        {
            tolerance = 1e-12;
        }
        filtered = new System.Collections.Generic.List<devDept.Geometry.Point4D>(count);
        parameters = new System.Collections.Generic.List<double>(count);
        int parameterIndex = 0;
        // parameters starts with an extra 0 and ends with the last index twice. For 4 points with
        // none dropped it holds 0,0,1,2,3,3.
        parameters.Add(0);
        for (j = 0; j < count - 1; j++)
        {
            if (spanLengths[j] > tolerance)
            {
                filtered.Add(points[j]);
                parameters.Add(parameterIndex++);
            }
            else
            {
                removed = true;
            }
        }
        filtered.Add(points[count - 1]);
        parameters.Add(filtered.Count - 1);
        parameters.Add(filtered.Count - 1);
        return removed;
    }

    /// <summary>
    /// The NURBS curve of the record, with its weights; none when the record carries no curve data.
    /// </summary>
    public override devDept.Eyeshot.Entities.Entity CreateEntity(System.Collections.Generic.List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
    {
        if (degree < 1 || controlPoints == null || knots == null)
            return null;
        return Placed(new devDept.Eyeshot.Entities.Curve(degree, knots, controlPoints), entities);
    }
}
