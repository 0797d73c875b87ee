using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Ten-node (quadratic) tetrahedral solid element: corner, midside, corner, midside, corner, midside of the base face (counterclockwise seen from the apex), the midside nodes between the base corners and the apex, then the apex.
	/// </summary>
	[Serializable]
	public class Tetra10 : Element3D
	{
		public Tetra10(int n1, int n2, int n3, int n4, int n5, int n6, int n7, int n8, int n9, int n10, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6, n7, n8, n9, n10 }, mat) { }

		public Tetra10(IEnumerable<int> nodeIndices, Material mat) : base(10, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[]
			{
				new Face(new byte[] { 0, 5, 4, 3, 2, 1 }),
				new Face(new byte[] { 0, 1, 2, 7, 9, 6 }),
				new Face(new byte[] { 2, 3, 4, 8, 9, 7 }),
				new Face(new byte[] { 4, 5, 0, 6, 9, 8 })
			};
		}

		protected Tetra10(Tetra10 another) : base(another) { }

		public override object Clone()
		{
			return new Tetra10(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTetra10Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { 0.0, 0.0, 0.0 }, new[] { 0.5, 0.0, 0.0 }, new[] { 1.0, 0.0, 0.0 }, new[] { 0.5, 0.5, 0.0 }, new[] { 0.0, 1.0, 0.0 }, new[] { 0.0, 0.5, 0.0 }, new[] { 0.0, 0.0, 0.5 }, new[] { 0.5, 0.0, 0.5 }, new[] { 0.0, 0.5, 0.5 }, new[] { 0.0, 0.0, 1.0 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// four-point rule, exact for quadratic integrands; the weights add up to the parent volume 1/6
		private static readonly double[][] samplingPoints = GaussRule();

		private static double[][] GaussRule()
		{
			double a = 0.5854101966249685, b = 0.1381966011250105;
			return new[]
			{
				new[] { b, b, b, 1.0 / 24 }, new[] { a, b, b, 1.0 / 24 }, new[] { b, a, b, 1.0 / 24 }, new[] { b, b, a, 1.0 / 24 }
			};
		}

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			double[] l = { 1 - xi - eta - zeta, xi, eta, zeta };
			double[,] dl = { { -1, -1, -1 }, { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			int[,] nodes = { { 0, 0 }, { 0, 1 }, { 1, 1 }, { 1, 2 }, { 2, 2 }, { 2, 0 }, { 0, 3 }, { 1, 3 }, { 2, 3 }, { 3, 3 } };

			for (int i = 0; i < 10; i++)
			{
				int a = nodes[i, 0], b = nodes[i, 1];

				if (a == b)
				{
					shapeFun[i] = l[a] * (2 * l[a] - 1);
					for (int d = 0; d < 3; d++)
						dNdxi[i, d] = (4 * l[a] - 1) * dl[a, d];
				}
				else
				{
					shapeFun[i] = 4 * l[a] * l[b];
					for (int d = 0; d < 3; d++)
						dNdxi[i, d] = 4 * (dl[a, d] * l[b] + l[a] * dl[b, d]);
				}
			}
		}
	}
}
