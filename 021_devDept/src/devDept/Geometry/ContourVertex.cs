namespace devDept.Geometry
{
	/// <summary>
	/// A contour vertex handed to the polygon triangulator that carries one more value: a Z (or
	/// weight) given back on the output points, or the caller's index used to renumber the triangles.
	/// </summary>
	internal sealed class ContourVertex : TriangleNet.Geometry.Vertex
	{
		public ContourVertex(double x, double y, double weight) : base(x, y)
		{
			Weight = weight;
		}

		public double Weight { get; }

		public int Index
		{
			get { return (int)Weight; }
		}
	}
}
