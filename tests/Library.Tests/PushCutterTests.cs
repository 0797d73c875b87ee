using Xunit;

namespace Library.Tests
{
	public class PushCutterTests
	{
		// A ball cutter (diameter 10) pushed along X at height 0 against a flat triangle at height 1
		// touches it wherever the ball's centre passes within 3 (= sqrt(5^2 - 4^2)) of the triangle
		// in XY, so the path is blocked from x = -3 to x = 4.
		[Fact]
		public void BallCutterBlocksThePathAroundAFlatTriangle()
		{
			var cutter = new SphericalProfile(10, 10);
			var path = new SegmentSet(new Coord3(-20, 0, 0), new Coord3(20, 0, 0));
			var triangle = new Triangle2(new Coord3(0, -10, 1), new Coord3(0, 10, 1), new Coord3(1, 0, 1));
			var stretch = new Boundary();

			Assert.True(cutter.RenderTriangle(path, stretch, triangle));
			path.AddSegment(stretch);

			Assert.Equal(1, path.GetCount());
			Assert.Equal(-3, path.GetStartPoint(0).X, 6);
			Assert.Equal(4, path.GetEndPoint(0).X, 6);
		}

		// Stretches that overlap are joined; one that lies apart stays separate, in order.
		[Fact]
		public void OverlappingStretchesAreMerged()
		{
			var path = new SegmentSet(new Coord3(0, 0, 0), new Coord3(10, 0, 0));
			path.AddSegment(Stretch(0.6, 0.8));
			path.AddSegment(Stretch(0.1, 0.2));
			path.AddSegment(Stretch(0.7, 0.9));
			path.AddSegment(new Boundary());

			Assert.Equal(2, path.GetCount());
			Assert.Equal(1, path.GetStartPoint(0).X, 9);
			Assert.Equal(6, path.GetStartPoint(1).X, 9);
			Assert.Equal(9, path.GetEndPoint(1).X, 9);
		}

		private static Boundary Stretch(double lower, double upper)
		{
			var b = new Boundary();
			b.iez(lower, new ColoredPoint3D());
			b.iez(upper, new ColoredPoint3D());
			return b;
		}
	}
}
