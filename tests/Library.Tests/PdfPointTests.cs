using System;
using Xunit;

namespace Library.Tests
{
	public class PdfPointTests
	{
		private static double Euclid(Point2D2 a, Point2D2 b)
		{
			double dx = a.GetX() - b.GetX(), dy = a.GetY() - b.GetY();
			return Math.Sqrt(dx * dx + dy * dy);
		}

		[Fact]
		public void NearestNeighbourSearchSplitsOnBothAxes()
		{
			var points = new[] { new Point2D2(0, 0), new Point2D2(5, 5), new Point2D2(1, 1), new Point2D2(10, 0), new Point2D2(4, 6) };
			var tree = new NearestNeighborTree<Point2D2>(points, p => p);

			Point2D2 found = tree.FindNearest(new Point2D2(9, 1), p => p, Euclid, out int index, out double distance);
			Assert.Equal(new Point2D2(10, 0), found);
			Assert.Equal(3, index);
			Assert.Equal(Math.Sqrt(2), distance, 12);

			found = tree.FindNearest(new Point2D2(4.6, 5.4), p => p, Euclid, out index, out distance);
			Assert.Equal(1, index);
			Assert.Equal(new Point2D2(5, 5), found);
		}

		[Fact]
		public void StoredPointIsSkippedAsItsOwnNeighbourAtLeaves()
		{
			// (10, 0) ends up in a leaf: searching for it gives its nearest other point, not itself.
			var points = new[] { new Point2D2(0, 0), new Point2D2(5, 5), new Point2D2(1, 1), new Point2D2(10, 0), new Point2D2(4, 6) };
			var tree = new NearestNeighborTree<Point2D2>(points, p => p);

			tree.FindNearest(new Point2D2(10, 0), p => p, Euclid, out int index, out double distance);
			Assert.Equal(1, index);
			Assert.Equal(Math.Sqrt(50), distance, 12);
		}

		[Fact]
		public void StoredPointIsSkippedAsItsOwnNeighbourAtSplitNodes()
		{
			// (4, 6) is the root's split point: searching for it gives its nearest other point, not itself.
			var points = new[] { new Point2D2(0, 0), new Point2D2(5, 5), new Point2D2(1, 1), new Point2D2(10, 0), new Point2D2(4, 6) };
			var tree = new NearestNeighborTree<Point2D2>(points, p => p);

			tree.FindNearest(new Point2D2(4, 6), p => p, Euclid, out int index, out double distance);
			Assert.Equal(1, index);
			Assert.Equal(Math.Sqrt(2), distance, 12);
		}

		[Fact]
		public void EqualClosedPathsHashAlike()
		{
			var first = new VectorPath();
			first.AddRectangle(1, 2, 3, 4);
			var second = new VectorPath();
			second.AddRectangle(1, 2, 3, 4);

			Assert.Equal(first, second);
			Assert.Equal(first.GetHashCode(), second.GetHashCode());
			Assert.Contains(second, new System.Collections.Generic.HashSet<VectorPath> { first });
		}
	}
}
