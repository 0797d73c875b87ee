using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class EntityTests
	{
		private static void AssertPoint(double x, double y, double z, Point3D p)
		{
			Assert.True(Point3D.AreEqual(new Point3D(x, y, z), p, 1e-9), "got " + p);
		}

#pragma warning disable CS0618 // EllipticalRegion is kept obsolete by the library itself.
		[Fact]
		public void BoundingBoxFollowsTransformsAndClonesStayApart()
		{
			// An ellipse 8 x 2 centred at (1, 1, 0), as a region.
			Region region = new EllipticalRegion(1, 1, 4, 1);
			AssertPoint(-3, 0, 0, region.BoxMin);
			AssertPoint(5, 2, 0, region.BoxMax);
			Assert.True(region.IsPointInside(new Point3D(4.5, 1, 0)));
			Assert.False(region.IsPointInside(new Point3D(4.5, 1.9, 0)));

			Region copy = (Region)region.Clone();

			// A quarter turn about Z swaps the extents; then a move up.
			region.Rotate(Math.PI / 2, Vector3D.AxisZ, new Point3D(1, 1, 0));
			region.Translate(0, 0, 3);
			AssertPoint(0, -3, 3, region.BoxMin);
			AssertPoint(2, 5, 3, region.BoxMax);
			Assert.True(region.IsPointInside(new Point3D(1, 4.5, 3)));
			Assert.Equal(regenType.RegenAndCompile, region.RegenMode);

			// Scaling about a fixed point scales the radii too.
			region.Scale(new Point3D(1, 1, 3), 2);
			AssertPoint(-1, -7, 3, region.BoxMin);
			AssertPoint(3, 9, 3, region.BoxMax);

			// The clone kept its own contours.
			AssertPoint(-3, 0, 0, copy.BoxMin);
			AssertPoint(5, 2, 0, copy.BoxMax);
		}
#pragma warning restore CS0618

		[Fact]
		public void SelectionAskedThroughISelectableItemFollowsTheEntity()
		{
			devDept.Eyeshot.ISelectableItem item = new Line(0, 0, 4, 0);
			Assert.False(item.GetSelection());

			item.Selected = true;
			Assert.True(item.GetSelection(new System.Collections.Generic.Stack<BlockReference>()));
			Assert.True(item.IsAnyInstanceSelected());

			item.ClearSelectionForAllInstances();
			Assert.False(item.GetSelection());
			Assert.False(item.IsAnyInstanceSelected());
		}

		[Fact]
		public void AFaceSelectionDoesNotMatchTheWholeEntitySelection()
		{
			Line line = new Line(0, 0, 4, 0);
			var selected = new System.Collections.Generic.List<devDept.Eyeshot.SelectedItem> { new devDept.Eyeshot.SelectedFace(null, line, 0) };

			Assert.Equal(-1, selected.IndexOf(new devDept.Eyeshot.SelectedItem(line)));
			Assert.Equal(0, selected.IndexOf(new devDept.Eyeshot.SelectedFace(null, line, 0)));
		}

		[Fact]
		public void CurvesChainAndTrimThroughTheirDomains()
		{
			// A slot outline: two segments joined by two half circles, given out of order and
			// one of them reversed.
			Line bottom = new Line(0, 0, 4, 0);
			Arc right = new Arc(new Point3D(4, 1, 0), 1, -Math.PI / 2, Math.PI / 2);
			Line top = new Line(0, 2, 4, 2);
			Arc left = new Arc(new Point3D(0, 1, 0), 1, Math.PI / 2, 3 * Math.PI / 2);
			CompositeCurve slot = new CompositeCurve(new ICurve[] { bottom, top, right, left }, true);

			Assert.True(slot.IsClosed);
			Assert.Equal(8 + 2 * Math.PI, slot.Length(), 9);
			AssertPoint(-1, 0, 0, slot.BoxMin);
			AssertPoint(5, 2, 0, slot.BoxMax);

			// The arc reached from the end of the bottom segment, halfway round.
			AssertPoint(5, 1, 0, slot.PointAt(4 + Math.PI / 2));
			slot.ClosestPointTo(new Point3D(2, 3, 0), out double t);
			AssertPoint(2, 2, 0, slot.PointAt(t));

			// Trimming an arc keeps the part before the parameter and shrinks its box.
			Assert.True(right.TrimAt(0, false));
			AssertPoint(5, 1, 0, right.EndPoint);
			AssertPoint(4, 0, 0, right.BoxMin);
			Assert.False(right.TrimAt(1, false));

			// Mirrored about the plane x = 4, the trimmed arc keeps its ends in order.
			right.TransformBy(new Mirror(new Plane(new Point3D(4, 0, 0), Vector3D.AxisY, Vector3D.AxisZ)));
			AssertPoint(4, 0, 0, right.StartPoint);
			AssertPoint(3, 1, 0, right.EndPoint);
			AssertPoint(3, 0, 0, right.BoxMin);

			// A polyline split where a point falls square to its second segment.
			LinearPath path = new LinearPath(new Point3D(0, 0, 0), new Point3D(2, 0, 0), new Point3D(2, 2, 0));
			Assert.True(path.SplitBy(new Point3D(3, 1, 0), out ICurve lower, out ICurve upper));
			Assert.Equal(3, lower.Length(), 12);
			AssertPoint(2, 1, 0, upper.StartPoint);
			Assert.False(path.SplitBy(new Point3D(-1, 0, 0), out lower, out upper));

			// Straight within the tolerance only when the sagitta is.
			Arc flat = new Arc(Point3D.Origin, 100, Math.PI / 2 - 0.01, Math.PI / 2 + 0.01);
			Assert.True(flat.IsLinear(0.01, out Segment3D chord));
			Assert.False(flat.IsLinear(0.001, out chord));
			Assert.False(slot.IsLinear(0.01, out chord));
		}

		[Fact]
		public void CurvesAreEquivalentOnlyWhenTheyCoincide()
		{
			Line line = new Line(0, 0, 0, 10, 0, 0);
			Assert.True(UtilityEx.AreCurvesEquivalent(line, new Line(0, 0, 0, 10, 0, 0), false));
			Assert.True(UtilityEx.AreCurvesEquivalent(line, new Line(10, 0, 0, 0, 0, 0), true));
			// Ends 5 apart, well within the line's length, still make another line.
			Assert.False(UtilityEx.AreCurvesEquivalent(line, new Line(5, 5, 0, 15, 5, 0), false));
		}

		[Fact]
		public void ConnectedCurvesInOrderMakeAContinuousLoop()
		{
			Line a = new Line(0, 0, 0, 10, 0, 0);
			Line b = new Line(10, 0, 0, 10, 10, 0);
			Assert.True(UtilityEx.IsContinuousLoop(new ICurve[] { a, b, new Line(10, 10, 0, 0, 0, 0) }));
			// The last curve running the wrong way breaks the loop.
			Assert.False(UtilityEx.IsContinuousLoop(new ICurve[] { a, b, new Line(0, 0, 0, 10, 10, 0) }));
		}

		private static Arc ShapeArc(devDept.Eyeshot.ShapeCommand command, params int[] parameters)
		{
			devDept.Eyeshot.ShapeSymbol symbol = new devDept.Eyeshot.ShapeSymbol(1, 0, null);
			symbol.Items.Add(new devDept.Eyeshot.ShapeSymbolComponentWithParams(command, parameters));
			ShapeSymbolConverter.Build(symbol, Point3D.Origin, 1, 1, out var entities, out _, out _, out _, out _);
			return (Arc)System.Linq.Enumerable.Single(entities);
		}

		[Fact]
		public void ClockwiseShapeArcsStartAtTheOctantOfTheirMagnitude()
		{
			// Radius 1, -0x12: clockwise from octant 1 (45 degrees) over two octants, starting at the pen.
			double d = Math.Sqrt(0.5);
			AssertPoint(-d, -d, 0, ShapeArc(devDept.Eyeshot.ShapeCommand.OctantArc, 1, -0x12).Center);
			AssertPoint(-d, -d, 0, ShapeArc(devDept.Eyeshot.ShapeCommand.FractionalArc, 0, 0, 0, 1, -0x12).Center);
		}
	}
}
