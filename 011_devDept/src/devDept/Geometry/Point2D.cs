using System;
using System.Globalization;

namespace devDept.Geometry
{
	/// <summary>
	/// A point in 2D space.
	/// </summary>
	[Serializable]
	public class Point2D : ICloneable, IComparable<Point2D>
	{
		/// <summary>X coordinate.</summary>
		public double X;

		/// <summary>Y coordinate.</summary>
		public double Y;

		/// <summary>Creates a point at the origin.</summary>
		public Point2D()
		{
		}

		/// <summary>Creates a point from its coordinates.</summary>
		public Point2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>Creates a point from the first two values of an array.</summary>
		public Point2D(double[] coords)
		{
			X = coords[0];
			Y = coords[1];
		}

		/// <summary>Copy constructor (of the X and Y of a 3D point too).</summary>
		public Point2D(Point2D another)
		{
			X = another.X;
			Y = another.Y;
		}

		/// <summary>A new point at (0, 0).</summary>
		public static Point2D Origin => new Point2D(0, 0);

		/// <summary>A new point with both coordinates at double.MinValue.</summary>
		public static Point2D MinValue => new Point2D(double.MinValue, double.MinValue);

		/// <summary>A new point with both coordinates at double.MaxValue.</summary>
		public static Point2D MaxValue => new Point2D(double.MaxValue, double.MaxValue);

		/// <summary>The position vector of this point.</summary>
		public Vector2D AsVector => new Vector2D(X, Y);

		/// <summary>The coordinates as an array of two values.</summary>
		public double[] ToArray()
		{
			return new double[] { X, Y };
		}

		/// <summary>Distance between two points.</summary>
		public static double Distance(Point2D p1, Point2D p2)
		{
			return Math.Sqrt(DistanceSquared(p1, p2));
		}

		/// <summary>Squared distance between two points.</summary>
		public static double DistanceSquared(Point2D p1, Point2D p2)
		{
			double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
			return dx * dx + dy * dy;
		}

		/// <summary>Distance from this point to another one.</summary>
		public double DistanceTo(Point2D other)
		{
			return Distance(this, other);
		}

		/// <summary>The closest point to this one on the infinite line through the segment.</summary>
		public Point2D ProjectTo(Segment2D segment)
		{
			return segment.PointAt(segment.Project(this));
		}

		/// <summary>The point halfway between two points.</summary>
		public static Point2D MidPoint(Point2D p1, Point2D p2)
		{
			return new Point2D((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
		}

		/// <summary>True when the coordinates are exactly equal.</summary>
		public static bool AreEqual(Point2D p1, Point2D p2)
		{
			return p1.X == p2.X && p1.Y == p2.Y;
		}

		/// <summary>True when each coordinate differs by no more than the tolerance.</summary>
		public static bool AreEqual(Point2D p1, Point2D p2, double tolerance)
		{
			return Math.Abs(p1.X - p2.X) <= tolerance && Math.Abs(p1.Y - p2.Y) <= tolerance;
		}

		/// <summary>Transforms this point in place as the point (X, Y, 0).</summary>
		public virtual void TransformBy(Transformation transformation)
		{
			Point3D p = transformation * new Point3D(X, Y, 0);
			X = p.X;
			Y = p.Y;
		}

		/// <summary>Returns the serializable copy of this point.</summary>
		public virtual devDept.Serialization.Point2DSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.Point2DSurrogate(this);
		}

		/// <summary>Returns a copy of this point.</summary>
		public virtual object Clone()
		{
			return new Point2D(X, Y);
		}

		/// <summary>Compares X, then Y.</summary>
		public int CompareTo(Point2D other)
		{
			int c = X.CompareTo(other.X);
			return c != 0 ? c : Y.CompareTo(other.Y);
		}

		/// <summary>True when obj is a 2D point (not a 3D one) with the same coordinates.</summary>
		public override bool Equals(object obj)
		{
			Point2D p = obj as Point2D;
			return !(p is null) && !(p is Point3D) && p.X == X && p.Y == Y;
		}

		/// <summary>Hash of the coordinates.</summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return X.GetHashCode() * 397 ^ Y.GetHashCode();
			}
		}

		/// <summary>The coordinates separated by a comma.</summary>
		public override string ToString()
		{
			return X.ToString(CultureInfo.InvariantCulture) + ", " + Y.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>True when both are null or have the same coordinates.</summary>
		public static bool operator ==(Point2D p1, Point2D p2)
		{
			return ReferenceEquals(p1, p2) || (!ReferenceEquals(p1, null) && p1.Equals(p2));
		}

		/// <summary>True unless both are null or have the same coordinates.</summary>
		public static bool operator !=(Point2D p1, Point2D p2)
		{
			return !(p1 == p2);
		}

		/// <summary>Sum of coordinates.</summary>
		public static Point2D operator +(Point2D p1, Point2D p2)
		{
			return new Point2D(p1.X + p2.X, p1.Y + p2.Y);
		}

		/// <summary>Difference of coordinates.</summary>
		public static Point2D operator -(Point2D p1, Point2D p2)
		{
			return new Point2D(p1.X - p2.X, p1.Y - p2.Y);
		}

		/// <summary>Negated coordinates.</summary>
		public static Point2D operator -(Point2D p)
		{
			return new Point2D(-p.X, -p.Y);
		}

		/// <summary>Coordinates scaled by a factor.</summary>
		public static Point2D operator *(double factor, Point2D p)
		{
			return new Point2D(factor * p.X, factor * p.Y);
		}

		/// <summary>Coordinates scaled by a factor.</summary>
		public static Point2D operator *(Point2D p, double factor)
		{
			return new Point2D(factor * p.X, factor * p.Y);
		}

		/// <summary>Coordinates divided by a value.</summary>
		public static Point2D operator /(Point2D p, double value)
		{
			return new Point2D(p.X / value, p.Y / value);
		}
	}
}
