using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// A vertex of a finite element mesh: its position plus the restraints, loads and temperature
	/// put on it and the results (displacements, reactions, stresses) the solver leaves on it.
	/// </summary>
	[Serializable]
	public class Node : PointWithDisplacement
	{
		/// <summary>Restrained translations along X, Y and Z.</summary>
		public bool[] restraints = new bool[3];

		/// <summary>Prescribed displacement of each restrained translation.</summary>
		public double[] Displacement = new double[3];

		/// <summary>Nodal force along X, Y and Z.</summary>
		public double[] Force = new double[3];

		/// <summary>Reactions at the restrained degrees of freedom, left by the solver.</summary>
		public double[] Reactions;

		/// <summary>Solved degrees of freedom, one array per mode (mode 0 for a static analysis).</summary>
		public double[][] Unknowns;

		/// <summary>Nodal temperature, used when the analysis has a thermal load.</summary>
		public double Temperature;

		/// <summary>Averaged nodal stresses.</summary>
		public double Sx, Sy, Sz, Txy, Tyz, Txz;

		/// <summary>Principal stresses, from the largest to the smallest.</summary>
		public double P1, P2, P3;

		/// <summary>Von Mises and Tresca equivalent stresses.</summary>
		public double VonMises, Tresca;

		/// <summary>The value plotted at this node.</summary>
		public float ScalarData;

		public Node(double x, double y, double z) : base(x, y, z)
		{
		}

		public Node(double x, double y) : this(x, y, 0)
		{
		}

		protected Node(Node another) : base(another)
		{
			restraints = (bool[])another.restraints.Clone();
			Displacement = (double[])another.Displacement.Clone();
			Force = (double[])another.Force.Clone();
			Temperature = another.Temperature;
		}

		/// <summary>Restrained translations along X, Y and Z.</summary>
		public bool[] Restraints
		{
			get { return restraints; }
		}

		/// <summary>True when at least one translation is restrained.</summary>
		public bool Restrained
		{
			get { return restraints[0] || restraints[1] || restraints[2]; }
		}

		/// <summary>Restrains the chosen translations, with no prescribed displacement.</summary>
		public void SetRestraint(bool x, bool y, bool z)
		{
			restraints[0] = x;
			restraints[1] = y;
			restraints[2] = z;
		}

		/// <summary>Restrains the chosen translations to the given displacements.</summary>
		public void SetRestraint(bool x, bool y, bool z, double dx, double dy, double dz)
		{
			SetRestraint(x, y, z);
			Displacement[0] = dx;
			Displacement[1] = dy;
			Displacement[2] = dz;
		}

		/// <summary>Sets the nodal force.</summary>
		public void SetForce(double x, double y, double z)
		{
			Force[0] = x;
			Force[1] = y;
			Force[2] = z;
		}

		/// <summary>Sets the value plotted at this node.</summary>
		public void SetSingleScalarData(float value)
		{
			ScalarData = value;
		}

		/// <summary>
		/// The node moved by its translations of the given mode times ampFactor (the node itself
		/// when nothing has been solved).
		/// </summary>
		public Point3D Deformed(int mode, double ampFactor)
		{
			if (Unknowns == null || mode >= Unknowns.Length || ampFactor == 0)
				return this;

			double[] u = Unknowns[mode];
			return new Point3D(X + ampFactor * u[0], Y + ampFactor * u[1], u.Length > 2 ? Z + ampFactor * u[2] : Z);
		}

		public override float DisplacementX(double ampFactor, int mode)
		{
			return (float)Deformed(mode, ampFactor).X;
		}

		public override float DisplacementY(double ampFactor, int mode)
		{
			return (float)Deformed(mode, ampFactor).Y;
		}

		public override float DisplacementZ(double ampFactor, int mode)
		{
			return (float)Deformed(mode, ampFactor).Z;
		}

		/// <summary>Clears the results of a previous analysis.</summary>
		internal void ClearResults()
		{
			Reactions = null;
			Sx = Sy = Sz = Txy = Tyz = Txz = 0;
			P1 = P2 = P3 = VonMises = Tresca = 0;
		}

		public override object Clone()
		{
			return new Node(this);
		}
	}
}
