namespace devDept.Geometry
{
    /// <summary>
    /// One triangle of a silhouette mesh, held in SilhoTriangleData.Triangles; its callers only
    /// store and share the arrays, so it carries no members yet.
    /// </summary>
    public class SilhoTriangle
    {
    }
}
