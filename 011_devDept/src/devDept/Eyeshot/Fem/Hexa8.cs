using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Eight-node hexahedral solid element: the four nodes of the bottom face counterclockwise, then the four matching nodes of the top face.
	/// </summary>
	[Serializable]
	public class Hexa8 : Element3D
	{

		public Hexa8(int n1, int n2, int n3, int n4, int n5, int n6, int n7, int n8, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6, n7, n8 }, mat) { }

		public Hexa8(IEnumerable<int> nodeIndices, Material mat) : base(8, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[] { new Face(new byte[] { 0, 3, 2, 1 }), new Face(new byte[] { 4, 5, 6, 7 }), new Face(new byte[] { 0, 1, 5, 4 }), new Face(new byte[] { 1, 2, 6, 5 }), new Face(new byte[] { 2, 3, 7, 6 }), new Face(new byte[] { 3, 0, 4, 7 }) };
		}

		protected Hexa8(Hexa8 another) : base(another) { }

		public override object Clone()
		{
			return new Hexa8(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemHexa8Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { -1.0, -1, -1 }, new[] { 1.0, -1, -1 }, new[] { 1.0, 1, -1 }, new[] { -1.0, 1, -1 },
			new[] { -1.0, -1, 1 }, new[] { 1.0, -1, 1 }, new[] { 1.0, 1, 1 }, new[] { -1.0, 1, 1 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// 2 x 2 x 2 Gauss rule: the eight corners scaled to 1 / sqrt(3), weight 1
		private static readonly double[][] samplingPoints = nodeCoords.Select(c => new[] { c[0] / Math.Sqrt(3), c[1] / Math.Sqrt(3), c[2] / Math.Sqrt(3), 1.0 }).ToArray();

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			for (int i = 0; i < 8; i++)
			{
				double x = nodeCoords[i][0], y = nodeCoords[i][1], z = nodeCoords[i][2];
				double a = 1 + xi * x, b = 1 + eta * y, c = 1 + zeta * z;

				shapeFun[i] = a * b * c / 8;
				dNdxi[i, 0] = x * b * c / 8;
				dNdxi[i, 1] = a * y * c / 8;
				dNdxi[i, 2] = a * b * z / 8;
			}
		}
	}
}
