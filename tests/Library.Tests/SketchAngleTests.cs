using System;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Xunit;

namespace Library.Tests
{
	// Angle dimensions of the sketch editor: the constraint starts at the angle the curves make and
	// its equation measures how far they have moved from it (Solve itself stops at hidden strings).
	public class SketchAngleTests
	{
		private static SketchLine Line(Sketch sketch, double x0, double y0, double x1, double y1) => SketchSolverTests.Line(sketch, x0, y0, x1, y1);

		private static double Residual(Constraint constraint) => SketchSolverTests.Residual(constraint);

		[Fact]
		public void ThreePointAngleStartsAtTheAngleAtTheMiddlePoint()
		{
			Sketch sketch = new Sketch(Plane.XY);
			SketchPoint first = sketch.AddPoint(new Point2D(2, 0));
			SketchPoint vertex = sketch.AddPoint(new Point2D(0, 0));
			SketchPoint third = sketch.AddPoint(new Point2D(0, 3));

			AngleConstraint angle = sketch.AddConstraintAngle(first, vertex, third);

			Assert.Equal(Math.PI / 2, Math.Abs(angle.GetValue()), 12);
			Assert.Equal(0, Residual(angle), 12);
			Assert.Contains(angle, sketch.Constraints);

			third.SetPosition(3, 3);
			Assert.Equal(Math.PI / 4, Residual(angle), 12);
		}

		[Fact]
		public void QuadrantPointPicksWhichOfTheLinesAnglesIsHeld()
		{
			Sketch sketch = new Sketch(Plane.XY);
			SketchLine axis = Line(sketch, -1, 0, 1, 0);
			SketchLine diagonal = Line(sketch, -1, -1, 1, 1);

			// Between the positive x axis and the diagonal: 45 degrees.
			AngleConstraint narrow = sketch.AddConstraintAngle(axis, diagonal, new Point2D(1, 0.2));
			// Past the diagonal, above the negative x axis: the wedge there is wider than a right
			// angle, 135 degrees.
			AngleConstraint wide = sketch.AddConstraintAngle(axis, diagonal, new Point2D(-1, 0.5));

			Assert.Equal(Math.PI / 4, Math.Abs(narrow.GetValue()), 12);
			Assert.Equal(3 * Math.PI / 4, Math.Abs(wide.GetValue()), 12);
			Assert.Equal(0, Residual(narrow) + Residual(wide), 12);

			// A given value is the target the equation is measured against.
			AngleConstraint target = sketch.AddConstraintAngle(axis, diagonal, new Point2D(1, 0.2), Math.PI / 3);
			Assert.Equal(Math.PI / 3 - Math.PI / 4, Residual(target), 12);
		}
	}
}
