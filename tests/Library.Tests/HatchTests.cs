using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class HatchTests
	{
		static Polygon2D Square(double min, double max)
		{
			return new Polygon2D(new[] { new Point2D(min, min), new Point2D(max, min), new Point2D(max, max), new Point2D(min, max) });
		}

		[Fact]
		public void PatternLinesFillTheRegionAndSkipTheHole()
		{
			LinearPath border = new LinearPath(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0), new Point3D(0, 0, 0) });
			Hatch hatch = new Hatch("LINES", new[] { border }, Plane.XY);
			// horizontal solid lines one unit apart
			HatchPatternLine line = new HatchPatternLine(0, new Point2D(0, 0.5), 0, 1, new float[0]);

			Polygon2D[] regions = { Square(0, 10), Square(4, 6) };
			Assert.True(line.TryBuildHatchPoints(hatch, Plane.XY, regions, new Point2D(0, 0), new Point2D(10, 10), 1000, out List<Point3D> lines, out List<Point3D> points));

			Assert.Empty(points);
			Assert.Equal(0, lines.Count % 2);
			double total = 0;
			for (int i = 0; i < lines.Count; i += 2)
			{
				Assert.Equal(lines[i].Y, lines[i + 1].Y, 9);
				total += Point3D.Distance(lines[i], lines[i + 1]);
			}
			// ten lines at y = 0.5 .. 9.5, two of them (y = 4.5, 5.5) broken by the 2 wide hole
			Assert.Equal(12, lines.Count / 2);
			Assert.Equal(96, total, 6);
		}

		[Fact]
		public void InsidePiecesFollowEvenOddRule()
		{
			Segment2D[] pieces = SegmentSplitter.GetInsideSegments(new Segment2D(-1, 5, 11, 5), new[] { Square(0, 10), Square(4, 6) });
			Assert.Equal(2, pieces.Length);
			Assert.Equal(0, pieces[0].P0.X, 9);
			Assert.Equal(4, pieces[0].P1.X, 9);
			Assert.Equal(6, pieces[1].P0.X, 9);
			Assert.Equal(10, pieces[1].P1.X, 9);
			Assert.Empty(SegmentSplitter.GetInsideSegments(new Segment2D(4.5, 5, 5.5, 5), new[] { Square(0, 10), Square(4, 6) }));
		}
	}
}
