/// <summary>
/// Graphics state exposing header, raw bytes, indices and vertices, with validity and dirty checks
/// and cloning.
/// </summary>
internal interface IGraphicsState : IModelTransformer, IInstanceFactory
{
    bool IsValid();
    Box GetHeader();
    byte[] GetBytes();
    ushort[] GetIndices();
    Vertex2[] GetVertices();
    bool IsDirty();
    IGraphicsState Clone();
}
