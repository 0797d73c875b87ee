/// <summary>
/// Line profile made of one circular arc profile placed at half the length.
/// </summary>
internal sealed class ArcLineProfile : CompositeProfile
{
    public ArcLineProfile() { }

    public ArcLineProfile(double length, double height)
        : base()
    {
        TriangleHitTester profile = new CircularArcProfile(length, height);
        // Arc offset is (length/2, height, 0); length 10, height 2 gives (5, 2, 0).
        AddChild(profile, (length) / 2, height, 0);
        this.Radius3 = height;
    }
}
