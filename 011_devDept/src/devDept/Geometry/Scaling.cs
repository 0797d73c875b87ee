using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A scaling.
	/// </summary>
	[Serializable]
	public class Scaling : Transformation
	{
		/// <summary>Creates a uniform scaling about the origin.</summary>
		public Scaling(double factor)
		{
			base.Scaling(factor);
		}

		/// <summary>Creates a scaling about the origin.</summary>
		public Scaling(double sx, double sy, double sz)
		{
			base.Scaling(sx, sy, sz);
		}

		/// <summary>Creates a uniform scaling about a point.</summary>
		public Scaling(Point3D center, double factor)
		{
			base.Scaling(center, factor);
		}

		/// <summary>Deserialization constructor.</summary>
		protected Scaling(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
