using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Eight-node (serendipity) quadrilateral element for plane stress, plane strain and
	/// axisymmetric analyses. Nodes are ordered corner, midside, corner, midside, ...
	/// counterclockwise.
	/// </summary>
	[Serializable]
	public class Quad8 : Element2D
	{
		// parent coordinates of the nodes
		private static readonly double[][] nodeCoords =
		{
			new[] { -1.0, -1 }, new[] { 0.0, -1 }, new[] { 1.0, -1 }, new[] { 1.0, 0 },
			new[] { 1.0, 1 }, new[] { 0.0, 1 }, new[] { -1.0, 1 }, new[] { -1.0, 0 }
		};

		public Quad8(int n1, int n2, int n3, int n4, int n5, int n6, int n7, int n8, Material mat)
			: this(new[] { n1, n2, n3, n4, n5, n6, n7, n8 }, mat) { }

		public Quad8(IEnumerable<int> nodeIndices, Material mat) : base(8, mat)
		{
			NumberOfGaussPoints = 9;
			Connection = nodeIndices.ToArray();
			elEdges = new[] { new Edge(new byte[] { 0, 1, 2 }), new Edge(new byte[] { 2, 3, 4 }), new Edge(new byte[] { 4, 5, 6 }), new Edge(new byte[] { 6, 7, 0 }) };
			elFaces = new[] { new Face(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }) };
		}

		protected Quad8(Quad8 another) : base(another) { }

		public override object Clone()
		{
			return new Quad8(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemQuad8Surrogate(this);
		}

		private static double[][] SamplingPoints
		{
			get
			{
				double h = Math.Sqrt(0.6);
				double[] p = { -h, 0, h };
				double[] w = { 5.0 / 9, 8.0 / 9, 5.0 / 9 };
				var points = new List<double[]>();
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
						points.Add(new[] { p[i], p[j], w[i] * w[j] });
				return points.ToArray();
			}
		}

		private static void Shape(double xi, double eta, double[] shapeFun, double[,] dNdxi)
		{
			for (int i = 0; i < 8; i++)
			{
				double xn = nodeCoords[i][0], en = nodeCoords[i][1];

				if (xn == 0)
				{
					shapeFun[i] = (1 - xi * xi) * (1 + eta * en) / 2;
					dNdxi[i, 0] = -xi * (1 + eta * en);
					dNdxi[i, 1] = en * (1 - xi * xi) / 2;
				}
				else if (en == 0)
				{
					shapeFun[i] = (1 + xi * xn) * (1 - eta * eta) / 2;
					dNdxi[i, 0] = xn * (1 - eta * eta) / 2;
					dNdxi[i, 1] = -eta * (1 + xi * xn);
				}
				else
				{
					shapeFun[i] = (1 + xi * xn) * (1 + eta * en) * (xi * xn + eta * en - 1) / 4;
					dNdxi[i, 0] = xn * (1 + eta * en) * (2 * xi * xn + eta * en) / 4;
					dNdxi[i, 1] = en * (1 + xi * xn) * (xi * xn + 2 * eta * en) / 4;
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
			DrawFace4(context, singleNormal, singleColor, vertices, ampFactor, mode);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace4(context, singleNormal, vertices, ampFactor, mode);
		}

		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace4(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFaceElement4(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return GetFace4(elIndex, 0, vertices, ampFactor, centroids);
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
