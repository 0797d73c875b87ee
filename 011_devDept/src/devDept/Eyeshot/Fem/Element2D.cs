using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Base class of the two-dimensional isoparametric elements for plane stress, plane strain
	/// and axisymmetric analyses (two degrees of freedom per node). Stresses are computed as
	/// Sx, Sy, Txy and the out-of-plane Sz (hoop stress for axisymmetric analyses).
	/// </summary>
	[Serializable]
	public abstract class Element2D : Element
	{
		protected Element2D(int numberOfNodes, Material mat) : base(numberOfNodes, 2, 2, 4, mat)
		{
		}

		/// <summary>Copy constructor.</summary>
		protected Element2D(Element2D another) : base(another)
		{
		}

		protected override int[] StressComponents
		{
			get { return new[] { 0, 1, 3, 2 }; }
		}

		/// <summary>Thickness of plane stress elements, 1 for the other element types.</summary>
		protected double Thickness
		{
			get { return Material.ElementType == elementType.PlaneStress ? Material.ElementThickness : 1; }
		}

		/// <summary>
		/// Elasticity matrix relating (Ex, Ey, Gxy, Ez) to (Sx, Sy, Txy, Sz). Plane stress has no
		/// out-of-plane stress; plane strain and axisymmetric problems share the same matrix, with
		/// Ez = 0 for plane strain and the hoop strain u/r for axisymmetric problems.
		/// </summary>
		protected double[,] ElasticityMatrix()
		{
			double e = Material.Young;
			double nu = Material.Poisson;
			double[,] d = new double[4, 4];

			if (Material.ElementType == elementType.PlaneStress)
			{
				double c = e / (1 - nu * nu);
				d[0, 0] = c;
				d[0, 1] = c * nu;
				d[1, 0] = c * nu;
				d[1, 1] = c;
				d[2, 2] = c * (1 - nu) / 2;
			}
			else
			{
				double c = e / ((1 + nu) * (1 - 2 * nu));
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
						if (i != 2 && j != 2)
							d[i, j] = i == j ? c * (1 - nu) : c * nu;
				d[2, 2] = c * (1 - 2 * nu) / 2;
			}

			return d;
		}

		/// <summary>
		/// Computes, at the given (1-based) Gauss point, the absolute determinant of the Jacobian, the
		/// point position (row gaussPoint - 1 of gaussCoords) and the shape function derivatives
		/// with respect to x and y (cartesianDerivatives, [node, direction]).
		/// </summary>
		protected void Jacob2(int gaussPoint, int elemIndex, Point3D[] nodes, double[] shapeFun, double[,] dNdxi, out double det, double[,] gaussCoords, double[,] cartesianDerivatives)
		{
			double j00 = 0, j01 = 0, j10 = 0, j11 = 0;
			double x = 0, y = 0;

			for (int i = 0; i < NumberOfNodes; i++)
			{
				Point3D p = nodes[Connection[i]];
				j00 += dNdxi[i, 0] * p.X;
				j01 += dNdxi[i, 0] * p.Y;
				j10 += dNdxi[i, 1] * p.X;
				j11 += dNdxi[i, 1] * p.Y;
				x += shapeFun[i] * p.X;
				y += shapeFun[i] * p.Y;
			}

			double signedDet = j00 * j11 - j01 * j10;

			if (signedDet == 0)
				throw new EyeshotException("Element " + elemIndex + " has a zero area.");

			// the area factor; a clockwise element gives the same matrices as a counterclockwise one
			det = Math.Abs(signedDet);

			gaussCoords[gaussPoint - 1, 0] = x;
			gaussCoords[gaussPoint - 1, 1] = y;

			for (int i = 0; i < NumberOfNodes; i++)
			{
				cartesianDerivatives[i, 0] = (j11 * dNdxi[i, 0] - j01 * dNdxi[i, 1]) / signedDet;
				cartesianDerivatives[i, 1] = (-j10 * dNdxi[i, 0] + j00 * dNdxi[i, 1]) / signedDet;
			}
		}

		/// <summary>Strain-displacement matrix (Ex, Ey, Gxy, Ez) at a Gauss point of radius r.</summary>
		private double[,] StrainMatrix(double[] shapeFun, double[,] cartesianDerivatives, double r)
		{
			double[,] b = new double[4, TotalDof];
			bool axisymmetric = Material.ElementType == elementType.Axisymmetric;

			for (int i = 0; i < NumberOfNodes; i++)
			{
				b[0, 2 * i] = cartesianDerivatives[i, 0];
				b[1, 2 * i + 1] = cartesianDerivatives[i, 1];
				b[2, 2 * i] = cartesianDerivatives[i, 1];
				b[2, 2 * i + 1] = cartesianDerivatives[i, 0];

				if (axisymmetric && r != 0)
					b[3, 2 * i] = shapeFun[i] / r;
			}

			return b;
		}

		/// <summary>Integration factor of a Gauss point: weight times thickness, or times 2 pi r for axisymmetric problems.</summary>
		private double VolumeFactor(double weight, double thickness, double r)
		{
			return Material.ElementType == elementType.Axisymmetric ? weight * 2 * Math.PI * r : weight * thickness;
		}

		/// <summary>
		/// Adds the Gauss point contribution B' D B to the stiffness matrix and stores D B as the
		/// stress matrix of the point.
		/// </summary>
		protected void StiffnessComputation(int gaussPoint, double[] shapeFun, double[,] cartesianDerivatives, double[,] gaussCoords, double weight, double thickness)
		{
			double r = gaussCoords[gaussPoint - 1, 0];
			double[,] b = StrainMatrix(shapeFun, cartesianDerivatives, r);
			double[,] d = ElasticityMatrix();
			double factor = VolumeFactor(weight, thickness, r);

			double[,] db = new double[4, TotalDof];
			for (int c = 0; c < 4; c++)
				for (int j = 0; j < TotalDof; j++)
					for (int k = 0; k < 4; k++)
						db[c, j] += d[c, k] * b[k, j];

			for (int i = 0; i < TotalDof; i++)
			{
				for (int j = 0; j < TotalDof; j++)
				{
					double sum = 0;
					for (int c = 0; c < 4; c++)
						sum += b[c, i] * db[c, j];
					K[i, j] += sum * factor;
				}

				for (int c = 0; c < NumberOfStressesPerNode; c++)
					StressMatrix[gaussPoint - 1, i, c] = db[c, i];
			}
		}

		/// <summary>
		/// Completes the stiffness computation once every Gauss point has been added: makes the
		/// matrix exactly symmetric.
		/// </summary>
		protected void StiffnessComputation(Point3D[] nodes)
		{
			for (int i = 0; i < TotalDof; i++)
				for (int j = i + 1; j < TotalDof; j++)
				{
					double value = (K[i, j] + K[j, i]) / 2;
					K[i, j] = value;
					K[j, i] = value;
				}
		}

		/// <summary>Adds the Gauss point contribution density N' N to the mass matrix.</summary>
		protected void AssembleMassMatrix(double[] shapeFun, double weight)
		{
			double factor = Material.Density * weight * Thickness;

			for (int i = 0; i < NumberOfNodes; i++)
				for (int j = 0; j < NumberOfNodes; j++)
				{
					double value = shapeFun[i] * shapeFun[j] * factor;
					M[2 * i, 2 * j] += value;
					M[2 * i + 1, 2 * j + 1] += value;
				}
		}

		/// <summary>
		/// Adds the Gauss point contribution to the thermal load vector tLoad and stores the
		/// thermal stresses D e0 of the point in strin, where e0 is the free thermal expansion at
		/// the point temperature.
		/// </summary>
		protected void ComputeTemp(Point3D[] nodes, double[] shapeFun, double[,] cartesianDerivatives, double weight, double[] nodeTemp, int gaussPoint, double[,] gaussCoords)
		{
			double temp = 0;
			for (int i = 0; i < NumberOfNodes; i++)
				temp += shapeFun[i] * nodeTemp[i];

			double strain = Material.CoeffOfThermalExp * temp;
			double[] e0 = { strain, strain, 0, Material.ElementType == elementType.PlaneStress ? 0 : strain };

			double r = gaussCoords[gaussPoint - 1, 0];
			double[,] b = StrainMatrix(shapeFun, cartesianDerivatives, r);
			double[,] d = ElasticityMatrix();
			double factor = VolumeFactor(weight, Thickness, r);

			double[] s0 = new double[4];
			for (int c = 0; c < 4; c++)
				for (int k = 0; k < 4; k++)
					s0[c] += d[c, k] * e0[k];

			for (int c = 0; c < 4; c++)
				strin[gaussPoint - 1, c] = s0[c];

			for (int i = 0; i < TotalDof; i++)
				for (int c = 0; c < 4; c++)
					tLoad[i] += b[c, i] * s0[c] * factor;
		}

		#region Generic isoparametric computations

		/// <summary>Shape functions and their derivatives (dN/dxi, dN/deta) at a point of the parent element.</summary>
		protected delegate void ShapeFunctions(double xi, double eta, double[] shapeFun, double[,] dNdxi);

		/// <summary>
		/// Stiffness matrix by numerical integration over the sampling points (xi, eta, weight).
		/// </summary>
		protected void CalcStiffness(Point3D[] nodes, int elemIndex, double[][] samplingPoints, ShapeFunctions shape)
		{
			NumberOfGaussPoints = samplingPoints.Length;
			K = new double[TotalDof, TotalDof];
			StressMatrix = new double[NumberOfGaussPoints, TotalDof, NumberOfStressesPerNode];

			double[] shapeFun = new double[NumberOfNodes];
			double[,] dNdxi = new double[NumberOfNodes, 2];
			double[,] cartesian = new double[NumberOfNodes, 2];
			double[,] coords = new double[NumberOfGaussPoints, 2];

			for (int g = 0; g < samplingPoints.Length; g++)
			{
				shape(samplingPoints[g][0], samplingPoints[g][1], shapeFun, dNdxi);
				Jacob2(g + 1, elemIndex, nodes, shapeFun, dNdxi, out double det, coords, cartesian);
				StiffnessComputation(g + 1, shapeFun, cartesian, coords, det * samplingPoints[g][2], Thickness);
			}

			StiffnessComputation(nodes);
		}

		/// <summary>Mass matrix by numerical integration over the sampling points (xi, eta, weight).</summary>
		protected void CalcMass(Point3D[] nodes, int elemIndex, double[][] samplingPoints, ShapeFunctions shape)
		{
			M = new double[TotalDof, TotalDof];

			double[] shapeFun = new double[NumberOfNodes];
			double[,] dNdxi = new double[NumberOfNodes, 2];
			double[,] cartesian = new double[NumberOfNodes, 2];
			double[,] coords = new double[samplingPoints.Length, 2];

			for (int g = 0; g < samplingPoints.Length; g++)
			{
				shape(samplingPoints[g][0], samplingPoints[g][1], shapeFun, dNdxi);
				Jacob2(g + 1, elemIndex, nodes, shapeFun, dNdxi, out double det, coords, cartesian);
				AssembleMassMatrix(shapeFun, det * samplingPoints[g][2]);
			}
		}

		/// <summary>Thermal load vector by numerical integration over the sampling points (xi, eta, weight).</summary>
		protected void CalcTemp(int elemIndex, Point3D[] nodes, double[][] samplingPoints, ShapeFunctions shape)
		{
			double[] nodeTemp = new double[NumberOfNodes];
			for (int i = 0; i < NumberOfNodes; i++)
				nodeTemp[i] = ((Node)nodes[Connection[i]]).Temperature;

			tLoad = new double[TotalDof];
			strin = new double[samplingPoints.Length, 4];

			double[] shapeFun = new double[NumberOfNodes];
			double[,] dNdxi = new double[NumberOfNodes, 2];
			double[,] cartesian = new double[NumberOfNodes, 2];
			double[,] coords = new double[samplingPoints.Length, 2];

			for (int g = 0; g < samplingPoints.Length; g++)
			{
				shape(samplingPoints[g][0], samplingPoints[g][1], shapeFun, dNdxi);
				Jacob2(g + 1, elemIndex, nodes, shapeFun, dNdxi, out double det, coords, cartesian);
				ComputeTemp(nodes, shapeFun, cartesian, det * samplingPoints[g][2], nodeTemp, g + 1, coords);
			}
		}

		/// <summary>
		/// Nodal stresses evaluated at the nodes (parent coordinates nodeCoords), less the thermal
		/// stresses when the analysis has a thermal load.
		/// </summary>
		protected void CalcStress(Point3D[] nodes, int elemIndex, int[] numberOfElementsPerNode, bool temperature, double[][] nodeCoords, ShapeFunctions shape)
		{
			double[] u = GetDisplacements(nodes);
			double[,] d = ElasticityMatrix();
			double[,] nodeStress = new double[4, NumberOfNodes];

			double[] shapeFun = new double[NumberOfNodes];
			double[,] dNdxi = new double[NumberOfNodes, 2];
			double[,] cartesian = new double[NumberOfNodes, 2];
			double[,] coords = new double[NumberOfNodes, 2];

			for (int n = 0; n < NumberOfNodes; n++)
			{
				shape(nodeCoords[n][0], nodeCoords[n][1], shapeFun, dNdxi);
				Jacob2(n + 1, elemIndex, nodes, shapeFun, dNdxi, out double det, coords, cartesian);

				double[,] b = StrainMatrix(shapeFun, cartesian, coords[n, 0]);
				double[] strain = new double[4];
				for (int c = 0; c < 4; c++)
					for (int i = 0; i < TotalDof; i++)
						strain[c] += b[c, i] * u[i];

				if (temperature)
				{
					double t = Material.CoeffOfThermalExp * ((Node)nodes[Connection[n]]).Temperature;
					strain[0] -= t;
					strain[1] -= t;
					if (Material.ElementType != elementType.PlaneStress)
						strain[3] -= t;
				}

				for (int c = 0; c < 4; c++)
					for (int k = 0; k < 4; k++)
						nodeStress[c, n] += d[c, k] * strain[k];
			}

			TotalUpTheStresses(nodeStress, numberOfElementsPerNode, nodes);
		}

		#endregion

		#region Pressure

		/// <summary>
		/// Components of a pressure vector along the edge (tangential) and across it (normal,
		/// positive towards the inside of a counterclockwise element).
		/// </summary>
		public static Vector2D CalculateNormal(Vector2D pressure, Vector2D edge)
		{
			Vector2D t = new Vector2D(edge.X, edge.Y);
			t.Normalize();
			Vector2D n = new Vector2D(-t.Y, t.X);

			return new Vector2D(Vector2D.Dot(pressure, t), Vector2D.Dot(pressure, n));
		}

		/// <summary>Same as <see cref="CalculateNormal"/>.</summary>
		protected Vector2D Project(Vector2D pressure, Vector2D edge)
		{
			return CalculateNormal(pressure, edge);
		}

		/// <summary>
		/// Adds to the load vector the nodal forces equivalent to a uniform pressure (tangential,
		/// normal) on the given edge: half each on a two-node edge, 1/6 2/3 1/6 on a three-node
		/// edge.
		/// </summary>
		protected void CalculatePressureNodalLoadVector(Point3D[] nodes, Vector2D pressure, int edgeIndex)
		{
			byte[] indices = elEdges[edgeIndex].Indices;
			Point3D first = nodes[Connection[indices[0]]];
			Point3D last = nodes[Connection[indices[indices.Length - 1]]];

			Vector2D t = new Vector2D(last.X - first.X, last.Y - first.Y);
			double length = t.Length;
			t.Normalize();
			Vector2D n = new Vector2D(-t.Y, t.X);

			double fx = pressure.X * t.X + pressure.Y * n.X;
			double fy = pressure.X * t.Y + pressure.Y * n.Y;

			double[] shares = indices.Length == 3 ? new[] { 1.0 / 6, 2.0 / 3, 1.0 / 6 } : new[] { 0.5, 0.5 };

			for (int i = 0; i < indices.Length; i++)
			{
				double r = nodes[Connection[indices[i]]].X;
				double factor = shares[i] * length * (Material.ElementType == elementType.Axisymmetric ? 2 * Math.PI * r : Thickness);

				load[2 * indices[i]] += fx * factor;
				load[2 * indices[i] + 1] += fy * factor;
			}
		}

		/// <summary>Same as <see cref="CalculatePressureNodalLoadVector"/>.</summary>
		protected void ComputePressureOnQuad4Edge(Point3D[] nodes, Vector2D pressure, int edgeIndex)
		{
			CalculatePressureNodalLoadVector(nodes, pressure, edgeIndex);
		}

		/// <summary>Records a pressure vector applied on an edge.</summary>
		public virtual void SetPressure(int edgeIndex, Vector3D pressure, Point3D[] nodes)
		{
			Point3D p0 = nodes[Connection[elEdges[edgeIndex].Indices[0]]];
			Point3D p1 = nodes[Connection[elEdges[edgeIndex].Indices[elEdges[edgeIndex].Indices.Length - 1]]];

			elEdges[edgeIndex].Pressure = CalculateNormal(new Vector2D(pressure.X, pressure.Y), new Vector2D(p0, p1));
		}

		/// <summary>Records a normal pressure applied on an edge.</summary>
		public virtual void SetPressure(int edgeIndex, double pressure, Point3D[] nodes)
		{
			elEdges[edgeIndex].Pressure = new Vector2D(0, pressure);
		}

		#endregion

		#region Mesh operations

		/// <summary>Revolves the element into 3D elements added to the mesh.</summary>
		public virtual void Revolve(double angle, Vector3D axis, Point3D center, int slices, FemMesh fm)
		{
			throw new NotSupportedException(GetType().Name + " elements cannot be revolved.");
		}

		/// <summary>Extrudes the element into 3D elements added to the mesh.</summary>
		public virtual void Extrude(Vector3D amount, int slices, FemMesh fm)
		{
			throw new NotSupportedException(GetType().Name + " elements cannot be extruded.");
		}

		/// <summary>Splits the element into smaller ones.</summary>
		public virtual void Refine(int r, int s, int t, FemMesh fm)
		{
			throw new NotSupportedException(GetType().Name + " elements cannot be refined.");
		}

		#endregion

		#region Drawing

		protected void DrawFace3(RenderContextBase context, Vector3D singleNormal, Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, singleColor, vertices, ampFactor, mode);
		}

		protected void DrawFace3(RenderContextBase context, int faceIndex, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace(context, faceIndex, null, vertices, ampFactor, mode);
		}

		protected void DrawFace3(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, min, max, ampFactor, mode, false);
		}

		protected void DrawFaceElement3(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, min, max, ampFactor, mode, true);
		}

		protected void DrawFace4(RenderContextBase context, Vector3D singleNormal, Color singleColor, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, singleColor, vertices, ampFactor, mode);
		}

		protected void DrawFace4(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, ampFactor, mode);
		}

		protected void DrawFace4(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, min, max, ampFactor, mode, false);
		}

		protected void DrawFaceElement4(RenderContextBase context, Vector3D singleNormal, Point3D[] vertices, double min, double max, double ampFactor, int mode)
		{
			DrawFace(context, 0, singleNormal, vertices, min, max, ampFactor, mode, true);
		}

		protected IndexTriangle[] GetFace3(int elIndex, int faceIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return GetFace(elIndex, faceIndex, vertices, ampFactor, centroids);
		}

		protected IndexTriangle[] GetFace4(int elIndex, int faceIndex, Point3D[] vertices, double ampFactor, List<Point3D> centroids)
		{
			return GetFace(elIndex, faceIndex, vertices, ampFactor, centroids);
		}

		#endregion
	}
}
