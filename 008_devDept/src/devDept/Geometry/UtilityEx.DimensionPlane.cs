using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// The plane a linear dimension of a sketch line lies on: origin at the line start, X axis
		/// along the line, Y axis in the sketch plane to the left of the line.
		/// </summary>
		public static void GetDimensionPlaneFromSketchLine(Plane sketchPlane, Line line, out Plane plane)
		{
			Vector3D axisX = new Vector3D(line.StartPoint, line.EndPoint);
			axisX.Normalize();
			plane = new Plane(line.StartPoint, axisX, Vector3D.Cross(sketchPlane.AxisZ, axisX));
		}
	}
}
