namespace devDept.Geometry
{
    /// <summary>
    /// One edge of a silhouette mesh, held in SilhoTriangleData.Edges and SilhoPolygonData.Edges; its
    /// callers only store and share the arrays, so it carries no members yet.
    /// </summary>
    public class SilhoEdge
    {
    }
}
