using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace devDept.Geometry
{
	/// <summary>
	/// Number parsing, comparisons with tolerance, angle conversion and small list helpers.
	/// </summary>
	public partial class Utility
	{
		/// <summary>Coordinate axis to probe along.</summary>
		public enum ProbeMode
		{
			/// <summary>No axis.</summary>
			Undefined,
			/// <summary>X axis.</summary>
			X,
			/// <summary>Y axis.</summary>
			Y,
			/// <summary>Z axis.</summary>
			Z
		}

		/// <summary>The square root of 2.</summary>
		public static readonly double Sqrt2 = Math.Sqrt(2);

		/// <summary>Values smaller than this count as zero.</summary>
		public const double ZeroTolerance = 1e-12;

		/// <summary>Tolerance of 1e-9.</summary>
		public const double TOL9 = 1e-9;

		/// <summary>The shortest parameter domain a curve is given.</summary>
		public const double DomainTolerance = 1e-9;

		/// <summary>A tolerance of a thousandth.</summary>
		public const double TOL3 = 1e-3;

		/// <summary>A tolerance of a millionth.</summary>
		public const double TOL6 = 1e-6;

		/// <summary>Chordal tolerance the 2D outline code regenerates a free-form piece with before using its polyline.</summary>
		internal const double RegenTolerance = TOL3;

		/// <summary>Parses a number written with the invariant culture.</summary>
		public static double DoubleParse(string s)
		{
			return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>Parses a number written with the invariant culture; false when it is not one.</summary>
		public static bool DoubleTryParse(string s, out double value)
		{
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>Parses a single precision number written with the invariant culture.</summary>
		public static float FloatParse(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// True when the two values differ by no more than <see cref="ZeroTolerance"/> times the
		/// magnitude they are measured against (a domain length, a box diagonal, 2π for angles).
		/// </summary>
		public static bool AreEqual(double a, double b, double magnitude = 1)
		{
			return Math.Abs(a - b) <= ZeroTolerance * Math.Abs(magnitude);
		}

		/// <summary>0 when the values differ by no more than the tolerance, else -1 when a &lt; b and 1 when a &gt; b.</summary>
		public static int Compare(double tolerance, double a, double b)
		{
			if (Math.Abs(a - b) <= tolerance)
				return 0;
			return a < b ? -1 : 1;
		}

		/// <summary>0 when the values differ by no more than <see cref="ZeroTolerance"/>, else -1 or 1 as above.</summary>
		public static int Compare(double a, double b)
		{
			return Compare(ZeroTolerance, a, b);
		}

		/// <summary>True when an iteration step (a distance along the curve) is within the tolerance, so the iteration has settled.</summary>
		public static bool ParametersDontChangeSignificantly(double step, double tolerance)
		{
			return Math.Abs(step) <= tolerance;
		}

		/// <summary>
		/// Solves a11 x + a12 y = b1, a21 x + a22 y = b2 by Cramer's rule. Returns the rank of the
		/// matrix: 2 when x and y are found; 1 or 0 (x and y left 0) when det is within ZeroTolerance.
		/// </summary>
		public static int Solve2x2(double a11, double a12, double a21, double a22, double b1, double b2, out double x, out double y, out double det)
		{
			det = a11 * a22 - a12 * a21;
			if (Math.Abs(det) <= ZeroTolerance)
			{
				x = y = 0;
				return a11 == 0 && a12 == 0 && a21 == 0 && a22 == 0 ? 0 : 1;
			}
			x = (b1 * a22 - a12 * b2) / det;
			y = (a11 * b2 - b1 * a21) / det;
			return 2;
		}

		/// <summary>The angle of the vector (x, y) from the X axis, counter-clockwise, in [0, 2 pi).</summary>
		public static double ArcTanProblem(double x, double y)
		{
			double angle = Math.Atan2(y, x);
			return angle < 0 ? angle + 2 * Math.PI : angle;
		}

		/// <summary>-1, 0 or 1 as a is less than, equal to or greater than b, exactly.</summary>
		public static int CompareWithoutTolerance(double a, double b)
		{
			return a < b ? -1 : a > b ? 1 : 0;
		}

		/// <summary>Degrees to radians.</summary>
		public static double DegToRad(double degrees)
		{
			return degrees * Math.PI / 180;
		}

		/// <summary>Radians to degrees.</summary>
		public static double RadToDeg(double radians)
		{
			return radians * 180 / Math.PI;
		}

		/// <summary>The value limited to [min, max].</summary>
		public static double Clamp(double value, double min, double max)
		{
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>Limits a value to [min, max] in place.</summary>
		public static void LimitRange<T>(T min, ref T value, T max) where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0)
				value = min;
			else if (value.CompareTo(max) > 0)
				value = max;
		}

		/// <summary>Exchanges two values.</summary>
		public static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		/// <summary>The next node, or the first one after the last.</summary>
		public static LinkedListNode<T> CircularNext<T>(LinkedListNode<T> node)
		{
			return node.Next ?? node.List.First;
		}

		/// <summary>The previous node, or the last one before the first.</summary>
		public static LinkedListNode<T> CircularPrevious<T>(LinkedListNode<T> node)
		{
			return node.Previous ?? node.List.Last;
		}

		/// <summary>
		/// Grows min and max (in place) to include the first count points, transformed first
		/// when a transformation is given. Z is used when the points and the bounds are 3D.
		/// </summary>
		public static void UpdateMinMax<T>(Transformation transformation, IList<T> points, int count, T min, T max) where T : Point2D
		{
			Point3D min3 = min as Point3D, max3 = max as Point3D;
			for (int i = 0; i < count; i++)
			{
				Point2D p = points[i];
				if (transformation != null)
					p = p is Point3D p3 ? transformation * p3 : transformation * p;
				if (p.X < min.X) min.X = p.X;
				if (p.X > max.X) max.X = p.X;
				if (p.Y < min.Y) min.Y = p.Y;
				if (p.Y > max.Y) max.Y = p.Y;
				if (!(min3 is null) && p is Point3D q)
				{
					if (q.Z < min3.Z) min3.Z = q.Z;
					if (q.Z > max3.Z) max3.Z = q.Z;
				}
			}
		}

		/// <summary>True when the point lies inside the polygon (even-odd rule; the closing edge is implied).</summary>
		public static bool PointInPolygon<T>(Point2D point, IList<T> polygon) where T : Point2D
		{
			bool inside = false;
			int n = polygon.Count;
			for (int i = 0, j = n - 1; i < n; j = i++)
			{
				Point2D a = polygon[i], b = polygon[j];
				if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
					inside = !inside;
			}
			return inside;
		}

		/// <summary>True when the point lies inside the region bounded by the polygons (even-odd rule over all of them, so holes count).</summary>
		public static bool PointInPolygon(Point2D point, IList<Polygon2D> polygons)
		{
			bool inside = false;
			foreach (Polygon2D polygon in polygons)
				if (PointInPolygon(point, polygon.Points))
					inside = !inside;
			return inside;
		}

		/// <summary>True when the polygon (in XY) runs clockwise, by the sign of its area.</summary>
		public static bool IsOrientedClockwise<T>(IList<T> polygon) where T : Point2D
		{
			double area = 0;
			int n = polygon.Count;
			for (int i = 0, j = n - 1; i < n; j = i++)
				area += (polygon[i].X - polygon[j].X) * (polygon[i].Y + polygon[j].Y);
			return area > 0;
		}

		/// <summary>
		/// Intersection of the lines p0 + alf0 t0 and p2 + alf2 t2 (the closest point on the first
		/// line when they are skew). Returns 0, or 1 when the lines are parallel.
		/// </summary>
		public static int Intersect3DLines(Point3D p0, Vector3D t0, Point3D p2, Vector3D t2, out double alf0, out double alf2, out Point3D p1)
		{
			alf0 = alf2 = 0;
			p1 = null;
			if (!Segment3D.Intersection(new Segment3D(p0, p0 + t0), new Segment3D(p2, p2 + t2), true, out p1, out Point3D _, out alf0, out alf2))
				return 1;
			return 0;
		}

		/// <summary>
		/// Makes endAngle follow startAngle counterclockwise: 2π is added until it is greater, so the
		/// sweep endAngle - startAngle lies in (0, 2π]; equal angles give a whole turn.
		/// </summary>
		public static void FixEndAngle(double startAngle, ref double endAngle)
		{
			while (endAngle <= startAngle)
				endAngle += 2 * Math.PI;
		}

		/// <summary>
		/// Ratio of the linear tolerance to the size (diagonal) it is taken from, when a control net is
		/// tested for edges shrunk to a point.
		/// </summary>
		internal const double MinDiagonalToGridSizeRatio = TOL6;

		/// <summary>The box of the Euclidean points of the first la by lb control points of a surface net.</summary>
		internal static void GetPointExtents(Point4D[,] net, int la, int lb, out Point3D min, out Point3D max)
		{
			min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
			max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
			for (int i = 0; i < la; i++)
			{
				for (int j = 0; j < lb; j++)
				{
					Point3D p = net[i, j].Euclid;
					min.X = Math.Min(min.X, p.X); min.Y = Math.Min(min.Y, p.Y); min.Z = Math.Min(min.Z, p.Z);
					max.X = Math.Max(max.X, p.X); max.Y = Math.Max(max.Y, p.Y); max.Z = Math.Max(max.Z, p.Z);
				}
			}
		}

		/// <summary>Parses an IGES number, whose exponent may be written with D.</summary>
		public static double DoubleParseIges(string s)
		{
			return DoubleParse(s.Trim().Replace('D', 'E').Replace('d', 'e'));
		}

		/// <summary>True when the ranges [a0, a1] and [b0, b1] (ends in any order) overlap or are within tolerance of touching.</summary>
		public static bool DoOverlapOrTouch(double a0, double a1, double b0, double b1, double tolerance)
		{
			return Math.Max(a0, a1) >= Math.Min(b0, b1) - tolerance && Math.Max(b0, b1) >= Math.Min(a0, a1) - tolerance;
		}

		/// <summary>Grows min and max (in place) to include a point.</summary>
		public static void UpdateMinMaxQuick(Point3D p, Point3D min, Point3D max)
		{
			if (p.X < min.X) min.X = p.X;
			if (p.X > max.X) max.X = p.X;
			if (p.Y < min.Y) min.Y = p.Y;
			if (p.Y > max.Y) max.Y = p.Y;
			if (p.Z < min.Z) min.Z = p.Z;
			if (p.Z > max.Z) max.Z = p.Z;
		}

		/// <summary>The axis aligned box of the points (both corners at double.MaxValue and MinValue when there are none).</summary>
		public static void ComputeBoundingBox(IList<Point3D> points, out Point3D min, out Point3D max)
		{
			min = Point3D.MaxValue;
			max = Point3D.MinValue;
			foreach (Point3D p in points)
				if (!(p is null))
					UpdateMinMaxQuick(p, min, max);
		}

		/// <summary>The eight corners of a box: the min face (Z = min.Z) counterclockwise from min, then the max face.</summary>
		public static Point3D[] GetBoundingBoxCorners(Point3D min, Point3D max)
		{
			return new Point3D[]
			{
				new Point3D(min.X, min.Y, min.Z), new Point3D(max.X, min.Y, min.Z), new Point3D(max.X, max.Y, min.Z), new Point3D(min.X, max.Y, min.Z),
				new Point3D(min.X, min.Y, max.Z), new Point3D(max.X, min.Y, max.Z), new Point3D(max.X, max.Y, max.Z), new Point3D(min.X, max.Y, max.Z)
			};
		}

		/// <summary>The common box of two boxes and its size (negative extents where they do not overlap).</summary>
		public static Size3D IntersectionBox(Point3D min1, Point3D max1, Point3D min2, Point3D max2, out Point3D min, out Point3D max)
		{
			min = new Point3D(Math.Max(min1.X, min2.X), Math.Max(min1.Y, min2.Y), Math.Max(min1.Z, min2.Z));
			max = new Point3D(Math.Min(max1.X, max2.X), Math.Min(max1.Y, max2.Y), Math.Min(max1.Z, max2.Z));
			return new Size3D(min, max);
		}

		/// <summary>The colour as red, green, blue and alpha from 0 to 1.</summary>
		public static float[] ColorToFloatArray(Color color)
		{
			return new float[] { color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f };
		}

		/// <summary>The points without those equal (within the tolerance, in X, Y and Z for 3D points) to the one before.</summary>
		public static T[] RemoveDuplicates<T>(IList<T> points, double tolerance = 0) where T : Point2D
		{
			return RemoveDuplicates(points, out IList<int> _, tolerance);
		}

		/// <summary>
		/// The distinct edges of the triangles, listed by their smaller vertex index: each edge keeps
		/// its larger vertex (V2) and the first two triangles that use it (Mum, Dad). Returns the edge count.
		/// </summary>
		public static int GetEdgesWithoutDuplicates(IList<IndexTriangle> triangles, int vertexCount, out LinkedList<SharedEdge>[] edges)
		{
			edges = new LinkedList<SharedEdge>[vertexCount];
			for (int i = 0; i < vertexCount; i++)
				edges[i] = new LinkedList<SharedEdge>();
			int count = 0;
			for (int i = 0; i < triangles.Count; i++)
			{
				IndexTriangle t = triangles[i];
				count += AddSharedEdge(edges, t.V1, t.V2, i) + AddSharedEdge(edges, t.V2, t.V3, i) + AddSharedEdge(edges, t.V3, t.V1, i);
			}
			return count;
		}

		/// <summary>
		/// The distinct edges of triangles given as rows of three vertex indices, one row per edge:
		/// smaller vertex, larger vertex, first triangle using it (Mum), second one (Dad, -1 if none).
		/// </summary>
		public static int[,] GetEdgesWithoutDuplicates(int[,] triangles, int vertexCount, out LinkedList<SharedEdge>[] edges)
		{
			IndexTriangle[] tris = new IndexTriangle[triangles.GetLength(0)];
			for (int i = 0; i < tris.Length; i++)
				tris[i] = new IndexTriangle(triangles[i, 0], triangles[i, 1], triangles[i, 2]);

			int[,] result = new int[GetEdgesWithoutDuplicates(tris, vertexCount, out edges), 4];
			int k = 0;
			for (int i = 0; i < edges.Length; i++)
				foreach (SharedEdge e in edges[i])
				{
					result[k, 0] = i;
					result[k, 1] = e.V2;
					result[k, 2] = e.Mum;
					result[k++, 3] = e.Dad;
				}
			return result;
		}

		/// <summary>The distinct edges of the triangles, each from its smaller to its larger vertex index.</summary>
		public static IndexLine[] GetEdgesWithoutDuplicates(IList<IndexTriangle> triangles, int vertexCount)
		{
			IndexLine[] result = new IndexLine[GetEdgesWithoutDuplicates(triangles, vertexCount, out LinkedList<SharedEdge>[] edges)];
			int k = 0;
			for (int i = 0; i < edges.Length; i++)
				foreach (SharedEdge e in edges[i])
					result[k++] = new IndexLine(i, e.V2);
			return result;
		}

		/// <summary>Records triangle t on the edge (a, b); returns 1 when the edge is new.</summary>
		private static int AddSharedEdge(LinkedList<SharedEdge>[] edges, int a, int b, int t)
		{
			int min = Math.Min(a, b), max = Math.Max(a, b);
			foreach (SharedEdge e in edges[min])
			{
				if (e.V2 == max)
				{
					if (e.Dad == -1 && e.Mum != t)
						e.Dad = t;
					return 0;
				}
			}
			edges[min].AddLast(new SharedEdge { V2 = max, Mum = t });
			return 1;
		}

		/// <summary>The edge (min, max) in lists made by <see cref="GetEdgesWithoutDuplicates(IList{IndexTriangle}, int, out LinkedList{SharedEdge}[])"/>, or null.</summary>
		public static SharedEdge GetEdge(int min, int max, IList<LinkedList<SharedEdge>> edges)
		{
			foreach (SharedEdge e in edges[min])
				if (e.V2 == max)
					return e;
			return null;
		}

		/// <summary>The smaller and the larger of two values.</summary>
		public static void GetMinMax<T>(T a, T b, out T min, out T max) where T : IComparable<T>
		{
			if (a.CompareTo(b) <= 0)
			{
				min = a;
				max = b;
			}
			else
			{
				min = b;
				max = a;
			}
		}

		/// <summary>Signed area of the polygon in XY (positive when counterclockwise; the closing edge is implied).</summary>
		public static double PolygonArea<T>(IList<T> polygon) where T : Point2D
		{
			double area = 0;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
				area += polygon[j].X * polygon[i].Y - polygon[i].X * polygon[j].Y;
			return area / 2;
		}

		/// <summary>The rectangle around the points.</summary>
		public static void ComputeBoundingRect<T>(IList<T> points, out Point2D min, out Point2D max) where T : Point2D
		{
			min = Point2D.MaxValue;
			max = Point2D.MinValue;
			foreach (T p in points)
			{
				if (p.X < min.X) min.X = p.X;
				if (p.X > max.X) max.X = p.X;
				if (p.Y < min.Y) min.Y = p.Y;
				if (p.Y > max.Y) max.Y = p.Y;
			}
		}

		/// <summary>The box around the eight corners of a box transformed (copied when the transformation is null).</summary>
		public static void GetBoundingBoxTransformed(Transformation transformation, Point3D min, Point3D max, out Point3D newMin, out Point3D newMax)
		{
			Point3D[] corners = GetBoundingBoxCorners(min, max);
			newMin = Point3D.MaxValue;
			newMax = Point3D.MinValue;
			foreach (Point3D c in corners)
				UpdateMinMaxQuick(transformation == null ? c : transformation * c, newMin, newMax);
		}

		/// <summary>True when the arrays have the same length and their elements differ by no more than the tolerance.</summary>
		public static bool AreArraysEqualElementWise(double[] a, double[] b, double tolerance)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
				if (Math.Abs(a[i] - b[i]) > tolerance)
					return false;
			return true;
		}

		/// <summary>A copy of the stack with its items in the same order.</summary>
		public static Stack<T> CloneStack<T>(Stack<T> stack)
		{
			T[] items = stack.ToArray();
			Array.Reverse(items);
			return new Stack<T>(items);
		}

		/// <summary>Transforms normals in place by the inverse transpose of the linear part, and makes them unit length.</summary>
		public static void TransformNormals(Transformation transformation, IList<Vector3D> normals)
		{
			Transformation forNormals = transformation.GetTransformationForNormals();
			foreach (Vector3D n in normals)
			{
				n.TransformBy(forNormals);
				n.Normalize();
			}
		}

		/// <summary>The unit normal at p, interpolated linearly from n1 at p1 to n2 at p2 by the position of p along p1 p2.</summary>
		public static Vector3D NormalInterpolation(Point3D p1, Vector3D n1, Point3D p2, Vector3D n2, Point3D p)
		{
			double t = new Segment3D(p1, p2).ClosestPointTo(p);
			Vector3D n = (1 - t) * n1 + t * n2;
			n.Normalize();
			return n;
		}

		/// <summary>Metres per unit of each linear unit, in the order of <see cref="linearUnitsType"/> (1 for Unitless).</summary>
		private static readonly double[] MetersPerUnit =
		{
			1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000, 0.0254e-6, 0.0254e-3, 0.9144,
			1e-10, 1e-9, 1e-6, 0.1, 10, 100, 1e9, 149597870700, 9460730472580800, 3.0856775814913673e16,
			1200.0 / 3937, 1
		};

		/// <summary>The factor that converts a length in the first units to the second.</summary>
		public static double GetLinearUnitsConversionFactor(linearUnitsType from, linearUnitsType to)
		{
			if (from == to || from == linearUnitsType.Unitless || to == linearUnitsType.Unitless || from == linearUnitsType.Undefined || to == linearUnitsType.Undefined)
				return 1;
			return MetersPerUnit[(int)from] / MetersPerUnit[(int)to];
		}

		/// <summary>Writes a real number for a numbered-record export line: invariant culture, shortest
		/// round-trip form, with a decimal point whenever it has no exponent.</summary>
		public static string WriteFloatNumber(double value)
		{
			string text = value.ToString("R", CultureInfo.InvariantCulture);
			return text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + "." : text;
		}

		/// <summary>Gets the desktop scaling level against the 96 DPI baseline (1.5 x 1.5 at 144 DPI),
		/// the one the screen elements are scaled by.</summary>
		public static SizeF GetScalingLevel()
		{
			return ScaleHelper.ScalingLevel;
		}

		/// <summary>
		/// Reads the bytes of an image file as they are stored.
		/// </summary>
		internal static byte[] LoadBitmapImageData(string fileName)
		{
			return System.IO.File.ReadAllBytes(fileName);
		}

		/// <summary>
		/// Gets the file extension of the image format the bytes start with (png, jpg, gif, bmp or tiff); null when unknown.
		/// </summary>
		internal static string GetImageFormat(byte[] image)
		{
			if (image == null || image.Length < 4)
				return null;

			if (image[0] == 0x89 && image[1] == 0x50 && image[2] == 0x4E && image[3] == 0x47)
				return "png";

			if (image[0] == 0xFF && image[1] == 0xD8)
				return "jpg";

			if (image[0] == 0x47 && image[1] == 0x49 && image[2] == 0x46)
				return "gif";

			if (image[0] == 0x42 && image[1] == 0x4D)
				return "bmp";

			if ((image[0] == 0x49 && image[1] == 0x49) || (image[0] == 0x4D && image[1] == 0x4D))
				return "tiff";

			return null;
		}
	}
}
