using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Intersects two surfaces by marching: seeds are found on a grid of the first surface
		/// (projected on the second and brought onto both by alternate projections), and from
		/// each seed not yet passed the crossing is followed both ways along the cross product of
		/// the normals, every step put back on both surfaces, until a domain boundary is met or
		/// the branch closes. Each branch gives a polyline 3D curve (FromBooleanIntersection) and
		/// the matching trims in the (u, v) of each surface (each with its own copy of the edge and
		/// of its surface as owner), added to firstTrims and secondTrims
		/// when withTrims is set (else the 3D curves go to firstTrims). tangents holds the points
		/// of each branch with its direction; firstParam and secondParam the largest parameter
		/// step taken on each surface. False when a step could not be put back on both surfaces.
		/// selfIntersection asks for the crossing of a surface with itself, which is not traced.
		/// </summary>
		internal static bool IntersectSurfaces(Surface first, Surface second, List<ICurve> firstTrims, List<ICurve> secondTrims, double tolerance, bool selfIntersection, out List<PointTangent[]> tangents, out double firstParam, out double secondParam, bool withTrims)
		{
			tangents = new List<PointTangent[]>();
			firstParam = 0;
			secondParam = 0;

			if (selfIntersection)
				return false;

			first.ControlBoundingBox(out Point3D min1, out Point3D max1);
			second.ControlBoundingBox(out Point3D min2, out Point3D max2);
			double size = Math.Max(new Size3D(min1, max1).Diagonal, new Size3D(min2, max2).Diagonal);
			double tol = Math.Max(tolerance, size * Utility.alsn);
			double step = size / 100;
			const int grid = 12;

			List<MarchPoint> seeds = new List<MarchPoint>();
			Interval du = first.DomainU, dv = first.DomainV;
			for (int i = 0; i <= grid; i++)
			{
				for (int j = 0; j <= grid; j++)
				{
					Point3D p = first.PointAt(du.Low + (du.High - du.Low) * i / grid, dv.Low + (dv.High - dv.Low) * j / grid);
					MarchPoint seed = Relax(first, second, p, tol, size / grid);
					if (seed != null && seeds.TrueForAll(other => Point3D.Distance(other.Point, seed.Point) > step))
						seeds.Add(seed);
				}
			}

			bool ok = true;
			List<List<MarchPoint>> branches = new List<List<MarchPoint>>();
			foreach (MarchPoint seed in seeds)
			{
				if (branches.Exists(branch => branch.Exists(q => Point3D.Distance(q.Point, seed.Point) < step)))
					continue;

				List<MarchPoint> forward = March(first, second, seed, step, tol, 1, ref ok);
				List<MarchPoint> branch = March(first, second, seed, step, tol, -1, ref ok);
				branch.Reverse();
				// The closing point of a loop already stands at its start.
				if (!(forward.Count > 1 && Point3D.Distance(forward[forward.Count - 1].Point, seed.Point) <= tol))
					branch.Add(seed);
				branch.AddRange(forward);
				if (branch.Count > 1)
					branches.Add(branch);
			}

			foreach (List<MarchPoint> branch in branches)
			{
				List<Point3D> points = new List<Point3D>(branch.Count);
				List<Point3D> uv = new List<Point3D>(branch.Count);
				List<Point3D> st = new List<Point3D>(branch.Count);
				PointTangent[] withTangents = new PointTangent[branch.Count];
				for (int k = 0; k < branch.Count; k++)
				{
					MarchPoint q = branch[k];
					points.Add(q.Point);
					uv.Add(new Point3D(q.U, q.V, 0));
					st.Add(new Point3D(q.S, q.T, 0));
					Vector3D direction = Direction(first, second, q);
					withTangents[k] = direction == null ? new PointTangent(q.Point.X, q.Point.Y, q.Point.Z) : new PointTangent(q.Point.X, q.Point.Y, q.Point.Z, direction.X, direction.Y, direction.Z);
					if (k > 0)
					{
						firstParam = Math.Max(firstParam, uv[k].DistanceTo(uv[k - 1]));
						secondParam = Math.Max(secondParam, st[k].DistanceTo(st[k - 1]));
					}
				}
				tangents.Add(withTangents);

				Curve edge = new Curve(1, points);
				edge.FromBooleanIntersection = true;
				if (!withTrims)
				{
					firstTrims.Add(edge);
					continue;
				}

				MarchPoint start = branch[0], end = branch[branch.Count - 1];
				// Each trim gets its own edge and owner surface, since callers move each of them once
				// per trim.
				TrimCurve trim1 = new Curve(1, uv).CreateTrimCurve(edge);
				TrimCurve trim2 = new Curve(1, st).CreateTrimCurve((ICurve)edge.Clone());
				trim1.OwnerSurface = (Surface)first.Clone();
				trim2.OwnerSurface = (Surface)second.Clone();
				foreach (TrimCurve trim in new[] { trim1, trim2 })
				{
					trim.StartInitialPoint = new InitialPoint(start.Point.X, start.Point.Y, start.Point.Z, start.U, start.V, start.S, start.T);
					trim.EndInitialPoint = new InitialPoint(end.Point.X, end.Point.Y, end.Point.Z, end.U, end.V, end.S, end.T);
				}
				firstTrims.Add(trim1);
				secondTrims.Add(trim2);
			}

			return ok;
		}

		/// <summary>A point on both surfaces with its parameters (u, v) on the first and (s, t) on the second.</summary>
		private sealed class MarchPoint
		{
			public Point3D Point;
			public double U, V, S, T;
		}

		/// <summary>
		/// Brings p onto both surfaces by alternate projections (at most 30); null when they do
		/// not meet within tol of each other, or when the first projections lie farther apart than
		/// reach.
		/// </summary>
		private static MarchPoint Relax(Surface first, Surface second, Point3D p, double tol, double reach)
		{
			for (int i = 0; i < 30; i++)
			{
				first.Project(p, tol, false, out double u, out double v);
				Point3D onFirst = first.PointAt(u, v);
				second.Project(onFirst, tol, false, out double s, out double t);
				Point3D onSecond = second.PointAt(s, t);
				double gap = Point3D.Distance(onFirst, onSecond);
				if (i == 0 && gap > reach)
					return null;
				if (gap <= tol)
					return new MarchPoint { Point = (onFirst + onSecond) / 2, U = u, V = v, S = s, T = t };
				p = (onFirst + onSecond) / 2;
			}
			return null;
		}

		/// <summary>Unit direction of the crossing at q (the cross product of the normals); null where the surfaces are tangent.</summary>
		private static Vector3D Direction(Surface first, Surface second, MarchPoint q)
		{
			Vector3D direction = Vector3D.Cross(first.NormalAt(q.U, q.V), second.NormalAt(q.S, q.T));
			if (direction.Length < Utility.alsn)
				return null;
			direction.Normalize();
			return direction;
		}

		/// <summary>
		/// Follows the crossing from seed in the given sense (+1 or -1) and gives the points
		/// passed, without the seed. Stops at a domain boundary of either surface, where the branch
		/// comes back to its seed, where the surfaces turn tangent, or after 2000 steps; ok is
		/// cleared when a step cannot be put back on both surfaces.
		/// </summary>
		private static List<MarchPoint> March(Surface first, Surface second, MarchPoint seed, double step, double tol, int sense, ref bool ok)
		{
			List<MarchPoint> points = new List<MarchPoint>();
			MarchPoint current = seed;
			Vector3D previous = null;
			for (int i = 0; i < 2000; i++)
			{
				Vector3D direction = Direction(first, second, current);
				if (direction == null)
					break;
				direction *= sense;
				// The direction is kept turning the same way as the step before.
				if (previous != null && Vector3D.Dot(direction, previous) < 0)
					direction = -direction;

				MarchPoint next = Relax(first, second, current.Point + step * direction, tol, double.MaxValue);
				if (next == null)
				{
					ok = false;
					break;
				}

				bool closes = i > 2 && Point3D.Distance(next.Point, seed.Point) <= step;
				if (closes)
				{
					points.Add(seed);
					break;
				}

				points.Add(next);
				if (OnBoundary(first, next.U, next.V) || OnBoundary(second, next.S, next.T) || Point3D.Distance(next.Point, current.Point) < step / 10)
					break;

				previous = direction;
				current = next;
			}
			return points;
		}

		private static bool OnBoundary(Surface surface, double u, double v)
		{
			Interval du = surface.DomainU, dv = surface.DomainV;
			double eu = (du.High - du.Low) * Utility.alsn, ev = (dv.High - dv.Low) * Utility.alsn;
			return u <= du.Low + eu || u >= du.High - eu || v <= dv.Low + ev || v >= dv.High - ev;
		}
	}
}
