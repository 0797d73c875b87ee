using System;
using devDept.Eyeshot;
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

		// A cone cutter (diameter 6, 45 degrees: cone height 3) dropped at the origin onto the plane
		// z = 2x, steeper than its flank, rests on its rim at x = 3 (z = 6), so its tip sits at 6 - 3.
		[Fact]
		public void ConeCutterDroppedOnASteepFacetRestsOnItsRim()
		{
			var cutter = new ConeSurface(6, Math.PI / 4);
			var facet = new Triangle2(new Coord3(-10, -10, -20), new Coord3(10, -10, 20), new Coord3(0, 10, 0));
			var point = new TrackedPoint(0, 0, -100);

			Assert.True(cutter.ComputeFacetHit(point, facet));
			Assert.Equal(3, point.Z, 6);
		}
	}
}
