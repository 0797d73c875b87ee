/*
 * Runs a linear static finite element analysis on a background worker. After preprocessing it
 * builds one equation per degree of freedom and marks restrained ones with their fixed
 * displacement. It sums element nodal loads into a global load vector and records which elements
 * touch each equation. The equations are then compressed row by row, in parallel, into a sparse
 * system of row starts, column indices and values that a conjugate gradient solver works on; the
 * method is chosen by a flag any row may set. The solution feeds reaction forces at restrained
 * degrees of freedom and then post-processing, with progress and cancellation checked while
 * populating and solving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Geometry;
using System.Diagnostics;
using System.Threading.Tasks;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Fem
{
    /// <summary>
    /// Solves a linear static analysis.
    /// </summary>
    public partial class Solver : SolverBase
    {
        string solvingPopulatingText = "Calculating element stiffness matrix contributions...";
        string solvingEquationsText = "Solving linear equations...";
        /// <summary>
        /// Passed to the conjugate gradient solver, which stops once the squared residual measure
        /// falls below tolerance squared times its starting value; with 0.000001 that is a
        /// reduction by a factor of 1e12.
        /// </summary>
        readonly double cgTolerance = 0.000001;

        /// <summary>
        /// Creates a solver for the given finite element mesh.
        /// </summary>
        public Solver(FemMesh mesh)
        {
            femMesh = mesh;
        }

        /// <summary>Solves linear equations with the given tolerance.</summary>
        /// <param name="mesh">The finite element mesh.</param>
        /// <param name="tol">The user-supplied tolerance.</param>
        public Solver(FemMesh mesh, double tol)
        {
            femMesh = mesh;
            // A readonly field may still be assigned in a constructor, so this replaces the
            // 0.000001 default.
            cgTolerance = tol;
        }

        /// <summary>
        /// Gets or sets the progress text displayed while calculating element stiffness matrix contributions.
        /// </summary>
        public string SolvingPopulatingText
        {
            get { return solvingPopulatingText; }
            set { solvingPopulatingText = value; }
        }

        /// <summary>
        /// Gets or sets the progress text displayed while solving linear equations.
        /// </summary>
        public string SolvingEquationsText
        {
            get { return solvingEquationsText; }
            set { solvingEquationsText = value; }
        }

        /// <summary>
        /// Implements the BackgroundWorker DoWork event handler.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            #region Preprocessing

            int maxNodeNum;
            int totalNumberOfEquations;
            bool solveDisplacements;
            elementType physicalType;

            // A true result ends the run before any equation is built.
            if (PreProcessing(worker, doWorkEventArgs, out maxNodeNum, out totalNumberOfEquations, out solveDisplacements, out physicalType))
                return;

            #endregion

            #region Setup initial equations

            // Equations are indexed by node number times the degrees of freedom per node plus the
            // component, so node 5 with 3 degrees of freedom owns equations 15, 16 and 17.
            Equation[] equations = new Equation[totalNumberOfEquations];
            for (int i = 0; i < totalNumberOfEquations; i++)
                equations[i] = new Equation();

            for (int j = 0; j <= maxNodeNum; j++)
            {
                Node node = (Node)femMesh.Vertices[j];

                if (node.Restrained)
                {
                    if (node.Restraints[0])
                    {
                        equations[j * numberOfDegreesOfFreedom].Restrained = true;
                        equations[j * numberOfDegreesOfFreedom].FixedDispl = node.Displacement[0];
                    }

                    if (node.Restraints[1])
                    {
                        equations[j * numberOfDegreesOfFreedom + 1].Restrained = true;
                        equations[j * numberOfDegreesOfFreedom + 1].FixedDispl = node.Displacement[1];
                    }

                    // The third translation restraint is only read in three dimensions.
                    if (numberOfDimensions > 2 && node.Restraints[2])
                    {
                        equations[j * numberOfDegreesOfFreedom + 2].Restrained = true;
                        equations[j * numberOfDegreesOfFreedom + 2].FixedDispl = node.Displacement[2];
                    }
                }

                if (isBeamStudy)
                {
                    NodeBeam nb = (NodeBeam)node;
                    if (nb.RotationRestrained)
                    {
                        // A 2D beam has three degrees of freedom per node with its single rotation
                        // at offset 2; a 3D beam places its three rotations after the
                        // translations, at offsets 3 to 5.
                        if (numberOfDegreesOfFreedom == 3) // 2d beam
                        {
                            if (nb.rotationRestraints[0])
                            {
                                equations[j * numberOfDegreesOfFreedom + 2].Restrained = true;
                                equations[j * numberOfDegreesOfFreedom + 2].FixedDispl = nb.rotationDisplacement[0];
                            }
                        }
                        else // 3d beam
                        {
                            if (nb.rotationRestraints[0])
                            {
                                equations[j * numberOfDegreesOfFreedom + 3].Restrained = true;
                                equations[j * numberOfDegreesOfFreedom + 3].FixedDispl = nb.rotationDisplacement[0];
                            }

                            if (nb.rotationRestraints[1])
                            {
                                equations[j * numberOfDegreesOfFreedom + 4].Restrained = true;
                                equations[j * numberOfDegreesOfFreedom + 4].FixedDispl = nb.rotationDisplacement[1];
                            }

                            if (nb.rotationRestraints[2])
                            {
                                equations[j * numberOfDegreesOfFreedom + 5].Restrained = true;
                                equations[j * numberOfDegreesOfFreedom + 5].FixedDispl = nb.rotationDisplacement[2];
                            }
                        }
                    }
                }
            }

            // fill load vector with nodal loads
            double[] loadVector = new double[totalNumberOfEquations];

            for (int i = 0; i < femMesh.Elements.Length; i++)
            {
                Element e = (Element)femMesh.Elements[i];

                // Joint2D elements add no nodal load but are still tied to the equations of their
                // nodes below.
                if (!(e is Joint2D))
                {
                    // add increase nodal load                 
                    for (int j = 0; j < e.NumberOfNodes * numberOfDegreesOfFreedom; j++)
                    {
                        // Local index j maps to local node j / dof and component j % dof; with 3
                        // degrees of freedom, j = 4 is component 1 of local node 1, so if that
                        // node is global node 7 the load goes to equation 22.
                        int globalIndex = e.Connection[j / numberOfDegreesOfFreedom] * numberOfDegreesOfFreedom + (j % numberOfDegreesOfFreedom);
                        loadVector[globalIndex] += e.load[j];
                    }
                }

                // Every element is recorded on each equation of each of its nodes, including
                // Joint2D elements.
                for (int j = 0; j < e.NumberOfNodes; j++)
                {
                    int globalIndex = e.Connection[j] * numberOfDegreesOfFreedom;

                    for (int k = 0; k < numberOfDegreesOfFreedom; k++)
                    {
                        int eqnNo = globalIndex + k;
                        ImposeElementToEquation(equations, eqnNo, i);
                    }
                }
            }

            #endregion

            #region Populating Linear System

            // Compressed row storage: row i occupies positions startAt[i] up to startAt[i + 1] in
            // colNo and sysMatrix, so the array needs one extra slot for the end of the last row.
            int[] startAt = new int[totalNumberOfEquations + 1];
            List<int> colNo = new List<int>(totalNumberOfEquations);
            List<double> sysMatrix = new List<double>(totalNumberOfEquations);

            // Any row may set this flag while populating; when set, the solve uses the method
            // without diagonal preconditioning.
            bool isSymmetric = false;
            // This array receives the solution: it is the solver's result vector, starting at
            // zero, and later feeds the reactions and post-processing.
            double[] diagValues = new double[totalNumberOfEquations];

            if (!PopulateMultiThread(totalNumberOfEquations, startAt, colNo, sysMatrix, loadVector, equations, worker, doWorkEventArgs, ref isSymmetric))
                return;

            // Closes the last row; the solver also derives the equation count as startAt.Length
            // minus one.
            startAt[totalNumberOfEquations] = sysMatrix.Count;

            #endregion

            #region Solving linear system

            ConjugateGradient preconGrad = new ConjugateGradient(startAt, colNo, sysMatrix, loadVector, diagValues, cgTolerance);

            int iterations;
            // The non-symmetric path inverts the first stored value of each row and throws if it
            // is zero, while the symmetric path does no such division.
            if (isSymmetric)
                femMesh._converged = preconGrad.PreconGradEbeSymmetric(this, solvingEquationsText, worker, doWorkEventArgs, out iterations);
            else
                femMesh._converged = preconGrad.PreconGradEbeNonSymmetric(this, solvingEquationsText, worker, doWorkEventArgs, out iterations);

            // The converged flag is false when the solver reached its limit of one iteration per
            // equation or was cancelled.
            femMesh._iterations = iterations;

            #endregion

            for (int i = 0; i < totalNumberOfEquations; i++)
            {
                // Reactions are only computed for restrained equations, at node i / dof and
                // component i % dof.
                if (equations[i].Restrained)
                {
                    Node n = (Node)femMesh.Vertices[i / numberOfDegreesOfFreedom];

                    // Allocated once per node, so later restrained components of the same node
                    // reuse the same array.
                    if (n.Reactions == null)
                    {
                        n.Reactions = new double[numberOfDegreesOfFreedom];
                    }

                    // The equation's result for the solved vector; thermal nodal loads at this
                    // degree of freedom are subtracted below when solving displacements.
                    double element = equations[i].MultiplyBy(diagValues);
                    double temperatureValue = 0;

                    if (solveDisplacements)
                    {
                        for (int j = 0; j < femMesh.Elements.Length; j++)
                        {
                            Element e = (Element)femMesh.Elements[j];

                            // Scans every element's connectivity for this node, so the cost grows
                            // with the number of elements times the number of restrained
                            // equations.
                            for (int k = 0; k < e.Connection.Length; k++)
                            {
                                if (e.Connection[k] == i / numberOfDegreesOfFreedom)
                                    temperatureValue += e.tLoad[k * femMesh.NumberOfDegreesOfFreedom + (i % numberOfDegreesOfFreedom)];
                            }
                        }
                    }
                    n.Reactions[i % numberOfDegreesOfFreedom] = element - temperatureValue;
                }
            }

            PostProcessing(worker, doWorkEventArgs, diagValues, solveDisplacements, physicalType);
        }

        /// <summary>
        /// Computes the matrix row of each equation and stores it in compressed
        /// form as two lists: column indices and non-zero values.
        /// </summary>
        private bool PopulateLinearSystem(int totalNumberOfEquations, int[] startAt, List<int> colNo, List<double> matrix, double[] loadVector,
            Equation[] equations, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, ref bool isSymmetric)
        {
            // One reusable dense row buffer, cleared before each equation so Process and Compress
            // see only the current row's entries.
            double[] tempRow = new double[totalNumberOfEquations];

            for (int i = 0; i < totalNumberOfEquations; i++)
            {
                // clear tempRow
                Array.Clear(tempRow, 0, totalNumberOfEquations);

                equations[i].Process(i, tempRow, femMesh, numberOfDegreesOfFreedom, true);
                
                // A zero diagonal sets the flag, which sends the solve to the method that does not
                // divide by the diagonal.
                if (!isSymmetric)
                {
                    if (tempRow[i] == 0)
                    {
                        // If the diagonal is 0, there can be no SPD matrices.
                        isSymmetric = true;
                    }
                }

                int startCount = matrix.Count;
                // The row begins where the previous rows ended, because Compress appends this
                // row's entries to the shared lists.
                startAt[i] = startCount;

                equations[i].Compress(i, tempRow, colNo, matrix, equations, loadVector, ref isSymmetric);

                UpdateProgress(i, totalNumberOfEquations, solvingPopulatingText, worker, false);
                if (Cancelled(worker, doWorkEventArgs)) return false;
            }

            return true;
        }

        /// <summary>
        /// The multi-threaded version of PopulateLinearSystem
        /// </summary>
        private bool PopulateMultiThread(int totalNumberOfEquations, int[] startAt, List<int> colNo, List<double> matrix, double[] loadVector,
            Equation[] equations, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, ref bool isSymmetric)
        {
            // Splits the equations into contiguous ranges from lowBounds[k] up to upBounds[k], one
            // per worker.
            int cpu = UtilityEx.GetCpuCount(totalNumberOfEquations, out int[] lowBounds, out int[] upBounds);

            // Each worker owns its own dense row buffer, so concurrent rows never overwrite each
            // other.
            double[][] tempRow = new double[cpu][];
            for (int i = 0; i < cpu; i++)
                tempRow[i] = new double[totalNumberOfEquations];

            // Current row of each worker, kept in a shared array so GetProgress can estimate
            // overall completion.
            int[] index = new int[cpu];

            // One flag per worker avoids concurrent writes to the single ref flag; the flags are
            // OR-ed after the loop.
            bool[] symmetric = new bool[cpu];

            // Per-row output lists written only by the worker that owns that row, then joined in
            // row order so the layout matches the sequential version.
            List<int>[] colNums = new List<int>[totalNumberOfEquations];
            List<double>[] cols = new List<double>[totalNumberOfEquations];

            bool result = true;
            Parallel.For(0, cpu, (k, state) => {

                Array.Clear(tempRow[k], 0, totalNumberOfEquations);

                index[k] = lowBounds[k];
                while (index[k] < upBounds[k])
                {
                    int i = index[k];

                    Array.Clear(tempRow[k], 0, totalNumberOfEquations);

                    colNums[i] = new List<int>();
                    cols[i] = new List<double>();

                    equations[i].Process(i, tempRow[k], femMesh, numberOfDegreesOfFreedom, false);

                    equations[i].Compress(i, tempRow[k], colNums[i], cols[i], equations, loadVector, ref symmetric[k]);

                    int progress = Utility.GetProgress(index, lowBounds, cpu);// progress based on % of completion for each thread
                    UpdateProgress(progress, totalNumberOfEquations, solvingPopulatingText, worker, false);
                    // Marks the run as failed and asks Parallel.For to schedule no further
                    // workers.
                    if (Cancelled(worker, doWorkEventArgs))
                    {
                        result = false;
                        state.Stop();
                    }

                    index[k]++;
                }
                
            });

            UpdateProgressTo100(solvingPopulatingText, worker);
            // Runs after all workers are done, whether or not populating finished.
            foreach (Element e in this.femMesh.Elements)
            {
                e.CleanRestraintsAndLoads();
            }

            // One flagged row is enough to switch the whole system to the method without
            // preconditioning.
            foreach (bool value in symmetric)
            {
                if (value)
                {
                    isSymmetric = true;
                    break;
                }
            }

            // Rows are appended in order, so startAt[i] is the running count before row i; the
            // closing entry is written by the caller.
            if (result)
            {
                // combine all the results
                for (int i = 0; i < totalNumberOfEquations; i++)
                {
                    int startCount = matrix.Count;
                    startAt[i] = startCount;

                    matrix.AddRange(cols[i]);
                    colNo.AddRange(colNums[i]);
                }

                return true;
            }

            return false;
        }
        
        void ImposeElementToEquation(Equation[] equations, int pos, int elementId)
        {
            // Elements are appended in the order they are visited, so each equation lists its
            // elements by rising element index.
            equations[pos].elements.AddLast(elementId);
        }
    }
}
