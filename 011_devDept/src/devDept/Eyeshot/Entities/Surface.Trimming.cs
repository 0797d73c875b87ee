using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>Box of the trimming loops stored by <see cref="RefreshTrimming"/>; null when not known.</summary>
		private Point3D[] trimmingBox;

		/// <summary>
		/// The trimming loops of the surface in its (u, v) parameter plane, outer loop first, each
		/// made of <see cref="TrimCurve"/> pieces carrying the 3D edge they follow. A surface never
		/// trimmed is bounded by its whole domain.
		/// </summary>
		public Region Trimming
		{
			get
			{
				if (trimming == null)
					Untrim();
				return trimming;
			}
			set
			{
				trimming = value;
				trimmingBox = null;
			}
		}

		/// <summary>
		/// The box of the trimming loops in the parameter plane, as its min and max corners (z = 0).
		/// </summary>
		public Point3D[] TrimmingBounds
		{
			get
			{
				double uMin = double.MaxValue, vMin = double.MaxValue, uMax = double.MinValue, vMax = double.MinValue;
				foreach (ICurve contour in Trimming.ContourList)
				{
					foreach (ICurve c in contour.GetIndividualCurves())
					{
						Point3D[] points = c is Curve nurbs ? ControlPointsOf(nurbs) : new[] { c.StartPoint, c.EndPoint };
						foreach (Point3D p in points)
						{
							uMin = Math.Min(uMin, p.X);
							uMax = Math.Max(uMax, p.X);
							vMin = Math.Min(vMin, p.Y);
							vMax = Math.Max(vMax, p.Y);
						}
					}
				}
				if (uMin > uMax)
				{
					Interval du = DomainU, dv = DomainV;
					return new[] { new Point3D(du.Low, dv.Low, 0), new Point3D(du.High, dv.High, 0) };
				}
				return new[] { new Point3D(uMin, vMin, 0), new Point3D(uMax, vMax, 0) };
			}
		}

		/// <summary>The Euclidean control points of a curve, which hold the curve in their hull.</summary>
		private static Point3D[] ControlPointsOf(Curve curve)
		{
			Point4D[] cps = curve.ControlPoints;
			Point3D[] points = new Point3D[cps.Length];
			for (int i = 0; i < cps.Length; i++)
				points[i] = cps[i].Euclid;
			return points;
		}

		/// <summary>
		/// Stores the box of the trimming loops of a surface whose trimming was just set, and has its
		/// tessellation made again.
		/// </summary>
		public static void RefreshTrimming(Surface surface, Point3D[] bounds)
		{
			surface.trimmingBox = new[] { (Point3D)bounds[0].Clone(), (Point3D)bounds[1].Clone() };
			surface.RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>The size of the box of the trimming loops in the parameter plane.</summary>
		public Size3D GetTrimmingBoxSize()
		{
			Point3D[] box = trimmingBox ?? TrimmingBounds;
			return new Size3D(box[0], box[1]);
		}

		/// <summary>
		/// Drops the trimming: the surface is bounded again by its domain rectangle, run
		/// counter-clockwise (v low, u high, v high, u low), each side with its boundary curve.
		/// </summary>
		public void Untrim()
		{
			trimming = DomainRegion();
			trimmingBox = null;
		}

		/// <summary>The domain rectangle as trimming region, as <see cref="Untrim"/> sets it.</summary>
		private Region DomainRegion()
		{
			Interval du = DomainU, dv = DomainV;
			Point3D[] corners =
			{
				new Point3D(du.Low, dv.Low, 0), new Point3D(du.High, dv.Low, 0),
				new Point3D(du.High, dv.High, 0), new Point3D(du.Low, dv.High, 0)
			};
			ICurve[] edges = { BoundaryCurve(false, false), BoundaryCurve(true, true), BoundaryCurve(false, true), BoundaryCurve(true, false) };
			List<ICurve> sides = new List<ICurve>(4);
			for (int i = 0; i < 4; i++)
			{
				ICurve edge = edges[i];
				// The top and left sides run against their boundary curves' direction.
				if (i >= 2)
					edge.Reverse();
				TrimCurve side = new Curve(1, corners[i], corners[(i + 1) % 4]).CreateTrimCurve(edge, i);
				side.OwnerSurface = this;
				sides.Add(side);
			}
			return new Region(new ICurve[] { new CompositeCurve(sides) }, Plane.XY);
		}

		/// <summary>
		/// A boundary curve of the surface, exact: the first or last row of control points with the
		/// knots of that direction. alongV false gives the curve along U at v low (high false) or
		/// v high; true the curve along V at u low or u high.
		/// </summary>
		private Curve BoundaryCurve(bool alongV, bool high)
		{
			int count = alongV ? CountV() : CountU();
			Point4D[] cps = new Point4D[count];
			for (int k = 0; k < count; k++)
			{
				Point4D p = alongV ? aejc[high ? LastIndexU() : 0, k] : aejc[k, high ? LastIndexV() : 0];
				cps[k] = (Point4D)p.Clone();
			}
			return alongV ? new Curve(aejd, (double[])aejb.Clone(), cps) : new Curve(degree, (double[])adkd.Clone(), cps);
		}

		/// <summary>
		/// True when every control point lies within tol of one plane (the plane of the largest
		/// triangle of control points, which is given back); then the whole surface lies on it.
		/// </summary>
		public bool IsPlanar(double tol, out Plane plane)
		{
			plane = null;
			List<Point3D> points = new List<Point3D>(aejc.Length);
			foreach (Point4D cp in aejc)
				points.Add(cp.Euclid);

			int step = Math.Max(1, points.Count / 64);
			Point3D first = points[0];
			int bestI = -1, bestJ = -1;
			double maxArea = 0;
			for (int i = 1; i < points.Count; i += step)
			{
				Vector3D a = new Vector3D(first, points[i]);
				for (int j = i + 1; j < points.Count; j += step)
				{
					double area = Vector3D.Cross(a, new Vector3D(first, points[j])).Length;
					if (area > maxArea)
					{
						maxArea = area;
						bestI = i;
						bestJ = j;
					}
				}
			}
			if (bestI < 0 || maxArea <= tol * tol)
				return false;

			Vector3D normal = Vector3D.Cross(new Vector3D(first, points[bestI]), new Vector3D(first, points[bestJ]));
			normal.Normalize();
			Plane candidate = new Plane(first, normal);
			foreach (Point3D p in points)
			{
				if (Math.Abs(candidate.DistanceTo(p)) > tol)
					return false;
			}
			plane = candidate;
			return true;
		}

		/// <summary>
		/// A bilinear planar surface on plane covering the box (min, max) seen along the plane normal,
		/// that knows its plane.
		/// </summary>
		public static PlanarSurface CreatePlanarSurface(Plane plane, Point3D min, Point3D max)
		{
			Surface s = CreateTrimmedSurface(plane, min, max);
			return new PlanarSurface(s.degree, s.adkd, s.aejd, s.aejb, s.aejc, (Plane)plane.Clone());
		}

		/// <summary>The ruled surface between two curves, taken in their NURBS form.</summary>
		public static Surface Ruled(ICurve first, ICurve second)
		{
			return Ruled(first as Curve ?? first.GetNurbsForm(), second as Curve ?? second.GetNurbsForm());
		}

		/// <summary>Moves the control points of a surface by a vector.</summary>
		public static void TranslateSurface(Surface surface, Vector3D delta)
		{
			Translation move = new Translation(delta);
			foreach (Point4D cp in surface.aejc)
				cp.TransformBy(move);
		}

		/// <summary>
		/// A copy of the surface trimmed to the rectangle of its domain whose points fall in the box
		/// (min, max) grown by tolerance, found on a 32 x 32 grid and padded by one grid step; the
		/// sides are lifted onto the surface within tolerance. A copy as it is when no grid point
		/// falls in the box.
		/// </summary>
		public Surface ClipToBox(Point3D min, Point3D max, double tolerance)
		{
			const int n = 32;
			Interval du = DomainU, dv = DomainV;
			int iMin = n + 1, iMax = -1, jMin = n + 1, jMax = -1;
			for (int i = 0; i <= n; i++)
			{
				for (int j = 0; j <= n; j++)
				{
					Point3D p = PointAt(du.ParameterAt((double)i / n), dv.ParameterAt((double)j / n));
					if (p.X < min.X - tolerance || p.Y < min.Y - tolerance || p.Z < min.Z - tolerance ||
						p.X > max.X + tolerance || p.Y > max.Y + tolerance || p.Z > max.Z + tolerance)
						continue;
					iMin = Math.Min(iMin, i);
					iMax = Math.Max(iMax, i);
					jMin = Math.Min(jMin, j);
					jMax = Math.Max(jMax, j);
				}
			}

			Surface clipped = (Surface)Clone();
			if (iMax < 0)
				return clipped;

			double u0 = du.ParameterAt(Math.Max(0, iMin - 1) / (double)n), u1 = du.ParameterAt(Math.Min(n, iMax + 1) / (double)n);
			double v0 = dv.ParameterAt(Math.Max(0, jMin - 1) / (double)n), v1 = dv.ParameterAt(Math.Min(n, jMax + 1) / (double)n);
			Point3D[] corners = { new Point3D(u0, v0, 0), new Point3D(u1, v0, 0), new Point3D(u1, v1, 0), new Point3D(u0, v1, 0) };
			List<ICurve> sides = new List<ICurve>(4);
			for (int i = 0; i < 4; i++)
			{
				Curve uv = new Curve(1, corners[i], corners[(i + 1) % 4]);
				TrimCurve side = uv.CreateTrimCurve(null, i);
				side.Edge = clipped.LiftCurve(side, tolerance);
				side.OwnerSurface = clipped;
				sides.Add(side);
			}
			clipped.Trimming = new Region(new ICurve[] { new CompositeCurve(sides) }, Plane.XY);
			return clipped;
		}

		/// <summary>
		/// Gives target the trimming of source, a copy of it reparametrized onto [0, 1] x [0, 1]
		/// (possibly with U and V exchanged, or with U reversed), mapped back onto the domains
		/// domainU and domainV of target. The loops are turned round when one flip alone changed
		/// their sense.
		/// </summary>
		public static void AssignTrimming(Surface target, Interval domainU, Interval domainV, bool transposed, Surface source, bool reversed)
		{
			List<ICurve> contours = new List<ICurve>(source.Trimming.ContourList.Count);
			foreach (ICurve contour in source.Trimming.ContourList)
			{
				ICurve copy = (ICurve)((Entity)contour).Clone();
				foreach (ICurve piece in copy.GetIndividualCurves())
				{
					if (!(piece is Curve nurbs))
						continue;
					foreach (Point4D cp in nurbs.ControlPoints)
					{
						// Affine maps act on the homogeneous coordinates: x' = a x + b gives X' = a X + b W.
						double x = reversed ? cp.W - cp.X : cp.X, y = cp.Y;
						if (transposed)
						{
							double t = x;
							x = y;
							y = t;
						}
						cp.X = domainU.t0 * cp.W + domainU.Length * x;
						cp.Y = domainV.t0 * cp.W + domainV.Length * y;
					}
					if (piece is TrimCurve trim)
						trim.OwnerSurface = target;
				}
				if (transposed != reversed)
					copy.Reverse();
				contours.Add(copy);
			}
			target.Trimming = new Region(contours, Plane.XY);
		}

		/// <summary>
		/// The surface split into one surface for each region of its trimming: a surface whose
		/// trimming holds several outer loops (with their holes) gives a trimmed copy for each; one
		/// region, or a surface never trimmed, gives the surface itself.
		/// </summary>
		public static Surface[] GetIndividualSurfaces(Surface surface)
		{
			// The field, not Trimming: reading Trimming would untrim a surface never trimmed.
			if (surface.trimming == null || surface.trimming.ContourList.Count < 2)
				return new[] { surface };
			List<ICurve> contours = surface.trimming.ContourList;

			Interval du = surface.DomainU, dv = surface.DomainV;
			double gap = Math.Sqrt(du.Length * du.Length + dv.Length * dv.Length) * 1e-6;
			Region[] regions = UtilityEx.DetectRegionsFromContours(contours, gap, Plane.XY, true);
			if (regions.Length < 2)
				return new[] { surface };

			Surface[] result = new Surface[regions.Length];
			for (int i = 0; i < regions.Length; i++)
			{
				Surface copy = (Surface)surface.Clone();
				copy.Trimming = regions[i];
				RefreshTrimming(copy, copy.TrimmingBounds);
				result[i] = copy;
			}
			return result;
		}

		/// <summary>
		/// Adds the trim curves to the writer's surface as one more group of its boundary, every
		/// curve kept in its own sense; nothing when there are none.
		/// </summary>
		internal static void AddTrimCurves(ICurve[] trimCurves, ModelWrapper surface)
		{
			if (trimCurves == null || trimCurves.Length == 0)
				return;

			if (surface.Results == null)
			{
				surface.Results = new List<List<GeometryEntry>>();
				surface.FlagGroups = new List<List<bool>>();
				surface.ElementFlags = new List<bool>();
			}
			List<GeometryEntry> group = new List<GeometryEntry>();
			List<bool> senses = new List<bool>();
			foreach (ICurve curve in trimCurves)
			{
				group.Add(TrimCurve.CreateFrom(curve));
				senses.Add(true);
			}
			surface.Results.Add(group);
			surface.FlagGroups.Add(senses);
			surface.ElementFlags.Add(true);
		}
	}
}
