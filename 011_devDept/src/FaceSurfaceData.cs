/*
 * Holds a surface together with the geometry that describes it for its kind: a plane for planar
 * faces, a curve and direction for extruded ones, and also a point and parameter for revolved
 * ones. Each constructor sets kind to match the fields it fills, and fields it does not take keep
 * their default values.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class FaceSurfaceData
{
	internal enum SurfaceKind
	{
		General,
		Planar,
		Extruded,
		Revolved
	}

	internal Surface surface;

	internal SurfaceKind kind;

	internal Plane plane;

	internal ICurve curve;

	internal Vector3D direction;

	internal double parameter;

	internal Point3D point;

	internal FaceSurfaceData(Surface surface)
	{
		this.surface = surface;
		kind = SurfaceKind.General;
	}

	internal FaceSurfaceData(Surface surface, Plane plane)
	{
		this.surface = surface;
		this.plane = plane;
		kind = SurfaceKind.Planar;
	}

	internal FaceSurfaceData(Surface surface, ICurve curve, Vector3D direction)
	{
		this.surface = surface;
		this.curve = curve;
		this.direction = direction;
		kind = SurfaceKind.Extruded;
	}

	internal FaceSurfaceData(Surface surface, ICurve curve, Vector3D direction, Point3D point, double parameter)
	{
		this.surface = surface;
		this.curve = curve;
		this.direction = direction;
		this.point = point;
		this.parameter = parameter;
		kind = SurfaceKind.Revolved;
	}
}
