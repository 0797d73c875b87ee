using System;
using System.Collections.Generic;
using System.Globalization;

namespace devDept.Geometry
{
	/// <summary>
	/// Number parsing, comparisons with tolerance, angle conversion and small list helpers.
	/// </summary>
	public partial class Utility
	{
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

		/// <summary>True when the two values differ by no more than the tolerance.</summary>
		public static bool AreEqual(double a, double b, double tolerance = 1e-12)
		{
			return Math.Abs(a - b) <= tolerance;
		}

		/// <summary>0 when the values differ by no more than the tolerance, else -1 when a &lt; b and 1 when a &gt; b.</summary>
		public static int Compare(double tolerance, double a, double b)
		{
			if (Math.Abs(a - b) <= tolerance)
				return 0;
			return a < b ? -1 : 1;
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
				if (min3 != null && p is Point3D q)
				{
					if (q.Z < min3.Z) min3.Z = q.Z;
					if (q.Z > max3.Z) max3.Z = q.Z;
				}
			}
		}

		/// <summary>True when the point lies inside the polygon (even-odd rule; the closing edge is implied).</summary>
		public static bool PointInPolygon(Point2D point, IList<Point2D> polygon)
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

		/// <summary>True when the polygon (in XY) runs clockwise, by the sign of its area.</summary>
		public static bool IsOrientedClockwise(IList<Point2D> polygon)
		{
			double area = 0;
			int n = polygon.Count;
			for (int i = 0, j = n - 1; i < n; j = i++)
				area += (polygon[i].X - polygon[j].X) * (polygon[i].Y + polygon[j].Y);
			return area > 0;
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
	}
}
