/*
 * Solves a linear finite element system with a frontal solver. After PreProcessing, DoWork turns
 * node restraints into per-degree-of-freedom flags and prescribed values. It then reorders
 * elements to keep the active front narrow and assembles each element's stiffness and loads into a
 * packed symmetric front matrix, eliminating a node's degrees of freedom right after the last
 * element that uses it. The eliminated equations are stored and back-substituted in reverse to
 * give displacements, and the same pass turns prescribed values into reactions. ComputeBandWidth
 * and DetermineBandWidth measure the widest front for an element order, and BandMinimizeReal
 * searches for a better order using the two Shell sorts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Frontal direct solver over the mesh passed to the constructor; the per-solve arrays are
	/// locals of DoWork, and isBeamStudy is the only state it sets on the object.
	/// </summary>
	public class DirectSolver : SolverBase
	{
		public DirectSolver(FemMesh femMesh)
		{
			this.femMesh = femMesh;
		}

		/// <summary>
		/// Runs the whole solve on the background worker and returns without results when
		/// PreProcessing returns true. Inside the frontal loops, element numbers, node numbers,
		/// degrees of freedom and front slots are 1-based, with 0 meaning empty or absent.
		/// </summary>
		protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int numVertices = this.femMesh.Vertices.Length;
			int numDimensions = this.femMesh.NumberOfDimensions;
			int dofPerNode = this.femMesh.NumberOfDegreesOfFreedom;
			int numElements = this.femMesh.Elements.Length;
			int elementStride = numElements;
			this.isBeamStudy = this.femMesh.IsBeamStudy;
			// Beam studies read rotational restraints through NodeBeam, and only the first vertex
			// is tested here.
			if (this.isBeamStudy && !(this.femMesh.Vertices[0] is NodeBeam))
			{
				throw new EyeshotException(StringResolver.GetString(-436280010));
			}
			int firstValue;
			int secondValue;
			bool postFlag;
			elementType elementType;
			if (this.PreProcessing(worker, doWorkEventArgs, out firstValue, out secondValue, out postFlag, out elementType))
			{
				return;
			}
			// Global degrees of freedom are numbered node * dofPerNode + component, so this sizes
			// the per-dof restraint arrays.
			int totalDof = numVertices * dofPerNode;
			int stage = 1;
			// nodeTags marks nodes already met in the reverse walk that finds each node's last
			// element.
			char[] nodeTags = new char[numVertices];
			for (int i = 0; i < numVertices; i++)
			{
				nodeTags[i] = ' ';
			}
			int[] restraintFlags = new int[totalDof];
			double[] restraintValues = new double[totalDof];
			int restrainedCount = 0;
			// Counts nodes with any translational or rotational restraint, so the restrained-node
			// arrays can be sized before they are filled.
			foreach (Node node in this.femMesh.Vertices)
			{
				if (node.Restrained || (node is NodeBeam && ((NodeBeam)node).RotationRestrained))
				{
					restrainedCount++;
				}
			}
			int[] restrainedNodes = new int[restrainedCount];
			// Component-major layout: component x of the w-th restrained node sits at x *
			// restrainedCount + w. For example, with 4 restrained nodes, w = 1 and x = 2 give
			// index 9.
			int[] localFlags = new int[restrainedCount * dofPerNode];
			double[] localValues = new double[restrainedCount * dofPerNode];
			int position = 0;
			for (int vertex = 0; vertex < this.femMesh.Vertices.Length; vertex++)
			{
				Node node = (Node)this.femMesh.Vertices[vertex];
				if (node.Restrained)
				{
					restrainedNodes[position] = vertex;
					if (node.restraints[0])
					{
						localFlags[position] = 1;
						localValues[position] = node.Displacement[0];
					}
					if (node.restraints[1])
					{
						localFlags[restrainedCount + position] = 1;
						localValues[restrainedCount + position] = node.Displacement[1];
					}
					if (numDimensions > 2 && node.restraints[2])
					{
						localFlags[restrainedCount * 2 + position] = 1;
						localValues[restrainedCount * 2 + position] = node.Displacement[2];
					}
				}
				// With three dofs per node, the single rotation is stored as component 2, after
				// the two translations. With more dofs per node, rotations take components 3 to 5
				// as far as dofPerNode allows.
				if (this.isBeamStudy)
				{
					NodeBeam nodeBeam = (NodeBeam)node;
					if (nodeBeam.RotationRestrained)
					{
						restrainedNodes[position] = vertex;
						if (dofPerNode == 3)
						{
							if (nodeBeam.rotationRestraints[0])
							{
								localFlags[restrainedCount * 2 + position] = 1;
								localValues[restrainedCount * 2 + position] = nodeBeam.rotationDisplacement[0];
							}
						}
						else
						{
							if (dofPerNode > 3 && nodeBeam.rotationRestraints[0])
							{
								localFlags[restrainedCount * 3 + position] = 1;
								localValues[restrainedCount * 3 + position] = nodeBeam.rotationDisplacement[0];
							}
							if (dofPerNode > 4 && nodeBeam.rotationRestraints[1])
							{
								localFlags[restrainedCount * 4 + position] = 1;
								localValues[restrainedCount * 4 + position] = nodeBeam.rotationDisplacement[1];
							}
							if (dofPerNode > 5 && nodeBeam.rotationRestraints[2])
							{
								localFlags[restrainedCount * 5 + position] = 1;
								localValues[restrainedCount * 5 + position] = nodeBeam.rotationDisplacement[2];
							}
						}
					}
				}
				// position advances under the same test used for counting, so it never passes
				// restrainedCount.
				if (node.Restrained || (node is NodeBeam && ((NodeBeam)node).RotationRestrained))
				{
					position++;
				}
			}

			int restrainedStride = restrainedCount;
			// Scatters the compact arrays into global dof order, so flag 1 marks a prescribed dof
			// and 0 a free one. For example, restrained node 5 with dofPerNode 3 and x = 1 lands
			// at index 16.
			for (int w = 0; w < restrainedCount; w++)
			{
				int offset = restrainedNodes[w] * dofPerNode;
				for (int x = 0; x < dofPerNode; x++)
				{
					int index = offset + x;
					if (localFlags[w + x * restrainedStride] == 1)
					{
						restraintFlags[index] = localFlags[w + x * restrainedStride];
						restraintValues[index] = localValues[w + x * restrainedStride];
					}
				}
			}

			// Connectivity is column-major with stride numElements and holds 1-based node numbers.
			// Slots past an element's own node count stay 0.
			int maxNodes = 0;
			foreach (Element element in this.femMesh.Elements)
			{
				if (element.NumberOfNodes > maxNodes)
				{
					maxNodes = element.NumberOfNodes;
				}
			}
			int[] connectivity = new int[maxNodes * numElements];
			for (int j = 0; j < numElements; j++)
			{
				Element element = this.femMesh.elements[j];
				for (int k = 0; k < element.NumberOfNodes; k++)
				{
					connectivity[k * numElements + j] = element.Connection[k] + 1;
				}
			}
			// Loads use the same stride: element dof k of element j sits at k * numElements + j.
			double[] loads = new double[numElements * maxNodes * dofPerNode];
			for (int j = 0; j < numElements; j++)
			{
				Element element = this.femMesh.Elements[j];
				for (int k = 0; k < element.load.Length; k++)
				{
					loads[numElements * k + j] = element.load[k];
				}
			}
			// order lists 1-based element numbers in assembly order and starts as 1..numElements.
			int[] order = new int[numElements];
			for (int j = 1; j <= numElements; j++)
			{
				order[j - 1] = j;
			}
			int frontWidth = 0;
			// Measures the front for the initial order. BandMinimizeReal may then replace order
			// with a narrower one and lower frontWidth.
			this.DetermineBandWidth(connectivity, order, ref frontWidth, this.femMesh);
			this.BandMinimizeReal(connectivity, order, ref frontWidth);

			// Walking the order backwards, the first time a node is met is its last use going
			// forward. Negating that connectivity entry tells assembly to eliminate the node right
			// after that element. A node used at positions 2 and 7 is negated only in the element
			// at position 7.
			for (int step = 1; step <= numElements; step++)
			{
				int orderPosition = numElements - step + 1;
				int elementNumber = order[orderPosition - 1];
				for (int nodeCount = this.femMesh.Elements[elementNumber - 1].NumberOfNodes, k = 0; k < nodeCount; k++)
				{
					int nodeIndex = connectivity[elementNumber - 1 + k * elementStride] - 1;
					if (nodeTags[nodeIndex] != 'L')
					{
						nodeTags[nodeIndex] = 'L';
						connectivity[elementNumber - 1 + k * elementStride] *= -1;
					}
				}
			}
			int maxFront = frontWidth;
			int maxTotalDof = 0;
			foreach (Element element in this.femMesh.Elements)
			{
				if (element.TotalDof > maxTotalDof)
				{
					maxTotalDof = element.TotalDof;
				}
			}
			// The front matrix keeps only one triangle of the symmetric front in packed form,
			// n(n+1)/2 entries; maxFront 4 gives 10.
			double[] frontMatrix = new double[maxFront * (maxFront + 1) / 2];
			double[] frontLoads = new double[maxFront];
			double[] equation = new double[maxFront];
			double[] solution = new double[maxFront];
			// frontDof maps each front slot to the global dof it holds, with 0 for a free slot.
			// currentFront is the highest slot in use.
			int[] frontDof = new int[maxFront];
			int currentFront = 1;
			int eliminated = 0;
			// These lists hold each eliminated equation for back substitution. Every stored row
			// has maxFront coefficients, so row i starts at i * maxFront.
			List<double> equations = new List<double>();
			List<double> rightHandSides = new List<double>();
			List<int> pivotPositions = new List<int>();
			List<int> pivotDofs = new List<int>();

			for (int step = 1; step <= numElements; step++)
			{
				int elementNumber = order[step - 1];
				int found = 0;
				Element element = this.femMesh.Elements[elementNumber - 1];
				int nodeCount = element.NumberOfNodes;
				int elementDofPerNode = element.NumberOfDofPerNode;
				int elementDof = element.TotalDof;
				// The element stiffness is copied column-major with leading dimension maxTotalDof.
				double[] stiffness = new double[maxTotalDof * maxTotalDof];
				for (int row = 0; row < elementDof; row++)
				{
					for (int col = 0; col < elementDof; col++)
					{
						stiffness[row + col * maxTotalDof] = this.femMesh.Elements[elementNumber - 1].StiffnessMatrix[row, col];
					}
				}
				// Element dof positions use the mesh's dofPerNode as node stride. A negated node
				// yields the negative of its dof: with dofPerNode 2, node -3 and l = 1 give
				// (-3+1)*2-1 = -5, the negative of dof 5 that node 3 has when positive.
				int[] globalDof = new int[elementDof];
				for (int k = 0; k < nodeCount; k++)
				{
					for (int l = 1; l <= elementDofPerNode; l++)
					{
						int localIndex = k * dofPerNode + l;
						int nodeNumber = connectivity[elementNumber - 1 + k * elementStride];
						if (nodeNumber > 0)
						{
							globalDof[localIndex - 1] = (nodeNumber - 1) * dofPerNode + l;
						}
						if (nodeNumber < 0)
						{
							globalDof[localIndex - 1] = (nodeNumber + 1) * dofPerNode - l;
						}
					}
				}
				int[] destinations = new int[elementDof];
				// Each element dof is sent to the slot already holding it, or else to the first
				// free slot. currentFront grows when that free slot lies beyond it.
				for (int k = 0; k < elementDof; k++)
				{
					int dof = Math.Abs(globalDof[k]);
					int inFront = 0;
					int slot = 1;
					for (; slot <= currentFront; slot++)
					{
						if (dof == frontDof[slot - 1])
						{
							found++;
							inFront = 1;
							destinations[found - 1] = slot;
						}
					}
					if (inFront == 0)
					{
						slot = 1;
						for (; slot <= maxFront; slot++)
						{
							if (frontDof[slot - 1] == 0)
							{
								frontDof[slot - 1] = dof;
								found++;
								destinations[found - 1] = slot;
								break;
							}
						}
						if (destinations[found - 1] > currentFront)
						{
							currentFront = destinations[found - 1];
						}
					}
				}
				// Only the lower triangle of the element matrix, diagonal included, is added.
				// Entry (i, j) with i <= j is stored at (j*j-j)/2+i. For example, rowSlot 2 and
				// colSlot 3 go to (9-3)/2+2 = 5.
				for (int row = 1; row <= elementDof; row++)
				{
					int rowSlot = destinations[row - 1];
					frontLoads[rowSlot - 1] += loads[elementNumber - 1 + (row - 1) * elementStride];
					if (stage <= 1)
					{
						for (int col = 0; col < row; col++)
						{
							int colSlot = destinations[col];
							int upperIndex = (colSlot * colSlot - colSlot) / 2 + rowSlot;
							int lowerIndex = (rowSlot * rowSlot - rowSlot) / 2 + colSlot;
							if (colSlot >= rowSlot)
							{
								frontMatrix[upperIndex - 1] += stiffness[row - 1 + col * maxTotalDof];
							}
							if (colSlot < rowSlot)
							{
								frontMatrix[lowerIndex - 1] += stiffness[row - 1 + col * maxTotalDof];
							}
						}
					}
				}
				// A negative globalDof marks a dof that no later element touches, so it can be
				// eliminated now.
				for (int row = 1; row <= elementDof; row++)
				{
					int dof = -globalDof[row - 1];
					if (dof > 0)
					{
						for (int pivot = 1; pivot <= currentFront; pivot++)
						{
							if (frontDof[pivot - 1] == dof)
							{
								if (stage <= 1)
								{
									// Copies the pivot's full row into equation by reading both
									// halves of the packed storage, then zeroes it so the slot can
									// be reused.
									for (int o = 1; o <= maxFront; o++)
									{
										int matrixIndex = 0;
										if (pivot < o)
										{
											matrixIndex = (o * o - o) / 2 + pivot;
										}
										if (pivot >= o)
										{
											matrixIndex = (pivot * pivot - pivot) / 2 + o;
										}
										equation[o - 1] = frontMatrix[matrixIndex - 1];
										frontMatrix[matrixIndex - 1] = 0.0;
									}
								}
								double rightHandSide = frontLoads[pivot - 1];
								frontLoads[pivot - 1] = 0.0;
								eliminated++;
								if (stage <= 1)
								{
									// AddRange stores the coefficients as they are now, pivot
									// included, before equation is changed below.
									equations.AddRange(equation);
									rightHandSides.Add(rightHandSide);
									pivotPositions.Add(pivot);
									pivotDofs.Add(dof);
								}
								double pivotValue = equation[pivot - 1];
								// A zero pivot is replaced by 1, so the divisions below never
								// divide by zero.
								if (pivotValue == 0.0)
								{
									pivotValue = 1.0;
								}
								equation[pivot - 1] = 0.0;
								// For a prescribed dof, the known value times its column is moved
								// to the loads of the remaining equations, and the matrix needs no
								// update because its row and column were already cleared. A free
								// dof is eliminated by Gaussian elimination instead.
								if (restraintFlags[dof - 1] != 0 && restraintFlags[dof - 1] != 2)
								{
									for (int m = 1; m <= currentFront; m++)
									{
										frontLoads[m - 1] -= restraintValues[dof - 1] * equation[m - 1];
									}
								}
								else
								{
									for (int k = 1; k <= currentFront; k++)
									{
										frontLoads[k - 1] -= equation[k - 1] * rightHandSide / pivotValue;
										if (stage <= 1)
										{
											// Zero coefficients would only subtract zeros, so
											// their row updates are skipped. The update writes
											// K[m,k] for m <= k through the packed index.
											if (equation[k - 1] > 0.0 || equation[k - 1] < 0.0)
											{
												int rowStart = (k * k - k) / 2;
												for (int m = 1; m <= k; m++)
												{
													int matrixIndex = m + rowStart;
													frontMatrix[matrixIndex - 1] -= equation[k - 1] * equation[m - 1] / pivotValue;
												}
											}
										}
									}
								}
								// Puts the pivot back for later use and frees the slot for the
								// next element's dofs.
								equation[pivot - 1] = pivotValue;
								frontDof[pivot - 1] = 0;
								break;
							}
						}
						// Trims trailing empty slots so scans over currentFront stay short. It
						// stops at the first occupied slot or at zero.
						do
						{
							if (frontDof[currentFront - 1] != 0)
							{
								break;
							}
							currentFront--;
						}
						while (currentFront > 0);
					}
				}
			}

			// displacements is indexed by global dof - 1, in the order the stored equations are
			// solved.
			double[] displacements = new double[eliminated];
			// Solves the stored equations in reverse order of elimination. solution is indexed by
			// front slot, and each equation uses the slot values already filled.
			for (int step = 1; step <= eliminated; step++)
			{
				for (int k = 0; k < maxFront; k++)
				{
					equation[k] = equations[(eliminated - step) * maxFront + k];
				}
				double rightHandSide = rightHandSides[eliminated - step];
				int pivot = pivotPositions[eliminated - step];
				int dof = pivotDofs[eliminated - step];
				double pivotValue = equation[pivot - 1];
				if (pivotValue == 0.0)
				{
					pivotValue = 1.0;
				}
				// For a prescribed dof, the slot takes the known value and the whole row, pivot
				// included, is subtracted. The result -rightHandSide equals K·u − f, the reaction,
				// which replaces the prescribed value in restraintValues.
				if (restraintFlags[dof - 1] == 1)
				{
					solution[pivot - 1] = restraintValues[dof - 1];
				}
				if (restraintFlags[dof - 1] == 0)
				{
					equation[pivot - 1] = 0.0;
				}
				for (int k = 1; k <= maxFront; k++)
				{
					rightHandSide -= solution[k - 1] * equation[k - 1];
				}
				if (restraintFlags[dof - 1] == 0)
				{
					solution[pivot - 1] = rightHandSide / pivotValue;
				}
				if (restraintFlags[dof - 1] == 1)
				{
					restraintValues[dof - 1] = -rightHandSide;
				}
				displacements[dof - 1] = solution[pivot - 1];
			}
			// Reactions are read from restraintValues in consecutive blocks of dofPerNode, one
			// block per reaction node, and padded to six components with zeros. Entries of
			// unrestrained dofs stay 0, because back substitution writes only flag-1 entries.
			position = 0;
			foreach (Node node in this.femMesh.ReactionNodes)
			{
				if (node.Reactions == null)
				{
					node.Reactions = new double[dofPerNode];
				}
				node.Reactions = new double[]
				{
					restraintValues[position],
					restraintValues[position + 1],
					(dofPerNode > 2) ? restraintValues[position + 2] : 0.0,
					(dofPerNode > 3) ? restraintValues[position + 3] : 0.0,
					(dofPerNode > 4) ? restraintValues[position + 4] : 0.0,
					(dofPerNode > 5) ? restraintValues[position + 5] : 0.0
				};
				position += dofPerNode;
			}
			// The displacements go to PostProcessing together with the flag and element type
			// returned by PreProcessing.
			this.PostProcessing(worker, doWorkEventArgs, displacements, postFlag, elementType);
		}

		/// <summary>
		/// Uses the same front measure as DetermineBandWidth but skips connectivity entries of 0.
		/// BandMinimizeReal calls it to score each trial order.
		/// </summary>
		private void ComputeBandWidth(int[] connectivity, int[] order, out int frontWidth)
		{
			int numVertices = this.femMesh.Vertices.Length;
			int numElements = this.femMesh.Elements.Length;
			int stride = numElements;
			int dofPerNode = this.femMesh.NumberOfDegreesOfFreedom;
			char[] tags = new char[numVertices];
			for (int i = 1; i <= numVertices; i++)
			{
				tags[i - 1] = ' ';
			}
			// A node's dofs are counted in when the node first appears in the order.
			int[] frontChange = new int[numElements];
			for (int e = 0; e < numElements; e++)
			{
				int elementNumber = order[e];
				int nodeCount = this.femMesh.Elements[elementNumber - 1].NumberOfNodes;
				for (int d = 0; d < nodeCount; d++)
				{
					int nodeIndex = connectivity[elementNumber - 1 + d * stride] - 1;
					if (nodeIndex != -1 && tags[nodeIndex] != 'F')
					{
						frontChange[elementNumber - 1] += dofPerNode;
						tags[nodeIndex] = 'F';
					}
				}
			}
			// A node's dofs are taken off at the element after its last use. Nothing is taken off
			// when that last use is the final element.
			for (int e = 1; e <= numElements; e++)
			{
				int orderPosition = numElements - e + 1;
				int elementNumber = order[orderPosition - 1];
				int nodeCount = this.femMesh.Elements[elementNumber - 1].NumberOfNodes;
				for (int d = 0; d < nodeCount; d++)
				{
					int nodeIndex = connectivity[elementNumber - 1 + d * stride] - 1;
					if (nodeIndex != -1 && tags[nodeIndex] != 'L')
					{
						if (orderPosition < numElements)
						{
							frontChange[order[orderPosition] - 1] -= dofPerNode;
						}
						tags[nodeIndex] = 'L';
					}
				}
			}
			int maxFront = 0;
			frontWidth = 0;
			for (int d = 0; d < numElements; d++)
			{
				int elementNumber = order[d];
				frontWidth = frontWidth + frontChange[elementNumber - 1];
				if (frontWidth > maxFront)
				{
					maxFront = frontWidth;
				}
			}
			frontWidth = maxFront;
		}

		/// <summary>
		/// Finds the widest front for the given order. frontChange per element is the dofs entering
		/// with it minus the dofs whose nodes were last used by the element before it.
		/// </summary>
		private void DetermineBandWidth(int[] connectivity, int[] order, ref int frontWidth, FemMesh mesh)
		{
			int numVertices = mesh.Vertices.Length;
			int numElements = mesh.Elements.Length;
			int stride = numElements;
			int[] frontChange = new int[numElements];
			char[] tags = new char[numVertices];
			int dofPerNode = mesh.NumberOfDegreesOfFreedom;
			for (int n = 1; n <= numVertices; n++)
			{
				tags[n - 1] = ' ';
			}
			for (int o = 1; o <= numElements; o++)
			{
				frontChange[o - 1] = 0;
			}
			for (int f = 0; f < numElements; f++)
			{
				int elementNumber = order[f];
				int nodeCount = mesh.Elements[elementNumber - 1].NumberOfNodes;
				for (int e = 0; e < nodeCount; e++)
				{
					int nodeIndex = connectivity[elementNumber - 1 + e * stride] - 1;
					if (tags[nodeIndex] != 'F')
					{
						frontChange[elementNumber - 1] = frontChange[elementNumber - 1] + dofPerNode;
						tags[nodeIndex] = 'F';
					}
				}
			}
			for (int f = 1; f <= numElements; f++)
			{
				int orderPosition = numElements - f + 1;
				int elementNumber = order[orderPosition - 1];
				int nodeCount = mesh.Elements[elementNumber - 1].NumberOfNodes;
				for (int e = 0; e < nodeCount; e++)
				{
					int nodeIndex = connectivity[elementNumber - 1 + e * stride] - 1;
					if (tags[nodeIndex] != 'L')
					{
						if (orderPosition < numElements)
						{
							frontChange[order[orderPosition] - 1] = frontChange[order[orderPosition] - 1] - dofPerNode;
						}
						tags[nodeIndex] = 'L';
					}
				}
			}
			// A running sum along the order gives the front after each element. For example, with
			// dofPerNode 2, A(1,2) and B(2,3) in order A, B: A adds 4, B adds 2 and drops 2, so
			// the fronts are 4 and 4 and the width is 4.
			int maxFront = 0;
			int front = 0;
			for (int e = 0; e < numElements; e++)
			{
				int elementNumber = order[e];
				front += frontChange[elementNumber - 1];
				if (front > maxFront)
				{
					maxFront = front;
				}
			}
			frontWidth = maxFront;
		}

		/// <summary>
		/// Repeatedly reorders elements by where their neighbours sit in the current order, and
		/// keeps the order with the narrowest front.
		/// </summary>
		private void BandMinimizeReal(int[] connectivity, int[] order, ref int frontWidth)
		{
			int freeSlot = 0;
			int numElements = this.femMesh.Elements.Length;
			// Neighbour lists and node-to-element lists are column-major with a fixed 150 entries
			// per element or node, and a 0 ends each list.
			int[] elementConnections = new int[numElements * 150];
			int[] sortKeys = new int[numElements];
			double[] averages = new double[numElements];
			int[] sums = new int[numElements];
			int[] bestOrder = new int[numElements];
			int numVertices = this.femMesh.Vertices.Length;
			int[] nodeElements = new int[numVertices * 150];
			int[] nodeElementCount = new int[numVertices];
			int unchanged = 0;
			for (int d = 1; d <= numElements; d++)
			{
				bestOrder[d - 1] = order[d - 1];
				for (int e = 1; e <= 150; e++)
				{
					elementConnections[d - 1 + (e - 1) * numElements] = 0;
				}
			}
			int useFirstSort = 1;
			while (unchanged != 5)
			{
				for (int d = 1; d <= numElements; d++)
				{
					for (int e = 1; e <= 150; e++)
					{
						elementConnections[d - 1 + (e - 1) * numElements] = 0;
					}
				}
				for (int d = 1; d <= numVertices; d++)
				{
					nodeElementCount[d - 1] = 0;
					for (int e = 1; e <= 150; e++)
					{
						nodeElements[d - 1 + (e - 1) * numVertices] = 0;
					}
				}
				// For each node, records the order positions, not the element numbers, of the
				// elements that use it.
				for (int d = 1; d <= numElements; d++)
				{
					int elementNumber = order[d - 1];
					int nodeCount = this.femMesh.Elements[elementNumber - 1].NumberOfNodes;
					for (int e = 1; e <= nodeCount; e++)
					{
						int nodeNumber = connectivity[elementNumber - 1 + (e - 1) * numElements];
						if (nodeNumber != 0)
						{
							nodeElementCount[nodeNumber - 1]++;
							nodeElements[nodeNumber - 1 + (nodeElementCount[nodeNumber - 1] - 1) * numVertices] = d;
						}
					}
				}
				// For each position, gathers the distinct positions of elements sharing a node
				// with it, itself included. The first zero entry gives the free slot to append to.
				for (int d = 1; d <= numElements; d++)
				{
					int elementNumber = order[d - 1];
					int nodeCount = this.femMesh.Elements[elementNumber - 1].NumberOfNodes;
					for (int e = 1; e <= nodeCount; e++)
					{
						int nodeNumber = connectivity[elementNumber - 1 + (e - 1) * numElements];
						for (int h = 1; h <= 150; h++)
						{
							int neighbour = nodeElements[nodeNumber - 1 + (h - 1) * numVertices];
							if (neighbour > 0)
							{
								int isNew = 1;
								for (int p = 1; p <= 150; p++)
								{
									if (elementConnections[d - 1 + (p - 1) * numElements] == 0)
									{
										freeSlot = p;
										break;
									}
									if (elementConnections[d - 1 + (p - 1) * numElements] == neighbour)
									{
										isNew = 0;
										break;
									}
								}
								if (isNew == 1)
								{
									elementConnections[d - 1 + (freeSlot - 1) * numElements] = neighbour;
								}
							}
							if (neighbour == 0)
							{
								break;
							}
						}
					}
				}
				// Scores each position by the neighbours' max + min position, their sum and their
				// average. For example, neighbours 3, 5 and 9 give key 12, sum 17 and average
				// 17/3.
				for (int d = 1; d <= numElements; d++)
				{
					int minimum = 999999;
					int maximum = 0;
					int sum = 0;
					int count = 0;
					for (int h = 1; h <= 150; h++)
					{
						int connected = elementConnections[d - 1 + (h - 1) * numElements];
						if (connected == 0)
						{
							break;
						}
						count++;
						if (connected < minimum)
						{
							minimum = connected;
						}
						if (connected > maximum)
						{
							maximum = connected;
						}
						sum += connected;
					}
					sortKeys[d - 1] = maximum + minimum;
					sums[d - 1] = sum;
					averages[d - 1] = (double)sums[d - 1] / (double)count;
				}
				int swaps;
				// The first phase sorts by key, then average, until a sort makes no swaps. The
				// second phase sorts by average, then sum, and ends the search when a sort changes
				// nothing.
				if (useFirstSort == 1)
				{
					this.ShellSortInt(order, sortKeys, averages, numElements, out swaps);
					if (swaps == 0)
					{
						useFirstSort = 0;
					}
				}
				else
				{
					this.ShellSortReal(order, sums, averages, numElements, out swaps);
					if (swaps == 0)
					{
						break;
					}
				}
				int newWidth;
				// A narrower front is saved as the best order and resets the counter. Five
				// non-improving rounds in a row end the loop.
				this.ComputeBandWidth(connectivity, order, out newWidth);
				if (newWidth >= frontWidth)
				{
					unchanged++;
				}
				if (newWidth < frontWidth)
				{
					unchanged = 0;
					frontWidth = newWidth;
					for (int m = 1; m <= numElements; m++)
					{
						bestOrder[m - 1] = order[m - 1];
					}
				}
			}
			// Returns the best order seen, which is the input order if no round improved on it.
			for (int m = 1; m <= numElements; m++)
			{
				order[m - 1] = bestOrder[m - 1];
			}
		}

		/// <summary>
		/// Shell sort in ascending key order, with equal keys ordered by smaller secondary first.
		/// Order, keys and secondary move together, and swaps counts the exchanges.
		/// </summary>
		private void ShellSortInt(int[] order, int[] keys, double[] secondary, int count, out int swaps)
		{
			swaps = 0;
			// The number of passes is floor(log2(count)), since 1.4427 is 1/ln 2, and the gap
			// halves each pass. For example, count 10 gives 3 passes with gaps 5, 2 and 1, and
			// count 1 gives no pass.
			int passes = (int)(Math.Log((double)count) * 1.4426950216293335 + 1E-05);
			int gap = count;
			for (int pass = 1; pass <= passes; pass++)
			{
				gap /= 2;
				int last = count - gap;
				for (int i = 1; i <= last; i++)
				{
					int current = i;
					// Gapped insertion: the pair is exchanged and the walk steps back by gap until
					// the pair is in order or the start is passed.
					do
					{
						int other = current + gap;
						if (keys[other - 1] >= keys[current - 1] && (keys[other - 1] != keys[current - 1] || !(secondary[other - 1] < secondary[current - 1])))
						{
							break;
						}
						swaps = swaps + 1;
						int temp = keys[current - 1];
						keys[current - 1] = keys[other - 1];
						keys[other - 1] = temp;
						temp = order[current - 1];
						order[current - 1] = order[other - 1];
						order[other - 1] = temp;
						double tempValue = secondary[current - 1];
						secondary[current - 1] = secondary[other - 1];
						secondary[other - 1] = tempValue;
						current -= gap;
					}
					while (current >= 1);
				}
			}
		}

		/// <summary>
		/// Shell sort in ascending value order, with the same passes and gaps as ShellSortInt. When
		/// two values differ by less than 1e-6, the smaller key goes first.
		/// </summary>
		private void ShellSortReal(int[] order, int[] keys, double[] values, int count, out int swaps)
		{
			swaps = 0;
			int passes = (int)(Math.Log((double)count) * 1.4426950216293335 + 1E-05);
			int gap = count;
			for (int pass = 1; pass <= passes; pass++)
			{
				gap /= 2;
				int last = count - gap;
				for (int i = 1; i <= last; i++)
				{
					int current = i;
					do
					{
						int other = current + gap;
						if (!(values[other - 1] < values[current - 1]) && (!(Math.Abs(values[other - 1] - values[current - 1]) < 1E-06) || keys[other - 1] >= keys[current - 1]))
						{
							break;
						}
						swaps = swaps + 1;
						int temp = keys[current - 1];
						keys[current - 1] = keys[other - 1];
						keys[other - 1] = temp;
						temp = order[current - 1];
						order[current - 1] = order[other - 1];
						order[other - 1] = temp;
						double tempValue = values[current - 1];
						values[current - 1] = values[other - 1];
						values[other - 1] = tempValue;
						current -= gap;
					}
					while (current >= 1);
				}
			}
		}
	}
}
