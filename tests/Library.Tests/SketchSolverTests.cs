using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry.ConstraintSolver;
using Xunit;

namespace Library.Tests
{
	// A solve that converges ends by reading its status text from the hidden-string table, which is
	// not in this repository, so these tests stop short of Solve and check the equations it is given.
	public class SketchSolverTests
	{
		internal static SketchLine Line(Sketch sketch, double x0, double y0, double x1, double y1)
		{
			SketchLine line = new SketchLine(sketch);
			line.StartPoint.SetPosition(x0, y0);
			line.EndPoint.SetPosition(x1, y1);
			return line;
		}

		internal static double Residual(Constraint constraint)
		{
			return constraint.GetResiduals().Sum(r => Math.Abs(r.Evaluate()));
		}

		[Fact]
		public void DistanceBetweenPointsStartsAtTheirDistance()
		{
			Sketch sketch = new Sketch();
			SketchLine line = Line(sketch, 0, 0, 3, 4);
			PointsDistanceConstraint distance = new PointsDistanceConstraint(sketch, line.StartPoint, line.EndPoint);

			Assert.Equal(5, distance.GetValue(), 12);
			Assert.Equal(0, Residual(distance), 12);

			line.EndPoint.SetPosition(6, 8);
			Assert.Equal(5, Residual(distance), 12);
			// The sketch hands the solver the line's and its points' unknowns and this equation.
			Assert.Contains(distance, line.EndPoint.Constraints);
			Assert.Contains(distance, sketch.GetConstraints());
		}

		[Fact]
		public void PerpendicularTakesTheSideTheLinesStandOn()
		{
			Sketch sketch = new Sketch();
			SketchLine a = Line(sketch, 0, 0, 2, 0);
			SketchLine down = Line(sketch, 0, 0, -0.2, -1);
			SketchLine up = Line(sketch, 0, 0, 0.2, 1);

			PerpendicularConstraint withDown = new PerpendicularConstraint(sketch, a, down);
			PerpendicularConstraint withUp = new PerpendicularConstraint(sketch, a, up);

			Assert.NotEqual(withDown.GetHandedness(), withUp.GetHandedness());
			Assert.True(Residual(withDown) < 0.25);
			Assert.True(Residual(withUp) < 0.25);
		}

		[Fact]
		public void DrawnEntityKnowsItsSketchCurve()
		{
			Sketch sketch = new Sketch();
			SketchLine line = Line(sketch, 0, 0, 1, 0);
			line.Construction = true;
			devDept.Eyeshot.Entities.Line drawn = new devDept.Eyeshot.Entities.Line(0, 0, 0, 1, 0, 0);
			devDept.Eyeshot.Entities.Line other = new devDept.Eyeshot.Entities.Line(0, 0, 0, 1, 0, 0);
			drawn.sketchLink = new LinkedPair<devDept.Eyeshot.Entities.Entity, SketchItem>(drawn);
			line.entityLink.Link(drawn.sketchLink);

			Assert.Same(drawn, line.GetEntity());
			Assert.True(devDept.Eyeshot.Entities.SketchEntityExtensions.IsSketchEntity(drawn));
			Assert.True(devDept.Eyeshot.Entities.SketchEntityExtensions.IsConstruction(drawn));
			Assert.False(devDept.Eyeshot.Entities.SketchEntityExtensions.IsFixed(drawn));
			Assert.False(devDept.Eyeshot.Entities.SketchEntityExtensions.IsSketchEntity(other));
		}

		[Fact]
		public void ReadingMakesItemsByTheirWrittenKind()
		{
			Sketch sketch = new Sketch();

			SketchCurve line = SketchCurve.FromId("SketchLine", sketch);
			Constraint tangent = Constraint.FromId(typeof(TangentConstraint).FullName, sketch);
			Constraint distance = Constraint.FromId("PointsDistanceConstraint", sketch);

			Assert.IsType<SketchLine>(line);
			Assert.IsType<TangentConstraint>(tangent);
			Assert.IsType<PointsDistanceConstraint>(distance);
			// The line and its two end points are in the sketch, and so are both constraints.
			Assert.Equal(3, sketch.GetCurves().Count);
			Assert.Equal(2, sketch.GetConstraints().Count());
			Assert.Throws<TypeLoadException>(() => SketchCurve.FromId("NoSuchCurve", sketch));
		}

		[Fact]
		public void DestroyingACurveTakesItsConstraintsAlong()
		{
			Sketch sketch = new Sketch();
			SketchLine a = Line(sketch, 0, 0, 1, 0);
			SketchLine b = Line(sketch, 0, 1, 1, 2);
			PerpendicularConstraint perpendicular = new PerpendicularConstraint(sketch, a, b);
			Assert.Contains(perpendicular, sketch.GetConstraints());

			b.Destroy();

			Assert.DoesNotContain(perpendicular, sketch.GetConstraints());
			Assert.DoesNotContain(perpendicular, a.Constraints);
			Assert.DoesNotContain(b, sketch.GetCurves());
			Assert.DoesNotContain(b.StartPoint, sketch.GetCurves());
		}

		[Fact]
		public void ClonedSketchConstrainsItsOwnCurves()
		{
			Sketch sketch = new Sketch();
			SketchLine line = Line(sketch, 0, 0, 3, 4);
			new PointsDistanceConstraint(sketch, line.StartPoint, line.EndPoint);

			Sketch copy = (Sketch)sketch.Clone();
			SketchLine copiedLine = copy.GetCurves().OfType<SketchLine>().Single();
			PointsDistanceConstraint copiedDistance = copy.GetConstraints().OfType<PointsDistanceConstraint>().Single();
			copiedLine.EndPoint.SetPosition(6, 8);

			Assert.Same(copiedLine.EndPoint, copiedDistance.GetEntity(1));
			Assert.Equal(5, Residual(copiedDistance), 12);
			Assert.Equal(0, Residual(sketch.GetConstraints().Single()), 12);
			Assert.Equal(4, line.EndPoint.Y.GetValue());
		}

		[Fact]
		public void RectangleIsAClosedChainItsConstraintsAlreadyHold()
		{
			Sketch sketch = new Sketch(devDept.Geometry.Plane.XY);
			SketchLine[] sides = sketch.AddRectangle(1, 1, 4, 2, 0, false, true).Cast<SketchLine>().ToArray();

			Assert.Equal(4, sides.Length);
			for (int i = 0; i < 4; i++)
				Assert.Same(sides[i].EndPoint, sides[(i + 1) % 4].StartPoint);
			Assert.Equal(-1, sides[0].StartPoint.PlanePosition.X, 12);
			Assert.Equal(0, sides[0].StartPoint.PlanePosition.Y, 12);
			Assert.Equal(3, sides[2].StartPoint.PlanePosition.X, 12);
			Assert.Equal(2, sides[2].StartPoint.PlanePosition.Y, 12);
			// two pairs of parallel sides, a right angle and the two lengths
			Assert.Equal(5, sketch.Constraints.Length);
			Assert.All(sketch.Constraints, c => Assert.Equal(0, Residual(c), 9));
		}

		[Fact]
		public void MirrorHoldsOnlyForTheImageAcrossTheAxis()
		{
			Sketch sketch = new Sketch(devDept.Geometry.Plane.XY);
			SketchLine axis = Line(sketch, 0, -5, 0, 5);
			SketchLine left = Line(sketch, -1, 0, -3, 2);
			SketchLine right = Line(sketch, 1, 0, 3, 2);
			MirrorConstraint mirror = new MirrorConstraint(sketch, left, right, axis);

			Assert.Equal(0, Residual(mirror), 12);

			// moved away from the axis: still at right angles to it, but no longer halved by it
			right.StartPoint.SetPosition(2, 0);
			right.EndPoint.SetPosition(4, 2);
			Assert.True(Residual(mirror) > 1);
		}

		[Fact]
		public void AngleIsMeasuredFromTheFirstLineToTheSecond()
		{
			// the legs run back along the first line from its end and along the second from its start
			Sketch sketch = new Sketch(devDept.Geometry.Plane.XY);
			SketchLine first = Line(sketch, 1, 0, 0, 0);
			SketchLine second = Line(sketch, 0, 0, 0, 2);

			Assert.Equal(Math.PI / 2, new AngleConstraint(sketch, first, second).GetValue(), 12);
			AngleConstraint back = new AngleConstraint(sketch, second, first);
			Assert.Equal(-Math.PI / 2, back.GetValue(), 12);

			second.EndPoint.SetPosition(-1, -1);
			Assert.Equal(5 * Math.PI / 4, Residual(back), 12);
		}

		[Fact]
		public void EllipsePointsLieOnTheEllipseOfItsRadii()
		{
			// The constructors name the radii's unknowns from the hidden-string table, so the ellipse
			// is put together field by field: center (1, 2), radii 4 and 9 along the sketch axes.
			Sketch sketch = new Sketch(devDept.Geometry.Plane.XY);
			SketchEllipse ellipse = (SketchEllipse)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SketchEllipse));
			ellipse.center = sketch.AddPoint(new devDept.Geometry.Point2D(1, 2));
			ellipse.radiusX = new Param("rx", 4.0);
			ellipse.radiusY = new Param("ry", 9.0);
			ellipse.basis = new ExpBasis2d();

			foreach (double t in new[] { 0, 0.125, 0.25, 0.6 })
			{
				ExpVector point = ellipse.EvaluateAt(t);
				double x = (point.x.Evaluate() - 1) / 4, y = (point.y.Evaluate() - 2) / 9;
				Assert.Equal(1, x * x + y * y, 12);
			}
		}

		[Fact]
		public void ClonedSketchStaysOnItsPlane()
		{
			Sketch sketch = new Sketch(devDept.Geometry.Plane.YZ);
			Line(sketch, 0, 0, 3, 4);

			Sketch copy = (Sketch)sketch.Clone();
			devDept.Geometry.Point3D end = copy.GetCurves().OfType<SketchLine>().Single().EndPoint.Position;

			// (3, 4) on the YZ plane is the point (0, 3, 4).
			Assert.Equal(0, end.X, 12);
			Assert.Equal(3, end.Y, 12);
			Assert.Equal(4, end.Z, 12);
		}

		[Fact]
		public void ParallelAndPerpendicularMatesPairNoPlaneWithARevolvedFaceInEitherOrder()
		{
			// A revolved face's data derives from a plane's; like the other axis-bearing faces it makes
			// no equation with a plane, whichever of the two comes first.
			PlanarConstraintData plane = new PlanarConstraintData(new devDept.Geometry.PlanarSurf(devDept.Geometry.Plane.XY), false, new Stack<devDept.Eyeshot.Entities.BlockReference>(new[] { new devDept.Eyeshot.Entities.BlockReference("A") }));
			devDept.Geometry.RevolvedSurf surface = new devDept.Geometry.RevolvedSurf(devDept.Geometry.Plane.XY, new devDept.Eyeshot.Entities.Line(1, 0, 0, 1, 0, 2), 0);
			RevolvedConstraintData revolved = new RevolvedConstraintData(surface, false, new Stack<devDept.Eyeshot.Entities.BlockReference>(new[] { new devDept.Eyeshot.Entities.BlockReference("B") }));

			foreach (Mate mate in new Mate[] { new ParallelMate(plane, revolved), new ParallelMate(revolved, plane), new PerpendicularMate(plane, revolved), new PerpendicularMate(revolved, plane) })
			{
				mate.BuildEquations();
				Assert.Empty(mate.VectorEquations);
				Assert.Empty(mate.ScalarEquations);
			}
		}
	}
}
