using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a pseudo-conical region defined by an axis and a half-angle.
	/// </summary>
	public class BoundingCone
	{
		/// <summary>Unit axis vector.</summary>
		public Vector3D Axis;

		/// <summary>Half-angle (radians) of the cone.</summary>
		public double HalfAngle;

		/// <summary>Creates an uninitialized cone.</summary>
		public BoundingCone() { }

		/// <summary>
		/// Returns true if this cone is entirely contained within the other cone.
		/// </summary>
		/// <param name="other">Candidate containing cone.</param>
		/// <returns>True if this cone is a subset of the other.</returns>
		public bool IsSubsetOf(BoundingCone other)
		{
			// The second test uses π minus this angle, the angle to other's reversed axis, so
			// containment on that side also counts.
			double angleBetweenAxes = Vector3D.AngleBetween(Axis, other.Axis);

			// Check to see if the entire volume of this is within the other
			if ((angleBetweenAxes + HalfAngle < other.HalfAngle) || ((Math.PI - angleBetweenAxes + HalfAngle) < other.HalfAngle))
				return true;
			return false;
		}

		/// <inheritdoc />
		public override string ToString() => $"AXIS: [{Axis.X}, {Axis.Y}, {Axis.Z}] HA: {HalfAngle} ({Utility.RadToDeg(HalfAngle)} deg)";

		/// <summary>
		/// Quick test to see if a given vector is contained (approximately) within a bounding cone
		/// </summary>
		/// <param name="v">The vector to test</param>
		/// <param name="tol">Tolerance in radians</param>
		/// <returns>True if the vector is contained in the cone within the given tolerance, false otherwise</returns>
		public bool Contains(Vector3D v, double tol = 0.01)
		{
			var axis = (Vector3D)Axis.Clone();
			axis.Normalize();

			// v should be unit length; if the dot product leaves [-1, 1], Math.Acos returns NaN
			// and the result is false.
			var angle = Math.Acos(Vector3D.Dot(v, axis));

			// Equivalent to angle <= HalfAngle + tol; for example, HalfAngle 0.5 with the default
			// tol accepts angles up to 0.51.
			return angle <= HalfAngle || Math.Abs(angle - HalfAngle) <= tol;
		}
	}
}
