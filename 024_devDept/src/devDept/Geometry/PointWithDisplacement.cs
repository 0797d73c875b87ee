using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A point that can be drawn displaced: DisplacementX, DisplacementY and DisplacementZ give its
	/// coordinates moved by the displacement of a mode times an amplification factor (the finite
	/// element nodes, whose displacements the solver leaves per mode).
	/// </summary>
	[Serializable]
	public abstract class PointWithDisplacement : Point3D
	{
		protected PointWithDisplacement(double x, double y, double z) : base(x, y, z)
		{
		}

		protected PointWithDisplacement(PointWithDisplacement another) : base(another)
		{
		}

		/// <summary>X of the point moved by the displacement of the mode times ampFactor.</summary>
		public abstract float DisplacementX(double ampFactor, int mode);

		/// <summary>Y of the point moved by the displacement of the mode times ampFactor.</summary>
		public abstract float DisplacementY(double ampFactor, int mode);

		/// <summary>Z of the point moved by the displacement of the mode times ampFactor.</summary>
		public abstract float DisplacementZ(double ampFactor, int mode);
	}
}
