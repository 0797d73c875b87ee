using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A translation.
	/// </summary>
	[Serializable]
	public class Translation : Transformation
	{
		/// <summary>Creates a translation by a vector.</summary>
		public Translation(Vector3D delta)
		{
			base.Translation(delta);
		}

		/// <summary>Creates a translation by its components.</summary>
		public Translation(double dx, double dy, double dz)
		{
			base.Translation(dx, dy, dz);
		}

		/// <summary>Deserialization constructor.</summary>
		protected Translation(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
