using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// Tells whether the normal of the line on the sketch plane (its direction turned clockwise
		/// about the plane's Z axis) faces the plane's Y axis: then the line runs right to left and a
		/// dimension along it reads upside down unless it is turned round.
		/// </summary>
		public static bool TestIfLinesNormalAreFacingTheSameDirection(Plane sketchPlane, Line line)
		{
			Vector3D normal = Vector3D.Cross(new Vector3D(line.StartPoint, line.EndPoint), sketchPlane.AxisZ);
			return Vector3D.Dot(normal, sketchPlane.AxisY) > 0;
		}

		/// <summary>
		/// The plane of a dimension measuring a sketch line: its X axis runs along the line, from
		/// the start point (from the end point, turned round, when the line runs right to left, so the
		/// text reads upright), and its Y axis lies on the sketch plane.
		/// </summary>
		public static void GetDimensionPlaneFromSketchLine(Plane sketchPlane, Line line, out Plane dimensionPlane)
		{
			Vector3D direction = new Vector3D(line.StartPoint, line.EndPoint);
			direction.Normalize();
			Point3D origin = line.StartPoint;
			if (TestIfLinesNormalAreFacingTheSameDirection(sketchPlane, line))
			{
				direction *= -1;
				origin = line.EndPoint;
			}
			dimensionPlane = new Plane(origin, direction, Vector3D.Cross(sketchPlane.AxisZ, direction));
		}
	}
}
