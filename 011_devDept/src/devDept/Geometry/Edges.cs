/*
 * Finds which of the four boundary lines of a 2D grid of Point4D control points, read through
 * KnotVectorExtender, collapse to a single point, and stores that point and a pole flag for each.
 * ComputeEdges fills all four slots in one pass. Callers can then read the slots, swap opposite
 * pairs, or deep-copy them.
 */
using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	[Serializable]
	sealed class Edges : ICloneable
	{
		/// <summary>The 4 points of the edges defined in normal order</summary>
		public readonly Point3D[] Points = new Point3D[4];

		/// <summary>
		/// Whether the edge points to the pole, that's the end edges of a cone or sphere
		/// </summary>
		public readonly bool[] Poles = new bool[4];

		/// <summary>
		/// Default constructor
		/// </summary>
		public Edges()
		{
		}

		/// <summary>
		/// Deep copy constructor
		/// </summary>
		public Edges(Edges a)
		{
			// Deep-copies the points so the clone and the source do not share Point3D instances;
			// the pole flags are copied into this instance's own array.
			Points = Utility.DeepCopy(a.Points);
			Array.Copy(a.Poles, Poles, Poles.Length);
		}

		public Point3D GetPoint0()
		{
			return Points[0];
		}

		public void SetPoint0(Point3D v)
		{
			Points[0] = v;
		}

		public Point3D GetPoint1()
		{
			return Points[1];
		}

		public void SetPoint1(Point3D v)
		{
			Points[1] = v;
		}

		public Point3D GetPoint2()
		{
			return Points[2];
		}

		public void SetPoint2(Point3D v)
		{
			Points[2] = v;
		}

		public Point3D GetPoint3()
		{
			return Points[3];
		}

		public void SetPoint3(Point3D v)
		{
			Points[3] = v;
		}

		/// <param name="a">the surface's poles</param>
		/// <param name="tolerance">a tolerance used in the linear approximation process</param>
		public void ComputeEdges(Point4D[,] a, double? tolerance)
		{
			double ln;
			int la = a.GetLength(0);
			int lb = a.GetLength(1);

			// With no tolerance given, the diagonal of the control points' bounding extents is
			// used instead.
			if (tolerance == null)
			{
				Utility.GetPointExtents(a, la, lb, out var min, out var max);
				tolerance = new Size3D(min, max).Diagonal;
			}

			ln = (double)tolerance * Utility.MinDiagonalToGridSizeRatio;

			CalcFrom(a, KnotVectorExtender.Num(a, false) - 1, true, ln, out Points[0], out Poles[0]);
			CalcFrom(a, KnotVectorExtender.Num(a, true) - 1, false, ln, out Points[1], out Poles[1]);
			CalcFrom(a, 0, true, ln, out Points[2], out Poles[2]);
			CalcFrom(a, 0, false, ln, out Points[3], out Poles[3]);
		}

		/// <summary>
		/// Leaves p null and pole false unless every consecutive pair of points along line n lies
		/// within tolerance; p is then the last point visited.
		/// </summary>
		static void CalcFrom(Point4D[,] a, int n, bool append, double tolerance, out Point3D p, out bool pole)
		{
			p = null;
			pole = false;

			bool aligned = true;
			int num = KnotVectorExtender.Num(a, append);
			Point3D p0 = KnotVectorExtender.Get(a, 0, n, append).Euclid;

			for (int i = 1; i < num; ++i)
			{
				Point3D pi = KnotVectorExtender.Get(a, i, n, append).Euclid;
				// Only neighbouring points are compared, so with tolerance 0.1 a line whose points
				// are 0.05 apart passes even if its ends are far apart.
				if (Point3D.Distance(p0, pi) > tolerance)
				{
					aligned = false;
					break;
				}

				p0 = pi;
			}

			if (!aligned)
				return;

			p = p0;
			pole = false;

			// Fewer than three points cannot define the plane below, so the pole flag stays false.
			if (num <= 2)
				return;

			int n1 = n == 0 ? 1 : KnotVectorExtender.Num(a, !append) - 2;

			var plane = new Plane(
				KnotVectorExtender.Get(a, 0, n1, append).Euclid,
				KnotVectorExtender.Get(a, 1, n1, append).Euclid,
				KnotVectorExtender.Get(a, 2, n1, append).Euclid);
			pole = Math.Abs(plane.DistanceTo(p)) < tolerance;

		}

		/// <summary>
		/// Whether any of the edge points is defined
		/// </summary>
		public bool HasPoints()
		{
			return Points[0] != null || Points[1] != null || Points[2] != null || Points[3] != null;
		}

		public void SwapPoints1And3()
		{
			// Points and pole flags are swapped together so each flag stays with its point.
			Utility.Swap(ref Points[1], ref Points[3]);
			Utility.Swap(ref Poles[1], ref Poles[3]);
		}

		public void SwapPoints0And2()
		{
			Utility.Swap(ref Points[0], ref Points[2]);
			Utility.Swap(ref Poles[0], ref Poles[2]);
		}

		public object Clone()
		{
			return new Edges(this);
		}
	}
}
