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
		protected Joint2D(int connection0, int connection1, Material mat) : base(2, 2, 3, 0, mat)
		{
			Connection = new[] { connection0, connection1 };
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
		}

		protected Joint2D(Joint2D another) : base(another)
		{
		}
	}
}
