using System;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public partial class Camera
	{
		/// <summary>
		/// Turns the camera about its view direction so that its up direction (the Y axis of its
		/// frame) follows <paramref name="up"/>, as a stored view gives it.
		/// </summary>
		public void Tilt(Vector3D up)
		{
			Point3D origin;
			Vector3D xAxis, yAxis, zAxis;
			GetFrame(out origin, out xAxis, out yAxis, out zAxis);
			Vector3D normal = ViewNormal;
			double angle = Math.Atan2(Vector3D.Dot(Vector3D.Cross(yAxis, up), normal), Vector3D.Dot(yAxis, up));
			if (Math.Abs(angle) > 1e-12)
				Rotation = new Quaternion(normal, angle) * Rotation;
		}
	}
}
