using System;
using devDept.Geometry;

/// <summary>
/// A mutable three component vector (also used as a point) of the toolpath and curve sampling
/// code. uoi, uoj and uok are the x, y and z components; X, Y and Z name the same values.
/// </summary>
internal sealed class Vector3D2
{
	public double uoi;
	public double uoj;
	public double uok;

	public Vector3D2()
	{
	}

	public Vector3D2(double x, double y, double z)
	{
		uoi = x;
		uoj = y;
		uok = z;
	}

	public Vector3D2(Vector3D2 other) : this(other.uoi, other.uoj, other.uok)
	{
	}

	public Vector3D2(Point3D point) : this(point.X, point.Y, point.Z)
	{
	}

	public double X
	{
		get { return uoi; }
		set { uoi = value; }
	}

	public double Y
	{
		get { return uoj; }
		set { uoj = value; }
	}

	public double Z
	{
		get { return uok; }
		set { uok = value; }
	}

	/// <summary>Copies the components of <paramref name="other"/> into this vector.</summary>
	public void CopyFrom(Vector3D2 other)
	{
		uoi = other.uoi;
		uoj = other.uoj;
		uok = other.uok;
	}

	/// <summary>Returns a copy.</summary>
	public Vector3D2 Clone()
	{
		return new Vector3D2(this);
	}

	/// <summary>Length of the vector.</summary>
	public double Length()
	{
		return Math.Sqrt(uoi * uoi + uoj * uoj + uok * uok);
	}

	/// <summary>Scales the vector to unit length in place; a zero vector stays as it is.</summary>
	public void Normalize()
	{
		double length = Length();
		if (length > 0.0)
		{
			uoi /= length;
			uoj /= length;
			uok /= length;
		}
	}

	/// <summary>Scales the vector to unit length in place, as <see cref="Normalize"/>.</summary>
	public void uor()
	{
		Normalize();
	}

	/// <summary>Dot product.</summary>
	public double Dot(Vector3D2 other)
	{
		return uoi * other.uoi + uoj * other.uoj + uok * other.uok;
	}

	/// <summary>Cross product this x other.</summary>
	public Vector3D2 Cross(Vector3D2 other)
	{
		return new Vector3D2(uoj * other.uok - uok * other.uoj, uok * other.uoi - uoi * other.uok, uoi * other.uoj - uoj * other.uoi);
	}

	public static Vector3D2 operator +(Vector3D2 a, Vector3D2 b)
	{
		return new Vector3D2(a.uoi + b.uoi, a.uoj + b.uoj, a.uok + b.uok);
	}

	public static Vector3D2 operator -(Vector3D2 a, Vector3D2 b)
	{
		return new Vector3D2(a.uoi - b.uoi, a.uoj - b.uoj, a.uok - b.uok);
	}

	public static Vector3D2 operator *(double s, Vector3D2 v)
	{
		return new Vector3D2(s * v.uoi, s * v.uoj, s * v.uok);
	}

	public static Vector3D2 operator *(Vector3D2 v, double s)
	{
		return s * v;
	}

	public override string ToString()
	{
		return uoi + ", " + uoj + ", " + uok;
	}
}
