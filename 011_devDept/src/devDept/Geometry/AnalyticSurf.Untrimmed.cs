using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public abstract partial class AnalyticSurf
	{
		/// <summary>Points taken on each trim to find the part of the surface the trims span.</summary>
		private const int TrimSamples = 16;

		/// <summary>
		/// The NURBS form of the surface, untrimmed: a NURBS surface as it is; a plane over the box
		/// of the trims; a cylinder or cone between the lowest and highest trim points along the
		/// axis, a sphere, torus or surface of revolution as a whole turn (U the angle from the
		/// plane's X axis, V along the revolved curve); an extrusion over the span of the trims
		/// along its direction. With sense false the V direction is reversed, so the normal turns
		/// over. other is the same surface with the seam of a revolution half a turn further on
		/// (a copy for the other kinds).
		/// </summary>
		public Surface GetUntrimmed(ICurve[] trims, bool sense, out Surface other)
		{
			Surface result = Untrimmed(trims, 0);
			bool revolution = this is PlanarSurf && GetType() != typeof(PlanarSurf);
			other = revolution ? Untrimmed(trims, Math.PI) : (Surface)result.Clone();
			if (!sense)
			{
				ReverseV(result);
				ReverseV(other);
			}
			return result;
		}

		private Surface Untrimmed(ICurve[] trims, double startAngle)
		{
			switch (this)
			{
				case NurbsSurf nurbs:
					Point4D[,] cps = new Point4D[nurbs.ControlPoints.GetLength(0), nurbs.ControlPoints.GetLength(1)];
					for (int i = 0; i < cps.GetLength(0); i++)
						for (int j = 0; j < cps.GetLength(1); j++)
							cps[i, j] = (Point4D)nurbs.ControlPoints[i, j].Clone();
					return new Surface(nurbs.DegreeU, (double[])nurbs.KnotVectorU.Clone(), nurbs.DegreeV, (double[])nurbs.KnotVectorV.Clone(), cps);

				case TabulatedSurf tabulated:
				{
					Curve directrix = tabulated.Directrix.GetNurbsForm();
					Vector3D g = tabulated.Generatrix;
					double low = 0, high = 1;
					foreach (Point3D p in TrimPoints(trims))
					{
						double h = Vector3D.Dot(new Vector3D(directrix.StartPoint, p), g) / Vector3D.Dot(g, g);
						low = Math.Min(low, h);
						high = Math.Max(high, h);
					}
					Point4D[] row = directrix.ControlPoints;
					Point4D[,] grid = new Point4D[row.Length, 2];
					for (int i = 0; i < row.Length; i++)
					{
						Point3D p = row[i].Euclid;
						grid[i, 0] = Weighted(p + g * low, row[i].W);
						grid[i, 1] = Weighted(p + g * high, row[i].W);
					}
					return new Surface(directrix.Degree, (double[])directrix.KnotVector.Clone(), 1, new double[] { 0, 0, 1, 1 }, grid);
				}

				case SphericalSurf sphere:
				{
					Plane f = sphere.Plane;
					ArcPoints(f.Origin, f.AxisX, f.AxisZ, sphere.Radius, -Math.PI / 2, Math.PI, out Point4D[] gen, out double[] knots);
					return Revolve(gen, 2, knots, f, startAngle);
				}

				case ConicalSurf cone:
				{
					Plane f = cone.Plane;
					AxisRange(trims, f, out double low, out double high);
					double tan = Math.Tan(cone.HalfAngle);
					Point4D[] gen =
					{
						new Point4D(f.Origin + f.AxisX * (cone.Radius + low * tan) + f.AxisZ * low),
						new Point4D(f.Origin + f.AxisX * (cone.Radius + high * tan) + f.AxisZ * high)
					};
					return Revolve(gen, 1, new double[] { 0, 0, 1, 1 }, f, startAngle);
				}

				case CylindricalSurf cylinder:
				{
					Plane f = cylinder.Plane;
					AxisRange(trims, f, out double low, out double high);
					Point4D[] gen =
					{
						new Point4D(f.Origin + f.AxisX * cylinder.Radius + f.AxisZ * low),
						new Point4D(f.Origin + f.AxisX * cylinder.Radius + f.AxisZ * high)
					};
					return Revolve(gen, 1, new double[] { 0, 0, 1, 1 }, f, startAngle);
				}

				case ToroidalSurf torus:
				{
					Plane f = torus.Plane;
					ArcPoints(f.Origin + f.AxisX * torus.MajorRadius, f.AxisX, f.AxisZ, torus.MinorRadius, 0, 2 * Math.PI, out Point4D[] gen, out double[] knots);
					return Revolve(gen, 2, knots, f, startAngle);
				}

				case RevolvedSurf revolved:
				{
					Curve generatrix = revolved.Generatrix.GetNurbsForm();
					return Revolve(generatrix.ControlPoints, generatrix.Degree, generatrix.KnotVector, revolved.Plane, startAngle);
				}

				case PlanarSurf plane:
				{
					List<Point3D> points = TrimPoints(trims);
					Point3D min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue), max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
					foreach (Point3D p in points)
					{
						min = new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
						max = new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
					}
					Surface s = Surface.CreateTrimmedSurface(plane.Plane, min, max);
					return new PlanarSurface(s.DegreeU, s.KnotVectorU, s.DegreeV, s.KnotVectorV, s.ControlPoints, (Plane)plane.Plane.Clone());
				}
			}
			throw new NotSupportedException(GetType().Name);
		}

		/// <summary>Evenly spaced points on every trim, ends included.</summary>
		private static List<Point3D> TrimPoints(ICurve[] trims)
		{
			List<Point3D> points = new List<Point3D>();
			foreach (ICurve trim in trims ?? new ICurve[0])
			{
				Interval d = trim.Domain;
				for (int i = 0; i <= TrimSamples; i++)
					points.Add(trim.PointAt(d.ParameterAt((double)i / TrimSamples)));
			}
			return points;
		}

		/// <summary>The lowest and highest trim points along the Z axis of frame (0 and 1 with no trims).</summary>
		private static void AxisRange(ICurve[] trims, Plane frame, out double low, out double high)
		{
			low = double.MaxValue;
			high = double.MinValue;
			foreach (Point3D p in TrimPoints(trims))
			{
				double h = frame.DistanceTo(p);
				low = Math.Min(low, h);
				high = Math.Max(high, h);
			}
			if (low > high)
			{
				low = 0;
				high = 1;
			}
		}

		private static Point4D Weighted(Point3D p, double w)
		{
			return new Point4D(p.X * w, p.Y * w, p.Z * w, w);
		}

		/// <summary>
		/// The rational quadratic arc of a circle (The NURBS Book, A7.1): centre, the axes of its
		/// plane, radius, start angle from xAxis towards yAxis, and sweep.
		/// </summary>
		private static void ArcPoints(Point3D center, Vector3D xAxis, Vector3D yAxis, double radius, double start, double sweep, out Point4D[] points, out double[] knots)
		{
			int arcs = (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9);
			double step = sweep / arcs, w1 = Math.Cos(step / 2);
			points = new Point4D[2 * arcs + 1];
			knots = new double[2 * arcs + 4];
			for (int k = 0; k <= 2 * arcs; k++)
			{
				double angle = start + step * k / 2;
				bool middle = k % 2 == 1;
				double r = middle ? radius / w1 : radius;
				Point3D p = center + xAxis * (r * Math.Cos(angle)) + yAxis * (r * Math.Sin(angle));
				points[k] = Weighted(p, middle ? w1 : 1);
			}
			for (int i = 0; i < 3; i++)
				knots[knots.Length - 1 - i] = 1;
			for (int a = 1; a < arcs; a++)
				knots[2 * a + 1] = knots[2 * a + 2] = (double)a / arcs;
		}

		/// <summary>
		/// The surface of revolution of a curve about the Z axis of frame, a whole turn from
		/// startAngle (The NURBS Book, A8.1): U the angle, V along the curve.
		/// </summary>
		private static Surface Revolve(Point4D[] generatrix, int degree, double[] knots, Plane frame, double startAngle)
		{
			ArcPoints(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, 1, startAngle, 2 * Math.PI, out Point4D[] unit, out double[] knotsU);
			Point4D[,] grid = new Point4D[unit.Length, generatrix.Length];
			for (int j = 0; j < generatrix.Length; j++)
			{
				Point3D p = generatrix[j].Euclid;
				double h = frame.DistanceTo(p);
				Point3D o = frame.Origin + frame.AxisZ * h;
				Vector3D x = new Vector3D(o, p);
				double r = x.Length;
				if (r > 0)
					x = x / r;
				else
					x = frame.AxisX;
				Vector3D y = Vector3D.Cross(frame.AxisZ, x);
				for (int i = 0; i < unit.Length; i++)
				{
					Point3D c = unit[i].Euclid;
					Point3D q = o + x * (r * c.X) + y * (r * c.Y);
					grid[i, j] = Weighted(q, unit[i].W * generatrix[j].W);
				}
			}
			return new Surface(2, knotsU, degree, (double[])knots.Clone(), grid);
		}

		/// <summary>Reverses the V direction of a surface: its knots and its control point columns.</summary>
		private static void ReverseV(Surface surface)
		{
			KnotVectorExtender.Reverse(surface.KnotVectorV);
			Point4D[,] cps = surface.ControlPoints;
			int n = cps.GetLength(1);
			for (int i = 0; i < cps.GetLength(0); i++)
			{
				for (int j = 0; j < n / 2; j++)
				{
					Point4D t = cps[i, j];
					cps[i, j] = cps[i, n - 1 - j];
					cps[i, n - 1 - j] = t;
				}
			}
		}
	}
}
