/// <summary>
/// Builds a named source from a canvas, a byte reader and viewport info; covariant in T.
/// </summary>
internal interface IContentFactory<out T> where T : INamedSource
{
    T Create(CanvasSurface surface, ByteReader reader, ViewportHost.ViewportInfo info);
}
