using System;
using devDept.Geometry;

#region Vector32
/// <summary>
/// Represents a general point for internal calculations and avoids any conflict with devDept.Geometry.Point3D and System.Windows.Point.
/// </summary>
internal class Vector32
{
	public double X;
	public double Y;
	public double Z;

	#region Constructors
	/// <summary>
	/// Default constructor.
	/// </summary>
	public Vector32()
	{
		this.X = 0.0;
		this.Y = 0.0;
		this.Z = 0.0;
	}

	/// <summary>
	/// Constructor to create a new point with x, y, and z coordinates.
	/// </summary>
	/// <param name="x">The x value.</param>
	/// <param name="y">The y value.</param>
	/// <param name="z">The z value.</param>
	public Vector32(double x, double y, double z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	/// <summary>
	/// Constructor to create a new point with x and y coordinates.
	/// </summary>
	/// <param name="x">The x value.</param>
	/// <param name="y">The y value.</param>
	public Vector32(double x, double y)
	{
		X = x;
		Y = y;
		Z = 0.0;
	}

	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name="p">The p value.</param>
	public Vector32(Vector32 p)
	{
		this.X = p.X;
		this.Y = p.Y;
		this.Z = p.Z;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Dot product between this and p.  Return this.p.
	/// </summary>
	/// <param name="p">The p value.</param>
	public double Dot(Vector32 p)
	{
		return X * p.X + Y * p.Y + Z * p.Z;
	}

	/// <summary>
	/// Cross product between this and p.  Return this cross p.
	/// </summary>
	/// <param name="p">The p value.</param>
	public Vector32 Cross(Vector32 p)
	{
		double tempx = Y * p.Z - Z * p.Y;
		double tempy = Z * p.X - X * p.Z;
		double tempz = X * p.Y - Y * p.X;
		return new Vector32(tempx, tempy, tempz);

	}

	/// <summary>
	/// Returns the length of the point, assuming that this represents a vector.
	/// </summary>
	public double Length()
	{
		return Math.Sqrt(X * X + Y * Y + Z * Z);
	}

	/// <summary>
	/// Assumes that the point is a vector, and makes it unit length.
	/// </summary>
	public void Normalize()
	{
		double len = Length();

		if (len != 0.0)
		{
			X /= len;
			Y /= len;
			Z /= len;
		}
	}

	/// <summary>
	/// Return the distance between this and p.
	/// </summary>
	/// <param name="p">The p value.</param>
	public double DistanceTo(Vector32 p)
	{
		// Only X and Y count; Z is ignored. From (0,0,0) to (3,4,12) the result is 5, not 13.
		return (this - p).Length2D();
	}

	/// <summary>
	/// Treats the point as a 2-d point and returns the length.
	/// </summary>
	public double Length2D()
	{
		return Math.Sqrt(X * X + Y * Y);
	}

	/// <summary>
	/// Treats the point as a 2-d point and makes its magnitude 1.
	/// </summary>
	public void Normalize2D()
	{
		double len = Length2D();

		if (len != 0.0)
		{
			X /= len;
			Y /= len;
		}
	}

	/// <summary>
	/// Treats the point as a 2-d point and returns a new 2-d point normal to this and in the positive (counter-clockwise) direction.
	/// </summary>
	public Vector32 Perpendicular2D()
	{
		// Z passes through unchanged.
		return new Vector32(-Y, X, Z);
	}

	/// <summary>
	/// Sets the points z coordinate to be the value such that this lies on the line through p1 with direction p2.
	/// </summary>
	/// <param name="p1">The p1 value.</param>
	/// <param name="p2">The p2 value.</param>
	public void InterpolateZ(Vector32 p1, Vector32 p2)
	{
		// p2 is a direction, not a second point. t is taken from its larger-magnitude planar
		// component. Example: p1=(0,0,1), p2=(2,1,4) and X=1 give t=0.5 and Z=3. If both p2.X and
		// p2.Y are zero, the division is by zero.
		double t;
		if (Math.Abs(p2.X) > Math.Abs(p2.Y))
			t = (X - p1.X) / p2.X;
		else
			t = (Y - p1.Y) / p2.Y;
		Z = p1.Z + t * p2.Z;
	}

	/// <summary>
	/// Treats the vector this as being x, y and returns x+iy rotated around the z axis theta radians.
	/// </summary>
	/// <param name="cos">The cos value.</param>
	/// <param name="sin">The sin value.</param>
	public void Rotate2D(double cos, double sin)
	{
		// t holds the new X so that the old X is still available for Y. With cos=0 and sin=1,
		// (1,0) becomes (0,1).
		double t = -Y * sin + X * cos;
		Y = X * sin + cos * Y;
		X = t;
	}

	/// <summary>
	/// Treats the vector this as being x, y and returns x+iy rotated around the z axis theta radians.
	/// </summary>
	/// <param name="theta">The theta value.</param>
	public void Rotate2D(double theta)
	{
		Rotate2D(Math.Cos(theta), Math.Sin(theta));
	}

	/// <summary>
	/// Rotates the point X axis theta radians.
	/// </summary>
	/// <param name="theta">The theta value.</param>
	public void RotateX(double theta)
	{
		Transform(1.0, 0.0, 0.0, 0.0, Math.Cos(theta), -Math.Sin(theta), 0.0, Math.Sin(theta), Math.Cos(theta));
	}

	/// <summary>
	/// Rotates the point Y axis theta radians.
	/// </summary>
	/// <param name="theta">The theta value.</param>
	public void RotateY(double theta)
	{
		Transform(Math.Cos(theta), 0.0, Math.Sin(theta), 0.0, 1.0, 0.0, -Math.Sin(theta), 0.0, Math.Cos(theta));
	}

	/// <summary>
	/// Rotates the point Z axis theta radians.
	/// </summary>
	/// <param name="theta">The theta value.</param>
	public void RotateZ(double theta)
	{
		Transform(Math.Cos(theta), -Math.Sin(theta), 0.0, Math.Sin(theta), Math.Cos(theta), 0.0, 0.0, 0.0, 1.0);
	}

	/// <summary>
	/// Multiplies the point by the matrix specified by [a b c  d e f  g h i]
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	/// <param name="c">The c value.</param>
	/// <param name="d">The d value.</param>
	/// <param name="e">The e value.</param>
	/// <param name="f">The f value.</param>
	/// <param name="g">The g value.</param>
	/// <param name="h">The h value.</param>
	/// <param name="i">The i value.</param>
	public void Transform(double a, double b, double c, double d, double e, double f, double g, double h, double i)
	{
		// Temporaries are needed because every row uses the original X, Y and Z.
		double tx = a * X + b * Y + c * Z;
		double ty = d * X + e * Y + f * Z;
		double tz = g * X + h * Y + i * Z;
		X = tx;
		Y = ty;
		Z = tz;

	}

	/// <summary>
	/// Return the distance between this and a line defined by a and b.
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	public double DistanceToLine(Vector32 a, Vector32 b)
	{
		// dir is the planar normal of a to b, so only X and Y count. Example: a=(0,0), b=(2,0) and
		// this=(1,3) give dir (0,-1), diff (-1,-3) and distance 3. If a equals b, dir stays zero
		// and the result is 0.
		Vector32 dir = new Vector32(b.Y - a.Y, -(b.X - a.X), 0.0);
		dir.Normalize2D();
		Vector32 diff = new Vector32(a.X - X, a.Y - Y, 0.0);
		return Math.Abs(dir.Dot(diff));
	}

	/// <summary>
	/// Given a line defined by the points a and b, return the point on this line normal to point p.
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	public Vector32 ProjectOntoLine3D(Vector32 a, Vector32 b)
	{
		// b is used as a direction from a, not as an end point. Example: a=(0,0,0), b=(2,0,0) and
		// this=(1,5,0) give width 0.5 and (1,0,0).
		double width = (this - a).Dot(b) / b.Dot(b);
		return new Vector32(a.X + width * b.X, a.Y + width * b.Y, a.Z + width * b.Z);
	}

	/// <summary>
	/// Treating this as a 2-D point, and line defined by a to b, where all z coordinates are zero,
	/// return the point at the perpendicular intersection.	
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	public Vector32 ProjectOntoLine2D(Vector32 a, Vector32 b)
	{
		// check for a zero-length direction
		if ((NumericHelpers.IsNearZero(b.X) && NumericHelpers.IsNearZero(b.Y)))
			return new Vector32(0.0, 0.0, 0.0);

		// b is a direction here as well. A near-zero b returns the origin, not a. The result's Z
		// is always 0. Example: a=(0,0), b=(2,0) and this=(1,5) give t=0.5 and (1,0).
		double t = ((X - a.X) * b.X + (Y - a.Y) * b.Y) / (b.X * b.X + b.Y * b.Y);

		return new Vector32(a.X + t * b.X, a.Y + t * b.Y);
	}

	/// <summary>
	/// Given a line defined by the points a and b, return true if this point lies to the left of the line.
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	public bool IsLeftOf(Vector32 a, Vector32 b)
	{
		double deltaX = b.X - a.X;
		double deltaY = b.Y - a.Y;
		double xIntercept = -deltaX;
		double xFinal = X - a.X;
		double yFinal = Y - a.Y;
		// The value is the negated Z of (b-a)×(this-a). Example: a=(0,0), b=(1,0) and this=(0,1)
		// give -1, so the result is true; (0,-1) gives 1 and false. Points within 1e-14 of the line
		// are false.
		if (deltaY * xFinal + xIntercept * yFinal < -1e-14)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Given input (this) as a point, return true if the point is inside the triangle
	/// defined by the given vertex array and the index array of the triangle.
	/// </summary>
	/// <param name="t">The t value.</param>
	/// <param name="vertices">The vertices value.</param>
	public bool IsInsideTriangle(LevelTriangle t, Point3D[] vertices)
	{
		// Bounding box test (much faster than using the barycentric method alone):
		if (X < t.Bounds.Min.X || X > t.Bounds.Max.X || Y < t.Bounds.Min.Y || Y > t.Bounds.Max.Y || Z < t.Bounds.Min.Z || Z > t.Bounds.Max.Z)
			return false;



		// Triangle vertices
		Point3D v1 = vertices[t.V1];
		Point3D v2 = vertices[t.V2];
		Point3D v3 = vertices[t.V3];

		Vector32 pv1 = new Vector32(v1.X, v1.Y, v1.Z);
		Vector32 pv2 = new Vector32(v2.X, v2.Y, v2.Z);
		Vector32 pv3 = new Vector32(v3.X, v3.Y, v3.Z);

		// The barycentric values come from projecting onto the triangle's plane. A point off that
		// plane but inside the bounding box can still be accepted.
		Vector32 v0 = pv3 - pv1;
		Vector32 v1v = pv2 - pv1;
		Vector32 pv = this - pv1;

		// Barycentric Coordinate Solving (as outlined in Game Engine Architecture)
		double fXX = v0.Dot(v0);
		double fXY = v0.Dot(v1v);
		double fXZ = v0.Dot(pv);
		double fYY = v1v.Dot(v1v);
		double fYZ = v1v.Dot(pv);

		// The reciprocal is taken once and used for both coordinates.
		double denominator = 1.0 / (fXX * fYY - fXY * fXY);

		double a = (fYY * fXZ - fXY * fYZ) * denominator;
		double b = (fXX * fYZ - fXY * fXZ) * denominator;

		// The comparisons are strict, so points exactly on an edge or vertex return false.
		return (a > 0.0 && b > 0.0 && a + b < 1.0);
	}

	/// <summary>
	/// Given a line defined by the points a and b, return true if this point is on the line segment defined by those points.
	/// </summary>
	/// <param name="a">The a value.</param>
	/// <param name="b">The b value.</param>
	public bool IsProjectedOnSegment(Vector32 a, Vector32 b)
	{
		// b is a direction from a. Both ends of the range are accepted: width 0 (at a) and width 1
		// (at a+b) return true.
		double width = (this - a).Dot(b) / b.Dot(b);
		if (width > 1.0)
			return false;
		if (width < 0.0)
			return false;
		return true;
	}

	/// <summary>
	/// Returns true if Y and Z component are Zeros.
	/// </summary>
	public bool IsAlongX()
	{
		if (NumericHelpers.IsNearZero(Y) && NumericHelpers.IsNearZero(Z))
			return true;
		return false;
	}

	/// <summary>
	/// Returns true if X and Z component are Zeros.
	/// </summary>
	public bool IsAlongY()
	{
		if (NumericHelpers.IsNearZero(X) && NumericHelpers.IsNearZero(Z))
			return true;
		return false;
	}

	/// <summary>
	/// Returns true if X and Y component are Zeros.
	/// </summary>
	public bool IsZero()
	{
		// Only X and Y are tested, and exactly, unlike the near-zero tests in IsAlongX and
		// IsAlongY. Z is ignored.
		if (X != 0) return false;
		if (Y != 0) return false;
		else return true;
	}

	/// <summary>
	/// Copies the coordinates of a into this and returns this.
	/// </summary>
	/// <param name="a">The a value.</param>
	public Vector32 Assign(Vector32 a)
	{
		// == compares coordinates here, not references. Equal coordinates return early, and
		// copying them would change nothing.
		if (this == a)
			return this;
		X = a.X;
		Y = a.Y;
		Z = a.Z;
		return this;
	}
	#endregion

	#region Operators

	// overloaded operator +
	public static Vector32 operator +(Vector32 a, Vector32 b)
	{
		return new Vector32(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	// overloaded operator - 
	public static Vector32 operator -(Vector32 a, Vector32 b)
	{
		return new Vector32(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	// overloaded operator *
	public static Vector32 operator *(Vector32 a, double b)
	{
		return new Vector32(a.X * b, a.Y * b, a.Z * b);
	}

	// overloaded operator *2
	public static Vector32 operator *(double a, Vector32 b)
	{
		return new Vector32(b.X * a, b.Y * a, b.Z * a);
	}

	// overloaded operator ==
	public static bool operator ==(Vector32 a, Vector32 b)
	{
		// If one is null, return true only when both are null.
		if (((object)a == null) || ((object)b == null))
			return ((object)a == null) && ((object)b == null);

		// Return true if the coordinates are equal:
		return (a.X == b.X) && (a.Y == b.Y) && (a.Z == b.Z);
	}

	// Equality test between two points.
	public bool IsSameAs(Vector32 a, Vector32 b)
	{
		// this is not used. A null a or b throws unless both are null.
		if (a == b || ((a.X == b.X) && (a.Y == b.Y) && (a.Z == b.Z)))
			return true;
		return false;
	}

	// overloaded operator !=
	public static bool operator !=(Vector32 a, Vector32 b)
	{
		return !(a == b);
	}

	/// <summary>
	/// String representation of this.
	/// </summary>
	public override string ToString()
	{
		// The numbers are formatted with the current culture, so the decimal separator can vary.
		return StringResources.GetString(923163388) + X.ToString() + StringResources.GetString(923163397) + Y.ToString() + StringResources.GetString(923163397) + Z.ToString() + StringResources.GetString(923163380);
	}
	#endregion
}
#endregion
