using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// A milling operation on 3D geometry (meshes): its passes follow the part, found by dropping
	/// the cutter onto the triangles.
	/// </summary>
	public abstract class Machining3D : Machining
	{
		protected Machining3D(Setup setup, EndMill cutter, Geometry3D geometry, Interval zRange, double stepDown)
			: base(setup, cutter, geometry, zRange, stepDown)
		{
		}

		protected Machining3D(EndMill cutter, Setup setup) : base(cutter, setup)
		{
		}

		/// <summary>
		/// The geometry, triangles in the setup frame.
		/// </summary>
		protected new Geometry3D geometry => (Geometry3D)base.geometry;

		/// <summary>
		/// The cutter as the engine sees it: a cylinder of the cutter diameter, as long as the part is
		/// high plus one diameter, grown by the radial stock to leave (which rounds its corner).
		/// </summary>
		internal TriangleHitTester CreateMachiningContext()
		{
			double length = cutter.Diameter;
			if (base.geometry != null && base.geometry.BoxMax.Z >= base.geometry.BoxMin.Z)
				length += base.geometry.BoxMax.Z - base.geometry.BoxMin.Z;
			TriangleHitTester hitTester = new CircularArcProfile(cutter.Diameter, length);
			if (RadialStockToLeave > 0)
				hitTester = hitTester.CreateVariant(RadialStockToLeave);
			return hitTester;
		}

		/// <summary>
		/// Distance between the points where the cutter is dropped along a pass: ten tolerances,
		/// kept between a hundredth and a quarter of the cutter diameter.
		/// </summary>
		internal double GetSampling()
		{
			return Math.Min(cutter.Diameter / 4, Math.Max(tolerance * 10, cutter.Diameter / 100));
		}

		/// <summary>
		/// The passes with two points at least, without the points that lie (within the tolerance)
		/// on the line of their neighbours.
		/// </summary>
		internal Point3D[][] Filter(Point3D[][] passes)
		{
			List<Point3D[]> result = new List<Point3D[]>(passes.Length);
			foreach (Point3D[] pass in passes)
			{
				if (pass == null || pass.Length < 2)
					continue;
				List<Point3D> kept = new List<Point3D>(pass.Length) { pass[0] };
				for (int i = 1; i < pass.Length - 1; i++)
				{
					Point3D a = kept[kept.Count - 1], b = pass[i + 1];
					if (DistanceToSegment(pass[i], a, b) <= tolerance / 10)
						continue;
					kept.Add(pass[i]);
				}
				kept.Add(pass[pass.Length - 1]);
				result.Add(kept.ToArray());
			}
			return result.ToArray();
		}

		private static double DistanceToSegment(Point3D p, Point3D a, Point3D b)
		{
			Segment3D s = new Segment3D(a, b);
			return Point3D.Distance(p, s.PointAt(s.ClosestPointTo(p)));
		}

		/// <summary>
		/// Moves the points of the passes up by dz, kept within the Z range.
		/// </summary>
		internal static void TranslateZ(Point3D[][] passes, double dz, Interval zRange)
		{
			foreach (Point3D[] pass in passes)
				foreach (Point3D p in pass)
					p.Z = Math.Min(Math.Max(p.Z + dz, zRange.Low), zRange.High);
		}

		/// <summary>
		/// Each piece of each line with the link (its end, then the start of the next piece, on the
		/// same line or the next one) that leads on; the last piece has none.
		/// </summary>
		internal static Tuple<Point3D[], Point3D[]>[][] LinkPasses(Point3D[][][] lines, double tolerance)
		{
			List<Tuple<Point3D[], Point3D[]>[]> result = new List<Tuple<Point3D[], Point3D[]>[]>(lines.Length);
			Point3D[] next = null;
			for (int i = lines.Length - 1; i >= 0; i--)
			{
				Point3D[][] pieces = lines[i];
				Tuple<Point3D[], Point3D[]>[] linked = new Tuple<Point3D[], Point3D[]>[pieces.Length];
				for (int k = pieces.Length - 1; k >= 0; k--)
				{
					Point3D[] piece = pieces[k];
					Point3D[] link = null;
					if (next != null && piece.Length > 0)
						link = new[] { (Point3D)piece[piece.Length - 1].Clone(), (Point3D)next[0].Clone() };
					linked[k] = Tuple.Create(piece, link);
					if (piece.Length > 0)
						next = piece;
				}
				result.Insert(0, linked);
			}
			return result.ToArray();
		}

		/// <summary>
		/// As <see cref="LinkPasses"/>; the links are to be projected onto the part afterwards, and
		/// dropped where they leave it.
		/// </summary>
		internal static Tuple<Point3D[], Point3D[]>[][] LinkPassesInsideBoundary(Point3D[][][] lines, double tolerance)
		{
			return LinkPasses(lines, tolerance);
		}

		/// <summary>
		/// Each piece of each line without links: passes running one way are left by a retract.
		/// </summary>
		internal static Tuple<Point3D[], Point3D[]>[][] LinkOneWayPasses(Point3D[][][] lines, double tolerance)
		{
			Tuple<Point3D[], Point3D[]>[][] result = new Tuple<Point3D[], Point3D[]>[lines.Length][];
			for (int i = 0; i < lines.Length; i++)
			{
				result[i] = new Tuple<Point3D[], Point3D[]>[lines[i].Length];
				for (int k = 0; k < lines[i].Length; k++)
					result[i][k] = Tuple.Create(lines[i][k], (Point3D[])null);
			}
			return result;
		}

		/// <summary>
		/// The height of the cutter tip dropped at (x, y) onto the triangles, not below minZ.
		/// </summary>
		internal static double DropCutter(TriangleHitTester hitTester, IList<Triangle2> triangles, double x, double y, double minZ)
		{
			TrackedPoint point = new TrackedPoint(x, y, minZ);
			DropCutter(hitTester, triangles, point);
			return point.Z;
		}

		/// <summary>
		/// Raises the point until the cutter touches the triangles near it (its Z, and its normal
		/// the contact).
		/// </summary>
		internal static void DropCutter(TriangleHitTester hitTester, IList<Triangle2> triangles, TrackedPoint point)
		{
			double radius = hitTester.GetTolerance();
			foreach (Triangle2 t in triangles)
			{
				if (t.Owner.Max.X < point.X - radius || t.Owner.Min.X > point.X + radius || t.Owner.Max.Y < point.Y - radius || t.Owner.Min.Y > point.Y + radius)
					continue;
				if (point.IsBelowMinimum(t))
					hitTester.TestHit(point, t);
			}
		}
	}
}
