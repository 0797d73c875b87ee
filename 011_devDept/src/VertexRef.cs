internal sealed class VertexRef
{
    protected internal BufferPool Vertex;
    protected internal uint Id;

    protected internal VertexRef(BufferPool vertex, uint id)
    {
        this.Vertex = vertex;
        this.Id = id;
    }
}
