/*
 * Static 3D geometry helpers that work on transformations and on an edge-based boundary mesh
 * (Portion). Face volume and area walk each face's contours edge by edge through GetNextEdge and
 * GetBeginVertex/GetEndVertex, where a negative edge id means the edge is traversed backwards.
 * AlignToPoint chains NormalToAngles into two RotationAboutAxis calls to build a transform that
 * aligns a direction with the local z axis. The remaining helpers cover 4x4 inversion by
 * cofactors, transformed box bounds, plane and line-plane tests, and tolerance comparisons.
 * Several of them return results by writing into Point3D arguments.
 */
using System;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Entities.Solid;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class Utility3D : devDept.Geometry.Utility
{
	/// <summary>
	/// Returns null when center has zero length. Otherwise tr is premultiplied first by a z
	/// rotation of phi and then by an x rotation of theta. Both angles are in radians because the
	/// negative axis codes skip degree conversion. Swapping the two calls changes the resulting
	/// orientation.
	/// </summary>
	public static Transformation AlignToPoint(Transformation tr, Point3D center)
	{
		double theta, phi;

		// direzione del nuovo asse z di coordinate locali
		if (!NormalToAngles(center, out theta, out phi))
		{
			return null;
		}

		tr = RotationAboutAxis(tr, -3, phi);
		tr = RotationAboutAxis(tr, -1, theta);

		return tr;
	}

	/// <summary>
	/// The sign of axis selects units: positive means angle is in degrees, negative means radians.
	/// Its absolute value picks x (1), y (2) or z (3). Any other index leaves Rot as identity, so
	/// tr comes back unchanged. Example: axis 3 with angle 90 maps (1,0,0) to (0,1,0), since
	/// Rot[0,1] = -1 and Rot[1,0] = 1.
	/// </summary>
	public static Transformation RotationAboutAxis(Transformation tr, int axis, double angle)
	{
		Transformation Rot = new Transformation();
		int axisIndex = Math.Abs(axis);

		if (axis > 0)
		{
			// Multiplying by pi/180 turns degrees into radians.
			angle = 0.017453292519943295 * angle; // converte in radianti
		}

		// Only four entries are set below, so the rest must start as identity.
		Rot.Identity();

		switch (axisIndex)
		{
			case 1: // ruota lungo x
				Rot[1, 1] = Math.Cos(angle);
				Rot[1, 2] = -Math.Sin(angle);
				Rot[2, 1] = Math.Sin(angle);
				Rot[2, 2] = Math.Cos(angle);
				break;
			case 2: // ruota lungo y
				Rot[0, 0] = Math.Cos(angle);
				Rot[0, 2] = Math.Sin(angle);
				Rot[2, 0] = -Math.Sin(angle);
				Rot[2, 2] = Math.Cos(angle);
				break;
			case 3: // ruota lungo z
				Rot[0, 0] = Math.Cos(angle);
				Rot[0, 1] = -Math.Sin(angle);
				Rot[1, 0] = Math.Sin(angle);
				Rot[1, 1] = Math.Cos(angle);
				break;
		}

		// Premultiplying makes Rot act after tr when points are transformed as tr * P.
		tr = Rot * tr;

		return tr;
	}

	/// <summary>
	/// Produces the azimuth phi and elevation theta that AlignToPoint feeds to RotationAboutAxis. A
	/// zero-length axis fails Normalize; then axis itself is zeroed and false is returned with both
	/// angles 0.
	/// </summary>
	public static bool NormalToAngles(Point3D axis, out double theta, out double phi)
	{
		Vector3D temp = axis.AsVector;
		theta = phi = 0;

		if (!temp.Normalize())
		{
			axis.X = axis.Y = axis.Z = 0;
			return false;
		}
		else
		{
			// calcola azimuth di rotazione
			double xy = Hypot(axis.X, axis.Y);

			// A direction on or very near the z axis has no defined azimuth, so phi is fixed at
			// pi. Example: axis (1,0,0) gives Azimuth 0 and therefore phi = -pi/2.
			if (xy < 1e-6)
			{
				phi = Math.PI;
			}
			else
			{
				phi = -Math.PI / 2 - Azimuth(axis.X, axis.Y);
			}

			// calcola elevation di rotazione
			theta = PI_2 - Azimuth(-xy, axis.Z);
			return true;
		}
	}

	/// <summary>
	/// Computes the hypotenuse of a triangle.
	/// </summary>
	/// <param name="x">Double x coordinate of one side.</param>
	/// <param name="y">Double y coordinate of one side.</param>
	/// <returns>The polar coordinate hypotenuse.</returns>
	public static double Hypot(double x, double y)
	{
		return Math.Sqrt(Math.Pow(x, 2.0) + Math.Pow(y, 2.0));
	}

	/// <summary>
	/// Returns the counter-clockwise azimuth from positive x-axis in radians.
	/// </summary>
	/// <param name="dx">Double x coordinate of one side.</param>
	/// <param name="dy">Double y coordinate of one side.</param>
	/// <returns>A polar coordinate azimuth.</returns>
	private static double Azimuth(double dx, double dy)
	{
		// Atan2 results that are negative are raised by TWO_PI until they are non-negative. Inputs
		// where both values are below the threshold return 0 directly.
		double azimuthAngle;

		if ((Math.Abs(dx) < 2.2250738585072014e-307) && (Math.Abs(dy) < 2.2250738585072014e-307))
		{
			return 0.0;
		}

		azimuthAngle = Math.Atan2(dy, dx);

		// Snapping values within 1e-6 of zero to 0 makes a tiny negative angle give 0 instead of
		// nearly TWO_PI.
		if (Math.Abs(azimuthAngle) < 1e-6)
		{
			azimuthAngle = 0;
		}

		while (azimuthAngle < 0)
		{
			azimuthAngle += TWO_PI;
		}

		return azimuthAngle;
	}

	/// <summary>
	/// Sums signed tetrahedron volumes from apex vect to a triangle fan over every contour of every
	/// face. Faces are indexed 1..aehw, and contours are linked by NextContour until 0. For a
	/// closed, consistently oriented boundary the sum is the enclosed volume whatever vect is. Its
	/// sign follows the orientation.
	/// </summary>
	public static double ComputeVolume(Portion spt, Point3D vect)
	{
		int idEdge, idFirstEdge;
		Point3D v01, v02, v03, v;
		int i, j;
		double vol;

		vol = 0.0;

		v01 = new Point3D();
		v02 = new Point3D();
		v03 = new Point3D();
		v = new Point3D();

		for (i = 1; i <= spt.aehw; i++)
		{
			for (j = spt.aeie[i].FirstContour; j != 0; j = spt.aeif[j].NextContour)
			{
				// The do-while ends only when GetNextEdge returns this same id again, so each
				// contour's edges must form a closed ring.
				idFirstEdge = idEdge = spt.aeif[j].FirstEdge;

				v01.X = spt._vertices[GetBeginVertex(idEdge, spt)].X;
				v01.Y = spt._vertices[GetBeginVertex(idEdge, spt)].Y;
				v01.Z = spt._vertices[GetBeginVertex(idEdge, spt)].Z;
				// The fan is anchored at v01. For a contour A,B,C,D it adds the tetrahedra over
				// ABC and then ACD, with v02 taking v03 after each step.
				idEdge = GetNextEdge(idEdge, spt);

				v02.X = spt._vertices[GetBeginVertex(idEdge, spt)].X;
				v02.Y = spt._vertices[GetBeginVertex(idEdge, spt)].Y;
				v02.Z = spt._vertices[GetBeginVertex(idEdge, spt)].Z;
				idEdge = GetNextEdge(idEdge, spt);

				do
				{
					v03.X = spt._vertices[GetBeginVertex(idEdge, spt)].X;
					v03.Y = spt._vertices[GetBeginVertex(idEdge, spt)].Y;
					v03.Z = spt._vertices[GetBeginVertex(idEdge, spt)].Z;

					v.X = (v01.X + v02.X + v03.X + vect.X) / 4;
					v.Y = (v01.Y + v02.Y + v03.Y + vect.Y) / 4;
					v.Z = (v01.Z + v02.Z + v03.Z + vect.Z) / 4;

					vol = vol + SignedTetraVolume(v01, v02, v03, vect);

					idEdge = GetNextEdge(idEdge, spt);

					v02.X = v03.X;
					v02.Y = v03.Y;
					v02.Z = v03.Z;

				} while (idEdge != idFirstEdge);
			}
		}

		return vol;
	}

	/// <summary>
	/// Computes the determinant of the three edge vectors from W (rows R, S, T) times about 1/6.
	/// The result is positive when R, S, T form a right-handed triple.
	/// </summary>
	private static double SignedTetraVolume(Point3D v0, Point3D v1, Point3D v2, Point3D W)
	{
		var R = new Point3D();
		var S = new Point3D();
		var T = new Point3D();

		R = v0 - W;
		S = v1 - W;
		T = v2 - W;

		return (((R.X * S.Y * T.Z) + (R.Z * S.X * T.Y) + (R.Y * S.Z * T.X) -
			(R.Z * S.Y * T.X) - (R.Y * S.X * T.Z) - (R.X * S.Z * T.Y)) * 0.16666667);
	}

	/// <summary>
	/// For each face, sums the cross products of successive vectors from the contour's first begin
	/// vertex to later end vertices. The sum is twice the face's vector area, and half its length
	/// is added to area. Example: unit square A,B,C,D in z=0 gives AB x AC = (0,0,1) and AC x AD =
	/// (0,0,1), then DA adds zero. So p1 = (0,0,2) and the face contributes 1.
	/// </summary>
	public static double ComputeSurfaceArea(Portion spt)
	{
		int idEdge, idFirstEdge;
		Point3D v1, v2, p1;
		int i, j;
		double area;

		area = 0.0;
		p1 = new Point3D();
		v1 = new Point3D();
		v2 = new Point3D();

		Vector3D vProd;

		for (i = 1; i <= spt.aehw; i++)
		{
			// p1 is reset per face, not per contour. Contours of one face therefore add into one
			// vector, and oppositely oriented contours cancel part of it.
			p1.Z = p1.Y = p1.X = 0.0;

			for (j = spt.aeie[i].FirstContour; j != 0; j = spt.aeif[j].NextContour)
			{
				idFirstEdge = idEdge = spt.aeif[j].FirstEdge;
				var id = GetBeginVertex(idEdge, spt);

				v1 = spt._vertices[GetEndVertex(idEdge, spt)] - spt._vertices[id];
				idEdge = GetNextEdge(idEdge, spt);

				do
				{
					v2 = spt._vertices[GetEndVertex(idEdge, spt)] - spt._vertices[id];

					vProd = Vector3D.Cross(v1, v2);
					p1 = p1 + vProd;

					v1.X = v2.X;
					v1.Y = v2.Y;
					v1.Z = v2.Z;

					idEdge = GetNextEdge(idEdge, spt);

				} while (idEdge != idFirstEdge);
			}

			// Dotting p1 with itself gives its squared length.
			var dotProd = Vector3D.Dot(p1, p1.AsVector);
			area = area + Math.Sqrt(dotProd) / 2;
		}

		return area;
	}

	/// <summary>
	/// Edge ids are signed. A positive id reads aeid[id] in its stored direction, and a negative id
	/// reads aeid[-id] reversed. The four sibling helpers below use the same rule, swapping next
	/// with previous and begin with end.
	/// </summary>
	public static int GetNextEdge(int edge, Portion spt)
	{
		if (edge > 0)
		{
			return spt.aeid[edge].NextEdge;
		}
		else
		{
			return spt.aeid[-edge].PreviousEdge;
		}
	}

	public static int GetNextFace(int edge, Portion spt)
	{
		if (edge > 0)
		{
			return spt.aeid[edge].NextFace;
		}
		else
		{
			return spt.aeid[-edge].PreviousFace;
		}
	}

	public static int GetBeginVertex(int edge, Portion spt)
	{
		if (edge > 0)
		{
			return spt.aeid[edge].BeginVertex;
		}
		else
		{
			return spt.aeid[-edge].EndVertex;
		}
	}

	public static int GetEndVertex(int edge, Portion spt)
	{
		if (edge > 0)
		{
			return spt.aeid[edge].EndVertex;
		}
		else
		{
			return spt.aeid[-edge].BeginVertex;
		}
	}

	public static int GetPreviousFace(int edge, Portion spt)
	{
		if (edge > 0)
		{
			return spt.aeid[edge].PreviousFace;
		}
		else
		{
			return spt.aeid[-edge].NextFace;
		}
	}

	/// <summary>
	/// Writes the inverse of the 4x4 mat into tr as the adjugate divided by det. Entry (j,i) gets
	/// the signed minor of (i,j), and this transposition builds the adjugate. When |det| is below
	/// 1e-4, false is returned and tr is untouched.
	/// </summary>
	public static bool InvertMatrix(Transformation tr, double[,] mat)
	{
		double det;
		double[,] matr1 = new double[3, 3];
		int i, j, sign;

		// calcola il determinante della matrice
		det = Determinant4(mat);

		// se è singolare l'inversione non è possibile
		if (Math.Abs(det) < 1e-4)
		{
			return false;
		}

		// calcola l'inversa di mat
		for (i = 0; i < 4; i++)
		{
			for (j = 0; j < 4; j++)
			{
				// The cofactor sign is +1 for even i+j and -1 for odd i+j. For example, (0,1)
				// gives 1 - 2 = -1.
				sign = 1 - ((i + j) % 2) * 2;
				GetMinor(mat, ref matr1, i, j);
				tr[j, i] = (Determinant3(matr1) * sign) / det;
			}
		}

		return true;
	}

	/// <summary>
	/// Uses Laplace expansion along row 0, with signs alternating +, -, +, -.
	/// </summary>
	public static double Determinant4(double[,] mat)
	{
		double det = 0;
		double sign = 1;
		var matr1 = new double[3, 3];

		for (int i = 0; i < 4; i++)
		{
			GetMinor(mat, ref matr1, 0, i);
			double det2 = Determinant3(matr1);
			det = det + (mat[0, i] * det2 * sign);
			sign *= -1;
		}

		return det;
	}

	/// <summary>
	/// Copies mat without row r and column c. Indices at or past the removed ones shift by one; for
	/// example, with r=1 and c=2, mats[1,2] = mat[2,3].
	/// </summary>
	private static void GetMinor(double[,] mat, ref double[,] mats, int r, int c)
	{
		int r0, c0, i, j;

		for (r0 = 0; r0 < 3; r0++)
		{
			for (c0 = 0; c0 < 3; c0++)
			{
				i = r0 + ((r0 >= r) ? 1 : 0);
				j = c0 + ((c0 >= c) ? 1 : 0);
				mats[r0, c0] = mat[i, j];
			}
		}
	}

	/// <summary>
	/// Replaces min and max in place with the axis-aligned box of all eight transformed corners. It
	/// starts from corner 0, which is min itself, and extends over corners 1 to 7.
	/// </summary>
	public static void GetTransformedBounds(Transformation tr, Point3D min, Point3D max)
	{
		var MinT = new Point3D();
		var MaxT = new Point3D();
		var P = new Point3D();
		var PT = new Point3D();

		MinT = tr * min;
		MaxT.X = MinT.X;
		MaxT.Y = MinT.Y;
		MaxT.Z = MinT.Z;

		for (short i = 1; i < 8; i++)
		{
			GetBoxCorner(min, max, i, ref P);
			PT = tr * P;

			if (PT.X < MinT.X)
			{
				MinT.X = PT.X;
			}
			if (PT.Y < MinT.Y)
			{
				MinT.Y = PT.Y;
			}
			if (PT.Z < MinT.Z)
			{
				MinT.Z = PT.Z;
			}

			if (PT.X > MaxT.X)
			{
				MaxT.X = PT.X;
			}
			if (PT.Y > MaxT.Y)
			{
				MaxT.Y = PT.Y;
			}
			if (PT.Z > MaxT.Z)
			{
				MaxT.Z = PT.Z;
			}
		}

		min.X = MinT.X;
		min.Y = MinT.Y;
		min.Z = MinT.Z;

		max.X = MaxT.X;
		max.Y = MaxT.Y;
		max.Z = MaxT.Z;
	}

	/// <summary>
	/// Bit 4 of i takes max.X, bit 2 takes max.Y and bit 1 takes max.Z, so i = 7 is max itself.
	/// </summary>
	private static void GetBoxCorner(Point3D min, Point3D max, short i, ref Point3D PT)
	{
		PT.X = min.X;
		PT.Y = min.Y;
		PT.Z = min.Z;

		if ((i & 4) > 0)
		{
			PT.X = max.X;
		}

		if ((i & 2) > 0)
		{
			PT.Y = max.Y;
		}

		if ((i & 1) > 0)
		{
			PT.Z = max.Z;
		}
	}

	/// <summary>
	/// Sorts the side lengths in ascending order, picks the first that is not below Utility.also,
	/// and scales it by Utility.alsn. If all three are below, mind stays double.MaxValue and that
	/// value is scaled.
	/// </summary>
	public static double GetSmallestExtent(Point3D min, Point3D max)
	{
		Size3D size = new Size3D(min, max);

		double[] d = new double[3] { size.X, size.Y, size.Z };
		Array.Sort(d);
		double mind = double.MaxValue;

		// trova la più piccola coordinata significativa come lunghezza massima di arco
		for (int i = 0; i < 3; i++)
		{
			if (!(d[i] < Utility.also))
			{
				mind = d[i];
				break;
			}
		}

		return mind * Utility.alsn;
	}

	/// <summary>
	/// The per-component test is inclusive, so a difference of exactly eps still counts as equal.
	/// </summary>
	public static bool AreEqualWithin(Point3D v1, Point3D v2, double eps)
	{
		if (Math.Abs(v1.X - v2.X) > eps)
		{
			return false;
		}
		if (Math.Abs(v1.Y - v2.Y) > eps)
		{
			return false;
		}
		if (Math.Abs(v1.Z - v2.Z) > eps)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Writes cos(angl)*a + sin(angl)*unit(axis x a) into v. When axis x a has zero length, v is
	/// zeroed and 0 is returned. Example: a = (1,0,0), axis = (0,0,1), angl = pi/2 gives (0,1,0).
	/// </summary>
	public static int RotateVector(Vector3D a, Point3D axis, double angl, Vector3D v)
	{
		// makes cross product between axis and a
		v.X = (axis.Y * a.Z) - (axis.Z * a.Y);
		v.Y = (axis.Z * a.X) - (axis.X * a.Z);
		v.Z = (axis.X * a.Y) - (axis.Y * a.X);

		Vector3D V2 = new Vector3D(v.X, v.Y, v.Z);

		if (!V2.Normalize())
		{
			v.X = v.Y = v.Z = 0.0;
			return 0;
		}

		v.X = V2.X;
		v.Y = V2.Y;
		v.Z = V2.Z;

		double cosin = Math.Cos(angl);
		double sin = Math.Sin(angl);

		v.X = cosin * a.X + sin * v.X;
		v.Y = cosin * a.Y + sin * v.Y;
		v.Z = cosin * a.Z + sin * v.Z;

		return 1;
	}

	/// <summary>
	/// Coincident points count as collinear. The |cos| &gt; 0.999999 test accepts both same and
	/// opposite directions, which is about 0.08 degrees apart.
	/// </summary>
	public static bool AreCollinear(Point3D p0, Point3D p1, Point3D p2)
	{
		Vector3D v1 = Vector3D.Subtract(p1, p0);

		if (!v1.Normalize())
		{
			return true;
		}

		Vector3D v2 = Vector3D.Subtract(p2, p0);

		if (!v2.Normalize())
		{
			return true;
		}

		if (Math.Abs(Vector3D.Dot(v1, v2)) > 0.999999)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the plane with normal direction through P, intersects the line from Pln along
	/// direction with that plane, and returns the distance from P to the hit. If direction is near
	/// zero length, intersect keeps its earlier value.
	/// </summary>
	public static double GetPointPlaneDistance(Point3D Pln, Point3D direction, Point3D P, ref Point3D intersect, double eps)
	{
		double plandist = -direction.X * P.X - direction.Y * P.Y - direction.Z * P.Z;
		IntersectLinePlane(direction, plandist, Pln, direction, ref intersect, eps);
		return Distance(P, intersect);
	}

	public static double Distance(Point3D p1, Point3D p2)
	{
		return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y) + (p1.Z - p2.Z) * (p1.Z - p2.Z));
	}

	/// <summary>
	/// The plane is plan·X + planDist = 0. On success intersect = rayOrigin + t*lineDirection, and
	/// t may be negative. Example: plan (0,0,1), planDist -2, origin at 0 and direction (0,0,1)
	/// give t = 2 and a hit at (0,0,2). For a parallel line, 0 means the origin lies on the plane
	/// and -1 means it does not; in both cases intersect is untouched.
	/// </summary>
	public static int IntersectLinePlane(Point3D plan, double planDist, Point3D rayOrigin, Point3D lineDirection, ref Point3D intersect, double epsilon)
	{
		double lpdot = plan.X * lineDirection.X + plan.Y * lineDirection.Y + plan.Z * lineDirection.Z;
		double p0dot = plan.X * rayOrigin.X + plan.Y * rayOrigin.Y + plan.Z * rayOrigin.Z + planDist;
		double t;

		if (Math.Abs(lpdot) < 1e-6)
		{
			if (Math.Abs(p0dot) < epsilon)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		t = (-p0dot) / lpdot;
		intersect.X = lineDirection.X * t;
		intersect.Y = lineDirection.Y * t;
		intersect.Z = lineDirection.Z * t;
		intersect = rayOrigin + intersect;
		return 1;
	}

	/// <summary>
	/// Writes the unit normal (p1-p2) x (p1-p3) into P, and writes into dist the offset that makes
	/// P·X + dist zero on the plane. This is the form EvaluatePlane uses. Example: (0,0,0),
	/// (1,0,0), (0,1,0) give P = (0,0,1) and dist = 0. Degenerate points return false, leaving P
	/// unnormalized and dist holding the tiny length.
	/// </summary>
	public static bool ComputePlaneNormal(Point3D p1, Point3D p2, Point3D p3, Point3D P, ref double dist)
	{
		//calcola componenti normale
		P.X = (p1.Y - p2.Y) * (p1.Z - p3.Z) - (p1.Y - p3.Y) * (p1.Z - p2.Z);
		P.Y = (p1.Z - p2.Z) * (p1.X - p3.X) - (p1.Z - p3.Z) * (p1.X - p2.X);
		P.Z = (p1.X - p2.X) * (p1.Y - p3.Y) - (p1.X - p3.X) * (p1.Y - p2.Y);

		//normalizza
		dist = Hypot(Hypot(P.X, P.Y), P.Z);

		if (dist < 2.2250738585072014e-307)
		{
			return false;
		}

		double norm = 1.0 / dist;
		P.X = P.X * norm;
		P.Y = P.Y * norm;
		P.Z = P.Z * norm;

		//calcola distanza
		dist = -p1.X * P.X - p1.Y * P.Y - p1.Z * P.Z;
		return true;
	}

	/// <summary>
	/// Returns the signed value: zero on the plane, with the sign showing the side. It is scaled by
	/// the length of Pln.
	/// </summary>
	public static double EvaluatePlane(Point3D pt, Point3D Pln, double res)
	{

		return (Pln.X * pt.X + Pln.Y * pt.Y + Pln.Z * pt.Z + res);
	}

	/// <summary>
	/// The cutoff is eps/10000. For example, eps 1e-3 zeroes any vector shorter than 1e-7 and
	/// returns false.
	/// </summary>
	public static bool NormalizeWithTolerance(Point3D vect, double eps)
	{
		double d = Math.Sqrt(vect.X * vect.X + vect.Y * vect.Y + vect.Z * vect.Z);

		if (d < eps / 10000)
		{
			vect.X = vect.Y = vect.Z = 0;
			return false;
		}

		vect.X /= d;
		vect.Y /= d;
		vect.Z /= d;
		return true;
	}

	/// <summary>
	/// Only the vertices of path1 are tested. An empty path1 returns true.
	/// </summary>
	public static bool AllPointsInPolygon(IList<Point2D> path1, IList<Point2D> path2)
	{
		foreach (Point2D p in path1)
		{
			if (!Utility.PointInPolygon(p, path2))
			{
				return false;
			}
		}
		return true;
	}
}
