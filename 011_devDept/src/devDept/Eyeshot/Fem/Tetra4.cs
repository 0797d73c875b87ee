using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Four-node linear tetrahedral solid element: three nodes of a face, counterclockwise seen from the fourth node, then the fourth node.
	/// </summary>
	[Serializable]
	public class Tetra4 : Element3D
	{
		public Tetra4(int nodeIndex1, int nodeIndex2, int nodeIndex3, int nodeIndex4, Material mat)
			: this(new[] { nodeIndex1, nodeIndex2, nodeIndex3, nodeIndex4 }, mat) { }

		public Tetra4(IEnumerable<int> nodeIndices, Material mat) : base(4, mat)
		{
			Connection = nodeIndices.ToArray();
			NumberOfGaussPoints = SamplingPoints.Length;
			elEdges = new Edge[0];
			elFaces = new[] { new Face(new byte[] { 0, 2, 1 }), new Face(new byte[] { 0, 1, 3 }), new Face(new byte[] { 1, 2, 3 }), new Face(new byte[] { 2, 0, 3 }) };
		}

		protected Tetra4(Tetra4 another) : base(another) { }

		public override object Clone()
		{
			return new Tetra4(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTetra4Surrogate(this);
		}

		private static readonly double[][] nodeCoords =
		{
			new[] { 0.0, 0, 0 }, new[] { 1.0, 0, 0 }, new[] { 0.0, 1, 0 }, new[] { 0.0, 0, 1 }
		};

		protected override double[][] NodeCoordinates
		{
			get { return nodeCoords; }
		}

		protected override double[][] SamplingPoints
		{
			get { return samplingPoints; }
		}

		// one point at the centroid; the weight is the parent volume 1/6
		private static readonly double[][] samplingPoints = { new[] { 0.25, 0.25, 0.25, 1.0 / 6 } };

		protected override void ShapeFunctions(double xi, double eta, double zeta, double[] shapeFun, double[,] dNdxi)
		{
			shapeFun[0] = 1 - xi - eta - zeta;
			shapeFun[1] = xi;
			shapeFun[2] = eta;
			shapeFun[3] = zeta;

			for (int i = 0; i < 4; i++)
				for (int d = 0; d < 3; d++)
					dNdxi[i, d] = i == 0 ? -1 : (i - 1 == d ? 1 : 0);
		}
	}
}
