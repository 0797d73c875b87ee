using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class CoreJobTests
	{
		[Fact]
		public void ConeSolidHasSideBaseAndTopOnSharedCircles()
		{
			Brep cone = Brep.CreateCone(2, 1, 3);
			Assert.Equal(3, cone.Faces.Length);
			Assert.Equal(3, cone.Edges.Length);
			Assert.Equal(2, cone.Vertices.Length);

			// A cone whose top radius is zero ends in its apex: two faces.
			Assert.Equal(2, Brep.CreateCone(2, 0, 3).Faces.Length);
			Assert.Throws<devDept.Eyeshot.EyeshotException>(() => Brep.CreateCone(0, 1, 3));
		}

		[Fact]
		public void CubicSplineInterpolationPassesThroughItsPoints()
		{
			Point3D[] points = { new Point3D(0, 0, 0), new Point3D(1, 2, 0), new Point3D(3, 1, 0), new Point3D(4, 3, 0) };
			Curve spline = Curve.CubicSplineInterpolation(points);
			Assert.Equal(3, spline.Degree);
			foreach (Point3D p in points)
			{
				spline.ClosestPointTo(p, out double t);
				Assert.True(spline.PointAt(t).DistanceTo(p) < 1e-9);
			}
			Assert.True(spline.StartPoint.DistanceTo(points[0]) < 1e-12);
			Assert.True(spline.EndPoint.DistanceTo(points[3]) < 1e-12);
		}

		[Fact]
		public void NaturalSplineThroughTwoPointsTakesOneEndTangent()
		{
			// Two points 3 apart: the given tangent fixes the control point beside its end, and
			// the free end has no curvature, so the remaining control point is midway between.
			Point3D[] points = { new Point3D(0, 0, 0), new Point3D(3, 0, 0) };

			Curve start = Curve.NaturalCubicSplineInterpolation(points, Curve.fitPointMethod.chordLength, Vector3D.AxisY);
			Assert.True(start.StartPoint.DistanceTo(points[0]) < 1e-12);
			Assert.True(start.EndPoint.DistanceTo(points[1]) < 1e-12);
			Assert.True(((Point3D)start.ControlPoints[1]).DistanceTo(new Point3D(0, 1, 0)) < 1e-9);
			Assert.True(((Point3D)start.ControlPoints[2]).DistanceTo(new Point3D(1.5, 0.5, 0)) < 1e-9);

			Curve end = Curve.NaturalCubicSplineInterpolation(points, Curve.fitPointMethod.chordLength, null, Vector3D.AxisY);
			Assert.True(end.EndPoint.DistanceTo(points[1]) < 1e-12);
			Assert.True(((Point3D)end.ControlPoints[2]).DistanceTo(new Point3D(3, -1, 0)) < 1e-9);
			Assert.True(((Point3D)end.ControlPoints[1]).DistanceTo(new Point3D(1.5, -0.5, 0)) < 1e-9);
		}

		[Fact]
		public void ParamsFromLengthsFailForALengthOffTheCurve()
		{
			Curve line = new Line(0, 0, 0, 10, 0, 0).GetNurbsForm();

			Assert.True(line.GetParamsFromLength(new[] { 0.0, 10.0 }, out double[] ts));
			Assert.Equal(new[] { line.Domain.Low, line.Domain.High }, ts);

			// A length past the end, or below zero, cannot be placed, as with the single-value overload.
			Assert.False(line.GetParamsFromLength(new[] { 2.0, 12.0 }, out _));
			Assert.False(line.GetParamsFromLength(new[] { -1.0 }, out _));
		}
	}
}
