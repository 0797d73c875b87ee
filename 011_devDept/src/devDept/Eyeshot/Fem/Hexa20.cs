using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Twenty-node (serendipity) hexahedral solid element: the bottom face corner, midside, corner, ... counterclockwise, the four vertical midside nodes under the bottom corners, then the top face in the same order.
	/// </summary>
	[Serializable]
	public class Hexa20 : Element3D
	{
		public Hexa20(int n1, int n2, int n3, int n4, int n5, int n6, int n7, int n8, int n9, int n10, int n11, int n12, int n13, int n14, int n15, int n16, int n17, int n18, int n19, int n20, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6, n7, n8, n9, n10, n11, n12, n13, n14, n15, n16, n17, n18, n19, n20 }, mat) { }

		public Hexa20(IEnumerable<int> nodeIndices, Material mat) : base(20, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[]
			{
				new Face(new byte[] { 0, 7, 6, 5, 4, 3, 2, 1 }),
				new Face(new byte[] { 12, 13, 14, 15, 16, 17, 18, 19 }),
				new Face(new byte[] { 0, 1, 2, 9, 14, 13, 12, 8 }),
				new Face(new byte[] { 2, 3, 4, 10, 16, 15, 14, 9 }),
				new Face(new byte[] { 4, 5, 6, 11, 18, 17, 16, 10 }),
				new Face(new byte[] { 6, 7, 0, 8, 12, 19, 18, 11 })
			};
		}

		protected Hexa20(Hexa20 another) : base(another) { }

		public override object Clone()
		{
			return new Hexa20(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemHexa20Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { -1.0, -1, -1 }, new[] { 0.0, -1, -1 }, new[] { 1.0, -1, -1 }, new[] { 1.0, 0, -1 }, new[] { 1.0, 1, -1 }, new[] { 0.0, 1, -1 }, new[] { -1.0, 1, -1 }, new[] { -1.0, 0, -1 }, new[] { -1.0, -1, 0 }, new[] { 1.0, -1, 0 }, new[] { 1.0, 1, 0 }, new[] { -1.0, 1, 0 }, new[] { -1.0, -1, 1 }, new[] { 0.0, -1, 1 }, new[] { 1.0, -1, 1 }, new[] { 1.0, 0, 1 }, new[] { 1.0, 1, 1 }, new[] { 0.0, 1, 1 }, new[] { -1.0, 1, 1 }, new[] { -1.0, 0, 1 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// 3 x 3 x 3 Gauss rule
		private static readonly double[][] samplingPoints = GaussRule();

		private static double[][] GaussRule()
		{
			double h = Math.Sqrt(0.6);
			double[] p = { -h, 0, h };
			double[] w = { 5.0 / 9, 8.0 / 9, 5.0 / 9 };
			List<double[]> points = new List<double[]>();
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					for (int k = 0; k < 3; k++)
						points.Add(new[] { p[i], p[j], p[k], w[i] * w[j] * w[k] });
			return points.ToArray();
		}

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			for (int i = 0; i < 20; i++)
			{
				double x = nodeCoords[i][0], y = nodeCoords[i][1], z = nodeCoords[i][2];
				double a = 1 + xi * x, b = 1 + eta * y, c = 1 + zeta * z;

				if (x == 0)
				{
					shapeFun[i] = (1 - xi * xi) * b * c / 4;
					dNdxi[i, 0] = -2 * xi * b * c / 4;
					dNdxi[i, 1] = (1 - xi * xi) * y * c / 4;
					dNdxi[i, 2] = (1 - xi * xi) * b * z / 4;
				}
				else if (y == 0)
				{
					shapeFun[i] = a * (1 - eta * eta) * c / 4;
					dNdxi[i, 0] = x * (1 - eta * eta) * c / 4;
					dNdxi[i, 1] = -2 * eta * a * c / 4;
					dNdxi[i, 2] = a * (1 - eta * eta) * z / 4;
				}
				else if (z == 0)
				{
					shapeFun[i] = a * b * (1 - zeta * zeta) / 4;
					dNdxi[i, 0] = x * b * (1 - zeta * zeta) / 4;
					dNdxi[i, 1] = a * y * (1 - zeta * zeta) / 4;
					dNdxi[i, 2] = -2 * zeta * a * b / 4;
				}
				else
				{
					double s = xi * x + eta * y + zeta * z - 2;
					shapeFun[i] = a * b * c * s / 8;
					dNdxi[i, 0] = x * b * c * (s + a) / 8;
					dNdxi[i, 1] = y * a * c * (s + b) / 8;
					dNdxi[i, 2] = z * a * b * (s + c) / 8;
				}
			}
		}
	}
}
