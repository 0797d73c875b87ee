using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Six-node (quadratic) triangular element for plane stress, plane strain and axisymmetric
	/// analyses. Nodes are ordered corner, midside, corner, midside, corner, midside.
	/// </summary>
	[Serializable]
	public class Tria6 : Element2D
	{
		// parent (area) coordinates of the nodes: node i of a Tria3 is at L(i) = 1, with
		// L1 = xi, L2 = eta, L3 = 1 - xi - eta
		private static readonly double[][] nodeCoords =
		{
			new[] { 1.0, 0 }, new[] { 0.5, 0.5 }, new[] { 0.0, 1 },
			new[] { 0.0, 0.5 }, new[] { 0.0, 0 }, new[] { 0.5, 0 }
		};

		public Tria6(IEnumerable<int> nodeIndices, Material mat) : base(6, mat)
		{
			NumberOfGaussPoints = 3;
			Connection = nodeIndices.ToArray();
			elEdges = new[] { new Edge(new byte[] { 0, 1, 2 }), new Edge(new byte[] { 2, 3, 4 }), new Edge(new byte[] { 4, 5, 0 }) };
			elFaces = new[] { new Face(new byte[] { 0, 1, 2, 3, 4, 5 }) };
		}

		/// <summary>
		/// Corner, mid-side, corner, mid-side, corner, mid-side node indices, counterclockwise.
		/// </summary>
		public Tria6(int n1, int n2, int n3, int n4, int n5, int n6, Material mat) : this(new[] { n1, n2, n3, n4, n5, n6 }, mat)
		{
		}

		protected Tria6(Tria6 another) : base(another) { }

		public override object Clone()
		{
			return new Tria6(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTria6Surrogate(this);
		}

		// three-point rule, exact for quadratic integrands; the weights add up to the parent area 1/2
		private static readonly double[][] SamplingPoints =
		{
			new[] { 1.0 / 6, 1.0 / 6, 1.0 / 6 }, new[] { 2.0 / 3, 1.0 / 6, 1.0 / 6 }, new[] { 1.0 / 6, 2.0 / 3, 1.0 / 6 }
		};

		private static void Shape(double xi, double eta, double[] shapeFun, double[,] dNdxi)
		{
			double[] l = { xi, eta, 1 - xi - eta };
			double[,] dl = { { 1, 0 }, { 0, 1 }, { -1, -1 } };

			for (int c = 0; c < 3; c++)
			{
				int a = c, b = (c + 1) % 3;

				// corner node of L(a)
				shapeFun[2 * c] = l[a] * (2 * l[a] - 1);
				// midside node between L(a) and L(b)
				shapeFun[2 * c + 1] = 4 * l[a] * l[b];

				for (int d = 0; d < 2; d++)
				{
					dNdxi[2 * c, d] = (4 * l[a] - 1) * dl[a, d];
					dNdxi[2 * c + 1, d] = 4 * (l[a] * dl[b, d] + l[b] * dl[a, d]);
				}
			}
		}

		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			CalcMass(nodes, elemIndex, SamplingPoints, Shape);
		}

		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			CalcStiffness(nodes, elemIndex, SamplingPoints, Shape);
		}

		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			CalcStress(nodes, elemIndex, numberOfElementsPerNode, temperature, nodeCoords, Shape);
		}

		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			CalcTemp(elemIndex, nodes, SamplingPoints, Shape);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, System.Drawing.Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace3(context, singleNormal, singleColor, vertices, ampFactor, mode);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, ampFactor, mode);
		}

		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace3(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFaceElement3(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return GetFace3(elIndex, 0, vertices, ampFactor, centroids);
		}

		public override void SetPressure(int edgeIndex, Vector3D pressure, Point3D[] nodes)
		{
			base.SetPressure(edgeIndex, pressure, nodes);
			CalculatePressureNodalLoadVector(nodes, elEdges[edgeIndex].Pressure, edgeIndex);
		}

		public override void SetPressure(int edgeIndex, double pressure, Point3D[] nodes)
		{
			base.SetPressure(edgeIndex, pressure, nodes);
			CalculatePressureNodalLoadVector(nodes, elEdges[edgeIndex].Pressure, edgeIndex);
		}
	}
}
