using System;
using System.Linq;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class GeometryTests
	{
		private static void AssertPoint(double x, double y, double z, Point3D p)
		{
			Assert.True(Point3D.AreEqual(new Point3D(x, y, z), p, 1e-12), "got " + p);
		}

		[Fact]
		public void VectorAndPointArithmetic()
		{
			AssertPoint(0, 0, 1, Vector3D.Cross(Vector3D.AxisX, Vector3D.AxisY));
			Assert.Equal(32, Vector3D.Dot(new Vector3D(1, 2, 3), new Vector3D(4, 5, 6)));

			Vector3D v = new Vector3D(new Point3D(1, 1, 1), new Point3D(4, 5, 1));
			Assert.Equal(5, v.Length);
			Assert.True(v.Normalize());
			AssertPoint(0.6, 0.8, 0, v);
			Assert.False(new Vector3D().Normalize());

			Assert.Equal(Math.PI / 2, Vector3D.AngleBetween(Vector3D.AxisX, new Vector3D(0, 3, 0)), 12);
			Assert.True(Vector3D.AreParallel(Vector3D.AxisZ, Vector3D.AxisMinusZ));
			Assert.False(Vector3D.AreCoincident(Vector3D.AxisZ, Vector3D.AxisMinusZ));
			Assert.True(Vector3D.AreOpposite(Vector3D.AxisZ, new Vector3D(0, 0, -7)));

			// Point + vector stays a point; vector - vector stays a vector.
			Point3D p = new Point3D(1, 2, 3) + 2 * Vector3D.AxisX;
			AssertPoint(3, 2, 3, p);
			Assert.IsType<Vector3D>(Vector3D.AxisX - Vector3D.AxisY);
			Assert.Equal(5, Point3D.Distance(Point3D.Origin, new Point3D(0, 3, 4)));

			// Points compare by value (callers skip triangles with coincident corners by ==).
			Assert.True(new Point3D(1, 2, 3) == new Point3D(1, 2, 3));
			Assert.True(new Point3D(1, 2, 3) != new Point3D(1, 2, 4));
			Assert.False(new Point3D(1, 2, 3) == null);
		}

		[Fact]
		public void TransformationCompositionAndInverse()
		{
			// The right operand acts first: rotate (1,0,0) to (0,1,0), then move by (10,0,0).
			Transformation t = new Translation(10, 0, 0) * new Rotation(Math.PI / 2, Vector3D.AxisZ);
			AssertPoint(10, 1, 0, t * new Point3D(1, 0, 0));
			// Vectors are rotated but not moved.
			AssertPoint(0, 1, 0, t * Vector3D.AxisX);

			Transformation inverse = (Transformation)t.Clone();
			inverse.Invert();
			AssertPoint(1, 0, 0, inverse * new Point3D(10, 1, 0));
			Assert.True((t * inverse).IsIdentity());

			// A rotation about an axis through a point keeps that point fixed.
			Point3D center = new Point3D(2, 3, 4);
			AssertPoint(2, 3, 4, new Rotation(0.7, new Vector3D(1, 1, 0), center) * center);

			Assert.True(new Mirror(Plane.XY).IsReversed());
			Transformation scaling = new Scaling(2, 2, 3);
			Assert.True(scaling.IsScaled);
			Assert.False(scaling.IsScaleFactorUniform());
		}

		[Fact]
		public void PlaneToPlaneRotationMapsFrames()
		{
			Plane from = new Plane(new Point3D(1, 2, 3), Vector3D.AxisY, Vector3D.AxisZ);
			Transformation t = new Transformation();
			t.Rotation(from, Plane.XY);
			// The from plane's origin goes to the world origin and its X axis (world Y) to world X.
			AssertPoint(0, 0, 0, t * from.Origin);
			AssertPoint(1, 0, 0, t * (from.Origin + from.AxisX));
			Point2D local = from.Project(new Point3D(1, 5, 7));
			Assert.Equal(3, local.X, 12);
			Assert.Equal(4, local.Y, 12);
			AssertPoint(1, 5, 7, from.PointAt(local));
		}

		[Fact]
		public void SegmentAndPlaneIntersections()
		{
			Plane plane = new Plane(new Point3D(0, 0, 2), Vector3D.AxisZ);
			Segment3D segment = new Segment3D(new Point3D(1, 1, 0), new Point3D(1, 1, 4));
			Assert.True(segment.IntersectWith(plane, false, out Point3D hit));
			AssertPoint(1, 1, 2, hit);
			Assert.False(new Segment3D(new Point3D(0, 0, 0), new Point3D(0, 0, 1)).IntersectWith(plane, false, out _));

			// Segment against a triangle: barycentric weights of the second and third vertex.
			Point3D a0 = new Point3D(0, 0, 2), a1 = new Point3D(4, 0, 2), a2 = new Point3D(0, 4, 2);
			Assert.True(segment.IntersectWith(a0, a1, a2, false, out Point3D onTriangle, out double u, out double v));
			AssertPoint(1, 1, 2, onTriangle);
			Assert.Equal(0.25, u, 12);
			Assert.Equal(0.25, v, 12);
			Segment3D shortOne = new Segment3D(new Point3D(1, 1, 0), new Point3D(1, 1, 1));
			Assert.False(shortOne.IntersectWith(a0, a1, a2, false, out _, out _, out _));
			Assert.True(shortOne.IntersectWith(a0, a1, a2, true, out _, out _, out _));

			Assert.Equal(planeIntersectionType.UniqueLine, Plane.Intersection(Plane.XY, Plane.YZ, out Segment3D line));
			Assert.True(Vector3D.AreParallel(line.Direction, Vector3D.AxisY));
			Assert.Equal(0, line.P0.X, 12);
			Assert.Equal(0, line.P0.Z, 12);
			Assert.Equal(planeIntersectionType.Disjoint, Plane.Intersection(Plane.XY, plane, out _));

			// Skew lines: the closest points lie on each line.
			Assert.True(Segment3D.Intersection(new Segment3D(0, 0, 0, 2, 0, 0), new Segment3D(1, -1, 1, 1, 1, 1), false, out Point3D p1, out Point3D p2));
			AssertPoint(1, 0, 0, p1);
			AssertPoint(1, 0, 1, p2);

			Segment2D a = new Segment2D(0, 0, 2, 0);
			Assert.Equal(segmentIntersectionType.Cross, Segment2D.Intersection(a, new Segment2D(1, -1, 1, 1), out Point2D cross, out _, 1e-9));
			Assert.Equal(1, cross.X, 12);
			Assert.Equal(segmentIntersectionType.Touch, Segment2D.Intersection(a, new Segment2D(1, 0, 1, 1), out _, out _, 1e-9));
			Assert.Equal(segmentIntersectionType.OverlapInSegment, Segment2D.Intersection(a, new Segment2D(1, 0, 3, 0), out Point2D start, out Point2D end, 1e-9));
			Assert.Equal(1, start.X, 12);
			Assert.Equal(2, end.X, 12);
			Assert.Equal(segmentIntersectionType.Disjoint, Segment2D.Intersection(a, new Segment2D(3, -1, 3, 1), out _, out _, 1e-9));
		}

		[Fact]
		public void PolygonRulesAndUnits()
		{
			Point2D[] ccw = { new Point2D(0, 0), new Point2D(4, 0), new Point2D(4, 4), new Point2D(0, 4) };
			Assert.False(Utility.IsOrientedClockwise(ccw));
			Assert.Equal(16, Utility.PolygonArea(ccw));
			Array.Reverse(ccw);
			Assert.True(Utility.IsOrientedClockwise(ccw));
			Assert.True(Utility.PointInPolygon(new Point2D(1, 3), ccw));
			Assert.False(Utility.PointInPolygon(new Point2D(5, 1), ccw));

			Polygon2D square = new Polygon2D(ccw);
			Assert.Equal(pointStatusType.Onto, square.IsPointInside(new Point2D(4, 2), square.Size.Diagonal));
			Polygon2D inner = new Polygon2D(new[] { new Point2D(1, 1), new Point2D(2, 1), new Point2D(2, 2) });
			Assert.Equal(polygonStatusType.In, square.IsPolygonInside(inner, square.Size.Diagonal));
			Polygon2D crossing = new Polygon2D(new[] { new Point2D(3, 1), new Point2D(6, 1), new Point2D(6, 2) });
			Assert.Equal(polygonStatusType.Over, square.IsPolygonInside(crossing, square.Size.Diagonal));

			Assert.Equal(25.4, Utility.GetLinearUnitsConversionFactor(linearUnitsType.Inches, linearUnitsType.Millimeters), 12);
			Assert.Equal(1.0 / 12, Utility.GetLinearUnitsConversionFactor(linearUnitsType.Inches, linearUnitsType.Feet), 12);
		}

		[Fact]
		public void MeshEdgesAreSharedOnce()
		{
			// Two triangles of a square share the diagonal 0-2.
			IndexTriangle[] triangles = { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) };
			Assert.Equal(5, Utility.GetEdgesWithoutDuplicates(triangles, 4, out var edges));
			SharedEdge diagonal = edges[0].First(e => e.V2 == 2);
			Assert.Equal(0, diagonal.Mum);
			Assert.Equal(1, diagonal.Dad);
			Assert.Equal(-1, edges[2].First(e => e.V2 == 3).Dad);
			Assert.Equal(5, Utility.GetEdgesWithoutDuplicates(triangles, 4).Length);
		}

		[Fact]
		public void OutlineBoundsAndLengthTakeInItsFreeFormCurves()
		{
			// A loop: line (0,0)-(10,0), a curve bulging out to x = 12 up to (10,10), line back.
			global::Contour loop = new global::Contour();
			loop.AddVertex(0, 0, 0, null, false, null, null);
			loop.AddVertex(10, 0, 0, new devDept.Eyeshot.Entities.Curve(2, new Point3D(10, 0, 0), new Point3D(14, 5, 0), new Point3D(10, 10, 0)), false, null, null);
			loop.AddVertex(10, 10, 0, null, false, null, null);
			loop.SetClosed(true);
			Bounds4 box = global::Contour.GetBounds(loop);
			Assert.Equal(0, box.MinX, 9);
			Assert.Equal(0, box.MinY, 9);
			Assert.Equal(12, box.MaxX, 9);
			Assert.Equal(10, box.MaxY, 9);

			// A loop of one vertex holding a closed curve is as long as the curve.
			devDept.Eyeshot.Entities.Curve closed = new devDept.Eyeshot.Entities.Curve(2, new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 0, 0));
			global::Contour single = new global::Contour();
			single.AddVertex(0, 0, 0, closed, false, null, null);
			single.SetClosed(true);
			Assert.Equal(closed.Length(), global::Contour.Length(single), 9);
		}

		[Fact]
		public void PointMatrixColumnCursorWritesInPlace()
		{
			// Three 2D points (1,2) (3,4) (5,6), one per column.
			var points = new Geometry2(2, 3);
			for (uint i = 0; i < 6; i++)
				points.SetAt(i, i + 1);

			points.GetCursorAt(1).SetValueAt(0, 7.0);
			Assert.Equal(6u, points.GetLength());
			Assert.Equal(new double[] { 1, 2, 7, 4, 5, 6 }, Enumerable.Range(0, 6).Select(i => points.GetValue((uint)i % 2, (uint)i / 2)));
		}

		[Fact]
		public void FillOnASliceFillsTheSliceOnly()
		{
			// Slices of entries 2 and 3 of four-entry vectors; entries 0 and 1 keep their 1.
			IDoubleVector doubles = new IDoubleVector(4u, 1.0);
			doubles.Slice(2u, 2u).Fill(5.0);
			Assert.Equal(new[] { 1.0, 1.0, 5.0, 5.0 }, new[] { doubles.GetAt(0u), doubles.GetAt(1u), doubles.GetAt(2u), doubles.GetAt(3u) });
			IIntVector ints = new IIntVector(4u, 1);
			ints.Slice(2u, 2u).Fill(5);
			Assert.Equal(new[] { 1, 1, 5, 5 }, new[] { ints.GetAt(0u), ints.GetAt(1u), ints.GetAt(2u), ints.GetAt(3u) });
			UIntVector uints = new UIntVector(4u, 1u);
			uints.Slice(2u, 2u).Fill(5u);
			Assert.Equal(new[] { 1u, 1u, 5u, 5u }, new[] { uints.GetValueAt(0u), uints.GetValueAt(1u), uints.GetValueAt(2u), uints.GetValueAt(3u) });
		}

		[Fact]
		public void PositiveCopyStopsAtTheEndOfAShorterTarget()
		{
			// The target views entries 0 and 1 of a four-entry vector; entries 2 and 3 keep their 0.
			BoundedWork whole = new BoundedWork(4u);
			BoundedWork target = new BoundedWork(whole.Slice(0u, 2u));
			new BoundedWork(4u).CopyFrom(new IDoubleVector(4u, 1.0), target);
			Assert.Equal(new[] { 1.0, 1.0, 0.0, 0.0 }, new[] { whole.GetAt(0u), whole.GetAt(1u), whole.GetAt(2u), whole.GetAt(3u) });
		}

		[Fact]
		public void AccumulatedFourByFourProductUpdatesEveryEntry()
		{
			// All ones times all ones, 64 multiply steps: every entry of the product is 4.
			Matrix2 ones = new Matrix2(1.0, 4u, 4u);
			Matrix2 result = new Matrix2(0.0, 4u, 4u);
			MatrixKernels.AccumulateScaled(ones, ones, result, 0u, 1);
			Assert.All(result.Data, value => Assert.Equal(4.0, value));
		}

		[Fact]
		public void TriangularProductTakesTriangleTransposeAndDiagonalOptionsInThatOrder()
		{
			// Column-major upper [[2,3],[0,4]] and lower [[2,0],[5,4]], each times (1,1).
			Func<string, string, string, double[], double[]> product = (uplo, trans, diag, a) =>
			{
				double[] x = { 1.0, 1.0 };
				new TriangularSolver2().SolveTriangular(uplo, trans, diag, 2, a, 0, 2, ref x, 0, 1);
				return x;
			};
			Assert.Equal(new[] { 5.0, 4.0 }, product("U", "N", "N", new[] { 2.0, 0.0, 3.0, 4.0 }));
			Assert.Equal(new[] { 2.0, 7.0 }, product("U", "T", "N", new[] { 2.0, 0.0, 3.0, 4.0 }));
			Assert.Equal(new[] { 1.0, 4.0 }, product("U", "T", "U", new[] { 2.0, 0.0, 3.0, 4.0 }));
			Assert.Equal(new[] { 2.0, 9.0 }, product("L", "N", "N", new[] { 2.0, 5.0, 0.0, 4.0 }));
		}

		[Fact]
		public void HalfDifferenceOfTwo3DPointsScalesTheWholeDifference()
		{
			// Points (1,2,3) and (5,8,11): half of the second minus the first is (2,3,4).
			double[] xyz = { 1, 2, 3, 5, 8, 11 };
			Geometry2 points = new Geometry2(3, 2);
			for (uint i = 0; i < xyz.Length; i++)
				points.SetAt(i, xyz[i]);
			double[] half = new double[3];
			VectorKernels.ScaledDiffBlock(0.5, 3u, points, 0u, points, 0u, half, 3u);
			Assert.Equal(new[] { 2.0, 3.0, 4.0 }, half);
		}

		[Fact]
		public void PairMergeJoinsCloseCornersOfDifferentTriangles()
		{
			// Two triangles of a square; the second one's copies of corners 1 and 2 lie 1e-4 away.
			double[] xyz = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1.0001, 0, 0, 1, 1, 0, 0, 1.0001, 0 };
			Geometry2 points = new Geometry2(3, 6);
			for (uint i = 0; i < xyz.Length; i++)
				points.SetAt(i, xyz[i]);
			PixelGrid rows = new PixelGrid(3, 2);
			for (uint i = 0; i < 6; i++)
				rows.SetElement(i % 3, i / 3, i);

			Assert.Equal(2, MeshOperations.ComputeComponents(points, rows, 1e-3, 1));
			Assert.Equal(new uint[] { 0, 1, 2, 1, 4, 2 }, Enumerable.Range(0, 6).Select(i => rows.ElementIndex((uint)i % 3, (uint)i / 3)).ToArray());
		}

		[Fact]
		public void CompactRowsDropsARepeatedCornerRowAndMovesTheLaterRowsUp()
		{
			// Three triangles as rows of corner indices; the middle one repeats a corner.
			uint[] corners = { 0, 1, 2, 3, 3, 4, 5, 6, 7 };
			PixelGrid rows = new PixelGrid(3, 3);
			for (uint i = 0; i < corners.Length; i++)
				rows.SetElement(i % 3, i / 3, corners[i]);
			UIntVector map = new UIntVector();

			Assert.Equal(1, MeshOperations.CompactRows(rows, map, true));
			Assert.Equal(2u, rows.GetHeight());
			Assert.Equal(new uint[] { 0, 1, 2, 5, 6, 7 }, Enumerable.Range(0, 6).Select(i => rows.ElementIndex((uint)i % 3, (uint)i / 3)).ToArray());
			Assert.Equal(new uint[] { 0, uint.MaxValue, 1 }, new[] { map.GetValueAt(0), map.GetValueAt(1), map.GetValueAt(2) });
		}

		private sealed class Box : IContextProvider
		{
			private readonly ParameterRange range;
			public Box(double x, double y) { range = new ParameterRange(x, y, x + 1, y + 1); }
			public ParameterRange GetContext() { return range; }
		}

		[Fact]
		public void SpatialTreeFindsAndCountsItemsAddedPastItsBounds()
		{
			SpatialTree<Box> tree = new SpatialTree<Box>();
			Box[] row = Enumerable.Range(0, 10).Select(i => new Box(i, 0)).ToArray();
			foreach (Box box in row)
			{
				tree.Prepend(box);
			}
			// Ten items split the root leaf, so the tree now has two levels.
			Box far = new Box(100, 100);
			tree.Prepend(far);
			Assert.Same(far, tree.Items(new ParameterRange(99, 99, 102, 102)).Single());

			tree.Append(row[0]);
			Assert.Equal(10, tree.GetItemCount());
			Assert.Equal(10, tree.Items().Count());
		}

		private sealed class Cell : IResultProvider
		{
			private readonly ParameterRange range;
			public Cell(double x, double y) { range = new ParameterRange(x, y, x + 1, y + 1); }
			public ParameterRange GetResult() { return range; }
		}

		[Fact]
		public void RTreeSplitShrinksTheKeptNodeToItsOwnItems()
		{
			SpatialTree<Box> tree = new SpatialTree<Box>();
			ItemList<Cell> list = new ItemList<Cell>();
			for (int i = 0; i < 10; i++)
			{
				tree.Prepend(new Box(i, 0));
				list.AddItem(new Cell(i, 0));
			}
			// Ten items split the root leaf; each half must bound only the items it kept.
			foreach (SpatialTree<Box>.TreeNode node in tree.root.GetChildren())
				Assert.Equal(node.GetChildren().Max(c => c.GetContext().MaxX), node.GetContext().MaxX);
			foreach (ItemList<Cell>.Node node in list.root.GetEntries())
				Assert.Equal(node.GetEntries().Max(c => c.GetResult().MaxX), node.GetResult().MaxX);
		}

		private sealed class SameCorner : System.Collections.Generic.EqualityComparer<Cell>
		{
			public override bool Equals(Cell a, Cell b) { return a.GetResult().MinX == b.GetResult().MinX && a.GetResult().MinY == b.GetResult().MinY; }
			public override int GetHashCode(Cell c) { return c.GetResult().MinX.GetHashCode(); }
		}

		private sealed class SameCornerBox : System.Collections.Generic.EqualityComparer<Box>
		{
			public override bool Equals(Box a, Box b) { return a.GetContext().MinX == b.GetContext().MinX && a.GetContext().MinY == b.GetContext().MinY; }
			public override int GetHashCode(Box c) { return c.GetContext().MinX.GetHashCode(); }
		}

		[Fact]
		public void RTreeRemovesAnItemEqualUnderItsOwnComparer()
		{
			ItemList<Cell> list = new ItemList<Cell>(9, new SameCorner());
			list.AddItem(new Cell(1, 1));
			list.RemoveItem(new Cell(1, 1));
			Assert.Equal(0, list.GetCount());
			Assert.Empty(list.GetAll());

			SpatialTree<Box> tree = new SpatialTree<Box>(9, new SameCornerBox());
			tree.Prepend(new Box(1, 1));
			tree.Append(new Box(1, 1));
			Assert.Equal(0, tree.GetItemCount());
			Assert.Empty(tree.Items());
		}

		[Fact]
		public void RTreeFindsAnItemAddedOutsideATallTreesBounds()
		{
			ItemList<Cell> list = new ItemList<Cell>();
			for (int i = 0; i < 10; i++)
				list.AddItem(new Cell(i, 0));
			Cell far = new Cell(50, 50);
			list.AddItem(far);
			Assert.Same(far, list.GetFiltered(new ParameterRange(50, 50, 51, 51)).Single());
		}

		[Fact]
		public void ContourSimplifyMergesVerticesWithinTheGivenTolerance()
		{
			global::Contour line = new global::Contour();
			line.AddVertex(0, 0, 0, null, false, null, null);
			line.AddVertex(0.001, 0, 0, null, false, null, null);
			line.AddVertex(10, 0, 0, null, false, null, null);
			Assert.Equal(2u, global::Contour.Simplify(line, 0.01).VertexCount());
		}

		[Fact]
		public void SegmentComparerOrdersEdgesByTheirSortedNodesWithoutChangingThem()
		{
			uint[] reversed = { 5, 1 };
			uint[] other = { 2, 3 };
			// (1,5) comes before (2,3), which this comparer reports as 1.
			Assert.Equal(1, Segment2.SegmentComparer.CompareEdges(reversed, other));
			Assert.Equal(new uint[] { 5, 1 }, reversed);
		}

		[Fact]
		public void IntersectionCounterCountsARayThroughASharedEdgeOnEveryCall()
		{
			Point3D[] square = { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0), new Point3D(0, 1, 0) };
			IndexTriangle[] halves = { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) };
			IntersectionCounter counter = new IntersectionCounter(square, halves, null);
			Point3D point = new Point3D(0.5, 0.5, -1);
			Segment3D ray = new Segment3D(point, new Point3D(0.5, 0.5, 5));
			// The ray meets the diagonal both halves share: one crossing, on each call.
			Assert.Equal(1, counter.CountCrossings(ray, point, UtilityEx.ExtensionDirection.Z));
			Assert.Equal(1, counter.CountCrossings(ray, point, UtilityEx.ExtensionDirection.Z));
		}

		[Fact]
		public void WideProductOfANegativeAndAPositiveConvertsToItsDouble()
		{
			Assert.Equal(-15.0, (double)WideInteger.Multiply(-3, 5));
			Assert.Equal(-1.0, (double)new WideInteger(-1));
		}

		[Fact]
		public void PointAboveALineAlongXIsLeftOfIt()
		{
			Vector32 a = new Vector32(0, 0, 0), b = new Vector32(1, 0, 0);
			Assert.True(new Vector32(0.5, 1, 0).IsLeftOf(a, b));
			Assert.False(new Vector32(0.5, -1, 0).IsLeftOf(a, b));
		}

		[Fact]
		public void SweepSamplesSpanThePointsAcrossADiagonalDirection()
		{
			// The points' box corners (0,0) and (1,1) both lie on the line through the origin along (1,1).
			SweepSampler sweep = new SweepSampler();
			sweep.SetStepSize(0.25);
			sweep.SetDirection(new Coord3(1, 1, 0));
			sweep.SetOrigin(new Coord3(0, 0, 0));
			sweep.AddVertex(new Coord3(1, 0, 0));
			sweep.AddVertex(new Coord3(0, 1, 0));
			sweep.Sample();
			Assert.Equal(6, sweep.GetSamples().Count);
			AssertPoint(0.5, -0.5, 0, new Point3D(sweep.GetSamples()[0].X, sweep.GetSamples()[0].Y, sweep.GetSamples()[0].Z));

			SectionSampler section = new SectionSampler();
			section.SetStep(0.25);
			section.AddStartPoint(new Vector32(1, 1, 0));
			section.AddBasePoint(new Vector32(0, 0, 0));
			section.AddInputPoint(new Vector32(1, 0, 0));
			section.AddInputPoint(new Vector32(0, 1, 0));
			section.GenerateSamples();
			Assert.Equal(6, section.GetSamples().Count);
		}

		[Fact]
		public void TrianglesCrossingEachOtherOverlapAndOnesTouchingAtAVertexDoNot()
		{
			// The edge from (1,1,-1) to (1,1,2) pierces the flat triangle at (1,1,0), inside it.
			Point3D[] flat = { new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(0, 4, 0) };
			Point3D[] crossing = { new Point3D(1, 1, -1), new Point3D(1, 1, 2), new Point3D(1, 5, 0.5) };
			Point3D[] touching = { new Point3D(1, 1, 0), new Point3D(1, 1, 2), new Point3D(1, 5, 1) };
			IndexTriangle[] one = { new IndexTriangle(0, 1, 2) };
			Assert.True(UtilityEx.OverlapTriangles(crossing, flat, one, one));
			Assert.False(UtilityEx.OverlapTriangles(touching, flat, one, one));
			Assert.True(UtilityEx.OverlapOrTouchTriangles(touching, flat, one, one));
		}
	}
}
