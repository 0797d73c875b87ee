using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Puts every seed point of a face crossing back onto both surfaces (alternate
		/// projections, see <see cref="Relax"/>; onto plane directly when the face is planar) and
		/// renews its (u, v) on surface and (s, t) on target; points that do not settle are
		/// dropped, and of points closer than mergeTolerance only the first is kept.
		/// </summary>
		internal static void RefineInitialPoints(Surface surface, Surface target, Plane plane, double mergeTolerance, List<Point3D> points, double diagonal)
		{
			double tol = Math.Max(diagonal * Utility.alsn, mergeTolerance / 10);
			List<Point3D> kept = new List<Point3D>(points.Count);
			foreach (Point3D item in points)
			{
				InitialPoint point = item as InitialPoint;
				if (point == null)
					continue;

				Point3D start = plane != null ? plane.PointAt(plane.Project(point)) : point;
				MarchPoint settled = Relax(surface, target, start, tol, diagonal);
				if (settled == null)
					continue;

				point.X = settled.Point.X;
				point.Y = settled.Point.Y;
				point.Z = settled.Point.Z;
				point.u = settled.U;
				point.v = settled.V;
				point.s = settled.S;
				point.t = settled.T;

				if (kept.TrueForAll(other => Point3D.Distance(other, point) >= mergeTolerance))
					kept.Add(point);
			}

			points.Clear();
			points.AddRange(kept);
		}

		/// <summary>
		/// Where the point lies along U: on the boundary when its u on surf or its s on tsurface
		/// is within the tolerance (a millionth of approxCrvLen, in 3D) of a domain end, outside
		/// when beyond one, else inside.
		/// </summary>
		internal static PointClassification ClassifyAlongU(InitialPoint point, Surface surf, Surface tsurface, double approxCrvLen)
		{
			PointClassification first = Classify(surf.DomainU, point.u, surf.Evaluate(point.u, point.v, 1)[1, 0], approxCrvLen);
			PointClassification second = Classify(tsurface.DomainU, point.s, tsurface.Evaluate(point.s, point.t, 1)[1, 0], approxCrvLen);
			return Worst(first, second);
		}

		/// <summary>As <see cref="ClassifyAlongU"/>, along V (v on surf, t on tsurface).</summary>
		internal static PointClassification ClassifyAlongV(InitialPoint point, Surface surf, Surface tsurface, double approxCrvLen)
		{
			PointClassification first = Classify(surf.DomainV, point.v, surf.Evaluate(point.u, point.v, 1)[0, 1], approxCrvLen);
			PointClassification second = Classify(tsurface.DomainV, point.t, tsurface.Evaluate(point.s, point.t, 1)[0, 1], approxCrvLen);
			return Worst(first, second);
		}

		private static PointClassification Worst(PointClassification first, PointClassification second)
		{
			if (first == PointClassification.Outside || second == PointClassification.Outside)
				return PointClassification.Outside;
			if (first == PointClassification.OnBoundary || second == PointClassification.OnBoundary)
				return PointClassification.OnBoundary;
			return PointClassification.Inside;
		}

		/// <summary>The parameter tolerance is the 3D one divided by the speed of the surface along the direction.</summary>
		private static PointClassification Classify(Interval domain, double value, Vector3D derivative, double approxCrvLen)
		{
			double speed = derivative.Length;
			double tol = speed > 0 ? approxCrvLen * Utility.alsn / speed : domain.Length * Utility.alsn;
			double low = Math.Min(domain.Low, domain.High), high = Math.Max(domain.Low, domain.High);
			if (value < low - tol || value > high + tol)
				return PointClassification.Outside;
			if (value <= low + tol || value >= high - tol)
				return PointClassification.OnBoundary;
			return PointClassification.Inside;
		}

		/// <summary>
		/// Moves the seed along one parameter of surf (u when alongU, else v; the other one
		/// fixed, as on the iso trim the seed was found on) until surf meets tsurface there, by
		/// steps of the gap to tsurface along the derivative of that direction, and adds it to
		/// list. A seed on the boundary is only put onto tsurface. Points with a negative status
		/// are skipped; unless single (no edge, or a seam, whose two sides are both wanted) a
		/// seed already in list within tolerance is not added again.
		/// </summary>
		internal static void TraceInitialPoint(InitialPoint point, Surface surf, Surface tsurface, List<Point3D> list, double approxCrvLen, bool alongU, bool onBoundary, bool single)
		{
			if (point.Status < 0)
				return;

			double tol = approxCrvLen * Utility.alsn;
			double u = point.u, v = point.v, s = point.s, t = point.t;
			Point3D onSurf = surf.PointAt(u, v);
			if (!onBoundary)
			{
				Interval domain = alongU ? surf.DomainU : surf.DomainV;
				for (int i = 0; i < 30; i++)
				{
					onSurf = surf.PointAt(u, v);
					tsurface.RefineInversion(onSurf, ref s, ref t, true);
					Vector3D gap = new Vector3D(onSurf, tsurface.PointAt(s, t));
					if (gap.Length <= tol)
						break;

					Vector3D[,] ders = surf.Evaluate(u, v, 1);
					Vector3D direction = alongU ? ders[1, 0] : ders[0, 1];
					double speed2 = Vector3D.Dot(direction, direction);
					if (speed2 < Utility.alsn * Utility.alsn)
						break;

					// Only the part of the gap along the iso direction can be closed by moving on it.
					double step = Vector3D.Dot(gap, direction) / speed2;
					if (alongU)
						u = Math.Max(domain.Low, Math.Min(domain.High, u + step));
					else
						v = Math.Max(domain.Low, Math.Min(domain.High, v + step));
				}
			}
			else
			{
				tsurface.RefineInversion(onSurf, ref s, ref t, true);
			}

			point.u = u;
			point.v = v;
			point.s = s;
			point.t = t;
			onSurf = surf.PointAt(u, v);
			point.X = onSurf.X;
			point.Y = onSurf.Y;
			point.Z = onSurf.Z;
			point.onFaceBoundary |= onBoundary;

			if (!single && list.Exists(other => Point3D.Distance(other, point) <= tol))
				return;

			list.Add(point);
		}

		/// <summary>
		/// Snaps the seed's parameters on surface ((u, v) for the first surface, (s, t) for the
		/// second) onto a domain end within tolerance (see <see cref="Classify"/>) and clamps them
		/// into the domain.
		/// </summary>
		internal static void SnapInitialPoint(InitialPoint point, Surface surface, bool isPoint1, double approxCrvLen)
		{
			double a = isPoint1 ? point.u : point.s;
			double b = isPoint1 ? point.v : point.t;
			Vector3D[,] ders = surface.Evaluate(a, b, 1);
			a = Snap(surface.DomainU, a, ders[1, 0], approxCrvLen);
			b = Snap(surface.DomainV, b, ders[0, 1], approxCrvLen);
			if (isPoint1)
			{
				point.u = a;
				point.v = b;
			}
			else
			{
				point.s = a;
				point.t = b;
			}
		}

		private static double Snap(Interval domain, double value, Vector3D derivative, double approxCrvLen)
		{
			double low = Math.Min(domain.Low, domain.High), high = Math.Max(domain.Low, domain.High);
			double speed = derivative.Length;
			double tol = speed > 0 ? approxCrvLen * Utility.alsn / speed : domain.Length * Utility.alsn;
			if (value <= low + tol)
				return low;
			if (value >= high - tol)
				return high;
			return value;
		}

		/// <summary>
		/// Adds the traced seeds to pointsSorted. With orderByGeometryPos they are ordered along
		/// the chord of the two seeds farthest apart (offset, the shift of the working frame,
		/// moves them all alike and so leaves the order as it is); seeds closer than a millionth
		/// of approxCrvLen to one already added are left out.
		/// </summary>
		internal static void SortInitialPoints(Surface surf, Surface tsurface, double approxCrvLen, List<Point3D> points, Vector3D offset, bool orderByGeometryPos, ref List<Point3D> pointsSorted)
		{
			if (pointsSorted == null)
				pointsSorted = new List<Point3D>(points.Count);

			List<Point3D> ordered = new List<Point3D>(points);
			if (orderByGeometryPos && ordered.Count > 1)
			{
				Point3D a = ordered[0], b = ordered[0];
				double best = -1;
				for (int i = 0; i < ordered.Count; i++)
				{
					for (int j = i + 1; j < ordered.Count; j++)
					{
						double d = Point3D.Distance(ordered[i], ordered[j]);
						if (d > best)
						{
							best = d;
							a = ordered[i];
							b = ordered[j];
						}
					}
				}

				Vector3D chord = new Vector3D(a, b);
				// Keys are measured from the seed a; any other origin would shift them all alike.
				// A stable sort, so seeds at one position keep their order.
				List<KeyValuePair<double, Point3D>> keyed = new List<KeyValuePair<double, Point3D>>(ordered.Count);
				foreach (Point3D p in ordered)
					keyed.Add(new KeyValuePair<double, Point3D>(Vector3D.Dot(new Vector3D(a, p), chord), p));
				ordered.Clear();
				foreach (KeyValuePair<double, Point3D> pair in System.Linq.Enumerable.OrderBy(keyed, k => k.Key))
					ordered.Add(pair.Value);
			}

			double tol = approxCrvLen * Utility.alsn;
			foreach (Point3D p in ordered)
			{
				if (pointsSorted.Exists(other => Point3D.Distance(other, p) <= tol))
					continue;
				pointsSorted.Add(p);
			}
		}

		/// <summary>
		/// Gives match the parameters (u, v) and (s, t) and the crossing direction there: the
		/// cross product of the normals of the two surfaces (from their first derivatives du1,
		/// dv1 and du2, dv2), unless direction is given, times sense. The tangent-edge mark of
		/// source is copied.
		/// </summary>
		internal static void SetInitialPointDerivatives(InitialPoint match, double u, double v, double s, double t, Vector3D direction, double sense, InitialPoint source, Vector3D du1, Vector3D dv1, Vector3D du2, Vector3D dv2)
		{
			match.u = u;
			match.v = v;
			match.s = s;
			match.t = t;

			if (direction == null)
			{
				direction = Vector3D.Cross(Vector3D.Cross(du1, dv1), Vector3D.Cross(du2, dv2));
				if (direction.Length > Utility.alsn)
					direction.Normalize();
			}

			match.Tangent = sense * direction;
			if (source != null)
				match.OnTangentEdge = source.OnTangentEdge;
		}
	}
}
