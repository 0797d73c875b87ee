/// <summary>
/// Plain data holder: two doubles, four Vertex3 points and a segment, plus a private Annotation
/// owner behind get/set.
/// </summary>
internal sealed class SplineParameters
{
    private Annotation owner;
    public double startValue;
    public double endValue;
    public Vertex3 controlPointA;
    public Vertex3 controlPointB;
    public Vertex3 controlPointC;
    public Vertex3 controlPointD;
    public Vec3Store segment;

    public Annotation GetOwner()
    {
        return owner;
    }

    public void SetOwner(Annotation value)
    {
        owner = value;
    }
}
