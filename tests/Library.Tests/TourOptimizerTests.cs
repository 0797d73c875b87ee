using System.Collections.Generic;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class TourOptimizerTests
	{
		[Fact]
		public void LoosePointsAreVisitedNearestFirst()
		{
			var points = new List<Point2D> { new Point2D(0, 0), new Point2D(10, 0), new Point2D(1, 0), new Point2D(9, 0) };

			// From the first point the nearest is (1,0), then (9,0), then (10,0); the closed tour of
			// length 20 is already the shortest, so no 2-opt pass changes it.
			int[] order = TourOptimizer.OptimizeIndexOrder(points, new List<IndexLine>(), 0.1);

			Assert.Equal(new[] { 0, 2, 3, 1 }, order);
		}
	}
}
