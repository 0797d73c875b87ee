using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Six-node pentahedral (wedge) solid element: the three nodes of the bottom triangle, then the three matching nodes of the top triangle.
	/// </summary>
	[Serializable]
	public class Penta6 : Element3D
	{

		public Penta6(int n1, int n2, int n3, int n4, int n5, int n6, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6 }, mat) { }

		public Penta6(IEnumerable<int> nodeIndices, Material mat) : base(6, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[] { new Face(new byte[] { 0, 2, 1 }), new Face(new byte[] { 3, 4, 5 }), new Face(new byte[] { 0, 1, 4, 3 }), new Face(new byte[] { 1, 2, 5, 4 }), new Face(new byte[] { 2, 0, 3, 5 }) };
		}

		protected Penta6(Penta6 another) : base(another) { }

		public override object Clone()
		{
			return new Penta6(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemPenta6Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { 1.0, 0, -1 }, new[] { 0.0, 1, -1 }, new[] { 0.0, 0, -1 },
			new[] { 1.0, 0, 1 }, new[] { 0.0, 1, 1 }, new[] { 0.0, 0, 1 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// three-point triangle rule times the two-point Gauss rule across the thickness
		private static readonly double[][] samplingPoints =
		{
			new[] { 1.0 / 6, 1.0 / 6, -1 / Math.Sqrt(3), 1.0 / 6 }, new[] { 2.0 / 3, 1.0 / 6, -1 / Math.Sqrt(3), 1.0 / 6 }, new[] { 1.0 / 6, 2.0 / 3, -1 / Math.Sqrt(3), 1.0 / 6 },
			new[] { 1.0 / 6, 1.0 / 6, 1 / Math.Sqrt(3), 1.0 / 6 }, new[] { 2.0 / 3, 1.0 / 6, 1 / Math.Sqrt(3), 1.0 / 6 }, new[] { 1.0 / 6, 2.0 / 3, 1 / Math.Sqrt(3), 1.0 / 6 }
		};

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			// triangle area coordinates L1 = xi, L2 = eta, L3 = 1 - xi - eta, as in Tria3
			double[] l = { xi, eta, 1 - xi - eta };
			double[,] dl = { { 1, 0 }, { 0, 1 }, { -1, -1 } };

			for (int i = 0; i < 6; i++)
			{
				int k = i % 3;
				double z = i < 3 ? -1 : 1;
				double c = (1 + zeta * z) / 2;

				shapeFun[i] = l[k] * c;
				dNdxi[i, 0] = dl[k, 0] * c;
				dNdxi[i, 1] = dl[k, 1] * c;
				dNdxi[i, 2] = l[k] * z / 2;
			}
		}
	}
}
