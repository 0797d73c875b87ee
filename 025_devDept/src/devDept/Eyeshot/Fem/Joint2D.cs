using System;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Two-node joint between beams in the XY plane. It carries no stresses, so the plots of a
	/// <see cref="Entities.FemMesh"/> skip it.
	/// </summary>
	[Serializable]
	public abstract class Joint2D : Element
	{
		protected Joint2D(int connection0, int connection1, Material mat) : this(connection0, connection1, 2, 3, mat)
		{
		}

		/// <summary>
		/// A joint between two nodes in the given number of dimensions, with the given degrees of freedom per node.
		/// </summary>
		protected Joint2D(int connection0, int connection1, int numberOfDimensions, int numberOfDofPerNode, Material mat) : base(2, numberOfDimensions, numberOfDofPerNode, 0, mat)
		{
			Connection = new[] { connection0, connection1 };
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
		}

		protected Joint2D(Joint2D another) : base(another)
		{
			RotationMatrix = (double[,])another.RotationMatrix?.Clone();
			Stiffness = (double[])another.Stiffness?.Clone();
		}

		/// <summary>
		/// Rows are the joint's local axes in global coordinates; the stiffness acts along them.
		/// </summary>
		public double[,] RotationMatrix { get; set; }

		/// <summary>
		/// Spring stiffness for each degree of freedom of a node, in the joint's local axes.
		/// </summary>
		public double[] Stiffness { get; set; }
	}
}
