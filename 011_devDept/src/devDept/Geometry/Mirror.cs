using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A reflection about a plane.
	/// </summary>
	[Serializable]
	public class Mirror : Transformation
	{
		/// <summary>Creates the reflection about a plane.</summary>
		public Mirror(Plane plane)
		{
			Vector3D n = new Vector3D(plane.AxisZ);
			n.Normalize();
			double d = n.X * plane.Origin.X + n.Y * plane.Origin.Y + n.Z * plane.Origin.Z;
			double[] nv = { n.X, n.Y, n.Z };
			// M = I - 2 n nT, moving by 2 d n so the points of the plane stay put.
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
					this[i, j] = (i == j ? 1 : 0) - 2 * nv[i] * nv[j];
				this[i, 3] = 2 * d * nv[i];
			}
		}

		/// <summary>Deserialization constructor.</summary>
		protected Mirror(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
