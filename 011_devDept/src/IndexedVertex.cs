internal sealed class IndexedVertex : TriangleNet.Geometry.Vertex
{
	public IndexedVertex(double x, double y, int index) : base(x, y)
	{
		Index = index;
	}

	/// <summary>
	/// The caller's index of this vertex, read back after triangulation to renumber the triangles.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Index;
}
