namespace devDept.Geometry.Outlines
{
	/// <summary>
	/// A vertex of an <see cref="OutlineGenerator"/> outline: the grid cell of a stroke point.
	/// </summary>
	internal sealed class OutlineNode
	{
		public OutlineNode(long gridX, long gridY)
		{
			GridX = gridX;
			GridY = gridY;
		}

		public long GridX { get; }

		public long GridY { get; }
	}
}
