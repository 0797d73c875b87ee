using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A rotation about an axis, angle in radians (right-hand rule).
	/// </summary>
	[Serializable]
	public class Rotation : Transformation
	{
		/// <summary>Creates a rotation about an axis through the origin.</summary>
		public Rotation(double angle, Vector3D axis)
		{
			base.Rotation(angle, axis);
		}

		/// <summary>Creates a rotation about an axis through a point.</summary>
		public Rotation(double angle, Vector3D axis, Point3D center)
		{
			base.Rotation(angle, axis, center);
		}

		/// <summary>Deserialization constructor.</summary>
		protected Rotation(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
