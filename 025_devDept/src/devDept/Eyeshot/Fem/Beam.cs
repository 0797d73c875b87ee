using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Two-node 3D beam (six degrees of freedom per node: three translations, three rotations),
	/// with the end forces and moments along its length that a <see cref="Entities.FemMesh"/>
	/// plots. The local X axis runs from the first to the second node; V and W are the section
	/// axes.
	/// </summary>
	[Serializable]
	public abstract class Beam : Element
	{
		/// <summary>Number of points along the beam where plot values are taken (both ends included).</summary>
		public int SubdivisionNumber = 10;

		/// <summary>Torsion moment, constant along the beam.</summary>
		public double TorsionMoment;

		/// <summary>Twist angle at the first and at the second node.</summary>
		public double[] TwistAngle = new double[2];

		/// <summary>Outline of the section at the first node, set by the beam material's ComputeBeamVertices.</summary>
		internal devDept.Geometry.Point3D[] beamVerts;

		protected Beam(int connection0, int connection1, Material mat) : base(2, 3, 6, 0, mat)
		{
			Connection = new[] { connection0, connection1 };
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
		}

		protected Beam(Beam another) : base(another)
		{
			SubdivisionNumber = another.SubdivisionNumber;
			TorsionMoment = another.TorsionMoment;
			TwistAngle = (double[])another.TwistAngle.Clone();
		}

		/// <summary>
		/// Local axes of the beam: X from the first to the second node, W perpendicular to X and
		/// to the global Z axis (to the global X axis when the beam is vertical), V = W x X.
		/// </summary>
		public void GetLocalAxes(Point3D[] vertices, out Vector3D x, out Vector3D v, out Vector3D w, out double length)
		{
			x = new Vector3D(vertices[Connection[0]], vertices[Connection[1]]);
			length = x.Length;
			x.Normalize();
			Vector3D reference = Math.Abs(Vector3D.Dot(x, Vector3D.AxisZ)) > 0.999 ? Vector3D.AxisX : Vector3D.AxisZ;
			w = Vector3D.Cross(x, reference);
			w.Normalize();
			v = Vector3D.Cross(w, x);
		}

		/// <summary>
		/// The twelve unknowns of the given solution in local axes: translation then rotation of
		/// the first node, then of the second; <paramref name="length"/> is the beam length.
		/// </summary>
		public double[] CalcDeformedLocalUnknowns(Point3D[] vertices, int mode, out double length)
		{
			GetLocalAxes(vertices, out var x, out var v, out var w, out length);
			double[] u = GetDisplacements(vertices, mode);
			var local = new double[12];
			for (int i = 0; i < 4; i++)
			{
				var g = new Vector3D(u[i * 3], u[i * 3 + 1], u[i * 3 + 2]);
				local[i * 3] = Vector3D.Dot(g, x);
				local[i * 3 + 1] = Vector3D.Dot(g, v);
				local[i * 3 + 2] = Vector3D.Dot(g, w);
			}
			return local;
		}

		/// <summary>
		/// Displacement at distance t from the first node, in local axes (along X, V and W): linear
		/// along the axis, cubic (Hermite) across it.
		/// </summary>
		public double[] CalcDisplacementsAlongTheBeam(Point3D[] nodes, double t, int mode = 0)
		{
			double[] loc = CalcDeformedLocalUnknowns(nodes, mode, out double l);
			double s = t / l, s2 = s * s, s3 = s2 * s;
			double n1 = 1 - 3 * s2 + 2 * s3, n2 = l * (s - 2 * s2 + s3), n3 = 3 * s2 - 2 * s3, n4 = l * (s3 - s2);
			return new[]
			{
				(1 - s) * loc[0] + s * loc[6],
				n1 * loc[1] + n2 * loc[5] + n3 * loc[7] + n4 * loc[11],
				n1 * loc[2] - n2 * loc[4] + n3 * loc[8] - n4 * loc[10]
			};
		}

		/// <summary>Axial force: E A times the axial strain (constant along the beam).</summary>
		public double LocalAxisForce(double[] loc, double x, double l, double l2, double l3, double sectionArea)
		{
			return Material.Young * sectionArea * (loc[6] - loc[0]) / l;
		}

		/// <summary>
		/// Shear forces at distance x from the first node, from the third derivative of the cubic
		/// deflections: index 0 along V, index 1 along W.
		/// </summary>
		public double[] LocalShearForces(double[] loc, double x, double l, double l2, double l3, double eIV, double eIW)
		{
			double v3 = 12 / l3 * (loc[1] - loc[7]) + 6 / l2 * (loc[5] + loc[11]);
			double w3 = 12 / l3 * (loc[2] - loc[8]) - 6 / l2 * (loc[4] + loc[10]);
			return new[] { -eIW * v3, -eIV * w3 };
		}

		/// <summary>
		/// Bending moments at distance x from the first node, from the second derivative of the
		/// cubic deflections: index 0 about W, index 1 about V.
		/// </summary>
		public double[] LocalBendingMoments(double[] loc, double x, double l, double l2, double l3, double eIV, double eIW)
		{
			double n1 = -6 / l2 + 12 * x / l3, n2 = -4 / l + 6 * x / l2, n3 = 6 / l2 - 12 * x / l3, n4 = -2 / l + 6 * x / l2;
			double v2 = n1 * loc[1] + n2 * loc[5] + n3 * loc[7] + n4 * loc[11];
			double w2 = n1 * loc[2] - n2 * loc[4] + n3 * loc[8] - n4 * loc[10];
			return new[] { eIW * v2, -eIV * w2 };
		}
	}
}
