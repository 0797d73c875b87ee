using System;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// The axis and angle (radians) of the rotation that turns <paramref name="from"/> onto
		/// <paramref name="to"/>; the axis is null when the vectors are parallel.
		/// </summary>
		public static void GetRotationAxisAndAngle(Vector3D from, Vector3D to, out Vector3D axis, out double angle)
		{
			angle = Vector3D.AngleBetween(from, to);
			axis = Vector3D.Cross(from, to);
			if (axis.Length < ZeroTolerance)
			{
				axis = null;
				return;
			}
			axis.Normalize();
		}
	}
}
