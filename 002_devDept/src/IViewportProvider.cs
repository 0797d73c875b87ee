/// <summary>
/// Vertex-count source that also returns elements and sub-grids by index.
/// </summary>
internal interface IViewportProvider : IVertexCounts
{
	ShapeElement GetElement(int index);
	IGridInfo GetSubGridOf(int index);
}
