using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// A spring joint between two nodes in space: three translations and three rotations per node, each
	/// held by a stiffness along the joint's local axes. It carries no mass, thermal load or stress.
	/// </summary>
	[Serializable]
	public class Joint3D : Joint2D
	{
		/// <param name="connection0">Index of the first node.</param>
		/// <param name="connection1">Index of the second node.</param>
		/// <param name="rotationMatrix">3x3 matrix whose rows are the local axes in global coordinates (null = global axes).</param>
		/// <param name="stiffness">The six stiffnesses (three translations, three rotations) along the local axes.</param>
		public Joint3D(int connection0, int connection1, double[,] rotationMatrix, double[] stiffness) : base(connection0, connection1, 3, 6, null)
		{
			RotationMatrix = rotationMatrix ?? new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			Stiffness = stiffness;
			NumberOfGaussPoints = 1;
			elFaces = new Face[0];
		}

		protected Joint3D(Joint3D another) : base(another)
		{
		}

		public override object Clone()
		{
			return new Joint3D(this);
		}

		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemJoint3DSurrogate(this);
		}

		protected override int[] StressComponents
		{
			get { return new int[0]; }
		}

		/// <summary>
		/// K = [k -k; -k k] with k = R^T diag(stiffness) R on each block of three translations and three rotations.
		/// </summary>
		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			double[,] r = RotationMatrix ?? new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			K = new double[12, 12];
			for (int block = 0; block < 2; block++)
			{
				int o = block * 3;
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
					{
						double v = 0;
						for (int a = 0; a < 3; a++)
							v += r[a, i] * (Stiffness == null ? 0 : Stiffness[o + a]) * r[a, j];
						K[o + i, o + j] = v;
						K[o + i + 6, o + j + 6] = v;
						K[o + i, o + j + 6] = -v;
						K[o + i + 6, o + j] = -v;
					}
			}
		}

		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			M = new double[12, 12];
		}

		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			tLoad = new double[12];
		}

		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
		}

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

		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return new IndexTriangle[0];
		}
	}
}
