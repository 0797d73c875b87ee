using System;
using System.Globalization;

namespace devDept.Geometry
{
	/// <summary>
	/// A plane with its own frame: an origin and three orthonormal axes, AxisZ being the normal.
	/// </summary>
	[Serializable]
	public class Plane : ICloneable
	{
		/// <summary>Origin of the plane frame.</summary>
		public Point3D Origin;

		/// <summary>X axis of the plane frame.</summary>
		public Vector3D AxisX;

		/// <summary>Y axis of the plane frame.</summary>
		public Vector3D AxisY;

		/// <summary>Normal of the plane.</summary>
		public Vector3D AxisZ;

		/// <summary>Creates the XY plane.</summary>
		public Plane() : this(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY)
		{
		}

		/// <summary>Creates a plane from its origin and two directions; the axes are made orthonormal (AxisX along xAxis).</summary>
		public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
		{
			Origin = new Point3D(origin);
			AxisX = new Vector3D(xAxis);
			AxisX.Normalize();
			AxisZ = Vector3D.Cross(AxisX, yAxis);
			AxisZ.Normalize();
			AxisY = Vector3D.Cross(AxisZ, AxisX);
		}

		/// <summary>Creates a plane through three points (X axis from the first to the second).</summary>
		public Plane(Point3D p1, Point3D p2, Point3D p3) : this(p1, new Vector3D(p1, p2), new Vector3D(p1, p3))
		{
		}

		/// <summary>Creates a plane from a point and a normal, with the object coordinate system axes of the normal.</summary>
		public Plane(Point3D origin, Vector3D normal)
		{
			Origin = new Point3D(origin);
			AxisZ = new Vector3D(normal);
			AxisZ.Normalize();
			Transformation.AutocadOCS(AxisZ, out AxisX, out AxisY);
		}

		/// <summary>Creates the plane through the origin with the given normal.</summary>
		public Plane(Vector3D normal) : this(Point3D.Origin, normal)
		{
		}

		/// <summary>Creates the plane a x + b y + c z + d = 0 from the coefficients { a, b, c, d }.</summary>
		public Plane(double[] equation) : this(new PlaneEquation(equation[0], equation[1], equation[2], equation[3]))
		{
		}

		/// <summary>Creates a plane from its equation.</summary>
		public Plane(PlaneEquation equation)
			: this(new Point3D(equation.X, equation.Y, equation.Z) * (-equation.D / (equation.X * equation.X + equation.Y * equation.Y + equation.Z * equation.Z)), new Vector3D(equation.X, equation.Y, equation.Z))
		{
		}

		/// <summary>A new XY plane through the origin.</summary>
		public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);

		/// <summary>A new YX plane through the origin (normal -Z).</summary>
		public static Plane YX => new Plane(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX);

		/// <summary>A new XZ plane through the origin (normal -Y).</summary>
		public static Plane XZ => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);

		/// <summary>A new ZX plane through the origin (normal Y).</summary>
		public static Plane ZX => new Plane(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX);

		/// <summary>A new YZ plane through the origin (normal X).</summary>
		public static Plane YZ => new Plane(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisZ);

		/// <summary>A new ZY plane through the origin (normal -X).</summary>
		public static Plane ZY => new Plane(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisY);

		/// <summary>The equation n·p + d = 0 of the plane.</summary>
		public PlaneEquation Equation => new PlaneEquation(AxisZ.X, AxisZ.Y, AxisZ.Z, -(AxisZ.X * Origin.X + AxisZ.Y * Origin.Y + AxisZ.Z * Origin.Z));

		/// <summary>Makes this the plane through three points (see the three point constructor); false, leaving it unchanged, when they are collinear.</summary>
		public bool CreateFromPoints(Point3D p1, Point3D p2, Point3D p3)
		{
			Vector3D x = new Vector3D(p1, p2);
			if (Vector3D.Cross(x, new Vector3D(p1, p3)).Length <= 1e-12 * Math.Max(1, x.LengthSquared))
				return false;
			Plane p = new Plane(p1, p2, p3);
			Origin = p.Origin;
			AxisX = p.AxisX;
			AxisY = p.AxisY;
			AxisZ = p.AxisZ;
			return true;
		}

		/// <summary>True when the axes are unit length and not zero.</summary>
		public bool IsValid()
		{
			return AxisX.IsUnit && AxisY.IsUnit && AxisZ.IsUnit;
		}

		/// <summary>Signed distance of a point from the plane (positive on the normal side).</summary>
		public double DistanceTo(Point3D point)
		{
			return (point.X - Origin.X) * AxisZ.X + (point.Y - Origin.Y) * AxisZ.Y + (point.Z - Origin.Z) * AxisZ.Z;
		}

		/// <summary>The plane coordinates (along AxisX and AxisY) of the projection of a point.</summary>
		public Point2D Project(Point3D point)
		{
			double dx = point.X - Origin.X, dy = point.Y - Origin.Y, dz = point.Z - Origin.Z;
			return new Point2D(dx * AxisX.X + dy * AxisX.Y + dz * AxisX.Z, dx * AxisY.X + dy * AxisY.Y + dz * AxisY.Z);
		}

		/// <summary>The plane coordinates (along AxisX and AxisY) of the projection of a point.</summary>
		public void Project(Point3D point, out double u, out double v)
		{
			Point2D uv = Project(point);
			u = uv.X;
			v = uv.Y;
		}

		/// <summary>The 3D point at the given plane coordinates.</summary>
		public Point3D PointAt(double u, double v)
		{
			return new Point3D(Origin.X + u * AxisX.X + v * AxisY.X, Origin.Y + u * AxisX.Y + v * AxisY.Y, Origin.Z + u * AxisX.Z + v * AxisY.Z);
		}

		/// <summary>The 3D point at the given plane coordinates, <paramref name="w"/> along the normal (AxisZ).</summary>
		public Point3D PointAt(double u, double v, double w)
		{
			Point3D p = PointAt(u, v);
			return new Point3D(p.X + w * AxisZ.X, p.Y + w * AxisZ.Y, p.Z + w * AxisZ.Z);
		}

		/// <summary>The 3D point at the given plane coordinates.</summary>
		public Point3D PointAt(Point2D point)
		{
			return PointAt(point.X, point.Y);
		}

		/// <summary>The mirror image of a point about the plane.</summary>
		public Point3D Reflect(Point3D point)
		{
			return point - 2 * DistanceTo(point) * AxisZ;
		}

		/// <summary>The mirror image of a direction about the plane.</summary>
		public Vector3D Reflect(Vector3D vector)
		{
			return vector - 2 * Vector3D.Dot(vector, AxisZ) * AxisZ;
		}

		/// <summary>Reverses the normal, swapping AxisX and AxisY so the frame stays right-handed.</summary>
		public void Flip()
		{
			Vector3D x = AxisX;
			AxisX = AxisY;
			AxisY = x;
			AxisZ = -AxisZ;
		}

		/// <summary>Moves the plane by a vector.</summary>
		public void Translate(Vector3D delta)
		{
			Origin = Origin + delta;
		}

		/// <summary>Moves the plane.</summary>
		public void Translate(double dx, double dy, double dz)
		{
			Origin = new Point3D(Origin.X + dx, Origin.Y + dy, Origin.Z + dz);
		}

		/// <summary>Rotates the plane by an angle in radians about an axis through a point.</summary>
		public void Rotate(double angle, Vector3D axis, Point3D center)
		{
			TransformBy(new Rotation(angle, axis, center));
		}

		/// <summary>Rotates the plane by an angle in radians about an axis through the origin.</summary>
		public void Rotate(double angle, Vector3D axis)
		{
			TransformBy(new Rotation(angle, axis));
		}

		/// <summary>Transforms the plane; the axes are made orthonormal again.</summary>
		public void TransformBy(Transformation transformation)
		{
			Origin = transformation * Origin;
			Vector3D x = transformation * AxisX;
			Vector3D y = transformation * AxisY;
			Vector3D z = transformation * AxisZ;
			x.Normalize();
			AxisX = x;
			AxisZ = Vector3D.Cross(x, y);
			AxisZ.Normalize();
			// A reflection reverses the handedness: keep the transformed normal.
			if (Vector3D.Dot(AxisZ, z) < 0)
				AxisZ.Negate();
			AxisY = Vector3D.Cross(AxisZ, AxisX);
		}

		/// <summary>
		/// Intersection of two planes: the line as a unit segment from the point nearest to the
		/// first plane's origin. Planes whose normals are parallel within the tolerance give Coincide or Disjoint.
		/// </summary>
		public static planeIntersectionType Intersection(Plane p1, Plane p2, double tolerance, out Segment3D segment)
		{
			segment = null;
			Vector3D dir = Vector3D.Cross(p1.AxisZ, p2.AxisZ);
			if (dir.Length <= tolerance)
				return Math.Abs(p2.DistanceTo(p1.Origin)) <= tolerance ? planeIntersectionType.Coincide : planeIntersectionType.Disjoint;
			dir.Normalize();
			// Point on both planes: origin of p1 moved along the in-plane direction perpendicular to the line.
			Vector3D inPlane = Vector3D.Cross(p1.AxisZ, dir);
			double denominator = Vector3D.Dot(p2.AxisZ, inPlane);
			Point3D start = p1.Origin - (p2.DistanceTo(p1.Origin) / denominator) * inPlane;
			segment = new Segment3D(start, start + dir);
			return planeIntersectionType.UniqueLine;
		}

		/// <summary>Intersection of two planes with a tolerance of 1e-9.</summary>
		public static planeIntersectionType Intersection(Plane p1, Plane p2, out Segment3D segment)
		{
			return Intersection(p1, p2, 1e-9, out segment);
		}

		/// <summary>Returns a copy of this plane.</summary>
		public virtual object Clone()
		{
			Plane p = (Plane)MemberwiseClone();
			p.Origin = new Point3D(Origin);
			p.AxisX = new Vector3D(AxisX);
			p.AxisY = new Vector3D(AxisY);
			p.AxisZ = new Vector3D(AxisZ);
			return p;
		}

		/// <summary>Origin and normal.</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Normal: {1}", Origin, AxisZ);
		}
	}
}
