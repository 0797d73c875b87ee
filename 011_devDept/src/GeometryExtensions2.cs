/*
 * Adds Vector3 components onto a Vector3D, and copies all four HomogeneousValue components into a
 * Point4D, both in place.
 */
using devDept.Geometry;

internal static class GeometryExtensions2
{
	public static void Translate(this Vector3D vName, scoped in Vector3 R0)
	{
		vName.X += R0.X;
		vName.Y += R0.Y;
		vName.Z += R0.Z;
	}

	public static void AssignFrom(this Point4D vName, scoped in HomogeneousValue v)
	{
		vName.X = v.X;
		vName.Y = v.Y;
		vName.Z = v.Z;
		vName.W = v.W;
	}
}
