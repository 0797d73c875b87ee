using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Two-node truss (a rod in 3D): three translations per node and an axial force only, of section
	/// <see cref="SectionArea"/>. Its stress is the axial stress along the rod, given in global axes.
	/// </summary>
	[Serializable]
	public class Truss : Element
	{
		/// <summary>Section area.</summary>
		internal double secArea;

		public Truss(int nodeIndex1, int nodeIndex2, Material mat, double sectionArea) : base(2, 3, 3, 6, mat)
		{
			Connection = new[] { nodeIndex1, nodeIndex2 };
			secArea = sectionArea;
			NumberOfGaussPoints = 1;
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
			elFaces = new Face[0];
		}

		protected Truss(Truss another) : base(another)
		{
			secArea = another.secArea;
		}

		/// <summary>Gets or sets the section area.</summary>
		public double SectionArea
		{
			get { return secArea; }
			set { secArea = value; }
		}

		public override object Clone()
		{
			return new Truss(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTruss2DSurrogate(this);
		}

		protected override int[] StressComponents
		{
			get { return new[] { 0, 1, 2, 3, 4, 5 }; }
		}

		/// <summary>Unit vector from the first to the second node, and the rod length.</summary>
		private double[] Direction(Point3D[] nodes, int elemIndex, out double length)
		{
			Point3D p0 = nodes[Connection[0]];
			Point3D p1 = nodes[Connection[1]];
			double[] c = { p1.X - p0.X, p1.Y - p0.Y, p1.Z - p0.Z };
			length = Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2]);

			if (length == 0)
				throw new EyeshotException("Element " + elemIndex + " has a zero length.");

			for (int d = 0; d < 3; d++)
				c[d] /= length;

			return c;
		}

		/// <summary>Axial strain-displacement row: the strain is this row times the element displacements.</summary>
		private static double[] StrainRow(double[] c, double length)
		{
			double[] b = new double[6];
			for (int d = 0; d < 3; d++)
			{
				b[d] = -c[d] / length;
				b[d + 3] = c[d] / length;
			}
			return b;
		}

		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			double[] c = Direction(nodes, elemIndex, out double length);
			double k = Material.Young * secArea / length;

			K = new double[6, 6];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					double v = k * c[i] * c[j];
					K[i, j] = v;
					K[i + 3, j + 3] = v;
					K[i, j + 3] = -v;
					K[i + 3, j] = -v;
				}
			}

			// axial stress E * strain
			double[] b = StrainRow(c, length);
			StressMatrix = new double[1, 6, 1];
			for (int i = 0; i < 6; i++)
				StressMatrix[0, i, 0] = Material.Young * b[i];
		}

		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			Direction(nodes, elemIndex, out double length);
			double m = Material.Density * secArea * length;

			M = new double[6, 6];
			for (int d = 0; d < 3; d++)
			{
				if (lumpMass)
				{
					M[d, d] = m / 2;
					M[d + 3, d + 3] = m / 2;
				}
				else
				{
					M[d, d] = m / 3;
					M[d + 3, d + 3] = m / 3;
					M[d, d + 3] = m / 6;
					M[d + 3, d] = m / 6;
				}
			}
		}

		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			double[] c = Direction(nodes, elemIndex, out double length);
			double temp = (((Node)nodes[Connection[0]]).Temperature + ((Node)nodes[Connection[1]]).Temperature) / 2;

			// the force of the restrained free expansion E A a T, pulling the nodes apart
			double sigma = Material.Young * Material.CoeffOfThermalExp * temp;
			double force = sigma * secArea;

			strin = new double[1, 1];
			strin[0, 0] = sigma;

			tLoad = new double[6];
			for (int d = 0; d < 3; d++)
			{
				tLoad[d] = -force * c[d];
				tLoad[d + 3] = force * c[d];
			}
		}

		/// <summary>
		/// The axial stress, the same at both nodes, less the thermal stress when the analysis has a
		/// thermal load, as the stress tensor sigma c cT in global axes.
		/// </summary>
		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			double[] c = Direction(nodes, elemIndex, out double length);
			double[] u = GetDisplacements(nodes);
			double[] b = StrainRow(c, length);

			double strain = 0;
			for (int i = 0; i < 6; i++)
				strain += b[i] * u[i];

			if (temperature)
				strain -= Material.CoeffOfThermalExp * (((Node)nodes[Connection[0]]).Temperature + ((Node)nodes[Connection[1]]).Temperature) / 2;

			double sigma = Material.Young * strain;
			double[] tensor = { sigma * c[0] * c[0], sigma * c[1] * c[1], sigma * c[2] * c[2], sigma * c[0] * c[1], sigma * c[1] * c[2], sigma * c[0] * c[2] };

			double[,] nodeStress = new double[6, 2];
			for (int s = 0; s < 6; s++)
			{
				nodeStress[s, 0] = tensor[s];
				nodeStress[s, 1] = tensor[s];
			}

			TotalUpTheStresses(nodeStress, numberOfElementsPerNode, nodes);
		}

		/// <summary>The two nodes, moved by their displacements of the given mode times ampFactor.</summary>
		private Point3D[] GetPoints(Point3D[] vertices, double ampFactor, int mode)
		{
			Point3D[] points = new Point3D[2];
			for (int i = 0; i < 2; i++)
			{
				Point3D p = vertices[Connection[i]];
				Node n = p as Node;
				points[i] = n != null ? n.Deformed(mode, ampFactor) : p;
			}
			return points;
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			context.SetColorWireframe(singleColor);
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			context.DrawLines(GetPoints(vertices, ampFactor, mode));
		}

		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		/// <summary>A rod has no faces, so no triangles.</summary>
		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return new IndexTriangle[0];
		}
	}
}
