/// <summary>
/// Radius and centre of the arc a bulged segment describes.
/// </summary>
internal sealed class ArcGeometry
{
    public double Radius;

    public Vector2 Center;

    public ArcGeometry(double radius, Vector2 center)
    {
        Radius = radius;
        Center = center;
    }
}
