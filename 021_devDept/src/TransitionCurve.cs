/*
 * Builds a composite of a trapezoid, a cone and a circular arc profile, and places each one with
 * AddChild at offsets derived from width, radius, diameter and angle; Math.Sin and Math.Tan take
 * the angle in radians.
 */
using System;

internal sealed class TransitionCurve : CompositeProfile
{
    public TransitionCurve() : base() { }

    public TransitionCurve(double width, double radius, double diameter, double angle) : base()
    {
        // Create profiles
        TriangleHitTester v0r = new TrapezoidProfile(width, radius, 1);
        TriangleHitTester v1r = new ConeSurface(diameter, angle, 10);
        TriangleHitTester v2r = new CircularArcProfile(diameter, 20);

        double yAx = radius * Math.Sin(angle);
        // pAy equals radius times |cos angle|; with radius 10 and angle π/6, yAx is 5 and pAy is
        // about 8.66.
        double pAy = Math.Sqrt(NumericHelpers.Square(radius) - NumericHelpers.Square(yAx));

        double xCentre = width / 2.0 - radius + pAy;
        double yCentre = -(xCentre / Math.Tan(angle) - (radius - yAx));

        double dAx = radius - yAx;

        double zAxis = diameter / 2.0 / Math.Tan(angle) + yCentre;

        double yAxis = zAxis;

        AddChild(v0r, xCentre, dAx, 0);
        AddChild(v1r, diameter / 2.0, zAxis, yCentre);
        AddChild(v2r, diameter / 2.0, zAxis + 20.0, yAxis);

        Radius3 = 30;
    }
}
