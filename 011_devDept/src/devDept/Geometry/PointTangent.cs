using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A point with a tangent direction (Tx, Ty, Tz).
	/// </summary>
	[Serializable]
	public class PointTangent : Point3D
	{
		/// <summary>X component of the tangent.</summary>
		public double Tx;

		/// <summary>Y component of the tangent.</summary>
		public double Ty;

		/// <summary>Z component of the tangent.</summary>
		public double Tz;

		/// <summary>Creates a point with a zero tangent.</summary>
		public PointTangent(double x, double y, double z) : base(x, y, z)
		{
		}

		/// <summary>Creates a point of the XY plane with its tangent in that plane.</summary>
		public PointTangent(double x, double y, double tx, double ty) : base(x, y, 0)
		{
			Tx = tx;
			Ty = ty;
		}

		/// <summary>Creates a point with its tangent.</summary>
		public PointTangent(double x, double y, double z, double tx, double ty, double tz) : base(x, y, z)
		{
			Tx = tx;
			Ty = ty;
			Tz = tz;
		}

		/// <summary>Gets or sets the tangent as a vector.</summary>
		public Vector3D Tangent
		{
			get { return new Vector3D(Tx, Ty, Tz); }
			set
			{
				Tx = value.X;
				Ty = value.Y;
				Tz = value.Z;
			}
		}

		/// <summary>Transforms the point, and the tangent without translation.</summary>
		public override void TransformBy(Transformation transformation)
		{
			Vector3D t = transformation * Tangent;
			base.TransformBy(transformation);
			Tangent = t;
		}

		/// <summary>Returns a copy of this point and tangent.</summary>
		public override object Clone()
		{
			return new PointTangent(X, Y, Z, Tx, Ty, Tz);
		}
	}
}
