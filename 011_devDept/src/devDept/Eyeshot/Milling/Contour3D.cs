using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClipperLib;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// Waterline finishing: at each height the cutter runs around the part, as close as it gets
	/// without cutting into it.
	/// </summary>
	public class Contour3D : Machining3D
	{
		/// <summary>
		/// The heights of the passes, when given instead of a Z range and step down.
		/// </summary>
		protected double[] zHeights;

		/// <summary>
		/// Waterline constructor.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to be machined.</param>
		/// <param name="zRange">Range to be machined.</param>
		/// <param name="stepDown">Tool depth</param>
		public Contour3D(Setup setup, EndMill cutter, Geometry3D geometry, Interval zRange, double stepDown)
			: base(setup, cutter, geometry, zRange, stepDown)
		{
			EstimateSafetyHeights(setup.Stock);
		}

		/// <summary>
		/// Waterline constructor at given heights.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to be machined.</param>
		/// <param name="zHeights">Heights of the passes.</param>
		public Contour3D(Setup setup, EndMill cutter, Geometry3D geometry, double[] zHeights)
			: base(setup, cutter, geometry, new Interval(zHeights.Min(), zHeights.Max()), 0)
		{
			this.zHeights = zHeights.OrderByDescending(z => z).ToArray();
			EstimateSafetyHeights(setup.Stock);
		}

		/// <summary>
		/// Runs around the part at each height, the passes of a height together.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			double[] levels = GetLevels();
			PolyRegion2D area = GetWaterlineArea(setup?.Stock, out PolyRegion2D _);
			double scale = GetScale();
			List<ToolpathBase[]> passes = new List<ToolpathBase[]>(levels.Length);
			bool reverse = CutDirectionMode != cutDirectionType.Conventional;
			for (int i = 0; i < levels.Length; i++)
			{
				List<ToolpathBase> level = new List<ToolpathBase>();
				foreach (Point2D[] loop in ToLoops(GetBlockedArea(levels[i], scale), area, ClipType.Intersection, scale))
				{
					Point3D[] points = Machining.AddZ(new[] { loop }, levels[i])[0];
					if (reverse)
						Array.Reverse(points);
					level.Add(new ContourBoundary(points));
				}
				passes.Add(level.ToArray());

				if (!UpdateProgressAndCheckCancelled(i, levels.Length, ComputingPassesText, worker, doWorkEventArgs))
					return;
			}
			SetComputedMillingPasses(passes, log, true);
		}

		/// <summary>
		/// At each height from the top down, the contours (closed, outlines and islands) of where the
		/// cutter tip can be without cutting into the part, within the stock (or the boundary, or
		/// the part box grown by the cutter radius); none at a height where the part does not reach
		/// the cutter. Gives the boundary (in the setup frame) when one is set. Null when cancelled.
		/// </summary>
		protected Tuple<double, Point2D[][]>[] GetWaterlines(Stock stock, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, out PolyRegion2D boundaryRegion)
		{
			double[] levels = GetLevels();
			PolyRegion2D area = GetWaterlineArea(stock, out boundaryRegion);
			double scale = GetScale();

			Tuple<double, Point2D[][]>[] result = new Tuple<double, Point2D[][]>[levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				List<List<IntPoint>> blocked = GetBlockedArea(levels[i], scale);
				Point2D[][] loops = ToLoops(blocked, area, ClipType.Intersection, scale).Length == 0
					? new Point2D[0][]
					: ToLoops(blocked, area, ClipType.Difference, scale);
				result[i] = Tuple.Create(levels[i], loops);

				if (!UpdateProgressAndCheckCancelled(i, levels.Length, ComputingPassesText, worker, doWorkEventArgs))
					return null;
			}
			return result;
		}

		private double[] GetLevels()
		{
			return zHeights ?? ComputeStepsZ(zRange.Low, zRange.High, stepDown, tolerance);
		}

		/// <summary>
		/// The boundary in the setup frame (out, null when not set) and the area the waterlines are
		/// kept in: the boundary, else the stock outline, else the part box, grown by the cutter
		/// radius.
		/// </summary>
		private PolyRegion2D GetWaterlineArea(Stock stock, out PolyRegion2D boundaryRegion)
		{
			boundaryRegion = boundary != null ? new PolyRegion2D(GetTransformedBoundary(boundary, transformMatrix), tolerance, Math.PI / 6) : null;
			if (boundaryRegion != null)
				return boundaryRegion;
			Point3D min = geometry.GetBoxMin(transformMatrix), max = geometry.GetBoxMax(transformMatrix);
			double r = cutter.Diameter / 2;
			Region outer = stock != null
				? GetOuterRegion(cutter, stock, min, max, tolerance)
				: Region.CreateRectangle(min.X - r, min.Y - r, max.X - min.X + 2 * r, max.Y - min.Y + 2 * r, 0, false);
			return new PolyRegion2D(outer, tolerance, Math.PI / 6);
		}

		/// <summary>
		/// Where the cutter tip cannot be at the height: the part above it (the triangles cut there,
		/// seen from above) grown by the cutter radius, on the Clipper grid.
		/// </summary>
		private List<List<IntPoint>> GetBlockedArea(double z, double scale)
		{
			double radius = cutter.Diameter / 2 + RadialStockToLeave;
			double above = z + Math.Max(tolerance / 100, 1e-9);
			PathOffsetter offsetter = new PathOffsetter(2, tolerance * scale);

			foreach (Point3D[] t in geometry.inputTriangles)
			{
				List<Point3D> clipped = ClipAbove(t, above);
				if (clipped.Count < 2)
					continue;
				List<IntPoint> path = new List<IntPoint>(clipped.Count);
				foreach (Point3D p in clipped)
				{
					IntPoint q = new IntPoint((long)Math.Round(p.X * scale), (long)Math.Round(p.Y * scale));
					if (path.Count == 0 || path[path.Count - 1] != q)
						path.Add(q);
				}
				double area = 0;
				for (int i = 0, j = path.Count - 1; i < path.Count; j = i++)
					area += (double)path[j].X * path[i].Y - (double)path[i].X * path[j].Y;
				if (Math.Abs(area) > 1 && path.Count > 2)
				{
					if (area < 0)
						path.Reverse();
					offsetter.AddPath(path, JoinType.Round, EndType.ClosedPolygon);
				}
				else
				{
					// a face seen edge on (a wall) still blocks the cutter along its trace
					if (path.Count > 2)
						path = new List<IntPoint> { path.OrderBy(p => p.X).ThenBy(p => p.Y).First(), path.OrderBy(p => p.X).ThenBy(p => p.Y).Last() };
					offsetter.AddPath(path, JoinType.Round, EndType.OpenRound);
				}
			}

			List<List<IntPoint>> blocked = new List<List<IntPoint>>();
			offsetter.Execute(ref blocked, radius * scale);
			return blocked;
		}

		/// <summary>
		/// The part of the triangle above the height (0 to 4 corners).
		/// </summary>
		private static List<Point3D> ClipAbove(Point3D[] triangle, double z)
		{
			List<Point3D> result = new List<Point3D>(4);
			for (int i = 0; i < 3; i++)
			{
				Point3D a = triangle[i], b = triangle[(i + 1) % 3];
				bool aIn = a.Z > z, bIn = b.Z > z;
				if (aIn)
					result.Add(a);
				if (aIn != bIn)
				{
					double t = (z - a.Z) / (b.Z - a.Z);
					result.Add(new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), z));
				}
			}
			return result;
		}

		private double GetScale()
		{
			Point3D min = geometry.BoxMin, max = geometry.BoxMax;
			double extent = Math.Max(Math.Max(Math.Abs(min.X), Math.Abs(max.X)), Math.Max(Math.Abs(min.Y), Math.Abs(max.Y)));
			if (setup?.Stock != null)
			{
				Region stock = GetTransformedBoundary(setup.Stock, transformMatrix);
				extent = Math.Max(extent, Math.Max(Math.Max(Math.Abs(stock.BoxMin.X), Math.Abs(stock.BoxMax.X)), Math.Max(Math.Abs(stock.BoxMin.Y), Math.Abs(stock.BoxMax.Y))));
			}
			extent += 2 * cutter.Diameter + 1;
			return 1e9 / extent;
		}

		/// <summary>
		/// The closed contours (first point repeated at the end) of the area minus (or intersected
		/// with) the blocked region.
		/// </summary>
		private Point2D[][] ToLoops(List<List<IntPoint>> blocked, PolyRegion2D area, ClipType operation, double scale)
		{
			Clipper clipper = new Clipper();
			foreach (Polygon2D contour in area.ContourList)
				clipper.AddPath(ToIntPath(contour.Points, scale), PolyType.Subject, true);
			clipper.AddPaths(blocked, PolyType.Clip, true);
			List<List<IntPoint>> solution = new List<List<IntPoint>>();
			clipper.Execute(operation, solution, PolyFillType.EvenOdd, PolyFillType.EvenOdd);

			List<Point2D[]> loops = new List<Point2D[]>(solution.Count);
			foreach (List<IntPoint> path in solution)
			{
				if (path.Count >= 3)
					loops.Add(ToLoop(path, scale));
			}
			return loops.ToArray();
		}
	}
}
