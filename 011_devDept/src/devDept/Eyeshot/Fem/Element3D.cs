using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Base class of the three-dimensional isoparametric solid elements (three degrees of freedom
	/// per node, stresses Sx, Sy, Sz, Txy, Tyz, Txz). Derived classes give the shape functions,
	/// the parent coordinates of their nodes and their integration rule.
	/// </summary>
	[Serializable]
	public abstract class Element3D : Element
	{
		protected Element3D(int numberOfNodes, Material mat) : base(numberOfNodes, 3, 3, 6, mat)
		{
		}

		/// <summary>Copy constructor.</summary>
		protected Element3D(Element3D another) : base(another)
		{
		}

		protected override int[] StressComponents
		{
			get { return new[] { 0, 1, 2, 3, 4, 5 }; }
		}

		/// <summary>Parent coordinates (xi, eta, zeta) of the nodes.</summary>
		protected abstract double[][] NodeCoordinates { get; }

		/// <summary>Integration points (xi, eta, zeta, weight).</summary>
		protected abstract double[][] SamplingPoints { get; }

		/// <summary>Shape functions and their derivatives [node, xi/eta/zeta] at a point of the parent element.</summary>
		protected abstract void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi);

		/// <summary>Isotropic elasticity matrix.</summary>
		protected double[,] ElasticityMatrix()
		{
			double e = Material.Young;
			double nu = Material.Poisson;
			double c = e / ((1 + nu) * (1 - 2 * nu));
			double[,] d = new double[6, 6];

			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
					d[i, j] = i == j ? c * (1 - nu) : c * nu;
				d[i + 3, i + 3] = c * (1 - 2 * nu) / 2;
			}

			return d;
		}

		/// <summary>
		/// Shape functions, shape function derivatives with respect to x, y, z and absolute determinant
		/// of the Jacobian at a point of the parent element.
		/// </summary>
		protected double Jacob3(int elemIndex, Point3D[] nodes, double[] point, double[] shapeFun, double[,] cartesian)
		{
			double[,] dNdxi = new double[NumberOfNodes, 3];
			ShapeFunctions(point[0], point[1], point[2], shapeFun, dNdxi);

			double[,] j = new double[3, 3];
			for (int i = 0; i < NumberOfNodes; i++)
			{
				Point3D p = nodes[Connection[i]];
				for (int a = 0; a < 3; a++)
				{
					j[a, 0] += dNdxi[i, a] * p.X;
					j[a, 1] += dNdxi[i, a] * p.Y;
					j[a, 2] += dNdxi[i, a] * p.Z;
				}
			}

			double det = j[0, 0] * (j[1, 1] * j[2, 2] - j[1, 2] * j[2, 1])
			           - j[0, 1] * (j[1, 0] * j[2, 2] - j[1, 2] * j[2, 0])
			           + j[0, 2] * (j[1, 0] * j[2, 1] - j[1, 1] * j[2, 0]);

			if (det == 0)
				throw new EyeshotException("Element " + elemIndex + " has a zero volume.");

			double[,] inv = new double[3, 3];
			inv[0, 0] = (j[1, 1] * j[2, 2] - j[1, 2] * j[2, 1]) / det;
			inv[0, 1] = (j[0, 2] * j[2, 1] - j[0, 1] * j[2, 2]) / det;
			inv[0, 2] = (j[0, 1] * j[1, 2] - j[0, 2] * j[1, 1]) / det;
			inv[1, 0] = (j[1, 2] * j[2, 0] - j[1, 0] * j[2, 2]) / det;
			inv[1, 1] = (j[0, 0] * j[2, 2] - j[0, 2] * j[2, 0]) / det;
			inv[1, 2] = (j[0, 2] * j[1, 0] - j[0, 0] * j[1, 2]) / det;
			inv[2, 0] = (j[1, 0] * j[2, 1] - j[1, 1] * j[2, 0]) / det;
			inv[2, 1] = (j[0, 1] * j[2, 0] - j[0, 0] * j[2, 1]) / det;
			inv[2, 2] = (j[0, 0] * j[1, 1] - j[0, 1] * j[1, 0]) / det;

			for (int i = 0; i < NumberOfNodes; i++)
				for (int b = 0; b < 3; b++)
					cartesian[i, b] = inv[b, 0] * dNdxi[i, 0] + inv[b, 1] * dNdxi[i, 1] + inv[b, 2] * dNdxi[i, 2];

			// the volume factor; a mirrored node order gives the same matrices
			return Math.Abs(det);
		}

		/// <summary>Strain-displacement matrix (Ex, Ey, Ez, Gxy, Gyz, Gxz).</summary>
		private double[,] StrainMatrix(double[,] cartesian)
		{
			double[,] b = new double[6, TotalDof];

			for (int i = 0; i < NumberOfNodes; i++)
			{
				double dx = cartesian[i, 0], dy = cartesian[i, 1], dz = cartesian[i, 2];
				int c = 3 * i;

				b[0, c] = dx;
				b[1, c + 1] = dy;
				b[2, c + 2] = dz;
				b[3, c] = dy;
				b[3, c + 1] = dx;
				b[4, c + 1] = dz;
				b[4, c + 2] = dy;
				b[5, c] = dz;
				b[5, c + 2] = dx;
			}

			return b;
		}

		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			double[][] points = SamplingPoints;
			NumberOfGaussPoints = points.Length;
			K = new double[TotalDof, TotalDof];
			StressMatrix = new double[NumberOfGaussPoints, TotalDof, 6];

			double[,] d = ElasticityMatrix();
			double[] shapeFun = new double[NumberOfNodes];
			double[,] cartesian = new double[NumberOfNodes, 3];

			for (int g = 0; g < points.Length; g++)
			{
				double factor = Jacob3(elemIndex, nodes, points[g], shapeFun, cartesian) * points[g][3];
				double[,] b = StrainMatrix(cartesian);

				double[,] db = new double[6, TotalDof];
				for (int c = 0; c < 6; c++)
					for (int j = 0; j < TotalDof; j++)
						for (int k = 0; k < 6; k++)
							db[c, j] += d[c, k] * b[k, j];

				for (int i = 0; i < TotalDof; i++)
				{
					for (int j = i; j < TotalDof; j++)
					{
						double sum = 0;
						for (int c = 0; c < 6; c++)
							sum += b[c, i] * db[c, j];
						K[i, j] += sum * factor;
					}

					for (int c = 0; c < 6; c++)
						StressMatrix[g, i, c] = db[c, i];
				}
			}

			for (int i = 0; i < TotalDof; i++)
				for (int j = 0; j < i; j++)
					K[i, j] = K[j, i];
		}

		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			M = new double[TotalDof, TotalDof];
			double[] shapeFun = new double[NumberOfNodes];
			double[,] cartesian = new double[NumberOfNodes, 3];

			foreach (double[] point in SamplingPoints)
			{
				double factor = Material.Density * Jacob3(elemIndex, nodes, point, shapeFun, cartesian) * point[3];

				for (int i = 0; i < NumberOfNodes; i++)
					for (int j = 0; j < NumberOfNodes; j++)
						for (int d = 0; d < 3; d++)
							M[3 * i + d, 3 * j + d] += shapeFun[i] * shapeFun[j] * factor;
			}
		}

		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			double[][] points = SamplingPoints;
			double[,] d = ElasticityMatrix();
			double[] shapeFun = new double[NumberOfNodes];
			double[,] cartesian = new double[NumberOfNodes, 3];

			tLoad = new double[TotalDof];
			strin = new double[points.Length, 6];

			for (int g = 0; g < points.Length; g++)
			{
				double factor = Jacob3(elemIndex, nodes, points[g], shapeFun, cartesian) * points[g][3];
				double[,] b = StrainMatrix(cartesian);

				double temp = 0;
				for (int i = 0; i < NumberOfNodes; i++)
					temp += shapeFun[i] * ((Node)nodes[Connection[i]]).Temperature;

				// thermal stresses D e0 of the free expansion (a, a, a, 0, 0, 0)
				double strain = Material.CoeffOfThermalExp * temp;
				for (int c = 0; c < 6; c++)
					strin[g, c] = (d[c, 0] + d[c, 1] + d[c, 2]) * strain;

				for (int i = 0; i < TotalDof; i++)
					for (int c = 0; c < 6; c++)
						tLoad[i] += b[c, i] * strin[g, c] * factor;
			}
		}

		/// <summary>
		/// Nodal stresses evaluated at the nodes, less the thermal stresses when the analysis has
		/// a thermal load.
		/// </summary>
		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			double[] u = GetDisplacements(nodes);
			double[,] d = ElasticityMatrix();
			double[,] nodeStress = new double[6, NumberOfNodes];
			double[][] coords = NodeCoordinates;
			double[] shapeFun = new double[NumberOfNodes];
			double[,] cartesian = new double[NumberOfNodes, 3];

			for (int n = 0; n < NumberOfNodes; n++)
			{
				Jacob3(elemIndex, nodes, coords[n], shapeFun, cartesian);
				double[,] b = StrainMatrix(cartesian);

				double[] strain = new double[6];
				for (int c = 0; c < 6; c++)
					for (int i = 0; i < TotalDof; i++)
						strain[c] += b[c, i] * u[i];

				if (temperature)
				{
					double t = Material.CoeffOfThermalExp * ((Node)nodes[Connection[n]]).Temperature;
					for (int c = 0; c < 3; c++)
						strain[c] -= t;
				}

				for (int c = 0; c < 6; c++)
					for (int k = 0; k < 6; k++)
						nodeStress[c, n] += d[c, k] * strain[k];
			}

			TotalUpTheStresses(nodeStress, numberOfElementsPerNode, nodes);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			context.SetMaterialFrontAmbientAndDiffuse(singleColor, false);
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			for (int f = 0; f < elFaces.Length; f++)
				DrawFace(context, f, null, vertices, ampFactor, mode);
		}

		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			for (int f = 0; f < elFaces.Length; f++)
				DrawFace(context, f, null, vertices, min, max, ampFactor, mode, false);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			for (int f = 0; f < elFaces.Length; f++)
				DrawFace(context, f, null, vertices, min, max, ampFactor, mode, true);
		}

		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			List<IndexTriangle> triangles = new List<IndexTriangle>();

			for (int f = 0; f < elFaces.Length; f++)
				triangles.AddRange(GetFace(elIndex, f, vertices, ampFactor, centroids));

			return triangles.ToArray();
		}
	}
}
