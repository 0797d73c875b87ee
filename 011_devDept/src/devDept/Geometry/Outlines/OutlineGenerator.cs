using System.Collections.Generic;

namespace devDept.Geometry.Outlines
{
	/// <summary>
	/// Outline of a stroke snapped to an integer grid: one node per stroke point, in stroke order,
	/// holding the grid cell the point falls in.
	/// </summary>
	internal sealed class OutlineGenerator
	{
		private readonly LinkedList<OutlineNode> vertices = new LinkedList<OutlineNode>();

		public OutlineGenerator(IList<Point2D> stroke, IntegerGrid grid)
		{
			foreach (Point2D p in stroke)
			{
				grid.ScaleToGrid(p.X, p.Y, out long x, out long y);
				vertices.AddLast(new OutlineNode(x, y));
			}
		}

		public LinkedList<OutlineNode> GetVertices()
		{
			return vertices;
		}
	}
}
