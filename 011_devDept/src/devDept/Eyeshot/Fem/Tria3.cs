using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// 3-node linear triangular element. 
	/// </summary>
	[System.Serializable]
	public class Tria3 : Element2D
	{
		#region Constructors

		/// <summary>
		/// 3-node linear triangular element.
		/// </summary>
		/// <param name="nodeIndex1">Index of the first node.</param>
		/// <param name="nodeIndex2">Index of the second node.</param>
		/// <param name="nodeIndex3">Index of the third node.</param>
		/// <param name="mat">Element material.</param>
		public Tria3(int nodeIndex1, int nodeIndex2, int nodeIndex3, Material mat)
			: this(new[] { nodeIndex1, nodeIndex2, nodeIndex3 }, mat) { }

		/// <summary>
		/// 3-node linear triangular element. 
		/// </summary>
		/// <param name="nodeIndices">Indices of nodes composing the element.</param>
		/// <param name="mat">Element material.</param>
		public Tria3(IList<int> nodeIndices, Material mat)
			: base(3, mat)
		{
			NumberOfGaussPoints = 1;

			Connection       = new int[NumberOfNodes];
			// ToArray copies, so later changes to the caller's list do not reach the element. The
			// length comes from nodeIndices.
			Connection       = nodeIndices.ToArray();
			// Edge order 0-1, 1-2, 2-0 defines the edgeIndex values accepted by SetPressure.
			elEdges     = new Edge[] { new Edge(new byte[] { 0, 1 }), new Edge(new byte[] { 1, 2 }), new Edge(new byte[] { 2, 0 }) };
			elFaces     = new Face[] { new Face(new byte[] { 0, 1, 2 }) };
		}

		/// <summary>
		/// Clone constructor.
		/// </summary>
		protected Tria3(Tria3 another): base(another) { }

		#endregion

		#region Clone
		/// <summary>
		/// Returns a copy of the element.
		/// </summary>
		public override object Clone()
		{
			return new Tria3(this);
		}
		#endregion

		/// <summary>
		/// Utility method to convert a complex type to a surrogate class before serialization.
		/// This method should only be used internally by the framework.
		/// </summary>
		public override FemElementSurrogate ConvertToSurrogate()
		{
			return new FemTria3Surrogate(this);
		}

      #region Core Methods

      /// <summary>
      /// Computes element's mass matrix.
      /// </summary>
      /// <param name="nodes">Mesh's node vector.</param>
      /// <param name="elemIndex">Element index.</param>
      /// <param name="lumpMass">If true mass will be concentrated in diagonal.</param>
      public override void CalcMass(Point3D[] nodes, int elemIndex, bool lumpMass = false)
		{
			M = new double[TotalDof, TotalDof];

			// nd ends at 1, the value Jacob2 gets for the single sampling point in every method
			// here.
			int nd = 0; ++nd;

			var shapeFunctions = new double[NumberOfNodes];
			var shapeDerivatives = new double[NumberOfNodes, NumberOfDimensions];
			var jacobian = new double[NumberOfNodes, NumberOfDimensions];

			// One-point rule at the centroid: every shape function is 1/3, and the derivatives are
			// constant for this element.
			datf(0.333333333333333, 0.333333333333333, 0.333333333333333, shapeFunctions, shapeDerivatives);

			var jacobianInverseTransp = new double[NumberOfNodes, NumberOfDimensions];
			double detJ;

			Jacob2(nd, elemIndex, nodes, shapeFunctions, shapeDerivatives, out detJ, jacobian, jacobianInverseTransp);

			// The reference triangle has area 0.5, which is the weight of the single point.
			// Example: a triangle of area 3 gives detJ = 6 and dvol = 3.
			double dvol = detJ * 0.5;

			AssembleMassMatrix(shapeFunctions, dvol);
		}


		/// <summary>
		/// Computes element's stiffness matrix.
		/// </summary>
		/// <param name="nodes">Mesh's node vector.</param>
		/// <param name="elemIndex">Element index.</param>
		public override void CalcStiffness(Point3D[] nodes, int elemIndex)
		{
			double thickness = 1;
			// Only plane stress uses the material thickness. Plane strain and axisymmetric use
			// unit thickness.
			if (Material.ElementType == elementType.PlaneStress)
				thickness = this.Material.ElementThickness;

			int nd = 0;

			K = new double[TotalDof, TotalDof];

			// One Gauss point, so a single stress matrix slice.
			StressMatrix = new double[NumberOfGaussPoints, TotalDof, NumberOfStressesPerNode];

			++nd;

			var shapeFunctions = new double[NumberOfNodes];
			var shapeDerivatives = new double[NumberOfNodes, NumberOfDimensions];
			var jacobian = new double[NumberOfNodes, NumberOfDimensions];

			datf(0.333333333333333, 0.333333333333333, 0.333333333333333, shapeFunctions, shapeDerivatives);

			var jacobianInverseTransp = new double[NumberOfNodes, NumberOfDimensions];
			double detJ;

			Jacob2(nd, elemIndex, nodes, shapeFunctions, shapeDerivatives, out detJ, jacobian, jacobianInverseTransp);

			double dvol = detJ * 0.5;

			StiffnessComputation(nd, shapeFunctions, jacobianInverseTransp, jacobian, dvol, thickness);

			StiffnessComputation(nodes);
		}

		/// <summary>
		/// Shape functions of the linear triangle at the area coordinates (r1, r2, r3). Derivatives
		/// use N3 = 1 - r - s, so rows are dN/dr, dN/ds per node, always [1,0], [0,1], [-1,-1],
		/// whatever the point.
		/// </summary>
		private void datf(double r1, double r2, double r3, double[] tn, double[,] xr1)
		{
			tn[0] = r1;
			tn[1] = r2;
			tn[2] = r3;

			var dshft = new[,] { { 1.0, 0, 0 }, { 0, 1.0, 0 }, { 0, 0, 1.0 } };

			xr1[0, 0] = dshft[0, 0] - dshft[0, 2];
			xr1[1, 0] = dshft[1, 0] - dshft[1, 2];
			xr1[2, 0] = dshft[2, 0] - dshft[2, 2];

			xr1[0, 1] = dshft[0, 1] - dshft[0, 2];
			xr1[1, 1] = dshft[1, 1] - dshft[1, 2];
			xr1[2, 1] = dshft[2, 1] - dshft[2, 2];
		}


		/// <summary>
		/// Computes element's nodal stresses.
		/// </summary>
		/// <param name="nodes">Mesh's node vector.</param>
		/// <param name="elemIndex">Element index.</param>
		/// <param name="numberOfElementsPerNode">Number of elements per node for each node.</param>
		/// <param name="temperature">True if the stress computation includes thermal loading.</param>
		public override void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature)
		{
			// At least four rows, because the plane strain and axisymmetric branch below copies
			// rows 0 to 3 even if fewer stresses per node are declared.
			var stressPoints = new double[System.Math.Max(NumberOfStressesPerNode, 4), NumberOfNodes];

			int igaus = 0;
			int sp = 0;
			int ind;

			// Both counters become 1 for the single sampling point.
			++sp;
			++igaus;
			double[] deform = ComputeCartesianStressAtSamplingPoint(igaus, nodes);

			ComputeThermalLoading(sp, temperature, stressPoints, deform);

			var stressNodalPoint = new double[4, NumberOfNodes];

			switch (Material.ElementType)
			{
					// Plane stress copies three components. Plane strain and axisymmetric copy a
					// fourth, out-of-plane one. Every node gets the single sampling point value
					// from column 0.
					case elementType.PlaneStress:
						for (ind = 0; ind < 3; ++ind)
						{
							stressNodalPoint[ind, 0] = stressPoints[ind, 0];
							stressNodalPoint[ind, 1] = stressPoints[ind, 0];
							stressNodalPoint[ind, 2] = stressPoints[ind, 0];
						}

						break;
					case elementType.PlaneStrain:
					case elementType.Axisymmetric:
						for (ind = 0; ind < 4; ++ind)
						{
							stressNodalPoint[ind, 0] = stressPoints[ind, 0];
							stressNodalPoint[ind, 1] = stressPoints[ind, 0];
							stressNodalPoint[ind, 2] = stressPoints[ind, 0];
						}

						break;
			}

			TotalUpTheStresses(stressNodalPoint, numberOfElementsPerNode, nodes);
		}

		/// <summary>
		/// Computes element's nodal temperatures.
		/// </summary>
		/// <param name="elemIndex">Element index.</param>
		/// <param name="nodes">Mesh's node vector.</param>
		public override void CalcTemp(int elemIndex, Point3D[] nodes)
		{
			var SxyzT = new double[NumberOfNodes];

			for (int ipoint = 0; ipoint < NumberOfNodes; ++ipoint)
			{
				// The cast requires every mesh vertex to be a Node; any other Point3D throws
				// InvalidCastException.
				double value=((Node)nodes[Connection[ipoint]]).Temperature;
				SxyzT[ipoint] = value;
			}

			double[] ww;
			GaussQuadrature(out var r1, out ww);

			var shapeFunctions = new double[NumberOfNodes];
			var shapeDerivatives = new double[NumberOfNodes, NumberOfDimensions];
			var gssf = new double[NumberOfGaussPoints, NumberOfDimensions];
			tLoad = new double[TotalDof];
			strin = new double[NumberOfGaussPoints, 4];

			int nd = 1;

			datf(0.333333333333333, 0.333333333333333, 0.333333333333333, shapeFunctions, shapeDerivatives);

			var jacobianInverseTransp = new double[NumberOfNodes, NumberOfDimensions];
			double detJ;

			// gssf takes the place of the jacobian argument used in CalcMass and CalcStiffness.
			Jacob2(nd, elemIndex, nodes, shapeFunctions, shapeDerivatives, out detJ, gssf, jacobianInverseTransp);

			double dvol = detJ * 0.5;

			ComputeTemp(nodes, shapeFunctions, jacobianInverseTransp, dvol, SxyzT, nd, gssf);
		}


		/// <summary>
		/// Draw the element.
		/// </summary>
		public override void Draw(RenderContextBase context, Vector3D singleNormal, System.Drawing.Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace3(context, singleNormal, singleColor, vertices, ampFactor, mode);
		}


		public override void Draw(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace3(context, 0, vertices, ampFactor, mode);
		}

		/// <summary>
		/// Draw element's faces with sharp colored result visualization.
		/// </summary>
		public override void DrawWithSharpColor(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace3(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		public override void DrawWithSharpColorElement(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFaceElement3(context, singleNormal, vertices, min, max, ampFactor, mode);
		}

		/// <summary>
		/// Returns vertices composing the element's faces.
		/// </summary>
		/// <param name="elIndex">Element index.</param>
		/// <param name="vertices">Vertex vector.</param>
		/// <param name="ampFactor">Amplification factor.</param>
		public override IndexTriangle[] GetTriangles(int elIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return GetFace3(elIndex, 0, vertices, ampFactor, centroids);
		}


		/// <summary>
		/// Assign a pressure to an 2D element's edge specifying pressure as a vector.
		/// </summary>
		/// <param name="edgeIndex">Local index of the edge on which the pressure is applied.</param>
		/// <param name="pressure">Vector representing the pressure.</param>
		/// <param name="nodes">Node vector. Used to recompute the equivalent nodal forces for the entire element.</param>
		public override void SetPressure(int edgeIndex, Vector3D pressure, Point3D[] nodes)
		{
			var p0 = (Node)nodes[Connection[elEdges[edgeIndex].Indices[0]]];
			var p1 = (Node)nodes[Connection[elEdges[edgeIndex].Indices[1]]];

			var edge2d = new Vector2D(p0, p1);

			// Only the X and Y of the pressure vector are used; Z is ignored.
			var landaNormal = Element2D.CalculateNormal(new Vector2D(pressure.X, pressure.Y), edge2d);
			
			CalculatePressureNodalLoadVector(nodes, landaNormal, edgeIndex);

			base.SetPressure(edgeIndex, pressure, nodes);
		}

		/// <summary>
		/// Assign a pressure to an 2D element's edge specifying pressure as a value (pressure measurement units / length measurement units).
		/// </summary>
		/// <param name="edgeIndex">Local index of the edge on which the pressure is applied.</param>
		/// <param name="pressure">Vector representing the pressure.</param>
		/// <param name="nodes">Node vector. Used to recompute the equivalent nodal forces for the entire element.</param>
		public override void SetPressure(int edgeIndex, double pressure, Point3D[] nodes)
		{
			var landaNormal = new Vector2D(0, pressure);

			CalculatePressureNodalLoadVector(nodes, landaNormal, edgeIndex);

			base.SetPressure(edgeIndex, pressure, nodes);
		}


		/// <summary>
		/// Performs a rotational extrusion that transforms the 2D element into a 3D element.
		/// </summary>
		/// <param name="angle">Rotation angle in radians.</param>
		/// <param name="axis">Rotation axis.</param>
		/// <param name="center">Rotation center.</param>
		/// <param name="slices">Number of intermediate steps in the extrusion.</param>
		public override void  Revolve(double angle, Vector3D axis, Point3D center, int slices, Entities.FemMesh fm)
		{
			Node dummy;

			var els = new List<Element>();
			els.AddRange(fm.Elements);

			var verts = new List<Point3D>();
			verts.AddRange(fm.Vertices);

			int c = fm.Vertices.Count();

            // Each slice turns by an equal step. Example: angle π/2 with 3 slices gives π/6 per
            // slice and three Penta6 elements.
            var rot = new devDept.Geometry.Rotation(angle / slices, axis, center);
			for (int i = 1; i <= slices;i++)
			{
			    // Taken before the three clones are appended, so they get indices c, c+1 and c+2.
			    c = fm.Vertices.Count();

			    verts = new List<Point3D>();
			    verts.AddRange(fm.Vertices);

				for (int j = 0; j < Connection.Length; j++)
				{
				    // Vertices must be Node instances for the cast to succeed.
				    dummy = (Node)fm.Vertices[Connection[j]].Clone();
				    dummy.TransformBy(rot);
					verts.Add(dummy);
				}

			    // Written back every slice so the next clone reads nodes of the layer just added.
			    fm.Vertices = verts.ToArray();

			    var indices = new List<int>();
                indices.AddRange(Connection);
                

			    // The new layer becomes this element's base, so the next slice clones and moves
			    // these nodes, not the original ones. After the loop Connection refers to the last
			    // layer.
			    Connection = new[] { c, c + 1, c + 2 };

                indices.AddRange(Connection);

			    // The first three indices are the previous layer and the last three the new one.
			    var dummy2 = new Penta6(indices, Material);

                els.Add(dummy2);
            }

            fm.Elements = els.ToArray();

		}

        /// <summary>
        /// Performs a linear extrusion that transforms the 2D element into a 3D element.
        /// </summary>
        /// <param name="amount">Linear motion vector representing the amount of the translation to be applied.</param>
        /// <param name="slices">Number of intermediate steps in the extrusion.</param>
        public override void Extrude(Vector3D amount, int slices, Entities.FemMesh fm)
        {
            Node dummy;

            var els = new List<Element>();
            els.AddRange(fm.Elements);

            var verts = new List<Point3D>();
            verts.AddRange(fm.Vertices);

            int c = fm.Vertices.Count();

            // Each slice moves by amount / slices. Example: amount (0,0,9) with 3 slices gives
            // steps of 3 along Z.
            var tr = new Translation(amount/slices);
            for (int i = 1; i <= slices; i++)
            {
                c = fm.Vertices.Count();

                verts = new List<Point3D>();
                verts.AddRange(fm.Vertices);

                for (int j = 0; j < Connection.Length; j++)
                {
                    dummy = (Node)fm.Vertices[Connection[j]].Clone();
                    dummy.TransformBy(tr);
                    verts.Add(dummy);
                }

                fm.Vertices = verts.ToArray();

                var indices = new List<int>();
                indices.AddRange(Connection);
                

                // As in Revolve, the new layer becomes the base for the next slice.
                Connection = new[] { c, c + 1, c + 2 };

                indices.AddRange(Connection);

                var dummy2 = new Penta6(indices, Material);

                els.Add(dummy2);
            }

            fm.Elements = els.ToArray();
        }

        /// <summary>
        /// Performs an elementwise mesh size increase.
        /// </summary>
        /// <param name="r">Number of times the triangle will be split in E1 direction. 1 will mean no split</param>
        /// <param name="s">Number of times the triangle will be split in E2 direction. 1 will mean no split</param>
        /// <param name="t">Number of times the triangle will be split in E3 direction. 1 will mean no split. Not used for 2d elements.</param>
        /// <param name="fm">Mesh to be refined</param>
        public override void Refine(int r, int s, int t, Entities.FemMesh fm)
        {
            int numVertices;
            var verts = new List<Point3D>();
            verts.AddRange(fm.Vertices);

            
            var elems = new List<Element>();
            elems.AddRange(fm.Elements);

            var l = new Segment3D(fm.Vertices[Connection[0]], fm.Vertices[Connection[1]]);
            var l2 = new Segment3D(fm.Vertices[Connection[1]], fm.Vertices[Connection[2]]);
            var l3 = new Segment3D(fm.Vertices[Connection[2]], fm.Vertices[Connection[0]]);

            // Taken before the midpoints are added. numVertices, +1 and +2 are the midpoints of
            // edges 0-1, 1-2 and 2-0 in that order.
            numVertices = fm.Vertices.Length;

            var p = l.MidPoint;
            verts.Add(new Node(p.X, p.Y, p.Z));
            var p1 = l2.MidPoint;
            verts.Add(new Node(p1.X, p1.Y, p1.Z));
            var p2 = l3.MidPoint;
            verts.Add(new Node(p2.X, p2.Y, p2.Z));

            // Three corner triangles and a central one, all keeping the parent's node winding.
            var t1 = new Tria3(Connection[0], numVertices, numVertices + 2, Material);
            var t2 = new Tria3(numVertices, numVertices+1, numVertices+2, Material);
            var t3 = new Tria3(numVertices, Connection[1], numVertices + 1, Material);
            var t4 = new Tria3(numVertices+2, numVertices+1, Connection[2], Material);

            elems.AddRange(new List<Tria3>() {t1, t2, t3, t4});


            // Each call appends its own three midpoint nodes, even where a neighbour shares the
            // edge.
            fm.Vertices = verts.ToArray();
            fm.Elements = elems.ToArray();
        }

		#region Helper methods

		//Migrates a tri3 to a tri6 element inside an entity.

		internal Tria6 BuildTria6(int[] EledgeNodes, List<Point3D> Newverts)
		{
			return BuildTria6(EledgeNodes, Newverts, Material);
		}


		internal static Tria6 BuildTria6(int[] EledgeNodes, List<Point3D> Newverts, Material Material)
		{
			// Result order is corner, midpoint of the edge to the next corner, and so on: c0, m01,
			// c1, m12, c2, m20.
			var TempCon = new List<int>(6);
			for (int rep_i = 0; rep_i < EledgeNodes.Length; rep_i++)
			{

				Line l = null;
				// The last corner closes the loop back to corner 0.
				if (rep_i == EledgeNodes.Length - 1)
				{
					l = new Line(Newverts[EledgeNodes[rep_i]], Newverts[EledgeNodes[0]]);
				}
				else
				{
					l = new Line(Newverts[EledgeNodes[rep_i]], Newverts[EledgeNodes[rep_i + 1]]);
				}
				// The midpoint is appended to Newverts, so the caller's list grows by one node per
				// edge.
				int tem = Newverts.Count;
				Newverts.Add(new Node(l.MidPoint.X, l.MidPoint.Y, l.MidPoint.Z));
				TempCon.Add(EledgeNodes[rep_i]);
				TempCon.Add(tem);
			}

			return new Tria6(TempCon, Material);
		} 
        #endregion

        #endregion
    }
}
