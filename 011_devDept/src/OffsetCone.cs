using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;

internal sealed class OffsetCone : LayoutBase
{
    public OffsetCone()
    {
    }

    public OffsetCone(double profileDiameter, double coneDiameter, double angle)
    {
        double offsetX, coneTop, sag, coneBase;

        Cutter profile = new CircularProfile(profileDiameter, 1.0d);
        Cutter cone = new ConeGeometry(coneDiameter, angle, 10.0d);
        Cutter cylinder = new Cylinder(coneDiameter, 20.0d);
        double halfProfile = profileDiameter / 2.0d;
        double halfCone = coneDiameter / 2.0d;
        // Tangent point of the profile circle against a cone of half-angle angle (radians). For
        // profileDiameter 10 and angle pi/4: offsetX 3.536, sag 1.464, coneBase -2.071; with
        // coneDiameter 20, coneTop is 7.929.
        offsetX = halfProfile * Math.Cos(angle);
        sag = halfProfile - Math.Sqrt(halfProfile * halfProfile - offsetX * offsetX);
        // An angle of zero makes Math.Tan zero and the heights infinite.
        coneBase = -(offsetX / Math.Tan(angle) - sag);
        coneTop = halfCone / Math.Tan(angle) + coneBase;
        // The cylinder starts where the cone ends, so the three cutters stack without a gap.
        double cylinderBase = coneTop;
        this.AddChild(profile, offsetX, sag, 0.0d);
        this.AddChild(cone, coneDiameter / 2.0d, coneTop, coneBase);
        this.AddChild(cylinder, coneDiameter / 2.0d, coneTop + 20.0d, cylinderBase);
        this.Margin = 30.0;
    }
}
