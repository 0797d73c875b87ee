/// <summary>
/// Reports three int counts: vertices, faces and edges.
/// </summary>
internal interface IVertexCounts
{
    int GetVertexCount();
    int GetFaceCount();
    int GetEdgeCount();
}
