/*
 * Assembles and solves the linear system of a finite element mesh, then derives nodal reactions.
 * DoWork first marks restrained degrees of freedom on one Equation per global degree of freedom,
 * sums element loads into the right-hand side, and lists on each Equation the elements that touch
 * it. PopulateMatrixInParallel then turns those equations into a symmetric compressed-row matrix
 * and reports whether a zero diagonal was met. The nested ConjugateGradientSolver solves that
 * matrix into the displacement vector, with Jacobi preconditioning unless that flag was set.
 * DoWork then computes reactions and calls PostProcessing, reporting progress and checking for
 * cancellation through the BackgroundWorker at each stage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace devDept.Eyeshot.Fem
{
    /// <summary>Handles all the calculations needed to conduct a <see cref="FemMesh"/> analysis.</summary>
    public class Solver : SolverBase
    {
        #region Constructors
        /// <summary>Initializes a new instance of the <see cref="Solver"/> class.</summary>
        /// <param name="mesh"><see cref="FemMesh"/>.</param>
        public Solver(Entities.FemMesh mesh) { femMesh = mesh; }

        /// <summary>Initializes a new instance of the <see cref="Solver"/> class.</summary>
        /// <param name="mesh"><see cref="FemMesh"/>.</param>
        /// <param name="tol">Gradient tolerance. Defaults to 1.0e-6.</param>
        public Solver(Entities.FemMesh mesh, double tol)
        {
            // The tolerance goes into the readonly field, replacing its 1.0e-6 default, and later
            // becomes the relative residual tolerance of the conjugate gradient solve.
            femMesh = mesh;
            gradientTol = tol;
        }
        #endregion

        #region Properties       
        /// <summary>Text that will be shown in progress bar while matrix is being populated.</summary>        
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string solvingPopulatingText = "Solving equation system...";
        /// <summary>Multilanguage support. Gets or sets solving populating text.</summary>
        public string SolvingPopulatingText
        {
            // Read for every progress update while matrix rows are assembled; both progress texts
            // default to the same string.
            get { return solvingPopulatingText; }
            set { solvingPopulatingText = value; }
        }

        /// <summary>Text that will be shown in progress bar while equation system is being solved.</summary>    
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string solvingEquationsText = "Solving equation system...";
        /// <summary>Multilanguage support. Gets or sets solving equations text.</summary>
        public string SolvingEquationsText
        {
            // Read when DoWork starts the solve stage, so a new value has to be set before that
            // point to show up.
            get { return solvingEquationsText; }
            set { solvingEquationsText = value; }
        }

        /// <summary>Gradient tolerance.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        readonly double gradientTol = 1.0e-6;
        #endregion        

        #region Methods       
        /// <summary>Method called by BackgroundWorker when solver runs in a thread.</summary>
        /// <param name="worker"><see cref="System.ComponentModel.BackgroundWorker"/> object.</param>
        /// <param name="doWorkEventArgs"><see cref="System.ComponentModel.DoWorkEventArgs"/>Event arguments.</param>
        protected internal override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {

            #region I initialize variables that will be used afterwards
            // DoWork runs the analysis in five stages. It returns early without results when
            // PreProcessing asks for it or when matrix population is cancelled. A cancelled solve
            // still stores the convergence flag and iteration count and goes on to reactions and
            // PostProcessing.
            int ndofs;
            if (PreProcessing(worker, doWorkEventArgs, out int numberOfNodes, out ndofs, out bool isBeamStudy, out devDept.Graphics.elementType elemType)) return;
            // One Equation per global degree of freedom, so every global index built below has to
            // stay under ndofs.
            Equation[] eqSystemMatrix = new Equation[ndofs];
            for (int k = 0; k < ndofs; k++)
                eqSystemMatrix[k] = new Equation();
            #endregion

            #region I loop through nodes for restraints

            // Node nn owns the equations starting at nn*numberOfDegreesOfFreedom, one per
            // component; with 3 per node, node 4 covers equations 12, 13 and 14. Restrained
            // equations keep their prescribed value in FixedDispl.
            for (int nn = 0; nn <= numberOfNodes; nn++)
            {
                Node n = (Node)femMesh.nodes[nn];
                if (n.Restrained)
                {
                    if (n.Restraints[0]) // x displ
                    {
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom].Restrained = true;
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom].FixedDispl = n.Displacement[0];
                    }
                    if (n.Restraints[1]) // y displ
                    {
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom + 1].Restrained = true;
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom + 1].FixedDispl = n.Displacement[1];
                    }
                    // The z component exists only when the mesh has more than two dimensions, so
                    // 2D meshes never read Restraints[2].
                    if (numberOfDimensions > 2 && n.Restraints[2]) // z displ
                    {
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom + 2].Restrained = true;
                        eqSystemMatrix[nn * numberOfDegreesOfFreedom + 2].FixedDispl = n.Displacement[2];
                    }
                }
                if (isBeamStudy)
                {
                    NodeBeam nBeam = (NodeBeam)n;
                    if (nBeam.RotationRestrained) // I apply fixed displacements
                    {
                        // With three degrees of freedom per node (x, y and one rotation) the
                        // rotation sits in slot 2; otherwise the three rotations take slots 3 to 5
                        // after the three displacements.
                        if (numberOfDegreesOfFreedom == 3) // z rot
                        {
                            if (nBeam.rotationRestraints[0])
                            {
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 2].Restrained = true;
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 2].FixedDispl = nBeam.rotationDisplacement[0];
                            }
                        }
                        else
                        {
                            if (nBeam.rotationRestraints[0])
                            {
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 3].Restrained = true;
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 3].FixedDispl = nBeam.rotationDisplacement[0];
                            }

                            if (nBeam.rotationRestraints[1])
                            {
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 4].Restrained = true;
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 4].FixedDispl = nBeam.rotationDisplacement[1];
                            }

                            if (nBeam.rotationRestraints[2])
                            {
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 5].Restrained = true;
                                eqSystemMatrix[nn * numberOfDegreesOfFreedom + 5].FixedDispl = nBeam.rotationDisplacement[2];
                            }
                        }
                    }
                }
            }
            #endregion

            #region II I create the RHS matrix
            
            double[] systemRHS = new double[ndofs];
            for (int cont1 = 0; cont1 < femMesh.elements.Length; cont1++)
            {
                #region I add the element body forces to the system loads
                Element currE = femMesh.elements[cont1];
                // Joint2D elements add no load here, but they are still registered on their
                // equations below.
                if (!(currE is Joint2D))
                {
                    for (int cont2 = 0; cont2 < numberOfDegreesOfFreedom * currE.NumberOfNodes; cont2++)
                    {
                        // Local degree cont2 splits into local node cont2 / dof and component
                        // cont2 % dof. With 2 per node, cont2 = 5 is component 1 of local node 2,
                        // and if Connection[2] is 7 the load lands in row 15. Loads from elements
                        // sharing a node add up.
                        int globalIndex = currE.Connection[cont2 / numberOfDegreesOfFreedom] * numberOfDegreesOfFreedom + cont2 % numberOfDegreesOfFreedom;
                        systemRHS[globalIndex] += currE.load[cont2];
                    }
                }
                #endregion

                #region I set all the equation objects for each degree of freedom
                // Every equation records which elements touch its degree of freedom, so its row
                // can later be built from just those elements.
                for (int cnt2 = 0; cnt2 < currE.NumberOfNodes; cnt2++)
                {
                    int n = currE.Connection[cnt2] * numberOfDegreesOfFreedom;
                    for (int cnt3 = 0; cnt3 < numberOfDegreesOfFreedom; cnt3++)
                    {
                        int totalIndex = n + cnt3;
                        AddEquationElementForDof(eqSystemMatrix, totalIndex, cont1);
                    }
                }
                #endregion
            }
            #endregion

            #region III I Set CRS form
            // ia gets ndofs+1 entries: ia[r] is where row r begins in ja and a1, and the final
            // slot closes the last row.
            int[] ia = new int[ndofs + 1];
            List<int> ja = new List<int>(ndofs);  // NOTE: number of elements is not known
            List<double> a1 = new List<double>(ndofs);


            bool nonPositiveOnDiagonal = false;

            // Returns false only when cancelled, and DoWork then leaves without solving.
            if (!PopulateMatrixInParallel(ndofs, ia, ja, a1, systemRHS, eqSystemMatrix, worker, doWorkEventArgs, ref nonPositiveOnDiagonal))
                return;

            // This closing offset gives the last row its end; rows holding 3 and 2 entries give ia
            // = {0, 3, 5}.
            ia[ndofs] = a1.Count; // important step
            #endregion

            #region IV I Solve
            // psi starts at zero and the solver adds into it, so it serves as both the starting
            // guess and the computed displacements.
            double[] psi = new double[ndofs];
            ConjugateGradientSolver cgSolver = new ConjugateGradientSolver(ia, ja, a1, systemRHS, psi, gradientTol);
            int iterations;

            // The Jacobi preconditioner divides by each diagonal entry, so a flagged zero diagonal
            // selects the plain method instead.
            femMesh._converged = nonPositiveOnDiagonal ? cgSolver.SolveConjugateGradient(this, solvingEquationsText, worker, doWorkEventArgs, out iterations) : cgSolver.SolvePreconditionedConjugateGradient(this, solvingEquationsText, worker, doWorkEventArgs, out iterations);
            femMesh._iterations = iterations;
            #endregion

            #region V - Solver ends, results are calculated
            // Only restrained equations get reactions. k / numberOfDegreesOfFreedom gives the node
            // and k % numberOfDegreesOfFreedom the component; with 3 per node, k = 10 is component
            // 1 of node 3.
            for (int k = 0; k < ndofs; k++)
                if (eqSystemMatrix[k].Restrained)
                {
                    Node n = (Node)femMesh.nodes[k / numberOfDegreesOfFreedom];
                    // Created at a node's first restrained component and reused for its others.
                    if (n.Reactions == null) n.Reactions = new double[numberOfDegreesOfFreedom];
                    // v is the equation's MultiplyBy result on the solved displacements. For beam
                    // studies, the tLoad entries of every element attached to this node at this
                    // component are summed and subtracted from it.
                    double v = eqSystemMatrix[k].MultiplyBy(psi), tLoadValue = 0.0;
                    if (isBeamStudy)
                    {
                        for (int cont1 = 0; cont1 < femMesh.elements.Length; cont1++)
                        {
                            Element currE = femMesh.elements[cont1];
                            for (int cont2 = 0; cont2 < currE.Connection.Length; cont2++)
                                if (currE.Connection[cont2] == k / numberOfDegreesOfFreedom)
                                    tLoadValue += currE.tLoad[cont2 * femMesh.NumberOfDegreesOfFreedom + (k % numberOfDegreesOfFreedom)];
                        }
                    }
                    n.Reactions[k % numberOfDegreesOfFreedom] = v - tLoadValue;
                }

            // PostProcessing receives the displacements together with the beam flag and element
            // type obtained from PreProcessing.
            PostProcessing(worker, doWorkEventArgs, psi, isBeamStudy, elemType);
            #endregion
        }
        /// <summary>
        /// Serial form of row assembly, writing each row straight into ja and a1. The products
        /// array is cleared before each row so values from the previous row cannot leak in. It
        /// returns false as soon as the worker is cancelled, leaving ia only partly filled.
        /// </summary>
        bool PopulateMatrix(int numberOfEquations, int[] ia, List<int> ja, List<double> a1, double[] systemRHS, Equation[] eqSystemMatrix, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs, ref bool nonPositiveOnDiagonal)
        {
            double[] arrayOfProducts = new double[numberOfEquations];
            for (int cont = 0; cont < numberOfEquations; cont++)
            {
                Array.Clear(arrayOfProducts, 0, numberOfEquations);
                eqSystemMatrix[cont].Process(cont, arrayOfProducts, femMesh, numberOfDegreesOfFreedom, eqSystemMatrix, ja, a1, true, systemRHS);
                // A zero product in the row's own column sets the flag; once set, it is never
                // cleared.
                if (!nonPositiveOnDiagonal && arrayOfProducts[cont] == 0) nonPositiveOnDiagonal = true;

                int numOfElementsInA = a1.Count;
                ia[cont] = numOfElementsInA; // important step

                eqSystemMatrix[cont].Compress(cont, arrayOfProducts, ja, a1, eqSystemMatrix, systemRHS, ref nonPositiveOnDiagonal);

                UpdateProgress(cont, numberOfEquations, solvingPopulatingText, worker, false);
                if (Cancelled(worker, doWorkEventArgs))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// GetCpuCount splits the rows into per-CPU ranges from initIndex to endIndex. Each
        /// partition writes only to its own scratch array, its own flag slot and the per-row lists
        /// of the rows it owns, so no shared list is appended from two threads. The rows are
        /// afterwards joined in order into ja and a1.
        /// </summary>
        bool PopulateMatrixInParallel(int numberOfEquations, int[] ia, List<int> ja, List<double> a1, double[] systemRHS, Equation[] eqSystemMatrix, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs, ref bool nonPositiveOnDiagonal)
        {
            int[] initIndex;
            int[] endIndex;

            int cpuCount = devDept.Geometry.UtilityEx.GetCpuCount(numberOfEquations, out initIndex, out endIndex);
            int[] progressArray = new int[cpuCount];
            bool[] npArray = new bool[cpuCount];

            double[][] perCPUarrayOfProducts = new double[cpuCount][];
            for (int i = 0; i < cpuCount; i++)
                perCPUarrayOfProducts[i] = new double[numberOfEquations];

            // One list pair per row, so the final compressed-row order is row order no matter
            // which thread finishes first.
            List<int>[] jaTemp = new List<int>[numberOfEquations];
            List<double>[] a1Temp = new List<double>[numberOfEquations];

            bool success = true;

            Parallel.For(0, cpuCount, (cpuIndex, loopState) =>
            {
                // each thread has its own array
                Array.Clear(perCPUarrayOfProducts[cpuIndex], 0, numberOfEquations);

                // progressArray holds each partition's current row, and GetProgress reads all of
                // them to report overall progress.
                progressArray[cpuIndex] = initIndex[cpuIndex];

                while (progressArray[cpuIndex] < endIndex[cpuIndex])
                {
                    int cont = progressArray[cpuIndex];
                    // Cleared per row so the previous row's products do not carry over.
                    Array.Clear(perCPUarrayOfProducts[cpuIndex], 0, numberOfEquations);

                    jaTemp[cont] = new List<int>();
                    a1Temp[cont] = new List<double>();
                    eqSystemMatrix[cont].Process(cont, perCPUarrayOfProducts[cpuIndex], femMesh, numberOfDegreesOfFreedom, eqSystemMatrix, jaTemp[cont], a1Temp[cont], false, systemRHS);
                    eqSystemMatrix[cont].Compress(cont, perCPUarrayOfProducts[cpuIndex], jaTemp[cont], a1Temp[cont], eqSystemMatrix, systemRHS, ref npArray[cpuIndex]);

                    int totalProgress = devDept.Geometry.Utility.GetProgress(progressArray, initIndex, cpuCount);

                    UpdateProgress(totalProgress, numberOfEquations, solvingPopulatingText, worker, false);
                    // On cancel, the failure is recorded and the loop is told to stop; the early
                    // return below then discards the partial rows.
                    if (Cancelled(worker, doWorkEventArgs))
                    {
                        success = false;
                        loopState.Stop();
                    }

                    progressArray[cpuIndex]++;
                }
            });
            UpdateProgressTo100(solvingPopulatingText, worker);

            // Runs before the cancellation check, so every element's cached data is cleared on
            // both outcomes.
            foreach (var elem in femMesh.Elements)
                elem.ClearCachedKe();

            // Merges the per-partition flags into the caller's flag; any single true sets it.
            foreach (var nonPositiveOnDiag in npArray)
            {
                if (nonPositiveOnDiag)
                {
                    nonPositiveOnDiagonal = true;
                    break;
                }
            }

            if (!success)
                return false;

            // Concatenates the row lists in row order, recording each row's start. Rows of 3 and 2
            // entries give starts 0 and 3, and DoWork then adds the closing 5.
            for (int cnt = 0; cnt < numberOfEquations; cnt++)
            {
                int numOfElementsInA = a1.Count;
                ia[cnt] = numOfElementsInA; // important step

                a1.AddRange(a1Temp[cnt]);
                ja.AddRange(jaTemp[cnt]);
            }
            return success;
        }

        /// <summary>
        /// An element is appended once for each of its node slots that maps to this index.
        /// </summary>
        void AddEquationElementForDof(Equation[] EqSysMatrix, int totalIndex, int element)
        {
            EqSysMatrix[totalIndex].elements.AddLast(element);
        }
        #endregion

        #region Nested type: ConjugateGradientSolver
        /// <summary>
        /// Conjugate gradient solver for a symmetric matrix in the compressed-row layout built
        /// above. It reads ia, ja, a and systemRHS and accumulates the answer into psi in place.
        /// The solve methods read ia.Length directly, so they need the six-argument constructor.
        /// </summary>
        internal sealed class ConjugateGradientSolver
        {
            #region Properties
            int[] ia;
            List<int> ja;
            List<double> a;
            double[] systemRHS;
            double[] psi;
            /// <summary>
            /// Relative tolerance: the solve loops stop once the squared residual measure falls to
            /// epsilon squared times its starting value.
            /// </summary>
            double epsilon = 1.0e-6;
            #endregion

            #region Constructors
            public ConjugateGradientSolver() { }

            public ConjugateGradientSolver(int[] ia, List<int> ja, List<double> a, double[] systemRHS, double[] psi, double epsilon)
            {
                this.ia = ia;
                this.ja = ja;
                this.a = a;
                this.systemRHS = systemRHS;
                this.psi = psi;
                this.epsilon = epsilon;
            }

            public ConjugateGradientSolver(double e)
            {
                epsilon = e;
            }
            #endregion

            #region Methods
            /// <summary>Solves a sparse SPD linear system.
            /// This function implements the Conjugate gradient algorithm.
            /// </summary>
            /// <param name="iterCount">Number of iterations executed.</param>		
            /// <returns>True if the solution converged.</returns>
            public bool SolveConjugateGradient(WorkUnit eventGenerator, string solvingEquationsText, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs, out int iterCount)
            {
                // cumulative keeps the largest progress already reported, so the bar never moves
                // back.
                double cumulative = 0.0;
                int n = ia.Length - 1;

                // One private result vector per partition lets MatrixProduct run in parallel
                // without two threads adding into the same array.
                int cpuCount = devDept.Geometry.UtilityEx.GetCpuCount(n, out int[] firstIndex, out int[] endIndex);
                double[][] q_copies = new double[cpuCount][];
                for (int i = 0; i < q_copies.Length; i++)
                    q_copies[i] = new double[n];

                double[] residual = new double[n];
                double[] searchDirection = new double[n];
                double[] q = new double[n];

                int iterationNumber = iterCount = 0;
                double normOfB, uNorm;
                int k;

                // The residual starts as the right-hand side, which equals b minus A times psi
                // only when psi starts at zero, as DoWork passes it.
                systemRHS.CopyTo(residual, 0);
                residual.CopyTo(searchDirection, 0);
                double rLengthSquared = DotProduct(residual, residual);
                normOfB = uNorm = rLengthSquared;

                // The loop ends when the residual norm is at most epsilon times the norm of b, or
                // after n iterations. With epsilon 1e-6 and a squared norm of b of 4, it stops
                // once the squared residual is at most 4e-12.
                while (iterationNumber < n && rLengthSquared > epsilon * epsilon * normOfB)
                {
                    q = MatrixProduct(n, searchDirection, ja, a, ia, cpuCount, firstIndex, endIndex, q_copies);
                    // alpha is the step along the search direction that makes the new residual
                    // orthogonal to that direction.
                    double alpha = rLengthSquared / DotProduct(searchDirection, q);

                    double oldRLengthSquared = rLengthSquared;
                    for (int i = 0; i < n; ++i)
                    {
                        psi[i] += alpha * searchDirection[i];
                        residual[i] -= alpha * q[i];
                    }

                    rLengthSquared = DotProduct(residual, residual);
                    // beta scales the old direction so the new one stays conjugate, with respect
                    // to the matrix, to the earlier ones.
                    double beta = rLengthSquared / oldRLengthSquared;
                    for (k = 0; k < n; ++k)
                        searchDirection[k] = residual[k] + beta * searchDirection[k];

                    iterationNumber += 1;

                    // Progress is the drop in squared residual since the start, measured against
                    // the drop needed to meet the tolerance.
                    double progress = uNorm - rLengthSquared;
                    if (progress > cumulative)
                    {
                        eventGenerator.UpdateProgress(progress, (uNorm - epsilon * epsilon * uNorm), solvingEquationsText, worker, false); // update progress only if we need to signal that we're going forward
                        cumulative = progress;
                    }

                    if (eventGenerator.Cancelled(worker, doWorkEventArgs))
                        return false;
                }
                iterCount = iterationNumber;
                // Reaching n iterations is reported as not converged; with n = 0 the loop never
                // runs and the result is also false.
                if (iterCount == n)
                    return false;
                return true; // end of main cycle 
            }
            /// <summary>
            /// Solves a sparse SPD linear system.
            /// This function implements the Jacobi PreConditioned Conjugate gradient 
            /// algorithm.  
            /// </summary>
            /// <param name="iterCount">Number of iterations executed.</param>
            /// <returns>True if the solution converged.</returns>	
            public bool SolvePreconditionedConjugateGradient(WorkUnit eventGenerator, string solvingEquationsText, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs, out int iterCount)
            {
                // Follows the same loop as the plain method, but each residual is scaled by the
                // inverse diagonal. The squared measure therefore becomes r·z, with z the scaled
                // residual.
                double cumulative = 0.0;
                int n = ia.Length - 1;
                int iterationNumber;

                int cpuCount = devDept.Geometry.UtilityEx.GetCpuCount(n, out int[] firstIndex, out int[] endIndex);
                double[][] q_copies = new double[cpuCount][];
                for (int i = 0; i < q_copies.Length; i++)
                    q_copies[i] = new double[n];

                double[] searchDirection = new double[n];
                double[] residual = new double[n];

                double[] q = new double[n];
                double[] z = new double[n];
                double[] m = new double[n];

                // Takes each row's first stored value as its diagonal, since the layout places it
                // first. A zero throws an EyeshotException rather than dividing by zero.
                for (int row = 0; row < n; row++) // GENERATING ELEMENTS OF DIAGONAL MATRIX
                {
                    double val = a[ia[row]];
                    if (val == 0)
                        throw new EyeshotException("M = 0 - IMPOSSIBLE INVERSE MATRIX\rAre all restraints properly assigned?");

                    m[row] = 1.0 / val;
                }

                iterCount = iterationNumber = 0;
                systemRHS.CopyTo(residual, 0);
                for (int i = 0; i < n; i++)
                    searchDirection[i] = m[i] * residual[i];
                // = M^-1 r0
                double rLengthSquared = DotProduct(residual, searchDirection);
                // The stop test compares against this starting r·z, so the tolerance is relative
                // to the preconditioned measure rather than to the squared norm of b.
                double normOfB = rLengthSquared;
                while (iterationNumber < n && rLengthSquared > epsilon * epsilon * normOfB)
                {
                    q = MatrixProduct(n, searchDirection, ja, a, ia, cpuCount, firstIndex, endIndex, q_copies);
                    double alpha = rLengthSquared / DotProduct(searchDirection, q);
                    double oldRLengthSquared = rLengthSquared;
                    for (int i = 0; i < n; i++)
                    {
                        psi[i] += alpha * searchDirection[i];  // SUCCESSIVE APPROXIMATION x
                        residual[i] -= alpha * q[i]; // Residual
                        z[i] = m[i] * residual[i];
                    }
                    rLengthSquared = DotProduct(residual, z);
                    double beta = rLengthSquared / oldRLengthSquared;
                    for (int i = 0; i < n; i++)
                        searchDirection[i] = z[i] + beta * searchDirection[i];

                    iterationNumber += 1;

                    // Measured against the preconditioned starting value, in the same way as the
                    // plain method.
                    double progress = normOfB - rLengthSquared;
                    if (progress > cumulative)
                    {
                        eventGenerator.UpdateProgress(progress, (normOfB - epsilon * epsilon * normOfB), solvingEquationsText, worker, false);
                        cumulative = progress;
                    }

                    if (eventGenerator.Cancelled(worker, doWorkEventArgs))
                        return false;
                }
                iterCount = iterationNumber;
                // As in the plain method, using up all n iterations counts as failure.
                if (iterCount == n)
                    return false;

                return true;
            }

            /// <summary>
            /// Sums over vectorA's length, so vectorB has to be at least that long.
            /// </summary>
            static double DotProduct(double[] vectorA, double[] vectorB)
            {
                double dotProduct = 0;
                int n = vectorA.Length;
                for (int j = 0; j < n; j++)
                    dotProduct += vectorA[j] * vectorB[j];
                return dotProduct;
            }

            /// <summary>
            /// Each partition multiplies its own rows into its own copy; the copies are then summed
            /// into a fresh vector that is returned to the caller.
            /// </summary>
            static double[] MatrixProduct(int n, double[] vector, List<int> ja, List<double> a, int[] ia, int parallelCpuCount, int[] firstIndex, int[] endIndex, double[][] q_copies)
            {
                Parallel.For(0, parallelCpuCount, cpu_index =>
                {
                    // Clearing starts at the partition's first row because Jvecteur writes only at
                    // or after it when a row's further columns lie past its diagonal. Lower
                    // entries of a copy are never summed.
                    Array.Clear(q_copies[cpu_index], firstIndex[cpu_index], n - firstIndex[cpu_index]);
                    Jvecteur(firstIndex[cpu_index], endIndex[cpu_index], vector, ja, a, ia, q_copies[cpu_index]);
                });

                double[] q = new double[n];
                double[] nextOp = new double[n];
                // nextOp starts at zero and carries the compensation for each entry across the
                // copies.
                SumPartialQ(q_copies, firstIndex, n, parallelCpuCount, q, nextOp);
                return q;
            }

            /// <summary>
            /// Compensated sum: c[i] keeps the rounding error lost when each copy's value is added
            /// to q[i], and the next addition takes it back out. Only entries from each copy's
            /// first index onward are added.
            /// </summary>
            static void SumPartialQ(double[][] q_copies, int[] firstIndex, int n, int parallelCpuCount, double[] q, double[] c)
            { // Kahan summation algorithm
                for (int cpuIndex = 0; cpuIndex < parallelCpuCount; cpuIndex++)
                {
                    var fullfirstIndex = firstIndex[cpuIndex];
                    for (int i = fullfirstIndex; i < n; i++)
                    {
                        double y = q_copies[cpuIndex][i] - c[i];
                        double t = q[i] + y;
                        c[i] = (t - q[i]) - y;
                        q[i] = t;
                    }
                }
            }

            /// <summary>
            /// Multiplies rows first to end minus one by v using symmetric storage: each row holds
            /// its diagonal at ia[i], then its remaining entries. Each such entry adds to both q[i]
            /// and q[k], so the mirrored half is never stored. An entry 5 at row 1, column 3 adds
            /// 5·v[3] to q[1] and 5·v[1] to q[3].
            /// </summary>
            static void Jvecteur(int first, int end, double[] v, List<int> ja, List<double> a, int[] ia, double[] q)
            {
                for (int i = first; i < end; i++)
                {
                    int konDiag = ia[i];
                    q[i] += a[konDiag] * v[ja[konDiag]];

                    for (int j = konDiag + 1; j < ia[i + 1]; j++)
                    {
                        int k = ja[j];
                        double x = a[j];
                        q[i] += x * v[k];
                        q[k] += x * v[i];
                    }
                }
            }

            #endregion
        }
        #endregion
    }
}
