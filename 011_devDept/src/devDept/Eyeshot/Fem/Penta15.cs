using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Fifteen-node pentahedral (wedge) solid element: the bottom triangle corner, midside, corner, ..., the three vertical midside nodes under the bottom corners, then the top triangle in the same order.
	/// </summary>
	[Serializable]
	public class Penta15 : Element3D
	{
		public Penta15(int n1, int n2, int n3, int n4, int n5, int n6, int n7, int n8, int n9, int n10, int n11, int n12, int n13, int n14, int n15, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6, n7, n8, n9, n10, n11, n12, n13, n14, n15 }, mat) { }

		public Penta15(IEnumerable<int> nodeIndices, Material mat) : base(15, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[]
			{
				new Face(new byte[] { 0, 5, 4, 3, 2, 1 }),
				new Face(new byte[] { 9, 10, 11, 12, 13, 14 }),
				new Face(new byte[] { 0, 1, 2, 7, 11, 10, 9, 6 }),
				new Face(new byte[] { 2, 3, 4, 8, 13, 12, 11, 7 }),
				new Face(new byte[] { 4, 5, 0, 6, 9, 14, 13, 8 })
			};
		}

		protected Penta15(Penta15 another) : base(another) { }

		public override object Clone()
		{
			return new Penta15(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemPenta15Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { 1.0, 0, -1 }, new[] { 0.5, 0.5, -1 }, new[] { 0.0, 1, -1 }, new[] { 0.0, 0.5, -1 }, new[] { 0.0, 0, -1 }, new[] { 0.5, 0, -1 }, new[] { 1.0, 0, 0 }, new[] { 0.0, 1, 0 }, new[] { 0.0, 0, 0 }, new[] { 1.0, 0, 1 }, new[] { 0.5, 0.5, 1 }, new[] { 0.0, 1, 1 }, new[] { 0.0, 0.5, 1 }, new[] { 0.0, 0, 1 }, new[] { 0.5, 0, 1 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// three-point triangle rule times the three-point Gauss rule across the thickness
		private static readonly double[][] samplingPoints = GaussRule();

		private static double[][] GaussRule()
		{
			double h = Math.Sqrt(0.6);
			double[] p = { -h, 0, h };
			double[] w = { 5.0 / 9, 8.0 / 9, 5.0 / 9 };
			double[][] t = { new[] { 1.0 / 6, 1.0 / 6 }, new[] { 2.0 / 3, 1.0 / 6 }, new[] { 1.0 / 6, 2.0 / 3 } };
			List<double[]> points = new List<double[]>();
			foreach (double[] a in t)
				for (int k = 0; k < 3; k++)
					points.Add(new[] { a[0], a[1], p[k], w[k] / 6 });
			return points.ToArray();
		}

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			// triangle area coordinates L1 = xi, L2 = eta, L3 = 1 - xi - eta, as in Penta6
			double[] l = { xi, eta, 1 - xi - eta };
			double[,] dl = { { 1, 0 }, { 0, 1 }, { -1, -1 } };

			for (int c = 0; c < 3; c++)
			{
				int a = c, b = (c + 1) % 3;

				for (int layer = 0; layer < 2; layer++)
				{
					double z = layer == 0 ? -1 : 1;
					double f = 1 + zeta * z;
					int offset = layer == 0 ? 0 : 9;

					// corner: L (2L - 1) (1 + zeta z) / 2 - L (1 - zeta^2) / 2
					shapeFun[offset + 2 * c] = l[a] * (2 * l[a] - 1) * f / 2 - l[a] * (1 - zeta * zeta) / 2;
					// midside of the triangle: 2 La Lb (1 + zeta z)
					shapeFun[offset + 2 * c + 1] = 2 * l[a] * l[b] * f;

					for (int d = 0; d < 2; d++)
					{
						dNdxi[offset + 2 * c, d] = dl[a, d] * ((4 * l[a] - 1) * f / 2 - (1 - zeta * zeta) / 2);
						dNdxi[offset + 2 * c + 1, d] = 2 * (dl[a, d] * l[b] + l[a] * dl[b, d]) * f;
					}
					dNdxi[offset + 2 * c, 2] = l[a] * (2 * l[a] - 1) * z / 2 + l[a] * zeta;
					dNdxi[offset + 2 * c + 1, 2] = 2 * l[a] * l[b] * z;
				}

				// vertical midside: L (1 - zeta^2)
				shapeFun[6 + c] = l[a] * (1 - zeta * zeta);
				dNdxi[6 + c, 0] = dl[a, 0] * (1 - zeta * zeta);
				dNdxi[6 + c, 1] = dl[a, 1] * (1 - zeta * zeta);
				dNdxi[6 + c, 2] = -2 * zeta * l[a];
			}
		}
	}
}
