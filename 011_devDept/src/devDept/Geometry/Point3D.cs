using System;
using System.Globalization;
using System.IO;

namespace devDept.Geometry
{
	/// <summary>
	/// A point in 3D space: a <see cref="Point2D"/> with a Z coordinate.
	/// </summary>
	[Serializable]
	public class Point3D : Point2D, IComparable<Point3D>, IComparable
	{
		/// <summary>Z coordinate.</summary>
		public double Z;

		/// <summary>Creates a point at the origin.</summary>
		public Point3D()
		{
		}

		/// <summary>Creates a point on the XY plane.</summary>
		public Point3D(double x, double y) : base(x, y)
		{
		}

		/// <summary>Creates a point from its coordinates.</summary>
		public Point3D(double x, double y, double z) : base(x, y)
		{
			Z = z;
		}

		/// <summary>Creates a point from an array of two or three coordinates.</summary>
		public Point3D(double[] coords)
		{
			X = coords[0];
			Y = coords[1];
			if (coords.Length > 2)
				Z = coords[2];
		}

		/// <summary>Copy constructor.</summary>
		public Point3D(Point3D another) : base(another.X, another.Y)
		{
			Z = another.Z;
		}

		/// <summary>Gets or sets a coordinate by index (0 = X, 1 = Y, 2 = Z).</summary>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return X;
					case 1: return Y;
					case 2: return Z;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0: X = value; break;
					case 1: Y = value; break;
					case 2: Z = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>An empty array of points.</summary>
		public static readonly Point3D[] ZeroArray = new Point3D[0];

		/// <summary>A new point at (0, 0, 0).</summary>
		public static new Point3D Origin => new Point3D(0, 0, 0);

		/// <summary>A new point with all coordinates at double.MinValue.</summary>
		public static new Point3D MinValue => new Point3D(double.MinValue, double.MinValue, double.MinValue);

		/// <summary>A new point with all coordinates at double.MaxValue.</summary>
		public static new Point3D MaxValue => new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);

		/// <summary>The position vector of this point.</summary>
		public new Vector3D AsVector => new Vector3D(X, Y, Z);

		/// <summary>Sets all coordinates to zero.</summary>
		public void Zero()
		{
			X = Y = Z = 0;
		}

		/// <summary>The coordinates as an array of three values.</summary>
		public new double[] ToArray()
		{
			return new double[] { X, Y, Z };
		}

		/// <summary>Distance between two points.</summary>
		public static double Distance(Point3D p1, Point3D p2)
		{
			return Math.Sqrt(DistanceSquared(p1, p2));
		}

		/// <summary>Squared distance between two points.</summary>
		public static double DistanceSquared(Point3D p1, Point3D p2)
		{
			double dx = p2.X - p1.X, dy = p2.Y - p1.Y, dz = p2.Z - p1.Z;
			return dx * dx + dy * dy + dz * dz;
		}

		/// <summary>Distance from this point to another one.</summary>
		public double DistanceTo(Point3D other)
		{
			return Distance(this, other);
		}

		/// <summary>Distance from this point to the closest point of a segment.</summary>
		public double DistanceTo(Segment3D segment)
		{
			return Distance(this, segment.PointAt(segment.ClosestPointTo(this)));
		}

		/// <summary>True when the point is within tolerance of the curve (of its closest point on it).</summary>
		public bool IsOnCurve(devDept.Eyeshot.Entities.ICurve curve, double tolerance)
		{
			curve.ClosestPointTo(this, out double t);
			return DistanceTo(curve.PointAt(t)) <= tolerance;
		}

		/// <summary>The point halfway between two points.</summary>
		public static Point3D MidPoint(Point3D p1, Point3D p2)
		{
			return new Point3D((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
		}

		/// <summary>True when the coordinates are exactly equal.</summary>
		public static bool AreEqual(Point3D p1, Point3D p2)
		{
			return p1.X == p2.X && p1.Y == p2.Y && p1.Z == p2.Z;
		}

		/// <summary>True when each coordinate differs by no more than the tolerance.</summary>
		public static bool AreEqual(Point3D p1, Point3D p2, double tolerance)
		{
			return Math.Abs(p1.X - p2.X) <= tolerance && Math.Abs(p1.Y - p2.Y) <= tolerance && Math.Abs(p1.Z - p2.Z) <= tolerance;
		}

		/// <summary>Transforms this point in place.</summary>
		public override void TransformBy(Transformation transformation)
		{
			double[,] m = transformation.Matrix;
			double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3];
			double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3];
			double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3];
			double w = m[3, 0] * X + m[3, 1] * Y + m[3, 2] * Z + m[3, 3];
			if (w != 1 && w != 0)
			{
				x /= w;
				y /= w;
				z /= w;
			}
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>True when no coordinate is NaN or infinite.</summary>
		public bool IsValid()
		{
			return !double.IsNaN(X) && !double.IsInfinity(X) && !double.IsNaN(Y) && !double.IsInfinity(Y) && !double.IsNaN(Z) && !double.IsInfinity(Z);
		}

		/// <summary>True when the point lies in the box between min and max, faces included.</summary>
		public bool IsInside(Point3D min, Point3D max)
		{
			return X >= min.X && X <= max.X && Y >= min.Y && Y <= max.Y && Z >= min.Z && Z <= max.Z;
		}

		/// <summary>Writes X, Y and Z as single precision numbers.</summary>
		public void WriteAsFloat(BinaryWriter writer)
		{
			writer.Write((float)X);
			writer.Write((float)Y);
			writer.Write((float)Z);
		}

		/// <summary>The closest point to this one on the infinite line through the segment.</summary>
		public Point3D ProjectTo(Segment3D segment)
		{
			Vector3D dir = new Vector3D(segment.P0, segment.P1);
			double len2 = dir.LengthSquared;
			if (len2 == 0)
				return (Point3D)segment.P0.Clone();
			double t = ((X - segment.P0.X) * dir.X + (Y - segment.P0.Y) * dir.Y + (Z - segment.P0.Z) * dir.Z) / len2;
			return segment.P0 + t * dir;
		}

		/// <summary>Returns a copy of this point.</summary>
		public override object Clone()
		{
			return new Point3D(X, Y, Z);
		}

		/// <summary>Compares X, then Y, then Z.</summary>
		public int CompareTo(Point3D other)
		{
			int c = X.CompareTo(other.X);
			if (c != 0)
				return c;
			c = Y.CompareTo(other.Y);
			return c != 0 ? c : Z.CompareTo(other.Z);
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo((Point3D)obj);
		}

		/// <summary>True when obj is a point with the same coordinates.</summary>
		public override bool Equals(object obj)
		{
			Point3D p = obj as Point3D;
			return !(p is null) && p.X == X && p.Y == Y && p.Z == Z;
		}

		/// <summary>Hash of the coordinates.</summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int h = X.GetHashCode();
				h = h * 397 ^ Y.GetHashCode();
				return h * 397 ^ Z.GetHashCode();
			}
		}

		/// <summary>The coordinates separated by commas.</summary>
		public override string ToString()
		{
			return X.ToString(CultureInfo.InvariantCulture) + ", " + Y.ToString(CultureInfo.InvariantCulture) + ", " + Z.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>True when both are null or have the same coordinates.</summary>
		public static bool operator ==(Point3D p1, Point3D p2)
		{
			return ReferenceEquals(p1, p2) || (!ReferenceEquals(p1, null) && p1.Equals(p2));
		}

		/// <summary>True unless both are null or have the same coordinates.</summary>
		public static bool operator !=(Point3D p1, Point3D p2)
		{
			return !(p1 == p2);
		}

		/// <summary>Sum of coordinates.</summary>
		public static Point3D operator +(Point3D p1, Point3D p2)
		{
			return new Point3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
		}

		/// <summary>Difference of coordinates.</summary>
		public static Point3D operator -(Point3D p1, Point3D p2)
		{
			return new Point3D(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
		}

		/// <summary>Negated coordinates.</summary>
		public static Point3D operator -(Point3D p)
		{
			return new Point3D(-p.X, -p.Y, -p.Z);
		}

		/// <summary>Coordinates scaled by a factor.</summary>
		public static Point3D operator *(double factor, Point3D p)
		{
			return new Point3D(factor * p.X, factor * p.Y, factor * p.Z);
		}

		/// <summary>Coordinates scaled by a factor.</summary>
		public static Point3D operator *(Point3D p, double factor)
		{
			return new Point3D(factor * p.X, factor * p.Y, factor * p.Z);
		}

		/// <summary>Coordinates divided by a value.</summary>
		public static Point3D operator /(Point3D p, double value)
		{
			return new Point3D(p.X / value, p.Y / value, p.Z / value);
		}
	}
}
