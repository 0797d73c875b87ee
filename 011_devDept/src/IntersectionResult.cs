internal sealed class IntersectionResult
{
    public IntersectionStatus ConfigBlock;
    public Vector2 FirstPointQueue = new Vector2(2);
    public Vector2 SecondPointQueue = new Vector2(2);
    public devDept.Geometry.Point3D[] Points;
}
