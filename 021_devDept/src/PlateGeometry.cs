internal sealed class PlateGeometry : global::CompositeProfile
{
    public PlateGeometry()
    {
    }

    /// <summary>
    /// Angles are in radians. With sphereDiameter 20, coneDiameter 20 and coneAngle π/3, the values
    /// are r=10, capRadius=5, capHeight≈1.34, coneStart≈-1.55 and coneEnd≈4.23. The arc then runs
    /// from coneEnd to coneEnd+20.
    /// </summary>
    public PlateGeometry(double sphereDiameter, double coneDiameter, double coneAngle)
    {
        double sphereRadius;
        double capRadius;
        double coneEnd;
        double capHeight;
        double coneStart;
        global::TriangleHitTester sphere = new global::SphericalProfile(sphereDiameter, 1.0d);
        global::TriangleHitTester cone = new global::ConeSurface(coneDiameter, coneAngle, 10.0d);
        global::TriangleHitTester arc = new global::CircularArcProfile(coneDiameter, 20.0d);
        sphereRadius = sphereDiameter / 2.0d;
        double coneRadius = coneDiameter / 2.0d;
        capRadius = sphereRadius * global::System.Math.Cos(coneAngle);
        // Height of the spherical cap cut at capRadius: r - sqrt(r² - capRadius²).
        capHeight = sphereRadius - global::System.Math.Sqrt(global::NumericHelpers.Square(sphereRadius) - global::NumericHelpers.Square(capRadius));
        // Shifts the cone start so that its apex line meets the sphere at the cap edge.
        coneStart = -(capRadius / global::System.Math.Tan(coneAngle) - capHeight);
        coneEnd = coneRadius / global::System.Math.Tan(coneAngle) + coneStart;
        double arcStart = coneEnd;
        this.AddChild(sphere, capRadius, capHeight, 0.0d);
        this.AddChild(cone, coneDiameter / 2.0d, coneEnd, coneStart);
        this.AddChild(arc, coneDiameter / 2.0d, coneEnd + 20.0d, arcStart);
        this.Radius3 = 30.0d;
    }
}
