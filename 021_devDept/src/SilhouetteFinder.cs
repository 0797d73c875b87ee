/*
 * Finds where the offset of an ellipse crosses a line. A point at phase (X, Y) lies at origin +
 * RadiusA·X·uAxis + RadiusB·Y·vAxis and is moved Offset along NormalAt. ClipSegment stores the
 * segment's start and perpendicular, probes phases to find one on each side of the line, and
 * passes the bracket to Brent's method, which calls back EvaluateResidual. The two roots land in
 * current and alternate.
 */
using System;

internal sealed class SilhouetteFinder : EllipsePhaseSolver
{
    private Coord3 uAxis = new Coord3();
    private Coord3 vAxis = new Coord3();
    private Coord3 lineNormal = new Coord3();

    public SilhouetteFinder()
    {

    }

    public SilhouetteFinder(Coord3 center, double radiusA, double radiusB, double offset, Coord3 uDirection, Coord3 vDirection)
    {
        origin.CopyFrom(center);
        RadiusA = radiusA;
        RadiusB = radiusB;
        Ratio = RadiusA / RadiusB;
        Offset = offset;
        uAxis.CopyFrom(uDirection);
        vAxis.CopyFrom(vDirection);
    }

    public override Coord3 NormalAt(GridPoint2 a)
    {
        // (RadiusB·X, RadiusA·Y) is perpendicular to the tangent (−RadiusA·Y, RadiusB·X) of the
        // position PositionAt gives, so it is the ellipse normal there.
        Coord3 temp = a.X * RadiusB * uAxis + a.Y * RadiusA * vAxis;
        temp.Normalize();
        return temp;
    }

    public override Coord3 PositionAt(GridPoint2 a)
    {
        Coord3 pt = origin + RadiusA * a.X * uAxis + RadiusB * a.Y * vAxis;

        return pt;
    }

    public Coord3 EvaluatePoint(GridPoint2 a)
    {
        return PositionAt(a) + Offset * NormalAt(a);
    }

    public override double EvaluateResidual(double a)
    {
        GridPoint2 temp = new GridPoint2();
        temp.SetPhase(a);
        Coord3 b = EvaluatePoint(temp);
        Coord3 ex = anchor - b;
        // Zero when the point lies on the line; the sign tells which side the point is on.
        return ex.Dot(lineNormal);
    }

    public bool ClipSegment(SegmentSet a)
    {
        lineNormal.CopyFrom(a.Direction.Perpendicular());
        anchor.CopyFrom(a.Start);

        double sine = 0;
        // Sine is set only for horizontal or vertical segments. For a horizontal line with uAxis.Y
        // = 0 and vAxis.Y = 1, sine is 1 and cosine is 0. For any other direction sine stays 0 and
        // the four probes collapse to two phases.
        if (a.Start.Y == a.End.Y)
        {
            sine = Math.Sqrt(NumericHelpers.Square(RadiusB * vAxis.Y) / (NumericHelpers.Square(RadiusA * uAxis.Y) + NumericHelpers.Square(RadiusB * vAxis.Y)));
        }
        else if (a.Start.X == a.End.X)
        {
            sine = Math.Sqrt(NumericHelpers.Square(RadiusB * vAxis.X) / (NumericHelpers.Square(RadiusA * uAxis.X) + NumericHelpers.Square(RadiusB * vAxis.X)));
        }

        GridPoint2 probe = new GridPoint2();
        GridPoint2 positive = new GridPoint2();
        GridPoint2 negative = new GridPoint2();
        double cosine = Math.Sqrt(1 - NumericHelpers.Square(sine));
        bool hasPositive = false;
        bool hasNegative = false;

        // probe the four candidate directions and keep one on each side of the line
        double[] cosines = { cosine, cosine, -cosine, -cosine };
        double[] sines = { sine, -sine, sine, -sine };
        for (int n = 0; n < 4; n++)
        {
            probe.SetPhase(NumericHelpers.ComputeRatio(cosines[n], sines[n]));
            // A probe with a residual of exactly 0 counts for neither side.
            if (EvaluateResidual(probe.Phase) > 0)
            {
                hasPositive = true;
                positive.CopyFrom(probe);
            }
            else if (EvaluateResidual(probe.Phase) < 0)
            {
                hasNegative = true;
                negative.CopyFrom(probe);
            }
        }

        if (hasPositive && hasNegative)
        {
            double low = 0;
            double high = 0;
            if (positive.Phase > negative.Phase)
            {
                low = negative.Phase;
                high = positive.Phase;
            }
            else if (negative.Phase > positive.Phase)
            {
                high = negative.Phase;
                low = positive.Phase;
            }

            double first = NumericHelpers.FindRootBrent(low, high, 3e-16, 1e-10, this);
            double second = NumericHelpers.FindRootBrent(high - 4, low, 3e-16, 1e-10, this);
            current.SetPhase(first);
            alternate.SetPhase(second);
            return true;
        }

        // When no sign change is found, current and alternate keep their previous phases.
        return false;
    }

}
