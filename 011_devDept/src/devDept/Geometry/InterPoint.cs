using System;

namespace devDept.Geometry
{
	/// <summary>
	/// An intersection point with its parameters on the two intersected objects: (u, v) on the first
	/// and (s, t) on the second (v and t stay 0 on curves).
	/// </summary>
	[Serializable]
	public class InterPoint : Point3D
	{
		/// <summary>First parameter on the first object.</summary>
		public double u;

		/// <summary>Second parameter on the first object.</summary>
		public double v;

		/// <summary>First parameter on the second object.</summary>
		public double s;

		/// <summary>Second parameter on the second object.</summary>
		public double t;

		/// <summary>True when the objects are tangent at the point.</summary>
		public bool IsTangent;

		/// <summary>The common tangent direction when <see cref="IsTangent"/> is true.</summary>
		public Vector3D Tangent;

		/// <summary>Creates an intersection point from its coordinates and parameters.</summary>
		public InterPoint(double x, double y, double z, double u, double v, double s, double t) : base(x, y, z)
		{
			this.u = u;
			this.v = v;
			this.s = s;
			this.t = t;
		}

		/// <summary>Returns a copy of this intersection point.</summary>
		public override object Clone()
		{
			return new InterPoint(X, Y, Z, u, v, s, t) { IsTangent = IsTangent };
		}
	}
}
