using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Four-node quadrilateral 2D isoparametric bidimensional element to use with plane stress/plane strain analysis problems.
	/// </summary>
	[Serializable]
	public class Quad4 : Element2D
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the Quad4 class.
		/// </summary>
		/// <param name="nodeIndex1">Index of the first node in Model.Nodes (first vertex).</param>
		/// <param name="nodeIndex2">Index of the second node in Model.Nodes (second vertex).</param>
		/// <param name="nodeIndex3">Index of the third node in Model.Nodes (third vertex).</param>
		/// <param name="nodeIndex4">Index of the fourth node in Model.Nodes (fourth vertex).</param>		
		public Quad4(int nodeIndex1, int nodeIndex2, int nodeIndex3, int nodeIndex4, Material mat) : this(new int[] { nodeIndex1, nodeIndex2, nodeIndex3, nodeIndex4 }, mat) {}
		
        /// <summary>
		/// Initializes a new instance of the Quad4 class.
		/// </summary>
		/// <param name="nodeIndices">4 node indices (based on vertices).</param>
		public Quad4(IEnumerable<int> nodeIndices, Material mat)
            : base(4, mat)
		{	
			NumberOfGaussPoints = 4;
			Connection = nodeIndices.ToArray();

            // index of informed node (first and last) for each edge
			elEdges = new Element2D.Edge[] { new Element2D.Edge(new byte[] { 0, 1 }), new Element2D.Edge(new byte[] { 1, 2 }), new Element2D.Edge(new byte[] { 2, 3 }), new Element2D.Edge(new byte[] { 3, 0 }) };
			elFaces = new Face[] {new Face(new byte[] { 0, 1, 2, 3 })};
		}
		/// <summary>
		/// Helper copy constructor
		/// </summary>
		/// <param name="another"></param>
        protected Quad4(Quad4 another) : base(another) { }
		
		#endregion 

		/// <summary>
		/// Creates a copy of the element.
		/// </summary>
		/// <returns>Deep copy of the element.</returns>
		public override object Clone() 
		{
			return new Quad4(this);
		}

		/// <summary>
		/// Converts the object to its corresponding surrogate.
		/// </summary>
		/// <returns>The surrogate that represents this object.</returns>
		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemQuad4Surrogate(this);
		}

		// http://www.colorado.edu/engineering/CAS/courses.d/IFEM.d/IFEM.Ch17.d/IFEM.Ch17.pdf

		/// <summary>
		/// Computes the Element Mass Matrix. Used during Assembly() function only.		
		/// </summary>		
		public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			int i = 0;
			M = new double[TotalDof, TotalDof];

			double[] gaussP;
			GaussQuadrature(out gaussP, out double[] wg);
			double xi = 0, eta = 0;
			double[] shapeFun = new double[NumberOfNodes];
			double[,] dNdxi = new double[NumberOfNodes, NumberOfDimensions];
			double[,] xyLocal = new double[NumberOfGaussPoints, NumberOfDimensions];

			// The sampling order is (g0,g0), (g0,g1), (g1,g0), (g1,g1), with the first index on
			// xi. The same index i is passed to Jacob2 and StiffnessComputation, so all three
			// loops in this class must keep this order.
			for (int g = 1; g <= 4; g++)
			{
				i++;

				if (i == 1) { xi = gaussP[0]; eta = gaussP[0]; }
				if (i == 2) { xi = gaussP[0]; eta = gaussP[1]; }
				if (i == 3) { xi = gaussP[1]; eta = gaussP[0]; }
				if (i == 4) { xi = gaussP[1]; eta = gaussP[1]; }

				ComputeShapeFunctions(xi, eta, shapeFun, dNdxi);

				double[,] j = new double[NumberOfNodes, NumberOfDimensions];
				Jacob2(i, elemIndex, nodes, shapeFun, dNdxi, out double det, xyLocal, j);

				// Using wg[0] squared for every point only holds because both 2-point Gauss
				// weights are equal. A rule with unequal weights would need wg[xi] * wg[eta]
				// instead.
				double W = det * wg[0] * wg[0];
				AssembleMassMatrix(shapeFun, W);
			}
		}

		/// <summary>
		/// Computes the Element Stiffness Matrix. Used during Assemble() function only.		
		/// </summary>
		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			int i;
			double[] wg;
			double xi, eta;
			double[] shapeFun;
			int g;

			// Only plane stress uses the material thickness. Plane strain integrates over a unit
			// thickness.
			double t = 1.0;

			if (Material.ElementType == elementType.PlaneStress)
				t = Material.ElementThickness;

			i = 0;
			K = new double[TotalDof, TotalDof];
			StressMatrix = new double[NumberOfGaussPoints, TotalDof, NumberOfStressesPerNode];

			double[,] dNdxi, xyLocal, j;
			double[] gaussP;
			GaussQuadrature(out gaussP, out wg);
			shapeFun = new double[NumberOfNodes];
			dNdxi = new double[NumberOfNodes, NumberOfDimensions];
			xyLocal = new double[NumberOfGaussPoints, NumberOfDimensions];

			xi = 0; eta = 0;

			for (g = 1; g <= 4; g++)
			{
				i++;

				if (i == 1) { xi = gaussP[0]; eta = gaussP[0]; }
				if (i == 2) { xi = gaussP[0]; eta = gaussP[1]; }
				if (i == 3) { xi = gaussP[1]; eta = gaussP[0]; }
				if (i == 4) { xi = gaussP[1]; eta = gaussP[1]; }

				ComputeShapeFunctions(xi, eta, shapeFun, dNdxi);
				j = new double[NumberOfNodes, NumberOfDimensions];
				Jacob2(i, elemIndex, nodes, shapeFun, dNdxi, out double det, xyLocal, j);

				// As in CalcMass, this assumes both Gauss weights are equal.
				double W = det * wg[0] * wg[0];

				StiffnessComputation(i, shapeFun, j, xyLocal, W, t);
			}

			// This runs after all four Gauss points have been accumulated into K and StressMatrix.
			StiffnessComputation(nodes);
		}

		private void ComputeShapeFunctions(double xi, double eta, double[] shapeFun, double[,] dNdxi)
        {
			// Nodes are ordered counterclockwise at (-1,-1), (1,-1), (1,1) and (-1,1). The four
			// functions sum to 1 for any xi and eta.
			shapeFun[0] = (1 - xi) * (1 - eta) / 4;
			shapeFun[1] = (1 + xi) * (1 - eta) / 4;
			shapeFun[2] = (1 + xi) * (1 + eta) / 4;
			shapeFun[3] = (1 - xi) * (1 + eta) / 4;

			// Column 0 holds dN/dxi and column 1 holds dN/deta.
			dNdxi[0, 0] = -(1 - eta) / 4;
			dNdxi[1, 0] = (1 - eta) / 4;
			dNdxi[2, 0] = (1 + eta) / 4;
			dNdxi[3, 0] = -(1 + eta) / 4;
			dNdxi[0, 1] = -(1 - xi) / 4;
			dNdxi[1, 1] = -(1 + xi) / 4;
			dNdxi[2, 1] = (1 + xi) / 4;
			dNdxi[3, 1] = (1 - xi) / 4;
		}

		/// <summary>
		/// Computes the Element Stresses at the nodes, extrapolating them from the Gauss points.
		/// </summary>
		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			// stresses at the Gauss points
			double[,] gaussStress = new double[4, NumberOfNodes];
			int gp = 0;

			for (int row = 1; row <= 2; row++)
			{
				for (int col = 1; col <= 2; col++)
				{
					gp++;
					double[] stress = ComputeCartesianStressAtSamplingPoint(gp, nodes);
					ComputeThermalLoading(gp, temperature, gaussStress, stress);
				}
			}

			// extrapolation from the Gauss points to the nodes
			double[,] nodeStress = new double[4, NumberOfNodes];
			// These extrapolate the 2x2 Gauss values to the corners. With Gauss points at ±1/√3, a
			// corner sits at ±√3 in Gauss-point coordinates, which gives near = 1 + √3/2, side =
			// -1/2 and far = 1 - √3/2. Each row sums to 1 (1.866 - 0.5 - 0.5 + 0.134), so a
			// uniform stress carries to the nodes unchanged.
			double near = 1.8660254037844386;
			double side = -0.5;
			double far = 0.1339745962155614;

			int components = 0;
			// Element types not listed here leave components at 0, so no extrapolation runs and
			// every nodal stress stays zero.
			switch (Material.ElementType)
			{
				case elementType.PlaneStress:
					components = 3;
					break;
				case elementType.PlaneStrain:
				case elementType.Axisymmetric:
					components = 4;
					break;
			}

			for (int k = 0; k < components; k++)
			{
				// The gaussStress column order (0, 2, 3, 1) must match the order in which
				// ComputeThermalLoading fills the sampling points. Reordering either side sends
				// the near weight to the wrong corner.
				nodeStress[k, 0] = near * gaussStress[k, 0] + side * gaussStress[k, 2] + far * gaussStress[k, 3] + side * gaussStress[k, 1];
				nodeStress[k, 1] = side * gaussStress[k, 0] + near * gaussStress[k, 2] + side * gaussStress[k, 3] + far * gaussStress[k, 1];
				nodeStress[k, 2] = far * gaussStress[k, 0] + side * gaussStress[k, 2] + near * gaussStress[k, 3] + side * gaussStress[k, 1];
				nodeStress[k, 3] = side * gaussStress[k, 0] + far * gaussStress[k, 2] + side * gaussStress[k, 3] + near * gaussStress[k, 1];
			}

			TotalUpTheStresses(nodeStress, numberOfElementsPerNode, nodes);
		}

		/// <summary>
		/// Computes the Element Thermal Loading Matrix and the Element Displacement/Stress Matrices based on temperatures. Used during Assembly() function only.		
		/// </summary>		
		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			int ii;
			double[] wg;
			int c;
			double det;
			double[] shapeFun;
			int g;

			// nodal temperature
			double[] nodeTemp = new double[NumberOfNodes];
			for (c = 0; c < NumberOfNodes; c++)
			{
				// The cast requires every entry of nodes to be a Node, since the temperature is
				// read from it.
				nodeTemp[c] = ((Node)nodes[Connection[c]]).Temperature;
			}

			ii = 0;
			double[,] dNdxi, xyLocal, j;
			double[] gaussP;
			GaussQuadrature(out gaussP, out wg);
			shapeFun = new double[NumberOfNodes];
			dNdxi = new double[NumberOfNodes, NumberOfDimensions];
			xyLocal = new double[NumberOfGaussPoints, NumberOfDimensions];
			tLoad = new double[TotalDof];
			strin = new double[NumberOfGaussPoints, 4];

			for (g = 1; g <= 4; g++)
			{
				ii++;
				double xi = 0, eta = 0;
				if (ii == 1) { xi = gaussP[0]; eta = gaussP[0]; }
				if (ii == 2) { xi = gaussP[0]; eta = gaussP[1]; }
				if (ii == 3) { xi = gaussP[1]; eta = gaussP[0]; }
				if (ii == 4) { xi = gaussP[1]; eta = gaussP[1]; }
				ComputeShapeFunctions(xi, eta, shapeFun, dNdxi);

				j = new double[NumberOfNodes, NumberOfDimensions];
				Jacob2(ii, elemIndex, nodes, shapeFun, dNdxi, out det, xyLocal, j);

				double W = det * wg[0] * wg[0];

				ComputeTemp(nodes, shapeFun, j, W, nodeTemp, ii, xyLocal);
			}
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
			// edgeIndex 0 corresponds to edge 1-2, edgeIndex 1 corresponds to edge 2-3, edgeIndex 2 corresponds to edge 3-4, edgeIndex 3 corresponds to edge 4-1
			Node n1 = (Node)nodes[Connection[elEdges[edgeIndex].Indices[0]]];
			Node n2 = (Node)nodes[Connection[elEdges[edgeIndex].Indices[1]]];

			// vector of edge
			Vector2D edgeVect = new Vector2D(n1, n2);

			// pressure is projected onto edge
			Vector2D proj = Project(new Vector2D(pressure.X, pressure.Y), edgeVect);

			// computes nodal pressures
			ComputePressureOnQuad4Edge(nodes, proj, edgeIndex);

			// calls base class
			base.SetPressure(edgeIndex, pressure, nodes);
		}

		public override void SetPressure(int edgeIndex, double pressure, Point3D[] nodes)
		{
			// edgeIndex 0 corresponds to edge 1-2, edgeIndex 1 corresponds to edge 2-3, edgeIndex 2 corresponds to edge 3-4, edgeIndex 3 corresponds to edge 4-1
			Vector2D vect = new Vector2D(0, pressure);

			// computes nodal pressures
			ComputePressureOnQuad4Edge(nodes, vect, edgeIndex);

			// calls base class
			base.SetPressure(edgeIndex, pressure, nodes);
		}
		
		public override void Revolve(double angle, Vector3D axis, Point3D center, int slices, FemMesh fm)
		{
			List<Point3D> vertices;
			int newVerticesCount;

			List<Element> newElements = new List<Element>();
			newElements.AddRange(fm.Elements);

			vertices = new List<Point3D>();
			vertices.AddRange(fm.Vertices);

			newVerticesCount = fm.Vertices.Count();

			// Each slice rotates by angle / slices. Because every slice starts from the previous
			// slice's nodes, the rotations add up to the full angle. With slices <= 0 the loop
			// never runs and nothing is added.
			devDept.Geometry.Rotation rot = new devDept.Geometry.Rotation(angle/slices,axis,center);

			for (int i = 1; i <= slices; i++)
			{
				newVerticesCount = fm.Vertices.Count();

				vertices = new List<Point3D>();
				vertices.AddRange(fm.Vertices);

                foreach (int index in Connection)
				{
					// copy of the node needed
					Node n = (Node)fm.Vertices[(int)index].Clone();
					n.TransformBy(rot);
					vertices.Add(n);
				}

				fm.Vertices = vertices.ToArray();

				// create new connections
				List<int> temp = new List<int>();
				temp.AddRange(Connection);
				// The new nodes are appended at the old vertex count, in Connection order.
				// Connection is then moved to them, so the next slice builds on this layer. After
				// the call this element refers to the last layer, and it stays in fm.Elements.
				Connection = new int[4] { newVerticesCount, newVerticesCount + 1, newVerticesCount + 2, newVerticesCount + 3 };
				temp.AddRange(Connection);
				// The Hexa8 connectivity is the four bottom nodes followed by the four matching
				// top nodes.
				Hexa8 hex = new Hexa8(temp, this.Material);
				newElements.Add(hex);
			}

			fm.Elements = newElements.ToArray();
		}

		public override void Extrude(Vector3D amount, int slices, FemMesh fm)
		{
			List<Point3D> vertices;
			int newVerticesCount;

			List<Element> newElements = new List<Element>();
			newElements.AddRange(fm.Elements);

			vertices = new List<Point3D>();
			vertices.AddRange(fm.Vertices);

			newVerticesCount = fm.Vertices.Count();

			// Each slice moves by amount / slices, and the slices add up to the full amount. The
			// slice chaining and the Connection update work as in Revolve.
			Translation trans = new Translation(amount / slices);

			for (int i = 1; i <= slices; i++)
			{
				newVerticesCount = fm.Vertices.Count();

				vertices = new List<Point3D>();
				vertices.AddRange(fm.Vertices);

                foreach (int index in Connection)
				{
					// copy of the node needed
					Node n = (Node)fm.Vertices[(int)index].Clone();
					n.TransformBy(trans);
					vertices.Add(n);
				}

				fm.Vertices = vertices.ToArray();

				// create new connections
				List<int> temp = new List<int>();
				temp.AddRange(Connection);
				Connection = new int[4] { newVerticesCount, newVerticesCount + 1, newVerticesCount + 2, newVerticesCount + 3 };
				temp.AddRange(Connection);
				Hexa8 hex = new Hexa8(temp, this.Material);
				newElements.Add(hex);
			}

			fm.Elements = newElements.ToArray();
		}

		public override void Refine(int r, int s, int t, FemMesh fm)
		{
			int i, j;

			List<Point3D> vertices = new List<Point3D>();
			vertices.AddRange(fm.Vertices);

			// This builds an (r+1) x (s+1) grid of new nodes, row by row. Rows are interpolated
			// along edges 0-3 and 1-2, and columns between them. Every row adds its two end nodes
			// plus r-1 interior nodes.
			for (i = 0; i <= s; i++)
			{
				Segment3D s1 = new Segment3D(fm.Vertices[(int)Connection[0]], fm.Vertices[(int)Connection[3]]);
				Segment3D s2 = new Segment3D(fm.Vertices[(int)Connection[1]], fm.Vertices[(int)Connection[2]]);

				Point3D p1 = s1.PointAt((double)i / s);
				vertices.Add(new Node(p1.X, p1.Y, p1.Z));
				Point3D p2 = s2.PointAt((double)i / s);
				for (j = 1; j < r; j++)
				{
				    Segment3D l = new Segment3D(p1, p2);
				    Point3D mPoint = l.PointAt((double)j / r);
					vertices.Add(new Node(mPoint.X, mPoint.Y, mPoint.Z));
				}
				vertices.Add(new Node(p2.X, p2.Y, p2.Z));
			}

			List<Element> quads = new List<Element>();
			quads.AddRange(fm.Elements);

			int width = r + 1;
			// The grid nodes start at the old vertex count. For example, with r = 2 and s = 1,
			// width is 3 and 6 nodes are added. The first quad is then (p, p+1, p+4, p+3), keeping
			// the counterclockwise order.
			int pIndex = fm.Vertices.Count();

			for (i = 0; i < s; i++)
			{
				for (j = 0; j < r; j++)
				{
					Quad4 q = new Quad4(pIndex + width * i + j, pIndex + width * i + j + 1, pIndex + width * (i + 1) + j + 1, pIndex + width * (i + 1) + j, this.Material);
					quads.Add(q);
				}
			}

			fm.Vertices = vertices.ToArray();
			// fm.Elements is replaced by its previous elements plus the new grid quads.
			fm.Elements = quads.ToArray();
		}

		internal Quad8 CreateQuad8(int[] nds, List<Point3D> vertices)
		{
			return CreateQuad8(nds, vertices, this.Material);
		}

		/// <summary>
		/// For each edge this appends a new midpoint node to vertices. The result is ordered
		/// corner, midpoint, corner, midpoint, and so on. Midpoints are never shared, so an edge
		/// converted from two neighbouring elements gets two separate nodes.
		/// </summary>
		internal static Quad8 CreateQuad8(int[] nds, List<Point3D> vertices, Material mat)
		{
			List<int> indices = new List<int>();

			for (int i = 0; i < nds.Length; i++)
			{
				devDept.Eyeshot.Entities.Line edge = null;

				// The last edge wraps back to the first corner to close the loop.
				if (i == nds.Length - 1)
				{
					edge = new devDept.Eyeshot.Entities.Line(vertices[nds[i]], vertices[nds[0]]);

				}
				else
				{
					edge = new devDept.Eyeshot.Entities.Line(vertices[nds[i]], vertices[nds[i + 1]]);
				}

				// computes middle point
				int mIndex = vertices.Count;
				vertices.Add(new Node(edge.MidPoint.X, edge.MidPoint.Y, edge.MidPoint.Z));

				indices.Add(nds[i]);
				indices.Add(mIndex);
			}

			return new Quad8(indices, mat);
		}
	}
}
