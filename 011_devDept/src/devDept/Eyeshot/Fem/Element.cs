using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Base class of the finite elements of a <see cref="FemMesh"/>: the connectivity (indices of
	/// the mesh nodes), the material, the element matrices and load vectors used by the solvers and
	/// the nodal results left by them.
	/// </summary>
	[Serializable]
	public abstract class Element : ICloneable
	{
		/// <summary>An element edge, as local node indices from its first to its last node.</summary>
		[Serializable]
		public class Edge
		{
			/// <summary>Local node indices.</summary>
			public byte[] Indices;

			/// <summary>Pressure applied on the edge (tangential, normal), null when none.</summary>
			public Vector2D Pressure;

			public Edge(byte[] indices)
			{
				Indices = indices;
			}
		}

		/// <summary>An element face, as local node indices in counterclockwise order.</summary>
		[Serializable]
		public class Face
		{
			/// <summary>Local node indices.</summary>
			public byte[] Indices;

			public Face(byte[] indices)
			{
				Indices = indices;
			}
		}

		/// <summary>Element edges.</summary>
		protected Edge[] elEdges;

		/// <summary>Element faces.</summary>
		protected Face[] elFaces;

		/// <summary>Element stiffness matrix (TotalDof x TotalDof).</summary>
		protected internal double[,] K;

		/// <summary>Element mass matrix (TotalDof x TotalDof).</summary>
		protected internal double[,] M;

		/// <summary>Stress matrix (D * B) at each Gauss point: [point, dof, stress component].</summary>
		protected internal double[,,] StressMatrix;

		/// <summary>Stresses due to the thermal strains at each Gauss point: [point, stress component].</summary>
		protected internal double[,] strin;

		/// <summary>Equivalent nodal load vector (TotalDof) assembled by the solvers.</summary>
		public double[] load;

		/// <summary>Equivalent nodal thermal load vector (TotalDof).</summary>
		public double[] tLoad;

		/// <summary>Nodal stresses of this element: [node, Sx Sy Sz Txy Tyz Txz].</summary>
		public double[,] Stress;

		/// <summary>Nodal principal stresses of this element: [node, P1 P2 P3].</summary>
		public double[,] Principals;

		/// <summary>Nodal Von Mises stresses of this element.</summary>
		public double[] VonMises;

		/// <summary>Nodal Tresca stresses of this element.</summary>
		public double[] Tresca;

		private float[] plotValues;

		protected Element(int numberOfNodes, int numberOfDimensions, int numberOfDofPerNode, int numberOfStressesPerNode, Material mat)
		{
			NumberOfNodes = numberOfNodes;
			NumberOfDimensions = numberOfDimensions;
			NumberOfDofPerNode = numberOfDofPerNode;
			NumberOfStressesPerNode = numberOfStressesPerNode;
			Material = mat;
			load = new double[TotalDof];
		}

		/// <summary>Copy constructor.</summary>
		protected Element(Element another)
		{
			NumberOfNodes = another.NumberOfNodes;
			NumberOfDimensions = another.NumberOfDimensions;
			NumberOfDofPerNode = another.NumberOfDofPerNode;
			NumberOfStressesPerNode = another.NumberOfStressesPerNode;
			NumberOfGaussPoints = another.NumberOfGaussPoints;
			Material = another.Material;
			Connection = (int[])another.Connection.Clone();
			load = (double[])another.load.Clone();

			elEdges = new Edge[another.elEdges.Length];
			for (int i = 0; i < elEdges.Length; i++)
				elEdges[i] = new Edge(another.elEdges[i].Indices);

			elFaces = another.elFaces;
		}

		/// <summary>Indices of the element nodes in the mesh vertices.</summary>
		public int[] Connection { get; set; }

		/// <summary>Element material.</summary>
		public Material Material { get; set; }

		/// <summary>Number of nodes.</summary>
		public int NumberOfNodes { get; private set; }

		/// <summary>Number of space dimensions.</summary>
		public int NumberOfDimensions { get; private set; }

		/// <summary>Number of degrees of freedom of each node.</summary>
		public int NumberOfDofPerNode { get; private set; }

		/// <summary>Number of stress components computed at each sampling point.</summary>
		public int NumberOfStressesPerNode { get; private set; }

		/// <summary>Number of Gauss points of the integration rule.</summary>
		public int NumberOfGaussPoints { get; protected set; }

		/// <summary>Number of degrees of freedom of the element.</summary>
		public int TotalDof
		{
			get { return NumberOfNodes * NumberOfDofPerNode; }
		}

		/// <summary>Element stiffness matrix, null once released.</summary>
		public double[,] StiffnessMatrix
		{
			get { return K; }
		}

		/// <summary>Element mass matrix.</summary>
		public double[,] MassMatrix
		{
			get { return M; }
		}

		/// <summary>Highest mesh node index of the element.</summary>
		public int maxConn
		{
			get
			{
				int max = Connection[0];
				for (int i = 1; i < Connection.Length; i++)
					if (Connection[i] > max)
						max = Connection[i];
				return max;
			}
		}

		/// <summary>Element faces.</summary>
		public Face[] Faces
		{
			get { return elFaces; }
		}

		/// <summary>Values plotted at the element nodes.</summary>
		public float[] PlotValues
		{
			get { return plotValues; }
		}

		/// <summary>Sets the values plotted at the element nodes.</summary>
		public void SetPlotValues(float[] values)
		{
			plotValues = values;
		}

		/// <summary>Frees the stiffness matrix once it has been assembled.</summary>
		public void ReleaseStiffnessMatrix()
		{
			K = null;
		}

		/// <summary>Clears the loads and the edge pressures once the system has been assembled.</summary>
		public void CleanRestraintsAndLoads()
		{
			load = new double[TotalDof];

			foreach (Edge edge in elEdges)
				edge.Pressure = null;
		}

		#region Abstract members

		/// <summary>Creates a copy of the element.</summary>
		public abstract object Clone();

		/// <summary>Converts the element to its surrogate.</summary>
		public abstract FemElementSurrogate ConvertToSurrogate();

		/// <summary>Computes the element mass matrix.</summary>
		public abstract void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false);

		/// <summary>Computes the element stiffness matrix and the stress matrices at the Gauss points.</summary>
		public abstract void CalcStiffness(Point3D[] nodes, int elemIndex);

		/// <summary>Computes the element nodal stresses from the solved displacements and adds their share to the mesh nodes.</summary>
		public abstract void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature);

		/// <summary>Computes the thermal load vector from the nodal temperatures.</summary>
		public abstract void CalcTemp(int elemIndex, Point3D[] nodes);

		/// <summary>Draws the element with the given color.</summary>
		public abstract void Draw(RenderContextBase context, Vector3D singleNormal, Color singleColor, Point3D[] vertices, double ampFactor, int mode);

		/// <summary>Draws the element with the current color.</summary>
		public abstract void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode);

		/// <summary>Draws the element colored by the values plotted at the mesh nodes.</summary>
		public abstract void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode);

		/// <summary>Draws the element colored by its own plot values.</summary>
		public abstract void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode);

		/// <summary>Returns the triangles of the element faces.</summary>
		public abstract IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids);

		#endregion

		#region Integration and results

		/// <summary>
		/// Gauss-Legendre points and weights on [-1, 1], with as many points per direction as the
		/// integration rule of the element has.
		/// </summary>
		protected void GaussQuadrature(out double[] points, out double[] weights)
		{
			switch (GaussPointsPerDirection)
			{
				case 1:
					points = new[] { 0.0 };
					weights = new[] { 2.0 };
					break;
				case 2:
					double g = 1 / Math.Sqrt(3);
					points = new[] { -g, g };
					weights = new[] { 1.0, 1.0 };
					break;
				default:
					double h = Math.Sqrt(0.6);
					points = new[] { -h, 0, h };
					weights = new[] { 5.0 / 9, 8.0 / 9, 5.0 / 9 };
					break;
			}
		}

		/// <summary>Number of Gauss points along each parametric direction.</summary>
		protected int GaussPointsPerDirection
		{
			get { return (int)Math.Round(Math.Pow(NumberOfGaussPoints, 1.0 / NumberOfDimensions)); }
		}

		/// <summary>
		/// Element displacement vector of the given mode, read from the solved unknowns of the nodes.
		/// </summary>
		protected double[] GetDisplacements(Point3D[] nodes, int mode = 0)
		{
			double[] u = new double[TotalDof];

			for (int i = 0; i < NumberOfNodes; i++)
			{
				Node n = (Node)nodes[Connection[i]];
				if (n.Unknowns == null)
					continue;

				for (int d = 0; d < NumberOfDofPerNode; d++)
					u[i * NumberOfDofPerNode + d] = n.Unknowns[mode][d];
			}

			return u;
		}

		/// <summary>Stresses at the given (1-based) Gauss point: the stress matrix times the element displacements.</summary>
		protected double[] ComputeCartesianStressAtSamplingPoint(int gaussPoint, Point3D[] nodes)
		{
			double[] u = GetDisplacements(nodes);
			int components = StressMatrix.GetLength(2);
			double[] stress = new double[components];

			for (int c = 0; c < components; c++)
				for (int i = 0; i < TotalDof; i++)
					stress[c] += StressMatrix[gaussPoint - 1, i, c] * u[i];

			return stress;
		}

		/// <summary>
		/// Stores the stresses of the given (1-based) Gauss point in column gaussPoint - 1 of
		/// gaussStress, less the thermal stresses when the analysis has a thermal load.
		/// </summary>
		protected void ComputeThermalLoading(int gaussPoint, bool temperature, double[,] gaussStress, double[] stress)
		{
			for (int c = 0; c < stress.Length; c++)
			{
				double value = stress[c];

				if (temperature && strin != null)
					value -= strin[gaussPoint - 1, c];

				gaussStress[c, gaussPoint - 1] = value;
			}
		}

		/// <summary>
		/// Index in Sx Sy Sz Txy Tyz Txz of each stress component the element computes.
		/// </summary>
		protected abstract int[] StressComponents { get; }

		/// <summary>
		/// Stores the nodal stresses ([component, node]) of the element, computes their principal,
		/// Von Mises and Tresca values and adds the element share of each to the mesh nodes.
		/// </summary>
		protected void TotalUpTheStresses(double[,] nodeStress, int[] numberOfElementsPerNode, Point3D[] nodes)
		{
			int[] map = StressComponents;

			Stress = new double[NumberOfNodes, 6];
			Principals = new double[NumberOfNodes, 3];
			VonMises = new double[NumberOfNodes];
			Tresca = new double[NumberOfNodes];

			for (int i = 0; i < NumberOfNodes; i++)
			{
				for (int c = 0; c < map.Length && c < nodeStress.GetLength(0); c++)
					Stress[i, map[c]] = nodeStress[c, i];

				double p1, p2, p3;
				ComputePrincipals(Stress[i, 0], Stress[i, 1], Stress[i, 2], Stress[i, 3], Stress[i, 4], Stress[i, 5], out p1, out p2, out p3);
				Principals[i, 0] = p1;
				Principals[i, 1] = p2;
				Principals[i, 2] = p3;
				VonMises[i] = ComputeVonMises(p1, p2, p3);
				Tresca[i] = p1 - p3;

				int index = Connection[i];
				Node n = (Node)nodes[index];
				double share = 1.0 / numberOfElementsPerNode[index];

				n.Sx += Stress[i, 0] * share;
				n.Sy += Stress[i, 1] * share;
				n.Sz += Stress[i, 2] * share;
				n.Txy += Stress[i, 3] * share;
				n.Tyz += Stress[i, 4] * share;
				n.Txz += Stress[i, 5] * share;
			}
		}

		/// <summary>
		/// Principal stresses of a stress tensor, from the largest to the smallest (roots of the
		/// characteristic cubic, by the trigonometric method).
		/// </summary>
		public static void ComputePrincipals(double sx, double sy, double sz, double txy, double tyz, double txz, out double p1, out double p2, out double p3)
		{
			double i1 = sx + sy + sz;
			double mean = i1 / 3;

			double dx = sx - mean, dy = sy - mean, dz = sz - mean;

			// second and third invariants of the deviator
			double j2 = (dx * dx + dy * dy + dz * dz) / 2 + txy * txy + tyz * tyz + txz * txz;
			double j3 = dx * (dy * dz - tyz * tyz) - txy * (txy * dz - tyz * txz) + txz * (txy * tyz - dy * txz);

			if (j2 < 1e-30)
			{
				p1 = p2 = p3 = mean;
				return;
			}

			double r = Math.Sqrt(j2 / 3);
			double cos3 = j3 / (2 * r * r * r);
			if (cos3 > 1) cos3 = 1;
			if (cos3 < -1) cos3 = -1;

			double theta = Math.Acos(cos3) / 3;

			p1 = mean + 2 * r * Math.Cos(theta);
			p3 = mean + 2 * r * Math.Cos(theta + 2 * Math.PI / 3);
			p2 = i1 - p1 - p3;
		}

		/// <summary>Von Mises stress from the principal stresses.</summary>
		public static double ComputeVonMises(double p1, double p2, double p3)
		{
			return Math.Sqrt(((p1 - p2) * (p1 - p2) + (p2 - p3) * (p2 - p3) + (p3 - p1) * (p3 - p1)) / 2);
		}

		#endregion

		#region Drawing

		/// <summary>The element face nodes, moved by their displacements of the given mode times ampFactor.</summary>
		protected Point3D[] GetFacePoints(int faceIndex, Point3D[] vertices, double ampFactor, int mode)
		{
			byte[] indices = elFaces[faceIndex].Indices;
			Point3D[] points = new Point3D[indices.Length];

			for (int i = 0; i < indices.Length; i++)
			{
				Point3D p = vertices[Connection[indices[i]]];
				Node n = p as Node;
				points[i] = n != null ? n.Deformed(mode, ampFactor) : p;
			}

			return points;
		}

		private static Vector3D FaceNormal(Vector3D singleNormal, Point3D[] points)
		{
			if (singleNormal != null)
				return singleNormal;

			return new Vector3D(points[0], points[1], points[2]);
		}

		/// <summary>Draws a face with the current color.</summary>
		protected void DrawFace(RenderContextBase context, int faceIndex, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			Point3D[] points = GetFacePoints(faceIndex, vertices, ampFactor, mode);
			context.DrawTrianglesFan(points, FaceNormal(singleNormal, points));
		}

		/// <summary>Draws a face with the given color.</summary>
		protected void DrawFace(RenderContextBase context, int faceIndex, Vector3D singleNormal, Color color, Point3D[] vertices, double ampFactor, int mode)
		{
			context.SetMaterialFrontAmbientAndDiffuse(color, false);
			DrawFace(context, faceIndex, singleNormal, vertices, ampFactor, mode);
		}

		/// <summary>
		/// Draws a face mapping the plotted values onto the legend texture: the node values when
		/// byElement is false, the element plot values otherwise.
		/// </summary>
		protected void DrawFace(RenderContextBase context, int faceIndex, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode, bool byElement)
		{
			byte[] indices = elFaces[faceIndex].Indices;
			Point3D[] points = GetFacePoints(faceIndex, vertices, ampFactor, mode);
			Vector3D normal = FaceNormal(singleNormal, points);

			PointF[] textureCoords = new PointF[points.Length];
			Vector3D[] normals = new Vector3D[points.Length];
			double range = max - min;

			for (int i = 0; i < points.Length; i++)
			{
				double value = byElement ? plotValues[indices[i]] : ((Node)vertices[Connection[indices[i]]]).ScalarData;
				textureCoords[i] = new PointF(range == 0 ? 0 : (float)((value - min) / range), 0);
				normals[i] = normal;
			}

			IndexTriangle[] triangles = new IndexTriangle[points.Length - 2];
			for (int i = 0; i < triangles.Length; i++)
				triangles[i] = new IndexTriangle(0, i + 1, i + 2);

			context.DrawRichPlainTriangles(triangles, points, normals, textureCoords);
		}

		/// <summary>
		/// Triangles of a face, on the mesh vertex indices; adds the centroid of the displaced face
		/// to centroids.
		/// </summary>
		protected IndexTriangle[] GetFace(int elIndex, int faceIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			byte[] indices = elFaces[faceIndex].Indices;
			IndexTriangle[] triangles = new IndexTriangle[indices.Length - 2];

			for (int i = 0; i < triangles.Length; i++)
				triangles[i] = new IndexTriangle(Connection[indices[0]], Connection[indices[i + 1]], Connection[indices[i + 2]]);

			if (centroids != null)
			{
				Point3D[] points = GetFacePoints(faceIndex, vertices, ampFactor, 0);
				double x = 0, y = 0, z = 0;
				foreach (Point3D p in points)
				{
					x += p.X;
					y += p.Y;
					z += p.Z;
				}
				centroids.Add(new Point3D(x / points.Length, y / points.Length, z / points.Length));
			}

			return triangles;
		}

		#endregion
	}
}
