using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Grid steps a side of the domain on which the planar crossing is traced.</summary>
		private const int PlanarGridSteps = 64;

		/// <summary>
		/// Intersects a surface with a planar surface lying on plane. The crossing is traced on a
		/// grid of the surface domain by the sign of the distance from the plane (marching squares),
		/// its points brought onto the plane by Newton steps, and each chain given back as a
		/// <see cref="TrimCurve"/> on each surface whose <see cref="TrimCurve.Edge"/> is the 3D curve.
		/// A trim runs along the cross product of the surface normal and the plane normal, against it
		/// with invertTrimmingCurves. Returns true when the shortcut cannot be taken (the surface lies
		/// on the plane), false when the trims were found (possibly none).
		/// </summary>
		public static bool IntersectPlanar(Surface surface, Surface planar, Plane plane, bool invertTrimmingCurves, double tolerance, out ICurve[] trims, out ICurve[] planarTrims)
		{
			trims = new ICurve[0];
			planarTrims = new ICurve[0];
			if (plane == null && planar is PlanarSurface ps)
				plane = ps.Plane;
			if (plane == null && !planar.IsPlanar(tolerance, out plane))
				return true;

			Interval du = surface.DomainU, dv = surface.DomainV;
			int n = PlanarGridSteps;
			double[,] f = new double[n + 1, n + 1];
			bool allOn = true;
			for (int i = 0; i <= n; i++)
			{
				for (int j = 0; j <= n; j++)
				{
					double d = plane.DistanceTo(surface.PointAt(du.ParameterAt((double)i / n), dv.ParameterAt((double)j / n)));
					if (Math.Abs(d) > tolerance)
						allOn = false;
					// An exact zero is nudged so each grid node has a side.
					f[i, j] = d == 0 ? 1e-300 : d;
				}
			}
			if (allOn)
				return true;

			List<List<Point2D>> chains = MarchPlaneCrossing(f, du, dv, n);
			List<ICurve> onSurface = new List<ICurve>(), onPlanar = new List<ICurve>();
			foreach (List<Point2D> chain in chains)
			{
				List<Point3D> uv = new List<Point3D>(), xyz = new List<Point3D>(), st = new List<Point3D>();
				foreach (Point2D p in chain)
				{
					double u = p.X, v = p.Y;
					surface.SnapToPlane(plane, ref u, ref v);
					Point3D q = surface.PointAt(u, v);
					if (xyz.Count > 0 && Point3D.Distance(q, xyz[xyz.Count - 1]) <= tolerance * 1e-3)
						continue;
					planar.Project(q, tolerance, false, out double s, out double t);
					uv.Add(new Point3D(u, v, 0));
					xyz.Add(q);
					st.Add(new Point3D(s, t, 0));
				}
				if (xyz.Count < 2)
					continue;

				// Orientation: along n(surface) x n(plane) at the middle of the chain.
				int mid = xyz.Count / 2;
				Vector3D along = new Vector3D(xyz[Math.Max(0, mid - 1)], xyz[Math.Min(xyz.Count - 1, mid + 1)]);
				Vector3D direction = Vector3D.Cross(surface.NormalAt(uv[mid].X, uv[mid].Y), plane.AxisZ);
				if ((along * direction < 0) != invertTrimmingCurves)
				{
					uv.Reverse();
					xyz.Reverse();
					st.Reverse();
				}

				Curve edge = new Curve(1, xyz);
				TrimCurve first = new Curve(1, uv).CreateTrimCurve(edge);
				first.OwnerSurface = surface;
				TrimCurve second = new Curve(1, st).CreateTrimCurve((ICurve)edge.Clone());
				second.OwnerSurface = planar;
				onSurface.Add(first);
				onPlanar.Add(second);
			}
			trims = onSurface.ToArray();
			planarTrims = onPlanar.ToArray();
			return false;
		}

		/// <summary>
		/// Newton steps on the signed distance d(u, v) from plane along its gradient, which bring a
		/// point near the crossing onto it, kept inside the domain.
		/// </summary>
		private void SnapToPlane(Plane plane, ref double u, ref double v)
		{
			Interval du = DomainU, dv = DomainV;
			double hu = 1e-7 * du.Length, hv = 1e-7 * dv.Length;
			for (int it = 0; it < 8; it++)
			{
				double d = plane.DistanceTo(PointAt(u, v));
				double u0 = Math.Max(du.Low, u - hu), u1 = Math.Min(du.High, u + hu), v0 = Math.Max(dv.Low, v - hv), v1 = Math.Min(dv.High, v + hv);
				double gu = (plane.DistanceTo(PointAt(u1, v)) - plane.DistanceTo(PointAt(u0, v))) / (u1 - u0);
				double gv = (plane.DistanceTo(PointAt(u, v1)) - plane.DistanceTo(PointAt(u, v0))) / (v1 - v0);
				double g2 = gu * gu + gv * gv;
				if (g2 < 1e-30)
					break;
				u = Math.Max(du.Low, Math.Min(du.High, u - d * gu / g2));
				v = Math.Max(dv.Low, Math.Min(dv.High, v - d * gv / g2));
				if (Math.Abs(d) < 1e-12)
					break;
			}
		}

		/// <summary>
		/// Marching squares on the node values f over the grid of the domain: the crossings of the
		/// cell sides where f changes sign, joined cell by cell into chains of (u, v) points. A
		/// saddle cell is split by the sign of its centre.
		/// </summary>
		private static List<List<Point2D>> MarchPlaneCrossing(double[,] f, Interval du, Interval dv, int n)
		{
			// A crossing is keyed by its cell side: (i, j, 0) the side from node (i, j) along u,
			// (i, j, 1) the side along v.
			Dictionary<long, Point2D> points = new Dictionary<long, Point2D>();
			Dictionary<long, List<long>> links = new Dictionary<long, List<long>>();

			Func<int, int, int, long> key = (i, j, dir) => ((long)i * (n + 2) + j) * 2 + dir;
			Func<int, int, int, long> crossing = (i, j, dir) =>
			{
				long k = key(i, j, dir);
				if (!points.ContainsKey(k))
				{
					int i2 = dir == 0 ? i + 1 : i, j2 = dir == 0 ? j : j + 1;
					double a = f[i, j], b = f[i2, j2], r = a / (a - b);
					double x = (i + (i2 - i) * r) / n, y = (j + (j2 - j) * r) / n;
					points[k] = new Point2D(du.ParameterAt(x), dv.ParameterAt(y));
				}
				return k;
			};
			Action<long, long> link = (a, b) =>
			{
				if (!links.TryGetValue(a, out List<long> la)) links[a] = la = new List<long>();
				if (!links.TryGetValue(b, out List<long> lb)) links[b] = lb = new List<long>();
				la.Add(b);
				lb.Add(a);
			};

			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j < n; j++)
				{
					// Sides in order round the cell: bottom, right, top, left.
					List<long> cuts = new List<long>(4);
					if (f[i, j] * f[i + 1, j] < 0) cuts.Add(crossing(i, j, 0));
					if (f[i + 1, j] * f[i + 1, j + 1] < 0) cuts.Add(crossing(i + 1, j, 1));
					if (f[i, j + 1] * f[i + 1, j + 1] < 0) cuts.Add(crossing(i, j + 1, 0));
					if (f[i, j] * f[i, j + 1] < 0) cuts.Add(crossing(i, j, 1));

					if (cuts.Count == 2)
					{
						link(cuts[0], cuts[1]);
					}
					else if (cuts.Count == 4)
					{
						double centre = 0.25 * (f[i, j] + f[i + 1, j] + f[i, j + 1] + f[i + 1, j + 1]);
						// Join the sides round the corner whose sign differs from the centre.
						if (centre * f[i, j] < 0)
						{
							link(cuts[3], cuts[0]);
							link(cuts[1], cuts[2]);
						}
						else
						{
							link(cuts[0], cuts[1]);
							link(cuts[2], cuts[3]);
						}
					}
				}
			}

			List<List<Point2D>> chains = new List<List<Point2D>>();
			HashSet<long> used = new HashSet<long>();
			// Open chains start at an end (a crossing with one link); closed ones anywhere.
			foreach (bool openPass in new[] { true, false })
			{
				foreach (KeyValuePair<long, List<long>> start in links)
				{
					if (used.Contains(start.Key) || (openPass && start.Value.Count != 1))
						continue;
					List<Point2D> chain = new List<Point2D>();
					long previous = -1, current = start.Key;
					while (true)
					{
						used.Add(current);
						chain.Add(points[current]);
						long next = -1;
						foreach (long k in links[current])
						{
							if (k != previous && !used.Contains(k))
							{
								next = k;
								break;
							}
						}
						if (next < 0)
						{
							// A closed chain ends on its first point.
							if (!openPass && links[current].Contains(start.Key) && chain.Count > 2)
								chain.Add(points[start.Key]);
							break;
						}
						previous = current;
						current = next;
					}
					chains.Add(chain);
				}
			}
			return chains;
		}

		/// <summary>
		/// The hits of a line on the surface that fall inside its trimming or on it, as
		/// <see cref="InitialPoint"/>s with (s, t) the surface parameters and u the line parameter.
		/// </summary>
		public IEnumerable<InitialPoint> IntersectWith(Line ray, double tolerance)
		{
			Region region = Trimming;
			double uvTolerance = GetTrimmingBoxSize().Diagonal * 1e-6;
			foreach (double[] hit in devDept.SurfaceIntersector.FindHits(ray, this, null, tolerance))
			{
				Point3D uv = new Point3D(hit[1], hit[2], 0);
				if (!region.IsPointInside(uv) && !region.IsPointOnContour(uv, uvTolerance))
					continue;
				Point3D p = PointAt(hit[1], hit[2]);
				yield return new InitialPoint(p.X, p.Y, p.Z, hit[0], 0, hit[1], hit[2]);
			}
		}

		/// <summary>
		/// True when the surface crosses plane along the trim: at one of the points at a quarter, the
		/// middle and three quarters of the trim the surface normal is not parallel to the plane
		/// normal (false when the surface only touches the plane there).
		/// </summary>
		public bool IntersectsPlane(Plane plane, TrimCurve trim)
		{
			Interval domain = trim.Domain;
			foreach (double r in new[] { 0.25, 0.5, 0.75 })
			{
				Point3D uv = trim.PointAt(domain.ParameterAt(r));
				Vector3D normal = NormalAt(uv.X, uv.Y);
				normal.Normalize();
				if (Math.Abs(normal * plane.AxisZ) < 1 - 1e-6)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Seeds on the crossing of two surfaces one of which is planar: the middle point of each
		/// branch of the crossing found by <see cref="IntersectPlanar"/>, given by its place and its
		/// (u, v) on first. None when neither surface is planar within tolerance or both lie on
		/// one plane.
		/// </summary>
		public static List<PointUv> GetIntersectionCurvePointsBetweenPlanarAndNonPlanar(Surface first, Surface second, double tolerance)
		{
			List<PointUv> seeds = new List<PointUv>();
			ICurve[] onFirst;
			bool noCurves;
			if (second.IsPlanar(tolerance, out Plane plane))
				noCurves = IntersectPlanar(first, second, plane, false, tolerance, out onFirst, out _);
			else if (first.IsPlanar(tolerance, out plane))
				noCurves = IntersectPlanar(second, first, plane, false, tolerance, out _, out onFirst);
			else
				return seeds;
			if (noCurves)
				return seeds;

			foreach (ICurve trim in onFirst)
			{
				Point3D uv = trim.PointAt(trim.Domain.Mid);
				Point3D p = first.PointAt(uv.X, uv.Y);
				seeds.Add(new PointUv(p.X, p.Y, p.Z, uv.X, uv.Y));
			}
			return seeds;
		}
	}
}
