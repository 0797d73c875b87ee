using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.v2025;
using Xunit;

namespace Library.Tests
{
	public class TriangulationTests
	{
		private static ContourData Square()
		{
			var points = new List<TaggedPlanePoint>
			{
				new TaggedPlanePoint(0, 0), new TaggedPlanePoint(2, 0),
				new TaggedPlanePoint(2, 2), new TaggedPlanePoint(0, 2), new TaggedPlanePoint(0.5, 1.5)
			};
			var constraints = new ConstraintSet();
			var data = (ContourData)new Triangulator2().Create(points, constraints);
			data.SetRefiner(new TriangulationRefiner(data, constraints));
			return data;
		}

		private static double Area(GraphNode2 cell)
		{
			PlanePoint a = cell.elements[0], b = cell.elements[1], c = cell.elements[2];
			return Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2.0;
		}

		[Fact]
		public void RefinementKeepsTheSquareAndBoundsEveryCellArea()
		{
			ContourData data = Square();
			List<GraphNode2> before = data.GetShells().ToList();
			Assert.Equal(4, before.Count);
			Assert.Equal(4.0, before.Sum(Area), 9);

			var options = new ScanOptions();
			options.SetOffset(0.25);
			data.Rescan(options, false);

			List<GraphNode2> after = data.GetShells().ToList();
			Assert.True(after.Count >= 16, "cells: " + after.Count);
			Assert.Equal(4.0, after.Sum(Area), 9);
			Assert.All(after, cell => Assert.True(Area(cell) <= 0.25 + 1e-12));

			// A smallest-angle bound on top ends too and keeps the square whole.
			options.SetScale(20.0);
			data.Rescan(options, false);
			Assert.Equal(4.0, data.GetShells().Sum(Area), 9);
		}

		[Fact]
		public void RefinementStopsAtTheLimitAndWithoutOptions()
		{
			ContourData data = Square();
			data.Rescan(null, false);
			Assert.Equal(4, data.GetShells().Count);

			var options = new ScanOptions();
			options.SetOffset(0.01);
			options.SetLimit(3);
			data.Rescan(options, false);
			Assert.Equal(5 + 3, data.GetElements().Count);
		}

		[Fact]
		public void EdgeLengthUsesItsOwnDimensionAfterA2DSolverIsMade()
		{
			uint shared = DimensionTag.DefaultSampleCount;
			var solid = new DimensionTag(3u);
			new DimensionTag(2u);
			try
			{
				// One span from (0,0,0) to (0,0,4) with unit sizes at both ends.
				var points = new Geometry2(3, 2);
				points.SetAt(5, 4.0);
				var indices = new UIntVector();
				indices.Append(0u, 1u);
				var weights = new BoundedWork();
				weights.Add(1.0, 1.0);
				double length = solid.Integrate(points, indices, new IDoubleVector(), weights, 0.0, false, 1u, 10u, new Geometry2(), new BoundedWork(), new IDoubleVector());
				Assert.Equal(4.0, length, 9);
			}
			finally
			{
				DimensionTag.DefaultSampleCount = shared;
			}
		}

		[Fact]
		public void CellScoreUsesTheProvidersOwnDimension()
		{
			uint shared = DimensionTag.DefaultSampleCount;
			try
			{
				// Values 1 and 3 at (0,0,0) and (0,0,4), and at (0,0) and (0,4): the edge is 4 long
				// in both, so the score is 1 - 0.25 * 4 / 2.
				var values = new BoundedWork();
				values.Add(1.0, 3.0);
				foreach (uint dimension in new uint[] { 2u, 3u })
				{
					var points = new Geometry2(dimension, 2);
					points.SetAt(2 * dimension - 1, 4.0);
					int direction = 0;
					double score = 0;
					new DimensionProvider(new DimensionTag(dimension)).UpdateCell(points, values, 0u, 1u, 0.25, ref direction, ref score);
					Assert.Equal(0.5, score, 9);
				}
			}
			finally
			{
				DimensionTag.DefaultSampleCount = shared;
			}
		}

		[Fact]
		public void SegmentAlongATrianglesPlaneTakesItsEndNearerThePlane()
		{
			// Triangle (0,0,0) (1,0,0) (0,1,0); the segment runs 0.001 above it from (0.2,0.2) to
			// (3,3), its end rising 1e-12 more, so its start lies nearer the plane.
			double[] xyz = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
			Geometry2 points = new Geometry2(3, 3);
			for (uint i = 0; i < xyz.Length; i++)
				points.SetAt(i, xyz[i]);
			double[] start = { 0.2, 0.2, 0.001 };
			double[] end = { 3, 3, 0.001 + 1e-12 };
			double[] barycentric = new double[2];
			double[] nearest = null;
			double t = 0, distance = 0;
			bool inside = false, inRange = false, crosses = false;
			Triangle4.ClipToSegment(points, 0u, new uint[] { 0, 1, 2 }, start, end, ref barycentric, ref t, ref nearest, 0.01, false, ref distance, ref inside, ref inRange, ref crosses);
			Assert.Equal(0.0, t);
			Assert.Equal(start, nearest);
			Assert.True(inside);
		}

		[Fact]
		public void TetrahedronMadeFromATriangleAndAFourthNodeKeepsAllFour()
		{
			var element = new TetraElement(new Triangle4(5u, 6u, 7u), 8u);
			Assert.Equal(new uint[] { 5, 6, 7, 8 }, new[] { element.GetIndex(0), element.GetIndex(1), element.GetIndex(2), element.GetIndex(3) });
		}

		[Fact]
		public void TetrahedronReadFromAPositionInAnIndexArrayTakesFourNodes()
		{
			// The second element of a list of two.
			var element = new TetraElement(4u, new uint[] { 0, 1, 2, 3, 4, 5, 6, 7 });
			Assert.Equal(new uint[] { 4, 5, 6, 7 }, new[] { element.GetIndex(0), element.GetIndex(1), element.GetIndex(2), element.GetIndex(3) });
		}

		[Fact]
		public void RandomSourceSeededWith7974GivesTheMersenneTwisterSequence()
		{
			// Seeding 7974 meets, at state word 609, a wrapped product within 609 of the 32-bit
			// maximum; the first draw is MT19937's for that seed.
			Assert.Equal(882641946u, new BoundedRandom(7974u).Next());
		}

		// The triangulation of the points (x, y pairs) with its hull edges constrained.
		private static ContourData WithHullSegments(params double[] xy)
		{
			var points = new List<TaggedPlanePoint>();
			for (int i = 0; i < xy.Length; i += 2)
				points.Add(new TaggedPlanePoint(xy[i], xy[i + 1]));
			var data = (ContourData)new Triangulator2().Create(points, new ConstraintSet());
			Edge3 edge = default(Edge3), twin = default(Edge3);
			foreach (GraphNode2 cell in data.GetShells())
				for (edge.Cell = cell, edge.Edge = 0; edge.Edge < 3; edge.Edge++)
				{
					edge.MoveToTwin(ref twin);
					if (twin.Cell.Id == -1)
						data.SetEdgeCriterion(ref edge, 1);
				}
			return data;
		}

		[Fact]
		public void ContourMesherMarksACellReachedTwiceOnlyOnce()
		{
			// (9.5,1.5), (9.1,1.6) and (4.7,2.7) lie on one hull line: the sliver cell's centre lies
			// far out, and the fill reaches one cell twice.
			ContourData data = WithHullSegments(3.9, 1.2, 0.7, 0.8, 4.2, 2.8, 9.5, 1.5, 0.3, 0.6, 9.1, 1.6, 4.7, 2.7);
			Assert.Equal(7, new ContourMesher(data).GetSections().Count);
		}

		[Fact]
		public void EdgeGraphBuilderNumbersCellPointsFromZero()
		{
			PlanePoint[] points = new EdgeGraphBuilder(WithHullSegments(0, 0, 2, 0, 2, 2, 0, 2, 0.5, 1.5)).GetPoints();
			for (int i = 0; i < points.Length; i++)
				Assert.Equal(i, points[i].Id);
		}
	}
}
