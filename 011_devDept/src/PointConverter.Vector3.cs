using devDept.Geometry;

internal static partial class PointConverter
{
    /// <summary>
    /// The Euclidean position of a homogeneous control point (its coordinates divided by the
    /// weight).
    /// </summary>
    internal static Vector3 ToEuclidean(Point4D point)
    {
        return new Vector3(point.X / point.W, point.Y / point.W, point.Z / point.W);
    }
}
