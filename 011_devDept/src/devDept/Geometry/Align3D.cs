using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// The transformation that carries one plane onto another.
	/// </summary>
	[Serializable]
	public class Align3D : Transformation
	{
		/// <summary>Creates the transformation carrying the first plane onto the second.</summary>
		public Align3D(Plane from, Plane to)
		{
			Rotation(from, to);
		}

		/// <summary>Deserialization constructor.</summary>
		protected Align3D(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
