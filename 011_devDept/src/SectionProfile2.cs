/*
 * Builds a composite profile from three children, a circular-arc tip, a cone and a circular-arc
 * shank, each added with a radius and two bounding values; the angle is in radians since it goes
 * to Math.Tan.
 */
using System;

internal sealed class SectionProfile2 : CompositeProfile
{
    public SectionProfile2() { }
    public SectionProfile2(double tipDiameter, double shankDiameter, double angle)
    {
        double coneEnd, tipOffset, start;
        TriangleHitTester tip = new CircularArcProfile(tipDiameter, 1.0);
        TriangleHitTester cone = new ConeSurface(shankDiameter, angle, 10.0);
        TriangleHitTester shank = new CircularArcProfile(shankDiameter, 20.0);
        // With tip diameter 2, shank diameter 10 and angle pi/4: tipOffset is -1, coneEnd is 4,
        // the shank bound is 24 and Radius3 is 14.
        tipOffset = -(tipDiameter / 2.0) / System.Math.Tan(angle);
        start = 0.0;
        coneEnd = shankDiameter / 2.0 / System.Math.Tan(angle) + tipOffset;
        AddChild(tip, tipDiameter / 2.0, start, 0.0);
        AddChild(cone, shankDiameter / 2.0, coneEnd, tipOffset);
        AddChild(shank, shankDiameter / 2.0, coneEnd + 20.0, coneEnd);
        Radius3 = start + coneEnd + 10.0;
    }
}
