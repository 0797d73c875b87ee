using System;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class CurveTests
	{
		private static void AssertPoint(double x, double y, double z, Point3D p, double tol = 1e-9)
		{
			Assert.True(Point3D.AreEqual(new Point3D(x, y, z), p, tol), "got " + p);
		}

		[Fact]
		public void ThreePointArcRunsFromFirstThroughSecondToThird()
		{
			// Region booleans extend an arc to a new end this way: start, old end, new end.
			Arc arc = new Arc(new Point3D(1, 0, 0), new Point3D(0, 1, 0), new Point3D(-1, 0, 0), false);
			AssertPoint(0, 0, 0, arc.Center);
			Assert.Equal(1, arc.Radius, 12);
			AssertPoint(1, 0, 0, arc.StartPoint);
			AssertPoint(-1, 0, 0, arc.EndPoint);
			AssertPoint(0, 1, 0, arc.MidPoint);

			// Points turning clockwise give the arc on the other side of the chord.
			Arc below = new Arc(new Point3D(1, 0, 0), new Point3D(0, -1, 0), new Point3D(-1, 0, 0), false);
			AssertPoint(0, -1, 0, below.MidPoint);

			Assert.Throws<devDept.Eyeshot.EyeshotException>(() => new Arc(Point3D.Origin, new Point3D(1, 1, 0), new Point3D(2, 2, 0), false));
		}

		[Fact]
		public void ParameterFromLengthOnSimpleCurves()
		{
			Line line = new Line(0, 0, 4, 0);
			Assert.True(line.GetParamFromLength(1.5, out double t));
			AssertPoint(1.5, 0, 0, line.PointAt(t));
			Assert.False(line.GetParamFromLength(5, out t));
			Assert.Equal(0, t);

			Arc arc = new Arc(Point3D.Origin, 2, 0.5, 0.5 + Math.PI);
			Assert.True(arc.GetParamFromLength(Math.PI, out t));
			Assert.Equal(0.5 + Math.PI / 2, t, 12);
			Assert.True(arc.GetParamFromLength(arc.Length(), out t));
			Assert.Equal(arc.Domain.t1, t);

			// A quarter of an ellipse is a quarter of its length by symmetry.
			Ellipse ellipse = new Ellipse(Plane.XY, 3, 1);
			Assert.True(ellipse.GetParamFromLength(ellipse.Length() / 4, out t));
			Assert.Equal(Math.PI / 2, t, 6);

			// A composite parameter runs over the domains of its curves one after the other.
			CompositeCurve chain = new CompositeCurve(new Line(0, 0, 2, 0), new Arc(new Point3D(2, 1, 0), 1, -Math.PI / 2, Math.PI / 2));
			Assert.True(chain.GetParamFromLength(2 + Math.PI / 2, out t));
			AssertPoint(3, 1, 0, chain.PointAt(t));
		}

		[Fact]
		public void TrimByKeepsTheSideAsked()
		{
			Line before = new Line(0, 0, 4, 0);
			Assert.True(before.TrimBy(new Point3D(1, 2, 0), false));
			AssertPoint(1, 0, 0, before.EndPoint);

			Line after = new Line(0, 0, 4, 0);
			Assert.True(after.TrimBy(new Point3D(1, 2, 0), true));
			AssertPoint(1, 0, 0, after.StartPoint);
			AssertPoint(4, 0, 0, after.EndPoint);

			// A full circle has no ends to trim.
			Assert.False(new Circle(Point3D.Origin, 1).TrimBy(new Point3D(1, 0, 0), false));
		}

		[Fact]
		public void AreEqualMeasuresAgainstTheMagnitudeGiven()
		{
			// The third argument is the size the values are measured against, not a tolerance:
			// a length of 0.3 on a curve of length 1 is not its start.
			Assert.False(Utility.AreEqual(0.3, 0, 1));
			Assert.True(Utility.AreEqual(1e6 + 1e-7, 1e6, 1e6));
			Assert.False(Utility.AreEqual(0, 0.01, 2 * Math.PI));
			Assert.True(Utility.AreEqual(1, 1 + 1e-13));
		}

		[Fact]
		public void SparseNormalEquationsMatchTheDenseProduct()
		{
			// Rows of A (3 x 3) as coefficients; the middle column is then removed.
			Equation[] a = new Equation[3];
			double[,] dense = { { 1, 2, 0 }, { 0, 3, 4 }, { 5, 0, 6 } };
			for (int i = 0; i < 3; i++)
			{
				a[i] = new Equation();
				for (int j = 0; j < 3; j++)
					if (dense[i, j] != 0)
						a[i].Add(j, dense[i, j]);
			}
			foreach (Equation row in a)
				row.RemoveAt(1);

			// A without its middle column is { {1, 0}, {0, 4}, {5, 6} }; AᵀA = { {26, 30}, {30, 52} }.
			double[,] band = Matrix.Multiply(Matrix.Transpose(2, 3, a), a, 3);
			Assert.Equal(new double[] { 0, 26, 30, 30, 52, 0 }, band.Cast<double>().ToArray());
		}
	}
}
