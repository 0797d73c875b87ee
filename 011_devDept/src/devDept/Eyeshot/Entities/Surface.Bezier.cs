using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>The cone holding every normal of the surface, set by <see cref="ComputeNormalCone"/>; null when none is known.</summary>
		internal BoundingCone normalCone;

		/// <summary>The control points and their box, set by <see cref="BuildControlHull"/>; null until then.</summary>
		internal ControlHull controlHull;

		/// <summary>The control points of a surface, whose convex hull holds it, and their box.</summary>
		internal sealed class ControlHull
		{
			private readonly Point3D[] points;
			private readonly Point3D min, max;

			internal ControlHull(Point3D[] points)
			{
				this.points = points;
				Utility.ComputeBoundingBox(points, out min, out max);
			}

			/// <summary>The points; center is the middle of their box, min and max its corners.</summary>
			internal Point3D[] PointsAndBox(out Point3D center, out Point3D boxMin, out Point3D boxMax)
			{
				center = new Point3D((min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2);
				boxMin = min;
				boxMax = max;
				return points;
			}
		}

		/// <summary>Sets <see cref="controlHull"/> from the control points.</summary>
		internal void BuildControlHull()
		{
			List<Point3D> points = new List<Point3D>(aejc.Length);
			foreach (Point4D cp in aejc)
				points.Add(cp.Euclid);
			controlHull = new ControlHull(points.ToArray());
		}

		/// <summary>
		/// The surface cut at all its inner knots into Bezier patches (The NURBS Book, A5.7 by
		/// repeated knot insertion), [U piece, V piece], each on its own part of the domain.
		/// </summary>
		internal Surface[,] SplitIntoBezierPatches()
		{
			Surface full = (Surface)Clone();
			full.InsertInnerKnotsU();
			full.SwapUV();
			full.InsertInnerKnotsU();
			full.SwapUV();

			int p = full.degree, q = full.aejd;
			List<double> breaksU = Breaks(full.adkd, p), breaksV = Breaks(full.aejb, q);
			Surface[,] patches = new Surface[breaksU.Count - 1, breaksV.Count - 1];
			for (int i = 0; i < breaksU.Count - 1; i++)
			{
				for (int j = 0; j < breaksV.Count - 1; j++)
				{
					Point4D[,] controlPoints = new Point4D[p + 1, q + 1];
					for (int k = 0; k <= p; k++)
						for (int l = 0; l <= q; l++)
							controlPoints[k, l] = (Point4D)full.aejc[i * p + k, j * q + l].Clone();
					patches[i, j] = new Surface(p, BezierKnots(p, breaksU[i], breaksU[i + 1]), q, BezierKnots(q, breaksV[j], breaksV[j + 1]), controlPoints);
				}
			}
			return patches;
		}

		/// <summary>The distinct knots from the start to the end of the domain.</summary>
		private static List<double> Breaks(double[] knots, int p)
		{
			List<double> breaks = new List<double>();
			for (int i = p; i < knots.Length - p; i++)
				if (breaks.Count == 0 || knots[i] > breaks[breaks.Count - 1])
					breaks.Add(knots[i]);
			return breaks;
		}

		private static double[] BezierKnots(int p, double low, double high)
		{
			double[] knots = new double[2 * p + 2];
			for (int i = 0; i <= p; i++)
			{
				knots[i] = low;
				knots[p + 1 + i] = high;
			}
			return knots;
		}

		/// <summary>Inserts every inner U knot up to multiplicity degree.</summary>
		private void InsertInnerKnotsU()
		{
			List<double> inner = Breaks(adkd, degree);
			for (int b = 1; b < inner.Count - 1; b++)
			{
				double t = inner[b];
				int multiplicity = 0;
				foreach (double k in adkd)
					if (k == t)
						multiplicity++;
				for (int r = multiplicity; r < degree; r++)
					InsertKnotU(t);
			}
		}

		/// <summary>
		/// Sets <see cref="normalCone"/> to a cone holding every normal of the surface. The normal
		/// Su x Sv of a polynomial surface is a combination with weights not below zero of the
		/// cross products of the differences of control points along U with those along V, so
		/// the cone round those cross products holds it. Left null on a rational surface, or when
		/// the cross products do not fit in a cone narrower than a half-space.
		/// </summary>
		internal void ComputeNormalCone()
		{
			normalCone = null;
			foreach (Point4D cp in aejc)
				if (cp.W != aejc[0, 0].W)
					return;

			List<Vector3D> differencesU = new List<Vector3D>(), differencesV = new List<Vector3D>();
			for (int i = 0; i <= LastIndexU(); i++)
			{
				for (int j = 0; j <= LastIndexV(); j++)
				{
					if (i < LastIndexU())
						differencesU.Add(new Vector3D(aejc[i, j].Euclid, aejc[i + 1, j].Euclid));
					if (j < LastIndexV())
						differencesV.Add(new Vector3D(aejc[i, j].Euclid, aejc[i, j + 1].Euclid));
				}
			}

			List<Vector3D> normals = new List<Vector3D>();
			Vector3D sum = new Vector3D(0, 0, 0);
			foreach (Vector3D a in differencesU)
			{
				foreach (Vector3D b in differencesV)
				{
					Vector3D n = Vector3D.Cross(a, b);
					if (!n.Normalize())
						continue;
					normals.Add(n);
					sum += n;
				}
			}
			if (normals.Count == 0 || !sum.Normalize())
				return;

			double halfAngle = 0;
			foreach (Vector3D n in normals)
				halfAngle = Math.Max(halfAngle, Vector3D.AngleBetween(sum, n));
			if (halfAngle >= Math.PI / 2)
				return;

			normalCone = new BoundingCone { Axis = sum, HalfAngle = halfAngle };
		}
	}
}
