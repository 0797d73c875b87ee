using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ClipperLib;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Toolpath;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// A milling operation of a setup: a subclass computes its passes (chains of cutter positions in
	/// the setup frame) in DoWork and hands them to <see cref="SetComputedMillingPasses"/>, which
	/// links them with rapid moves, ramps and leads into the <see cref="Result"/> toolpath.
	/// </summary>
	public abstract class Machining : WorkUnit
	{
		#region Fields

		protected Setup setup;

		protected EndMill cutter;

		protected GeometryBase geometry;

		protected Interval zRange;

		protected double stepDown;

		protected double stepOver;

		protected double tolerance = 0.01;

		/// <summary>
		/// From the model into the setup frame, where the passes are computed.
		/// </summary>
		protected Transformation transformMatrix = new Identity();

		/// <summary>
		/// The ramp of closed (pocket) passes.
		/// </summary>
		protected Ramp pocketRamp;

		/// <summary>
		/// The ramp of open passes.
		/// </summary>
		protected Ramp openContoursRamp;

		/// <summary>
		/// The region (in the model) the passes are kept in, when given.
		/// </summary>
		protected Region boundary;

		/// <summary>
		/// Height of the top of the material, in the setup frame, as estimated from the stock and the
		/// geometry.
		/// </summary>
		protected double materialTop;

		/// <summary>
		/// Default angle of the helix ramps: 5 degrees.
		/// </summary>
		public const double DefaultHelixRampAngle = 5 * Math.PI / 180;

		/// <summary>
		/// Turns below this angle (in radians) between consecutive spans are taken as straight.
		/// </summary>
		protected const double ANG_THRESHOLD = 1e-3;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor of an operation on a setup's geometry between two heights.
		/// </summary>
		protected Machining(Setup setup, EndMill cutter, GeometryBase geometry, Interval zRange, double stepDown)
		{
			this.setup = setup;
			this.cutter = cutter;
			this.geometry = geometry;
			this.zRange = zRange;
			this.stepDown = stepDown;
			Init();
		}

		/// <summary>
		/// Constructor of an operation on the whole geometry of a setup (or of none, for a subclass
		/// that builds its own).
		/// </summary>
		protected Machining(EndMill cutter, Setup setup)
		{
			this.setup = setup;
			this.cutter = cutter;
			geometry = setup?.Geometry;
			Init();
			if (geometry != null)
				zRange = new Interval(geometry.BoxMin.Z, geometry.BoxMax.Z);
		}

		private void Init()
		{
			if (setup != null)
			{
				transformMatrix = setup.toSetupCSTransformation;
				if (geometry != null && geometry.modelTransformation == null)
				{
					geometry.modelTransformation = setup.Transformation;
					// curves are read into the setup frame by transformMatrix; triangles go there
					// at once, since the cutter engine works on them in that frame
					geometry.pathTransformation = geometry is Geometry3D ? setup.toSetupCSTransformation : new Identity();
					geometry.BuildTessellation();
				}
			}
			ComputingPassesText = "Computing passes...";
			PreparingGeometryText = "Preparing geometry...";
			RetractHeight = double.NaN;
			LeadIn = null;
			LeadOut = null;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the cutter.
		/// </summary>
		public EndMill Tool => cutter;

		/// <summary>
		/// Gets the setup.
		/// </summary>
		public Setup Setup => setup;

		/// <summary>
		/// Gets or sets the chordal tolerance of the passes.
		/// </summary>
		public double Tolerance
		{
			get { return tolerance; }
			set { tolerance = value; }
		}

		/// <summary>
		/// Gets or sets whether the cutter climbs, cuts conventionally or both (back and forth).
		/// </summary>
		public cutDirectionType CutDirectionMode { get; set; }

		/// <summary>
		/// Gets or sets the material left on the walls.
		/// </summary>
		public double RadialStockToLeave { get; set; }

		/// <summary>
		/// Gets or sets the material left on the floors.
		/// </summary>
		public double AxialStockToLeave { get; set; }

		/// <summary>
		/// Gets or sets how far the passes go past the boundary.
		/// </summary>
		public double BoundaryOffset { get; set; }

		/// <summary>
		/// Gets or sets the lead onto the passes; null for none.
		/// </summary>
		public Lead LeadIn { get; set; }

		/// <summary>
		/// Gets or sets the lead off the passes; null for none.
		/// </summary>
		public Lead LeadOut { get; set; }

		/// <summary>
		/// Gets or sets the ramp down to the passes; null to plunge.
		/// </summary>
		public virtual Ramp Ramp
		{
			get { return openContoursRamp; }
			set { openContoursRamp = value; }
		}

		/// <summary>
		/// Gets or sets the height (in the setup frame) of the rapid moves between passes; set by
		/// the constructor from the stock and the geometry.
		/// </summary>
		public double RetractHeight { get; set; }

		/// <summary>
		/// Gets or sets the height above the material the cutter goes down to at rapid before it
		/// feeds in.
		/// </summary>
		public double ClearanceHeight { get; set; }

		/// <summary>
		/// Gets or sets the progress text while the passes are computed.
		/// </summary>
		public string ComputingPassesText { get; set; }

		/// <summary>
		/// Gets or sets the progress text while the geometry is prepared.
		/// </summary>
		public string PreparingGeometryText { get; set; }

		/// <summary>
		/// Gets the toolpath computed by the last run, in the model.
		/// </summary>
		public Toolpath Result { get; protected set; }

		#endregion

		#region Defaults

		/// <summary>
		/// Default helix ramp radius: a sixteenth of the cutter diameter.
		/// </summary>
		public static double GetDefaultHelixRampRadius(EndMill cutter)
		{
			return cutter.Diameter / 16;
		}

		/// <summary>
		/// Default height above the material where ramps start: a quarter of the cutter diameter.
		/// </summary>
		public static double GetDefaultRampClearanceHeight(EndMill cutter)
		{
			return cutter.Diameter / 4;
		}

		/// <summary>
		/// Default circular lead radius: the cutter radius.
		/// </summary>
		public static double GetDefaultCircularLeadRadius(EndMill cutter)
		{
			return cutter.Diameter / 2;
		}

		/// <summary>
		/// Sets the top of the material (the highest of the stock top, the geometry top and the top
		/// of the Z range), the clearance height (a quarter of the cutter diameter, when not set) and
		/// the retract height (one cutter diameter above the material, when not set).
		/// </summary>
		protected void EstimateSafetyHeights(Stock stock)
		{
			double top = double.MinValue;
			if (stock != null)
				top = GetTransformedBoundary(stock, transformMatrix).BoxMax.Z + stock.RangeZ.Length;
			if (geometry != null && geometry.BoxMax.Z > double.MinValue)
				top = Math.Max(top, geometry.GetBoxMax(transformMatrix).Z);
			if (zRange != null)
				top = Math.Max(top, zRange.High);
			if (top == double.MinValue)
				top = 0;
			materialTop = top;

			if (ClearanceHeight <= 0)
				ClearanceHeight = cutter.Diameter / 4;
			if (double.IsNaN(RetractHeight))
				RetractHeight = materialTop + cutter.Diameter;
		}

		#endregion

		#region Passes

		/// <summary>
		/// The heights of the passes from the top down to the bottom of a range, at most stepDown
		/// apart, evenly spaced; the last one is the bottom raised by bottomOffset. A range shorter
		/// than the tolerance gives its bottom only.
		/// </summary>
		protected static double[] ComputeStepsZ(double low, double high, double stepDown, double tolerance, double bottomOffset = 0)
		{
			double bottom = low + bottomOffset;
			double depth = high - bottom;
			if (depth <= tolerance || stepDown <= 0)
				return new[] { bottom };

			int count = (int)Math.Ceiling(depth / stepDown - tolerance / stepDown);
			if (count < 1)
				count = 1;
			double step = depth / count;
			double[] steps = new double[count];
			for (int i = 0; i < count; i++)
				steps[i] = high - step * (i + 1);
			steps[count - 1] = bottom;
			return steps;
		}

		/// <summary>
		/// Copies of the passes moved up by z (passes computed at height 0 end up at z).
		/// </summary>
		internal static ToolpathBase[] Transpose(IList<ToolpathBase> passes, double z)
		{
			ToolpathBase[] result = new ToolpathBase[passes.Count];
			for (int i = 0; i < result.Length; i++)
			{
				ToolpathBase copy = (ToolpathBase)passes[i].Clone();
				foreach (Point3D p in copy.Vertices)
					p.Z += z;
				result[i] = copy;
			}
			return result;
		}

		/// <summary>
		/// The work areas of each level: the regions the level's closed loops bound (an even-odd
		/// nesting of outlines and islands), kept within the boundary when one is given.
		/// </summary>
		protected Tuple<double, PolyRegion2D[]>[] GetRawPasses(Tuple<double, Point2D[][]>[] levels, PolyRegion2D boundary, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			var result = new Tuple<double, PolyRegion2D[]>[levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				List<List<Point2D>> loops = new List<List<Point2D>>();
				foreach (Point2D[] loop in levels[i].Item2)
					if (loop.Length > 2)
						loops.Add(loop.ToList());

				PolyRegion2D[] regions = Boolean(loops, null, ClipType.Union, PolyFillType.EvenOdd);
				if (boundary != null)
					regions = IntersectWithBoundary(boundary, regions).ToArray();
				result[i] = Tuple.Create(levels[i].Item1, regions);

				if (!UpdateProgressAndCheckCancelled(i, levels.Length, ComputingPassesText, worker, doWorkEventArgs))
					break;
			}
			return result;
		}

		/// <summary>
		/// The parts of the regions inside the boundary.
		/// </summary>
		internal static IEnumerable<PolyRegion2D> IntersectWithBoundary(PolyRegion2D boundary, PolyRegion2D[] regions)
		{
			List<List<Point2D>> subject = new List<List<Point2D>>();
			foreach (PolyRegion2D r in regions)
				foreach (Polygon2D c in r.ContourList)
					subject.Add(c.Points.ToList());
			List<List<Point2D>> clip = new List<List<Point2D>>();
			foreach (Polygon2D c in boundary.ContourList)
				clip.Add(c.Points.ToList());
			return Boolean(subject, clip, ClipType.Intersection, PolyFillType.EvenOdd);
		}

		/// <summary>
		/// The region of the contours of a region entity (in its XY).
		/// </summary>
		internal static PolyRegion2D FromRegion(Region region)
		{
			return new PolyRegion2D(region, 0.01, Math.PI / 6);
		}

		/// <summary>
		/// Loops of 2D points lifted to a height.
		/// </summary>
		internal static Point3D[][] AddZ(Point2D[][] loops, double z)
		{
			Point3D[][] result = new Point3D[loops.Length][];
			for (int i = 0; i < loops.Length; i++)
			{
				result[i] = new Point3D[loops[i].Length];
				for (int j = 0; j < loops[i].Length; j++)
					result[i][j] = new Point3D(loops[i][j].X, loops[i][j].Y, z);
			}
			return result;
		}

		/// <summary>
		/// The contours as polylines within the tolerance, without the vertices that lie on the
		/// line of their neighbours.
		/// </summary>
		internal static Point3D[][] ApproximateContours(IList<ICurve> contours, double tolerance)
		{
			Point3D[][] result = new Point3D[contours.Count][];
			for (int i = 0; i < contours.Count; i++)
			{
				Entity e = (Entity)contours[i];
				if (!(e is LinearPath))
				{
					e = (Entity)e.Clone();
					e.Regen(tolerance);
				}
				List<Point3D> pts = new List<Point3D>();
				foreach (Point3D p in e.Vertices)
				{
					if (pts.Count > 0 && pts[pts.Count - 1].DistanceTo(p) <= tolerance / 10)
						continue;
					// drops the previous vertex when it lies on the span from the one before to p
					if (pts.Count > 1 && DistanceToSegment(pts[pts.Count - 1], pts[pts.Count - 2], p) <= tolerance / 10)
						pts.RemoveAt(pts.Count - 1);
					pts.Add((Point3D)p.Clone());
				}
				result[i] = pts.ToArray();
			}
			return result;
		}

		private static double DistanceToSegment(Point2D point, Point2D a, Point2D b)
		{
			Segment2D s = new Segment2D(a, b);
			return Point2D.Distance(s.PointAt(Math.Max(0, Math.Min(1, s.ClosestPointTo(point)))), point);
		}

		/// <summary>
		/// True when the chain has at least three points and ends where it starts.
		/// </summary>
		internal static bool IsClosed(Point3D[] points)
		{
			return points.Length > 2 && points[0].DistanceTo(points[points.Length - 1]) <= 1e-6;
		}

		/// <summary>
		/// True when the chain comes back to a point it has passed (a closed loop, or loops chained
		/// together); consecutive repeated points do not count.
		/// </summary>
		internal static bool IsSelfIntersecting(Point3D[] points)
		{
			HashSet<Tuple<long, long, long>> seen = new HashSet<Tuple<long, long, long>>();
			Tuple<long, long, long> previous = null;
			foreach (Point3D p in points)
			{
				var key = Tuple.Create((long)Math.Round(p.X * 1e6), (long)Math.Round(p.Y * 1e6), (long)Math.Round(p.Z * 1e6));
				if (previous != null && previous.Equals(key))
					continue;
				if (!seen.Add(key))
					return true;
				previous = key;
			}
			return false;
		}

		/// <summary>
		/// True when two heights differ less than the tolerance.
		/// </summary>
		protected static bool AreEqualZ(double z1, double z2, double tolerance)
		{
			return Math.Abs(z1 - z2) < tolerance;
		}

		/// <summary>
		/// A copy of the region (or null) transformed into another frame.
		/// </summary>
		protected static Region GetTransformedBoundary(Region region, Transformation transformation)
		{
			if (region == null)
				return null;
			Region copy = (Region)region.Clone();
			copy.TransformBy(transformation);
			copy.Regen(0.01);
			return copy;
		}

		/// <summary>
		/// The region the cutter centre may sweep when clearing around the geometry: the stock outline
		/// (in the setup frame) grown by the cutter radius, or without stock the geometry box grown
		/// by the cutter diameter.
		/// </summary>
		protected Region GetOuterRegion(EndMill cutter, Stock stock, Point3D boxMin, Point3D boxMax, double tolerance)
		{
			return GetOuterRegion(cutter, GetTransformedBoundary(stock, transformMatrix), boxMin, boxMax, tolerance);
		}

		/// <summary>
		/// The region the cutter centre may sweep when clearing around the geometry: the outline
		/// grown by the cutter radius, or without one the geometry box grown by the cutter diameter.
		/// </summary>
		protected Region GetOuterRegion(EndMill cutter, Region outline, Point3D boxMin, Point3D boxMax, double tolerance)
		{
			if (outline != null)
			{
				Region[] grown = UtilityEx.DetectRegionsFromContours(outline.QuickOffset(cutter.Diameter / 2, cornerType.Round), tolerance, Plane.XY);
				if (grown.Length > 0)
				{
					grown[0].Regen(tolerance);
					return grown[0];
				}
			}
			double d = cutter.Diameter;
			Region box = Region.CreateRectangle(boxMin.X - d, boxMin.Y - d, boxMax.X - boxMin.X + 2 * d, boxMax.Y - boxMin.Y + 2 * d, 0, false);
			box.Regen(tolerance);
			return box;
		}

		/// <summary>
		/// Parallel lines across a region at an angle, stepOver apart (the first half a step in from
		/// its edge), cut to the region: for each
		/// line, its pieces inside the region, in order along it. The ends of the pieces are
		/// <see cref="MachiningPoint"/>s.
		/// </summary>
		internal static List<IList<Line>> ParallelLinesBetweenPointsRepeating(Region region, double angle, double stepOver, Point3D boxMin, Point3D boxMax)
		{
			region.Regen(0.01);
			List<Polygon2D> polygons = new List<Polygon2D>();
			foreach (ICurve c in region.ContourList)
			{
				Entity e = (Entity)c;
				if (e.Vertices == null)
					e.Regen(0.01);
				polygons.Add(new Polygon2D(e.Vertices));
			}

			// lines along u = (cos a, sin a), stepOver apart along v = (-sin a, cos a), the first
			// half a step in from the region
			Vector2D u = new Vector2D(Math.Cos(angle), Math.Sin(angle));
			Vector2D v = new Vector2D(-u.Y, u.X);
			double vMin = double.MaxValue, vMax = double.MinValue, uMin = double.MaxValue, uMax = double.MinValue;
			foreach (Polygon2D polygon in polygons)
				foreach (Point2D p in polygon.Points)
				{
					double pu = p.X * u.X + p.Y * u.Y, pv = p.X * v.X + p.Y * v.Y;
					vMin = Math.Min(vMin, pv);
					vMax = Math.Max(vMax, pv);
					uMin = Math.Min(uMin, pu);
					uMax = Math.Max(uMax, pu);
				}
			double z = region.Plane.Origin.Z;

			List<IList<Line>> lines = new List<IList<Line>>();
			if (stepOver <= 0 || vMin > vMax)
				return lines;
			for (double offset = vMin + stepOver / 2; offset < vMax; offset += stepOver)
			{
				Point2D a = new Point2D(offset * v.X + (uMin - 1) * u.X, offset * v.Y + (uMin - 1) * u.Y);
				Point2D b = new Point2D(offset * v.X + (uMax + 1) * u.X, offset * v.Y + (uMax + 1) * u.Y);
				Segment2D[] inside = SegmentSplitter.GetInsideSegments(new Segment2D(a, b), polygons);
				if (inside.Length == 0)
					continue;
				List<Line> pieces = new List<Line>(inside.Length);
				foreach (Segment2D s in inside.OrderBy(s => (s.P0.X - a.X) * u.X + (s.P0.Y - a.Y) * u.Y))
				{
					if (s.Length < 1e-9)
						continue;
					pieces.Add(new Line(new MachiningPoint(new Point3D(s.P0.X, s.P0.Y, z), null, 0, false, null, null, null), new MachiningPoint(new Point3D(s.P1.X, s.P1.Y, z), null, 0, false, null, null, null)));
				}
				if (pieces.Count > 0)
					lines.Add(pieces);
			}
			return lines;
		}

		#endregion

		#region Motions

		/// <summary>
		/// Builds the <see cref="Result"/> toolpath from groups of passes (in the setup frame). Each
		/// pass is entered by the ramp (when there is one and the pass accepts it), else by the lead
		/// in (when there is one and the pass accepts it, on the side it accepts), else by a plunge,
		/// and left by the lead out; the cutter retracts to the retract height in between, except
		/// between passes of a group when retractBetweenPasses is false: then it lifts by the
		/// vertical lead amount, moves over and feeds down. With flipped true the leads go to the
		/// other side of the passes.
		/// </summary>
		internal void SetComputedMillingPasses(IList<ToolpathBase[]> passes, StringBuilder log, bool retractBetweenPasses, double verticalLeadAmount = 0, bool? flipped = null)
		{
			if (double.IsNaN(RetractHeight))
				EstimateSafetyHeights(null);

			cutDirectionType direction = CutDirectionMode == cutDirectionType.Conventional ? cutDirectionType.Conventional : cutDirectionType.Climb;
			if (flipped == true)
				direction = direction == cutDirectionType.Conventional ? cutDirectionType.Climb : cutDirectionType.Conventional;

			double radius = cutter.Diameter / 2;
			List<Motion> motions = new List<Motion>();
			Point3D position = null;
			int passCount = 0;

			foreach (ToolpathBase[] group in passes)
			{
				if (group == null)
					continue;

				List<ToolpathBase> all = group.Where(p => p != null).ToList();
				ToolpathBase previous = null;
				foreach (ToolpathBase pass in all)
				{
					if (pass.Vertices.Length < 2)
						continue;

					Point3D start = pass.Vertices[0];
					if (previous != null && !retractBetweenPasses && position != null)
					{
						// link inside the group
						double linkZ = Math.Max(position.Z, start.Z) + verticalLeadAmount;
						AddLinear(motions, ref position, new Point3D(position.X, position.Y, linkZ), motionType.G01, approachType.None);
						AddLinear(motions, ref position, new Point3D(start.X, start.Y, linkZ), motionType.G01, approachType.None);
						AddLinear(motions, ref position, (Point3D)start.Clone(), motionType.G01, approachType.None);
					}
					else
						AddEntry(motions, ref position, pass, all, direction, radius);

					foreach (Motion m in pass.CreateLinearMotions(0, 0, 0))
					{
						m.Type = motionType.G01;
						motions.Add(m);
					}
					position = (Point3D)pass.Vertices[pass.Vertices.Length - 1].Clone();

					if (LeadOut != null)
					{
						LeadOut.Init(direction, tolerance, false);
						PathSegment lead = PlaceLead(LeadOut, pass, pass.Vertices.Length - 1, false, direction, radius);
						if (lead != null)
							foreach (Motion m in lead.jar)
							{
								motions.Add(m);
								position = (Point3D)m.EndPoint.Clone();
							}
					}

					previous = pass;
					passCount++;
				}
			}

			if (position != null)
				AddLinear(motions, ref position, new Point3D(position.X, position.Y, RetractHeight), motionType.G00, approachType.None);

			Toolpath toolpath = new Toolpath(motions, 0);
			Transformation toModel = geometry?.modelTransformation ?? setup?.Transformation;
			if (toModel != null)
				toolpath.TransformBy(toModel);
			toolpath.Regen(tolerance);
			Result = toolpath;

			log?.AppendLine(string.Format("{0} passes, {1} motions", passCount, motions.Count));
		}

		/// <summary>
		/// Moves from where the cutter is to the start of the pass: up to the retract height, over,
		/// then down by the ramp, the lead in or a plunge.
		/// </summary>
		private void AddEntry(List<Motion> motions, ref Point3D position, ToolpathBase pass, IList<ToolpathBase> group, cutDirectionType direction, double radius)
		{
			Point3D start = pass.Vertices[0];
			Motion[] entry = null;

			if (Ramp != null)
			{
				double height = Math.Max(materialTop - start.Z, 0);
				Ramp.Init(direction, tolerance, height);
				PathSegment ramp = PlaceLead(Ramp, pass, 0, true, direction, radius);
				if (ramp != null)
					entry = ramp.jar;
			}
			else if (LeadIn != null)
			{
				LeadIn.Init(direction, tolerance, true);
				PathSegment lead = PlaceLead(LeadIn, pass, 0, true, direction, radius);
				if (lead != null)
					entry = lead.jar;
			}

			Point3D first = entry != null && entry.Length > 0 ? entry[0].StartPoint : start;

			if (position != null && position.Z < RetractHeight)
				AddLinear(motions, ref position, new Point3D(position.X, position.Y, RetractHeight), motionType.G00, approachType.None);
			if (position == null)
				position = new Point3D(first.X, first.Y, RetractHeight);
			else
				AddLinear(motions, ref position, new Point3D(first.X, first.Y, RetractHeight), motionType.G00, approachType.None);

			// rapid down to the clearance above the material (or above the entry start, if higher)
			double rapidZ = Math.Min(RetractHeight, Math.Max(first.Z, materialTop + ClearanceHeight));
			if (rapidZ < position.Z)
				AddLinear(motions, ref position, new Point3D(first.X, first.Y, rapidZ), motionType.G00, approachType.None);
			if (first.Z < position.Z)
				AddLinear(motions, ref position, (Point3D)first.Clone(), motionType.G01, approachType.None);

			if (entry != null)
				foreach (Motion m in entry)
				{
					motions.Add(m);
					position = (Point3D)m.EndPoint.Clone();
				}

			if (position.DistanceTo(start) > 1e-9)
				AddLinear(motions, ref position, (Point3D)start.Clone(), motionType.G01, approachType.None);
		}

		/// <summary>
		/// The lead placed at the vertex of the pass, on the side the pass accepts (the one of the cut
		/// direction first); null when the pass accepts neither. The pass is asked about a lead placed
		/// for one direction with the other one (the direction the cutter comes from), within 1e-6.
		/// </summary>
		private PathSegment PlaceLead(LeadBase lead, ToolpathBase pass, int index, bool forward, cutDirectionType direction, double radius)
		{
			if (lead.Motions == null || lead.Motions.Length == 0 || pass.Vertices.Length < 2)
				return null;

			cutDirectionType other = direction == cutDirectionType.Conventional ? cutDirectionType.Climb : cutDirectionType.Conventional;

			PathSegment placed = new PathSegment(lead, pass, index, forward, 0, 0, direction);
			if (pass.IntersectWorkpiece(placed, other, 1e-6))
				return placed;

			placed = new PathSegment(lead, pass, index, forward, 0, 0, other);
			if (pass.IntersectWorkpiece(placed, direction, 1e-6))
				return placed;

			return null;
		}

		private static void AddLinear(List<Motion> motions, ref Point3D position, Point3D to, motionType type, approachType approach)
		{
			if (position != null && position.DistanceTo(to) <= 1e-9)
				return;
			if (position != null)
				motions.Add(new LinearMotion((Point3D)position.Clone(), to, type, 0, 0, string.Empty) { Approach = approach });
			position = (Point3D)to.Clone();
		}

		#endregion

		#region Regions

		/// <summary>
		/// Regions (outer contours with their holes) of a boolean operation on loops, by Clipper.
		/// </summary>
		private static PolyRegion2D[] Boolean(List<List<Point2D>> subject, List<List<Point2D>> clip, ClipType operation, PolyFillType fill)
		{
			double scale = GetClipperScale(subject, clip);
			Clipper clipper = new Clipper();
			foreach (List<Point2D> loop in subject)
				clipper.AddPath(ToIntPath(loop, scale), PolyType.Subject, true);
			if (clip != null)
				foreach (List<Point2D> loop in clip)
					clipper.AddPath(ToIntPath(loop, scale), PolyType.Clip, true);

			PolyTree tree = new PolyTree();
			clipper.Execute(operation, tree, fill, fill);

			List<PolyRegion2D> regions = new List<PolyRegion2D>();
			AddRegions(tree, scale, regions);
			return regions.ToArray();
		}

		private static void AddRegions(PolyNode node, double scale, List<PolyRegion2D> regions)
		{
			foreach (PolyNode outer in node.Childs)
			{
				List<Polygon2D> contours = new List<Polygon2D> { ToPolygon(outer.Contour, scale) };
				foreach (PolyNode hole in outer.Childs)
				{
					contours.Add(ToPolygon(hole.Contour, scale));
					// islands inside the holes are regions of their own
					AddRegions(hole, scale, regions);
				}
				regions.Add(new PolyRegion2D(contours));
			}
		}

		internal static double GetClipperScale(params IEnumerable<IEnumerable<Point2D>>[] loops)
		{
			double max = 1;
			foreach (var set in loops)
				if (set != null)
					foreach (var loop in set)
						foreach (Point2D p in loop)
							max = Math.Max(max, Math.Max(Math.Abs(p.X), Math.Abs(p.Y)));
			// about 1e9 grid units across the largest coordinate, far within the long range
			return 1e9 / max;
		}

		protected static List<IntPoint> ToIntPath(IList<Point2D> loop, double scale)
		{
			List<IntPoint> path = new List<IntPoint>(loop.Count);
			foreach (Point2D p in loop)
				path.Add(new IntPoint((long)Math.Round(p.X * scale), (long)Math.Round(p.Y * scale)));
			return path;
		}

		private static Polygon2D ToPolygon(List<IntPoint> path, double scale)
		{
			return new Polygon2D(ToLoop(path, scale));
		}

		/// <summary>
		/// The points of a Clipper path, back from the grid, first point repeated at the end.
		/// </summary>
		protected static Point2D[] ToLoop(List<IntPoint> path, double scale)
		{
			Point2D[] points = new Point2D[path.Count + 1];
			for (int i = 0; i < path.Count; i++)
				points[i] = new Point2D(path[i].X / scale, path[i].Y / scale);
			points[path.Count] = (Point2D)points[0].Clone();
			return points;
		}

		#endregion
	}
}
