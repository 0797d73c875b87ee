using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Two-node beam in the XY plane (three degrees of freedom per node: the two translations and
	/// the rotation about Z), with the forces and moment along its length that a
	/// <see cref="Entities.FemMesh"/> plots. Its section is a <see cref="MaterialBeam"/>, bent about
	/// its W axis.
	/// </summary>
	[Serializable]
	public abstract class Beam2D : Element
	{
		/// <summary>Number of points along the beam where plot values are taken (both ends included).</summary>
		public int SubdivisionNumber = 10;

		/// <summary>Outline of the section at the first node, set by the beam material's ComputeBeamVertices.</summary>
		internal devDept.Geometry.Point3D[] beamVerts;

		protected Beam2D(int connection0, int connection1, Material mat) : base(2, 2, 3, 0, mat)
		{
			Connection = new[] { connection0, connection1 };
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
		}

		protected Beam2D(Beam2D another) : base(another)
		{
			SubdivisionNumber = another.SubdivisionNumber;
		}

		/// <summary>
		/// Unknowns of the first solution in local axes (axial, transverse, rotation of each node)
		/// and the beam length.
		/// </summary>
		private double[] LocalUnknowns(Point3D[] vertices, out double length, int mode = 0)
		{
			var axis = new Vector3D(vertices[Connection[0]], vertices[Connection[1]]);
			length = axis.Length;
			double c = axis.X / length, s = axis.Y / length;
			double[] u = GetDisplacements(vertices, mode);
			return new[]
			{
				c * u[0] + s * u[1], -s * u[0] + c * u[1], u[2],
				c * u[3] + s * u[4], -s * u[3] + c * u[4], u[5]
			};
		}

		/// <summary>
		/// Displacement at distance t from the first node, in local axes (along the beam and across
		/// it, in the XY plane): linear along the axis, cubic (Hermite) across it.
		/// </summary>
		public double[] CalcDisplacementsAlongTheBeam(Point3D[] nodes, double t, int mode = 0)
		{
			double[] loc = LocalUnknowns(nodes, out double l, mode);
			double s = t / l, s2 = s * s, s3 = s2 * s;
			return new[]
			{
				(1 - s) * loc[0] + s * loc[3],
				(1 - 3 * s2 + 2 * s3) * loc[1] + l * (s - 2 * s2 + s3) * loc[2] + (3 * s2 - 2 * s3) * loc[4] + l * (s3 - s2) * loc[5]
			};
		}

		/// <summary>Axial force (constant along the beam).</summary>
		public double CalcAxialForce(Point3D[] vertices, double x)
		{
			double[] loc = LocalUnknowns(vertices, out double l);
			return Material.Young * ((MaterialBeam)Material).SectionArea * (loc[3] - loc[0]) / l;
		}

		/// <summary>Shear force (constant along the beam).</summary>
		public double CalcShearForce(Point3D[] vertices, double x)
		{
			double[] loc = LocalUnknowns(vertices, out double l);
			double v3 = 12 / (l * l * l) * (loc[1] - loc[4]) + 6 / (l * l) * (loc[2] + loc[5]);
			return -Material.Young * ((MaterialBeam)Material).Iw * v3;
		}

		/// <summary>Bending moment at distance x from the first node.</summary>
		public double CalcBendingMoment(Point3D[] vertices, double x)
		{
			double[] loc = LocalUnknowns(vertices, out double l);
			double l2 = l * l, l3 = l2 * l;
			double v2 = (-6 / l2 + 12 * x / l3) * loc[1] + (-4 / l + 6 * x / l2) * loc[2] + (6 / l2 - 12 * x / l3) * loc[4] + (-2 / l + 6 * x / l2) * loc[5];
			return Material.Young * ((MaterialBeam)Material).Iw * v2;
		}
	}
}
