using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Two-node truss (rod) element of the plane analyses: it carries only the axial force, with the
	/// cross section area given; two translations per node, in X and Y.
	/// </summary>
	[Serializable]
	public class Truss2D : Element2D
	{
		/// <summary>Area of the cross section.</summary>
		internal double secArea;

		public Truss2D(int nodeIndex1, int nodeIndex2, Material mat, double sectionArea) : base(2, mat)
		{
			Connection = new[] { nodeIndex1, nodeIndex2 };
			elEdges = new[] { new Edge(new byte[] { 0, 1 }) };
			elFaces = new Face[0];
			NumberOfGaussPoints = 1;
			secArea = sectionArea;
		}

		/// <summary>Copy constructor.</summary>
		protected Truss2D(Truss2D another) : base(another)
		{
			secArea = another.secArea;
		}

		public override object Clone()
		{
			return new Truss2D(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTruss2DSurrogate(this);
		}

		/// <summary>Direction cosines of the axis from the first to the second node, and the length.</summary>
		private double[] Axis(Point3D[] nodes, int elemIndex, out double length)
		{
			Point3D p1 = nodes[Connection[0]], p2 = nodes[Connection[1]];
			double[] d = { p2.X - p1.X, p2.Y - p1.Y };
			length = Math.Sqrt(d[0] * d[0] + d[1] * d[1]);
			if (length == 0)
				throw new EyeshotException("Element " + elemIndex + " has a zero length.");
			d[0] /= length;
			d[1] /= length;
			return d;
		}

		/// <summary>
		/// K = EA/L [c cT, -c cT; -c cT, c cT], with c the axis direction; the stress matrix gives the
		/// axial stress E/L c . (u2 - u1).
		/// </summary>
		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			double[] c = Axis(nodes, elemIndex, out double l);
			double k = Material.Young * secArea / l;
			K = new double[4, 4];
			StressMatrix = new double[1, 4, 1];
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					double v = k * c[i] * c[j];
					K[i, j] = v;
					K[i + 2, j + 2] = v;
					K[i, j + 2] = -v;
					K[i + 2, j] = -v;
				}
				StressMatrix[0, i, 0] = -Material.Young / l * c[i];
				StressMatrix[0, i + 2, 0] = Material.Young / l * c[i];
			}
		}

		/// <summary>Consistent mass rho A L / 6 [2 I, I; I, 2 I], or lumped rho A L / 2 at each node.</summary>
		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			Axis(nodes, elemIndex, out double l);
			double m = Material.Density * secArea * l;
			M = new double[4, 4];
			for (int i = 0; i < 2; i++)
			{
				if (lumpMass)
				{
					M[i, i] = m / 2;
					M[i + 2, i + 2] = m / 2;
				}
				else
				{
					M[i, i] = m / 3;
					M[i + 2, i + 2] = m / 3;
					M[i, i + 2] = m / 6;
					M[i + 2, i] = m / 6;
				}
			}
		}

		/// <summary>
		/// Load of the free thermal expansion at the mean nodal temperature: E A alpha T along the axis,
		/// pushing the nodes apart.
		/// </summary>
		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			double[] c = Axis(nodes, elemIndex, out double l);
			double t = (((Node)nodes[Connection[0]]).Temperature + ((Node)nodes[Connection[1]]).Temperature) / 2;
			double stress = Material.Young * Material.CoeffOfThermalExp * t;
			strin = new double[1, 1];
			strin[0, 0] = stress;
			tLoad = new double[4];
			for (int i = 0; i < 2; i++)
			{
				tLoad[i] = -stress * secArea * c[i];
				tLoad[i + 2] = stress * secArea * c[i];
			}
		}

		/// <summary>The axial stress (kept as Sx), the same at both nodes, less the thermal stress when there is a thermal load.</summary>
		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			double[] c = Axis(nodes, elemIndex, out double l);
			double[] u = GetDisplacements(nodes);
			double elongation = c[0] * (u[2] - u[0]) + c[1] * (u[3] - u[1]);

			double stress = Material.Young * elongation / l;
			if (temperature && strin != null)
				stress -= strin[0, 0];

			double[,] nodeStress = new double[1, 2];
			nodeStress[0, 0] = stress;
			nodeStress[0, 1] = stress;
			TotalUpTheStresses(nodeStress, numberOfElementsPerNode, nodes);
		}

		private Point3D[] DeformedEnds(Point3D[] vertices, double ampFactor, int mode)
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

		/// <summary>A truss is drawn as the line between its (displaced) nodes.</summary>
		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			context.DrawLines(DeformedEnds(vertices, ampFactor, mode));
		}

		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			Draw(context, singleNormal, vertices, ampFactor, mode);
		}

		/// <summary>A truss has no faces.</summary>
		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return new IndexTriangle[0];
		}
	}
}
