using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Describes a row of the coefficients matrix.
	/// </summary>
	public class Equation : Geometry.Equation
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int[] rowInversIndicesMap;

		/// <summary>
		/// Equation restrained.
		/// </summary>
		public bool Restrained;

		/// <summary>
		/// Fixed node displacement.
		/// </summary>
		public double FixedDispl;

		/// <summary>
		/// Contained element indexes.
		/// </summary>
		public LinkedList<int> elements;

		/// <summary>
		/// Create a new instance of Equation class.
		/// </summary>
		public Equation()
		{
			Restrained = false;
			elements = new LinkedList<int>();
			Coefficients = new List<Geometry.Coefficient>();
		}

		/// <summary>
		/// Product of the row recorded for a restrained equation (see Process) with the vector x.
		/// </summary>
		public double MultiplyBy(double[] x)
		{
			double sum = 0;
			foreach (Geometry.Coefficient c in Coefficients)
				sum += c.Val * x[c.Pos];
			return sum;
		}

		/// <summary>
		/// Define the equation with the format needed by the solver
		/// </summary>
		public void Process(int rowIndex, int[] indicesMap, double[] rowValues, Entities.FemMesh mesh, int numberOfDimensions, Boolean freeMem, Boolean mass)
		{
			int row = rowIndex;
			HashSet<int> rowItems = new HashSet<int>();

			ProcessColumn(row, indicesMap, rowValues, mesh, numberOfDimensions, rowItems, freeMem, mass);

			// The full row of a restrained equation is recorded before the lower part is dropped.
			if (Restrained)
				foreach (int item in rowItems)
					Coefficients.Add(new Geometry.Coefficient(item, rowValues[indicesMap[item]]));

			// Only the upper triangle, diagonal included, is kept for the solver; the coefficients
			// above still see the full row.
			rowItems.RemoveWhere(item => item < row);

			int[] rowItemsArray = rowItems.ToArray();
			Array.Sort(rowItemsArray);

			int indexOfDiagonalElement = Array.IndexOf(rowItemsArray, row);

			// Entries below the row were removed, so the row's own column sorts first and the
			// packed map starts with the diagonal.
			rowInversIndicesMap = new int[rowItemsArray.Length - indexOfDiagonalElement];
			rowItemsArray.CopyTo(rowInversIndicesMap, indexOfDiagonalElement);
		}

		private void ProcessColumn(int row, int[] indicesMap, double[] rowValues, Entities.FemMesh mesh, int numberOfDimensions, HashSet<int> rowItems, Boolean freeMem, Boolean mass)
		{
			LinkedListNode<int> element = elements.First;

			if (element == null)
				throw (new Eyeshot.EyeshotException("This error type should not exist. It probably depends on the fact that there is a node on the mesh that is not used by any mesh element."));

			while (element != null)
			{
				Element el = mesh.Elements[element.Value];
				int[] conn = el.Connection;

				int numberOfNodes = conn.Length;

				for (int k = 0; k < numberOfNodes; k++)
				{
					int node0 = conn[k];

					for (int d0 = 0; d0 < numberOfDimensions; d0++)
					{
						// Only the element terms whose local row is this global row are summed,
						// one block row per matching node and direction. For example, with 3
						// dimensions, node 4 and direction 1 give row 13.
						if (node0 * numberOfDimensions + d0 == row)
						{
							for (int n = 0; n < numberOfNodes; n++)
							{
								for (int d = 0; d < numberOfDimensions; d++)
								{
									int col = conn[n] * numberOfDimensions + d;
									// Values are summed at the mapped position, while rowItems
									// keeps the unmapped column.
									int ind = indicesMap[col];

									// A map value of -1 leaves that column out of this row
									// entirely.
									if (ind != -1)
									{
										rowItems.Add(col);

										if (mass)
											rowValues[ind] += el.MassMatrix[k * numberOfDimensions + d0, n * numberOfDimensions + d];
										else
											rowValues[ind] += el.StiffnessMatrix[k * numberOfDimensions + d0, n * numberOfDimensions + d];
										
									}
								}
							}
						}
					}
				}

				if (freeMem)
					if (row >= el.maxConn * numberOfDimensions + numberOfDimensions - 1)
						el.ReleaseStiffnessMatrix();

				element = element.Next;
			}

			if (mass)
				elements = null; // load should be computed first
		}

        /// <summary>
        /// Compress the equations for the solver.
        /// </summary>
        /// <param name="J">Column indices.</param>
        /// <param name="A">Values of the matrix.</param>
        /// <param name="equations">Equations on the rows.</param>
        /// <param name="b">Right hand side vector.</param>
        /// <param name="zeroOnDiagonal">True if on the diagonal there's a zero.</param>
        public void Compress(int index, int[] indicesMap, double[] rowValues, List<int> J, List<double> A, Equation[] equations, double[] b,
		  ref Boolean zeroOnDiagonal)
		{
			int i;
			double value = rowValues[index];

			// The flag is sticky: once any diagonal is zero it stays true across calls.
			if (!zeroOnDiagonal && value == 0)
				zeroOnDiagonal = true;

			if (Restrained)
			{
				// A restrained row keeps only its diagonal, and the right-hand side becomes
				// diagonal times the fixed displacement, which enforces that displacement.
				A.Add(value);
				J.Add(index);
				b[index] = value * FixedDispl;

				// The loop starts at 1 to skip the diagonal, which is the first map entry. The
				// fixed value is moved into the right-hand side of each free row coupled to it.
				for (i = 1; i < rowInversIndicesMap.Length; i++)
				{
					int col = rowInversIndicesMap[i];

					if (!equations[col].Restrained)
						b[col] -= rowValues[indicesMap[col]] * FixedDispl;
				}
			}
			else
			{
				foreach (int col in rowInversIndicesMap)
				{
					int ii = indicesMap[col];
					double val = rowValues[ii];

					A.Add(val);
					J.Add(ii);
				}
			}

			// The map is released after packing, so each Compress must follow its own Process.
			rowInversIndicesMap = null;
		}

		/// <summary>
		/// Define the equation with the format needed by the solver
		/// </summary>
		public void Process(int rowIndex, double[] rowValues, Entities.FemMesh mesh, int numberOfDimensions, Boolean freeMem)
		{
			int row = rowIndex;
			HashSet<int> rowItems = new HashSet<int>();

			ProcessColumn(row, rowValues, mesh, numberOfDimensions, rowItems, freeMem);

			if (Restrained)
				foreach (int item in rowItems)
					Coefficients.Add(new Geometry.Coefficient(item, rowValues[item]));

			// Only the upper triangle is kept, after the coefficients of a restrained row have
			// been recorded.
			rowItems.RemoveWhere(item => item < row);

			int[] rowItemsArray = rowItems.ToArray();
			Array.Sort(rowItemsArray);

			int indexOfDiagonalElement = Array.IndexOf(rowItemsArray, row);

			// The row's own column sorts first, since smaller columns were removed.
			rowInversIndicesMap = new int[rowItemsArray.Length - indexOfDiagonalElement];
			rowItemsArray.CopyTo(rowInversIndicesMap, indexOfDiagonalElement);
		}

		private void ProcessColumn(int row, double[] rowValues, Entities.FemMesh mesh, int numberOfDimensions, HashSet<int> rowItems, Boolean freeMem)
		{
			LinkedListNode<int> element = elements.First;

			if (element == null)
				throw (new Eyeshot.EyeshotException("This error type should not exist. It probably depends on the fact that there is a node on the mesh that is not used by any mesh element."));

			while (element != null)
			{
				Element el = mesh.Elements[element.Value];
				int[] conn = el.Connection;

				int numberOfNodes = conn.Length;

				for (int k = 0; k < numberOfNodes; k++)
				{
					int node0 = conn[k];

					for (int d0 = 0; d0 < numberOfDimensions; d0++)
					{
						if (node0 * numberOfDimensions + d0 == row)
						{
							for (int n = 0; n < numberOfNodes; n++)
							{
								for (int d = 0; d < numberOfDimensions; d++)
								{
									int col = conn[n] * numberOfDimensions + d;

									rowItems.Add(col);
									// Here columns are not remapped, so rowValues is indexed by
									// the global column.
									rowValues[col] += el.StiffnessMatrix[k * numberOfDimensions + d0, n * numberOfDimensions + d];
								}
							}
						}
					}
				}

				if (freeMem)
					if (row >= el.maxConn * numberOfDimensions + numberOfDimensions - 1)
						el.ReleaseStiffnessMatrix();

				element = element.Next;
			}
		}

		/// <summary>
		/// Compress the equations for the solver.
		/// </summary>
		/// <param name="J">Column indices.</param>
		/// <param name="A">Values of the matrix.</param>
		/// <param name="equations">Equations on the rows.</param>
		/// <param name="b">Right hand side vector.</param>
		/// <param name="zeroOnDiagonal">True if on the diagonal there's a zero.</param>
		public void Compress(int index, double[] rowValues, List<int> J, List<double> A, Equation[] equations, double[] b,
		  ref Boolean zeroOnDiagonal)
		{
			int i;
			double value = rowValues[index];

			if (!zeroOnDiagonal && value == 0)
				zeroOnDiagonal = true;

			if (Restrained)
			{
				A.Add(value);
				J.Add(index);
				b[index] = value * FixedDispl;

				// The loop starts at 1 to skip the diagonal, and the fixed displacement is moved
				// into the right-hand side of each free coupled row.
				for (i = 1; i < rowInversIndicesMap.Length; i++)
				{
					int col = rowInversIndicesMap[i];

					if (!equations[col].Restrained)
						b[col] -= rowValues[col] * FixedDispl;
				}
			}
			else
			{
				// The map is in ascending column order starting at the diagonal, so A and J are
				// filled row by row in sorted order.
				foreach (int col in rowInversIndicesMap)
				{
					double val = rowValues[col];
					Equation currEqn = equations[col];

					// A restrained column is not stored. Its known displacement is moved into this
					// row's right-hand side instead.
					if (currEqn.Restrained)
						b[index] -= val * currEqn.FixedDispl;
					else
					{
						A.Add(val);
						J.Add(col);
					}
				}
			}

			// The map is released after packing, so each Compress must follow its own Process.
			rowInversIndicesMap = null;
		}
	}
}
