using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class SurfaceTests
	{
		/// <summary>
		/// A quarter of a cylinder of radius 2 about Z, height 3: rational quadratic along U (the
		/// arc from X to Y), linear along V.
		/// </summary>
		private static Surface QuarterCylinder()
		{
			double w = Math.Sqrt(0.5);
			Point4D[,] cp = new Point4D[3, 2];
			for (int j = 0; j < 2; j++)
			{
				double z = 3 * j;
				cp[0, j] = new Point4D(2, 0, z, 1);
				cp[1, j] = new Point4D(2 * w, 2 * w, z * w, w);
				cp[2, j] = new Point4D(0, 2, z, 1);
			}
			return new Surface(2, new double[] { 0, 0, 0, 1, 1, 1 }, 1, new double[] { 0, 0, 1, 1 }, cp);
		}

		[Fact]
		public void PointInversionFindsTheFootOfAPointOnAndOffTheSurface()
		{
			Surface s = QuarterCylinder();
			Point3D on = s.PointAt(0.3, 0.6);
			Assert.Equal(2, Math.Sqrt(on.X * on.X + on.Y * on.Y), 9);

			Assert.True(s.PointInversion(on, 1e-9, out double u, out double v));
			Assert.Equal(0.3, u, 8);
			Assert.Equal(0.6, v, 8);

			// Half a unit out along the normal: the foot is the same point, 0.5 away.
			Vector3D normal = s.NormalAt(0.3, 0.6);
			Assert.Equal(0, normal.Z, 9);
			Point3D off = on + 0.5 * normal;
			Assert.False(s.PointInversion(off, 0.1, out Point2D uv));
			Assert.Equal(0.5, Point3D.Distance(s.PointAt(uv.X, uv.Y), off), 8);
			Assert.True(s.Project(off, 0.6, false, out _, out _));
		}

		[Fact]
		public void EvaluateGivesTheDerivativesOfTheRationalSurface()
		{
			Surface s = QuarterCylinder();
			const double h = 1e-5, u = 0.4, v = 0.7;
			Vector3D[,] d = s.Evaluate(u, v, 2);
			Assert.True(Point3D.Distance(d[0, 0], s.PointAt(u, v)) < 1e-12);

			Vector3D du = new Vector3D(s.PointAt(u - h, v), s.PointAt(u + h, v)) / (2 * h);
			Vector3D duu = (new Vector3D(s.PointAt(u, v), s.PointAt(u + h, v)) - new Vector3D(s.PointAt(u - h, v), s.PointAt(u, v))) / (h * h);
			Vector3D dv = new Vector3D(s.PointAt(u, v - h), s.PointAt(u, v + h)) / (2 * h);
			Assert.True((d[1, 0] - du).Length < 1e-6, "Su " + d[1, 0] + " vs " + du);
			Assert.True((d[2, 0] - duu).Length < 1e-3, "Suu " + d[2, 0] + " vs " + duu);
			Assert.True((d[0, 1] - dv).Length < 1e-6, "Sv " + d[0, 1] + " vs " + dv);
			Assert.True(d[0, 2].Length < 1e-12 && d[1, 1].Length < 1e-9);
		}

		[Fact]
		public void ReverseAndSwapKeepTheShape()
		{
			Surface s = QuarterCylinder();
			Surface reversed = (Surface)s.Clone();
			reversed.ReverseU();
			Surface swapped = (Surface)s.Clone();
			swapped.SwapUV();

			Assert.True(Point3D.Distance(s.PointAt(0.2, 0.9), reversed.PointAt(0.8, 0.9)) < 1e-12);
			Assert.True(Point3D.Distance(s.PointAt(0.2, 0.9), swapped.PointAt(0.9, 0.2)) < 1e-12);
			Assert.False(s.IsClosedU);
			Assert.False(s.IsClosedV);
		}

		[Fact]
		public void EnlargeCarriesTheSurfaceOnPastItsEnds()
		{
			Surface s = QuarterCylinder();
			Point3D inside = s.PointAt(0.3, 0.6);
			s.Enlarge(0.25);

			Assert.Equal(-0.25, s.DomainU.t0, 12);
			Assert.Equal(1.25, s.DomainU.t1, 12);
			Assert.Equal(-0.25, s.DomainV.t0, 12);
			Assert.True(Point3D.Distance(inside, s.PointAt(0.3, 0.6)) < 1e-12);

			// The arc goes on round the same circle, the lines along Z go on straight.
			foreach (double u in new[] { -0.25, -0.1, 1.1, 1.25 })
			{
				Point3D p = s.PointAt(u, 1.25);
				Assert.Equal(2, Math.Sqrt(p.X * p.X + p.Y * p.Y), 9);
				Assert.Equal(3.75, p.Z, 9);
			}
		}
	}
}
