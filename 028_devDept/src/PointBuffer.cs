/// <summary>
/// Holds a Point3D array that starts with three slots, plus a count starting at zero.
/// </summary>
internal sealed class PointBuffer {
    public devDept.Geometry.Point3D[] Points;
    public int PointCount;
    public PointBuffer() {
        Points = new devDept.Geometry.Point3D[3];
        PointCount = 0;
    }
}
