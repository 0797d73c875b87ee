using System;

/// <summary>
/// Hit-testing profile for a sphere whose radius Tolerance2 is half the first constructor argument,
/// built on TriangleHitTester. Its centre sits Tolerance2 above each path point in Z. CheckShaft
/// finds where the centre, moving along a SegmentSet, comes exactly Tolerance2 from a line by
/// solving a quadratic, and EmitHit turns each root into an EDGE_BALL contact on the Boundary.
/// ComputeClipRange, GetHeightOffset and GetEdgeHalfWidth give the same sphere's chord, cap height
/// and width at a given height.
/// </summary>
internal sealed class SphericalProfile : TriangleHitTester
{
    #region Constructors

    public SphericalProfile()
    { }

    /// <summary>
    /// a acts as a diameter: a = 6 gives Tolerance2, Intercept and Clearance of 3, Slope of 0, and
    /// Span of 3 + 0.15 = 3.15.
    /// </summary>
    public SphericalProfile(double a, double b) : base()
    {
        MinBound = a;
        Tolerance2 = a / 2.0;
        Radius3 = b;

        Intercept = Tolerance2;
        Slope = 0.0;
        Clearance = Tolerance2;
        Span = Tolerance2 + Tolerance2 / 20.0;
    }
    #endregion

    #region Methods

    public override TriangleHitTester CreateVariant(double a)
    {
        // Offsetting by a widens the diameter by 2a and b by a, so (6, 10) offset by 1 becomes (8,
        // 11).
        return new SphericalProfile(MinBound + 2 * a, Radius3 + a);
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
        string result = "IdealEndFace [" + MinBound + ", " + Tolerance2 + ", " + Radius3 + "]";

        return result;
    }

    #endregion Overrides

    protected override Tuple<double, double> ComputeClipRange(Coord3 a, Coord3 b)
    {
        Coord3 c, d, e;
        // g is the half-chord of the circle of radius Tolerance2 at height a.Y; when |a.Y| exceeds
        // Tolerance2 the square root gives NaN.
        double g = Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(a.Y));

        d = b - a;
        // d is turned a quarter turn using its Z and X parts, stored as a 2D vector, normalized,
        // and flipped so its Y is not negative.
        c = new Coord3(d.Z, -d.X, 0);
        c.Normalize2D();
        if (c.Y < 0) { c = -1 * c; }

        e = new Coord3(-g * c.X, a.Y, 0);
        e.AdjustZAlong(a, d);

        double q = e.Z + g * c.Y - Tolerance2;

        return new Tuple<double, double>(e.X, q);
    }

    protected override bool CheckShaft(SegmentSet a, Boundary c, Coord3 d, Coord3 e)
    {
        bool hit = false;

        Coord3 v = e - d;
        // A direction with near-zero XY length returns no hit before any quadratic is formed.
        if (NumericHelpers.IsNearZero(v.Length2D()))
        {
            return hit;
        }
        Coord3 q = a.Start + new Coord3(0, 0, Tolerance2);
        Coord3 w = q - d;
        // With P = q + l(E - q), the distance from P to the line through d along v is |(P - d) ×
        // v| / |v|, so |p + l r|² = Tolerance2²·|v|² gives u l² + x l + y = 0.
        Coord3 p = w.Cross(v);
        Coord3 r = (a.End + new Coord3(0, 0, Tolerance2) - q).Cross(v);

        double t = v.Dot(v);
        double u = r.Dot(r);
        double x = 2.0 * r.Dot(p);
        double y = p.Dot(p) - Tolerance2 * Tolerance2 * t;

        // The discriminant picks the case: near zero with u > 0 gives one tangent root, positive
        // gives two roots that are each tried, and negative gives no hit.
        double b = x * x - 4.0 * u * y;

        if (NumericHelpers.IsNearZero(b) && u > 0)
        {
            double l = -x / (2.0 * u);
            if (EmitHit(l, d, v, a, c)) { hit = true; }
        }
        else if (b > (double)0)
        {
            double l = (-x + Math.Sqrt(b)) / (2.0 * u);
            double l1 = (-x - Math.Sqrt(b)) / (2.0 * u);
            if (EmitHit(l, d, v, a, c)) { hit = true; }
            if (EmitHit(l1, d, v, a, c)) { hit = true; }
        }
        return hit;
    }

    protected bool EmitHit(double a, Coord3 b, Coord3 c, SegmentSet d, Boundary e)
    {
        // The sphere centre at parameter a is projected onto the line (b, c) to get the contact
        // point; the last argument is true when the centre is not below that point.
        Coord3 f = d.PointAt(a) + new Coord3(0, 0, Tolerance2);
        ColoredPoint3D g = new ColoredPoint3D(f.ProjectOntoLine(b, c));
        g.Style = TopologyKind.EDGE_BALL;

        return e.TryExtendOnEdge(a, g, b, c, f.Z - g.Z >= (double)0);
    }

    public override double GetHeightOffset(double a)
    {
        // Cap height at radial distance a: with Tolerance2 = 3 and a = 1.8 it is 3 - sqrt(9 -
        // 3.24) = 0.6; a beyond Tolerance2 gives NaN.
        return Tolerance2 - Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(a));
    }

    public override double GetEdgeHalfWidth(double a)
    {
        // Half-width at height a above the lowest point: with Tolerance2 = 3 and a = 1 it is
        // sqrt(9 - 4) ≈ 2.236, and from a = 3 upward it stays 3.
        return a >= Tolerance2 ? Tolerance2 : Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(Tolerance2 - a));
    }
}
