using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A point in homogeneous coordinates (X, Y, Z, W), as the control points of rational curves and
	/// surfaces keep them: X, Y and Z are already multiplied by the weight W.
	/// </summary>
	[Serializable]
	public class Point4D : Point3D
	{
		/// <summary>Weight.</summary>
		public double W;

		/// <summary>Creates a point at the origin with weight 1.</summary>
		public Point4D()
		{
			W = 1;
		}

		/// <summary>Creates a point with weight 1.</summary>
		public Point4D(double x, double y, double z) : base(x, y, z)
		{
			W = 1;
		}

		/// <summary>Creates a point from its homogeneous coordinates.</summary>
		public Point4D(double x, double y, double z, double w) : base(x, y, z)
		{
			W = w;
		}

		/// <summary>Creates a point with weight 1 at a 3D point.</summary>
		public Point4D(Point3D p) : base(p)
		{
			W = p is Point4D p4 ? p4.W : 1;
		}

		/// <summary>The 3D point (X/W, Y/W, Z/W).</summary>
		public Point3D Euclid => new Point3D(X / W, Y / W, Z / W);

		/// <summary>The largest absolute coordinate of the 3D point, a measure of its size.</summary>
		public double MaximumCoordinate => Math.Max(Math.Abs(X / W), Math.Max(Math.Abs(Y / W), Math.Abs(Z / W)));

		/// <summary>Distance between two homogeneous points in 4D.</summary>
		public static double Distance(Point4D p1, Point4D p2)
		{
			double dx = p2.X - p1.X, dy = p2.Y - p1.Y, dz = p2.Z - p1.Z, dw = p2.W - p1.W;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz + dw * dw);
		}

		/// <summary>Transforms the point in place (the matrix acts on the homogeneous coordinates).</summary>
		public override void TransformBy(Transformation transformation)
		{
			double[,] m = transformation.Matrix;
			double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3] * W;
			double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3] * W;
			double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3] * W;
			W = m[3, 0] * X + m[3, 1] * Y + m[3, 2] * Z + m[3, 3] * W;
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>The coordinates as an array of four values.</summary>
		public new double[] ToArray()
		{
			return new double[] { X, Y, Z, W };
		}

		/// <summary>Returns a copy of this point.</summary>
		public override object Clone()
		{
			return new Point4D(X, Y, Z, W);
		}

		/// <summary>True when obj is a 4D point with the same coordinates.</summary>
		public override bool Equals(object obj)
		{
			return obj is Point4D p && base.Equals(obj) && p.W == W;
		}

		/// <summary>Hash of the coordinates.</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode() * 397 ^ W.GetHashCode();
		}

		/// <summary>Sum of the homogeneous coordinates.</summary>
		public static Point4D operator +(Point4D p1, Point4D p2)
		{
			return new Point4D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z, p1.W + p2.W);
		}

		/// <summary>Difference of the homogeneous coordinates.</summary>
		public static Point4D operator -(Point4D p1, Point4D p2)
		{
			return new Point4D(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z, p1.W - p2.W);
		}

		/// <summary>Homogeneous coordinates scaled by a factor.</summary>
		public static Point4D operator *(double factor, Point4D p)
		{
			return new Point4D(factor * p.X, factor * p.Y, factor * p.Z, factor * p.W);
		}

		/// <summary>Homogeneous coordinates scaled by a factor.</summary>
		public static Point4D operator *(Point4D p, double factor)
		{
			return new Point4D(factor * p.X, factor * p.Y, factor * p.Z, factor * p.W);
		}

		/// <summary>Homogeneous coordinates divided by a value.</summary>
		public static Point4D operator /(Point4D p, double value)
		{
			return new Point4D(p.X / value, p.Y / value, p.Z / value, p.W / value);
		}

		/// <summary>Coordinates and weight separated by commas.</summary>
		public override string ToString()
		{
			return base.ToString() + ", " + W.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
