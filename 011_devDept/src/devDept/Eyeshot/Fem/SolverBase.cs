using System;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Base class of the solvers of a <see cref="FemMesh"/>: computes the element matrices and
	/// loads before the equations are solved and stores the displacements and stresses on the
	/// mesh nodes and elements afterwards.
	/// </summary>
	public abstract class SolverBase : WorkUnit
	{
		/// <summary>The mesh analysed.</summary>
		protected FemMesh femMesh;

		/// <summary>True when the mesh is made of beams.</summary>
		protected bool isBeamStudy;

		/// <summary>Number of space dimensions of the mesh.</summary>
		protected int numberOfDimensions;

		/// <summary>Number of degrees of freedom of each node.</summary>
		protected int numberOfDegreesOfFreedom;

		/// <summary>Text shown while the element matrices are computed.</summary>
		public string PreProcessingText = "Computing element matrices...";

		/// <summary>Text shown while the stresses are computed.</summary>
		public string PostProcessingText = "Computing stresses...";

		/// <summary>
		/// Computes the stiffness matrix (and the mass matrix when mass is true) of every element
		/// and adds to the element load vectors the thermal loads and the nodal forces (each node
		/// force goes to the first element using the node). Returns true when the work has been
		/// cancelled.
		/// </summary>
		/// <param name="maxNodeNum">Index of the last mesh node.</param>
		/// <param name="totalNumberOfEquations">Number of nodes times the degrees of freedom per node.</param>
		/// <param name="temperature">True when some node has a temperature, so the analysis has a thermal load.</param>
		/// <param name="physicalType">Element type of the material of the first element.</param>
		/// <param name="mass">True to compute the mass matrices too.</param>
		protected bool PreProcessing(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, out int maxNodeNum, out int totalNumberOfEquations, out bool temperature, out elementType physicalType, bool mass = false)
		{
			Point3D[] nodes = femMesh.Vertices;
			Element[] elements = femMesh.Elements;

			numberOfDimensions = femMesh.NumberOfDimensions;
			numberOfDegreesOfFreedom = femMesh.NumberOfDegreesOfFreedom;
			isBeamStudy = femMesh.IsBeamStudy;

			maxNodeNum = nodes.Length - 1;
			totalNumberOfEquations = nodes.Length * numberOfDegreesOfFreedom;
			physicalType = elements[0].Material.ElementType;

			temperature = false;
			foreach (Node n in nodes)
			{
				n.ClearResults();
				if (n.Temperature != 0)
					temperature = true;
			}

			for (int i = 0; i < elements.Length; i++)
			{
				Element e = elements[i];

				e.CalcStiffness(nodes, i);

				if (mass)
					e.CalcMass(nodes, i);

				if (temperature)
				{
					e.CalcTemp(i, nodes);
					for (int j = 0; j < e.TotalDof; j++)
						e.load[j] += e.tLoad[j];
				}

				UpdateProgress(i, elements.Length, PreProcessingText, worker);
				if (Cancelled(worker, doWorkEventArgs))
					return true;
			}

			bool[] loaded = new bool[nodes.Length];
			foreach (Element e in elements)
			{
				for (int k = 0; k < e.NumberOfNodes; k++)
				{
					int index = e.Connection[k];
					if (loaded[index])
						continue;

					loaded[index] = true;
					Node n = (Node)nodes[index];
					for (int d = 0; d < 3 && d < e.NumberOfDofPerNode; d++)
						e.load[k * e.NumberOfDofPerNode + d] += n.Force[d];
				}
			}

			return false;
		}

		/// <summary>
		/// Stores the solved displacements (global degree of freedom order) on the mesh nodes,
		/// then computes the element and averaged nodal stresses.
		/// </summary>
		protected void PostProcessing(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, double[] solution, bool temperature, elementType physicalType)
		{
			PostProcessing(worker, doWorkEventArgs, new[] { solution }, temperature, physicalType);
		}

		/// <summary>
		/// Stores the solved displacements of each mode (global degree of freedom order) on the
		/// mesh nodes, then computes the element and averaged nodal stresses of the first mode.
		/// </summary>
		protected void PostProcessing(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, double[][] modes, bool temperature, elementType physicalType)
		{
			Point3D[] nodes = femMesh.Vertices;
			Element[] elements = femMesh.Elements;
			int dof = numberOfDegreesOfFreedom;

			for (int i = 0; i < nodes.Length; i++)
			{
				Node n = (Node)nodes[i];
				n.Unknowns = new double[modes.Length][];

				for (int m = 0; m < modes.Length; m++)
				{
					n.Unknowns[m] = new double[Math.Max(dof, 3)];
					for (int d = 0; d < dof; d++)
						n.Unknowns[m][d] = modes[m][i * dof + d];
				}
			}

			if (isBeamStudy)
				return;

			int[] numberOfElementsPerNode = new int[nodes.Length];
			foreach (Element e in elements)
				foreach (int index in e.Connection)
					numberOfElementsPerNode[index]++;

			for (int i = 0; i < elements.Length; i++)
			{
				elements[i].CalcStress(nodes, i, numberOfElementsPerNode, temperature);

				UpdateProgress(i, elements.Length, PostProcessingText, worker);
				if (Cancelled(worker, doWorkEventArgs))
					return;
			}

			foreach (Node n in nodes)
			{
				Element.ComputePrincipals(n.Sx, n.Sy, n.Sz, n.Txy, n.Tyz, n.Txz, out n.P1, out n.P2, out n.P3);
				n.VonMises = Element.ComputeVonMises(n.P1, n.P2, n.P3);
				n.Tresca = n.P1 - n.P3;
			}
		}
	}
}
