using System;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// A node of a beam mesh: besides the translations, its rotations can be restrained.
	/// </summary>
	[Serializable]
	public class NodeBeam : Node
	{
		/// <summary>Restrained rotations about X, Y and Z (only the first is used by 2D beams).</summary>
		public bool[] rotationRestraints = new bool[3];

		/// <summary>Prescribed rotation of each restrained rotation.</summary>
		public double[] rotationDisplacement = new double[3];

		public NodeBeam(double x, double y, double z) : base(x, y, z)
		{
		}

		protected NodeBeam(NodeBeam another) : base(another)
		{
			rotationRestraints = (bool[])another.rotationRestraints.Clone();
			rotationDisplacement = (double[])another.rotationDisplacement.Clone();
		}

		/// <summary>True when at least one rotation is restrained.</summary>
		public bool RotationRestrained
		{
			get { return rotationRestraints[0] || rotationRestraints[1] || rotationRestraints[2]; }
		}

		/// <summary>Restrains the chosen rotations, with no prescribed rotation.</summary>
		public void SetRotationRestraint(bool x, bool y, bool z)
		{
			rotationRestraints[0] = x;
			rotationRestraints[1] = y;
			rotationRestraints[2] = z;
		}

		/// <summary>Rotations about X, Y and Z of the first solution: the last three unknowns of
		/// a 3D beam node; a 2D beam node has only Rz, its last unknown.</summary>
		public double Rx { get { return Rotation(0); } }

		public double Ry { get { return Rotation(1); } }

		public double Rz { get { return Rotation(2); } }

		private double Rotation(int axis)
		{
			double[] u = Unknowns[0];
			if (u.Length >= 6)
				return u[3 + axis];
			return axis == 2 ? u[u.Length - 1] : 0;
		}

		public override object Clone()
		{
			return new NodeBeam(this);
		}
	}
}
