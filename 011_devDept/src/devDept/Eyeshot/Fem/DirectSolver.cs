/*
 * Solves a finite-element mesh for nodal displacements with a frontal direct solver. DoWork
 * gathers restraints, connectivity and element loads into flat column-major arrays and orders the
 * elements to keep the active front narrow. It then assembles each element's stiffness into a
 * packed symmetric front matrix and eliminates each degree of freedom right after the last element
 * that uses its node. PISLEM measures the front width of the initial order, and REDUCE re-sorts
 * the elements with SortByRange and SortByAverage, scores each order with REDPID and keeps the
 * narrowest. Eliminated rows are stored and replayed in reverse for back substitution, giving
 * displacements and reactions before PostProcessing runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Fem
{
    /// <summary>
    /// Keeps no state of its own beyond the femMesh and isBeamStudy members it assigns, which the
    /// helper methods read for element, node and degree-of-freedom counts.
    /// </summary>
    public class DirectSolver : SolverBase
    {
        #region Constructors

        /// <summary>
        /// Only stores the mesh; nothing is checked or computed until DoWork runs.
        /// </summary>
        public DirectSolver(FemMesh femMesh)
        {
            this.femMesh = femMesh;

        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on a BackgroundWorker. Returns early without solving when PreProcessing reports
        /// true; otherwise it ends by passing the solved displacement vector to PostProcessing.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            int N1, N, KD, NT, NS, NSZ, INBOX, nodeNumber, nd, l1slm, nelem, k, i, j, k1, k2, j1, l14, nt2, ii,
                i1, kklm, jklm, lklm, ll, nq, nk, nnodes, ne, iel;

            N1 = femMesh.Vertices.Length;
            KD = femMesh.NumberOfDimensions;
            N = femMesh.NumberOfDegreesOfFreedom;
            nelem = femMesh.Elements.Length;
            NT = nelem;
            isBeamStudy = femMesh.IsBeamStudy;

            double[] P;
            int[] MTYP;

            // Beam studies need NodeBeam vertices for the rotation restraints read below; only the
            // first vertex is checked.
            if (isBeamStudy && !(femMesh.Vertices[0] is NodeBeam))
                throw new Eyeshot.EyeshotException(StringResources.GetString(923236291));

            // PreProcessing supplies INBOX, NS, the deformed-drawing flag and the element type; a
            // true result ends the run before any assembly.
            if (PreProcessing(worker, doWorkEventArgs, out INBOX, out NS, out bool drawDeformed, out elementType elementType, false))
                return;

            // KDIS and DX hold one entry per global degree of freedom, indexed node * N +
            // component; with N = 3, component 2 of node 4 sits at 14.
            NSZ = N1 * N;
            // l1slm stays 1, so every l1slm <= 1 branch below is taken.
            l1slm = 1;
            // has marks nodes whose last element in the processing order has already been found.
            bool[] has = new bool[N1];
            for (i = 0; i < N1; ++i) has[i] = false;

            int[] KDIS = new int[NSZ];
            double[] DX = new double[NSZ];

            // Counts number of restrained nodes.
            int np = 0;
            foreach (Node n in femMesh.Vertices)
            {
                if (n.Restrained || (n is NodeBeam nb && nb.RotationRestrained))
                    ++np;
            }

            // NOPS maps each restrained node's row j to its vertex index. NOPRC flags and NOPR
            // values are column-major, with component c of restrained node j at c * np + j.
            int[] NOPS = new int[np];
            int[] NOPRC = new int[np * N];
            double[] NOPR = new double[np * N];

            // j advances only at the end of the loop body, after both the translation and rotation
            // blocks have written, so both kinds of restraint of one node share the same row.
            j = 0;
            for (i = 0; i < femMesh.Vertices.Length; ++i)
            {
                Node n = (Node)femMesh.Vertices[i];

                if (n.Restrained)
                {
                    NOPS[j] = i;
                    if (n.restraints[0])
                    {
                        NOPRC[j] = 1;
                        NOPR[j] = n.Displacement[0];
                    }
                    if (n.restraints[1])
                    {
                        NOPRC[np + j] = 1;
                        NOPR[np + j] = n.Displacement[1];
                    }
                    if (KD > 2)
                    {
                        if (n.restraints[2])
                        {
                            NOPRC[np * 2 + j] = 1;
                            NOPR[np * 2 + j] = n.Displacement[2];
                        }
                    }

                }

                if (isBeamStudy)
                {
                    NodeBeam nb = (NodeBeam)n;
                    if (nb.RotationRestrained)
                    {
                        NOPS[j] = i;
                        // With three degrees of freedom per node, the single rotation goes in
                        // component 2 after the two translations; with more, rotations fill
                        // components 3 to 5 as far as N allows.
                        if (N == 3)
                        {
                            if (nb.rotationRestraints[0])
                            {
                                NOPRC[np * 2 + j] = 1;
                                NOPR[np * 2 + j] = nb.rotationDisplacement[0];
                            }
                        }
                        else
                        {
                            if (N > 3)
                            {
                                if (nb.rotationRestraints[0])
                                {
                                    NOPRC[np * 3 + j] = 1;
                                    NOPR[np * 3 + j] = nb.rotationDisplacement[0];
                                }
                            }

                            if (N > 4)
                            {
                                if (nb.rotationRestraints[1])
                                {
                                    NOPRC[np * 4 + j] = 1;
                                    NOPR[np * 4 + j] = nb.rotationDisplacement[1];
                                }
                            }

                            if (N > 5)
                            {
                                if (nb.rotationRestraints[2])
                                {
                                    NOPRC[np * 5 + j] = 1;
                                    NOPR[np * 5 + j] = nb.rotationDisplacement[2];
                                }
                            }
                        }
                    }
                }

                if ((n.Restrained) || (n is NodeBeam && (n as NodeBeam).RotationRestrained)) ++j;
            }

            {
                int NPCP = np;

                // Copies flags and values to global positions: KDIS becomes 1 for prescribed
                // components and stays 0 for free ones, and DX holds the prescribed value.
                for (j = 0; j < np; ++j)
                {
                    j1 = NOPS[j] * N;
                    for (i = 0; i < N; ++i)
                    {
                        nt2 = j1 + i;
                        if (NOPRC[j + i * NPCP] == 1)
                        {
                            KDIS[nt2] = NOPRC[j + i * NPCP];
                            DX[nt2] = NOPR[j + i * NPCP];
                        }
                    }
                }

                // Sets dimension of elements

                int dimension = 0;
                // dimension is the largest node count of any element and sets the column count of
                // the connectivity table.
                foreach (Element e in femMesh.Elements)
                {
                    if (e.NumberOfNodes > dimension)
                        dimension = e.NumberOfNodes;
                }

                // Node j of element i sits at j * nelem + i as a 1-based node number; slots past
                // an element's node count stay 0.
                int[] rawConnection = new int[dimension * nelem];
                for (i = 0; i < nelem; i++)
                {
                    Element e = femMesh.Elements[i];
                    for (j = 0; j < e.NumberOfNodes; ++j)
                    {
                        rawConnection[j * nelem + i] = e.Connection[j] + 1;
                    }
                }

                // Load component j of element i is stored at nelem * j + i, the same column-major
                // layout as the connectivity.
                P = new double[nelem * dimension * N];
                for (i = 0; i < nelem; ++i)
                {
                    Element e = femMesh.Elements[i];
                    for (j = 0; j < e.load.Length; ++j)
                        P[nelem * j + i] = e.load[j];
                }

                // The loads now stand in P: cleared as the iterative Solver does once they are assembled,
                // so the nodal forces PreProcessing adds are not counted again by a later run.
                foreach (Element e in femMesh.Elements)
                    e.CleanRestraintsAndLoads();

                // NOR is the element processing order as 1-based element numbers, starting as mesh
                // order.
                int[] NOR = new int[nelem];
                for (i = 1; i <= nelem; i++)
                    NOR[i - 1] = i;

                // PISLEM sets INBOX to the front width of the initial order. REDUCE may then
                // replace NOR with an order of smaller width, lowering INBOX with it.
                INBOX = 0;
                PISLEM(rawConnection, NOR, ref INBOX);
                REDUCE(rawConnection, NOR, ref INBOX);

                // Walks the chosen order backwards, so the first time a node is met is its last
                // element in forward order. Negating that entry tells assembly to eliminate the
                // node's degrees of freedom after that element; a node used by the 2nd and 5th
                // elements of the order is negated only in the 5th.
                for (ii = 1; ii <= nelem; ii++)
                {
                    i1 = NOR[nelem - ii];
                    for (nq = femMesh.Elements[i1 - 1].NumberOfNodes, k = 0; k < nq; ++k)
                    {
                        nodeNumber = Math.Abs(rawConnection[i1 - 1 + k * NT]) - 1;
                        if (!has[nodeNumber])
                        {
                            has[nodeNumber] = true;
                            rawConnection[nelem * k + i1 - 1] = -rawConnection[nelem * k + i1 - 1];
                        }
                    }
                }

                //Calculate matrix size  = dimension of resulting stiffness matrix
                int matrixSize = INBOX;

                // elemMaxDof is the stride of the per-element coefficient buffer coef.
                int elemMaxDof = 0;
                foreach (Element e in femMesh.Elements)
                    if (e.TotalDof > elemMaxDof)
                        elemMaxDof = e.TotalDof;

                // AA stores the symmetric front matrix as its packed upper triangle: row r, column
                // c with r <= c (both 1-based) at c(c-1)/2 + r, so (1,1), (1,2), (2,2) land at 1,
                // 2, 3. MTYP maps each front slot to the 1-based global dof in it, with 0 meaning
                // free; TI is a scratch row.
                double[] AA = new double[matrixSize * (matrixSize + 1) / 2];
                double[] F = new double[matrixSize];
                MTYP = new int[matrixSize];
                double[] TI = new double[matrixSize];
                double[] U = new double[matrixSize];

                double AI, PIV;

                // From here INBOX counts front slots in use, up to the highest occupied one.
                INBOX = 1;
                nq = 0;

                // For each eliminated dof these record its full front row, load, front slot and
                // global dof; back substitution reads them in reverse. UU grows by matrixSize
                // values per dof.
                List<double> UU = new List<double>();
                List<double> FF = new List<double>();
                List<int> II = new List<int>();
                List<int> IID = new List<int>();

                // solvep.
                for (ne = 1; ne <= nelem; ne++)
                {
                    iel = NOR[ne - 1];
                    nk = 0;
                    nnodes = femMesh.Elements[iel - 1].NumberOfNodes;
                    KD = femMesh.Elements[iel - 1].NumberOfDofPerNode;
                    nd = femMesh.Elements[iel - 1].TotalDof;

                    // coef is reallocated for every element and filled column-major with stride
                    // elemMaxDof.
                    double[] coef = new double[elemMaxDof * elemMaxDof];

                    for (i = 0; i < nd; ++i)
                    {
                        for (j = 0; j < nd; ++j)
                        {
                            coef[i + j * elemMaxDof] = femMesh.Elements[iel - 1].StiffnessMatrix[i, j];
                        }
                    }

                    // determines active dofs
                    int[] M = new int[nd];
                    // M gets the 1-based global dof of each local dof, negated when the node is
                    // eliminated after this element: with N = 2, node entry -3 and component 1
                    // give (-3 + 1) * 2 - 1 = -5, the negative of (3 - 1) * 2 + 1.
                    for (k1 = 0; k1 < nnodes; ++k1)
                    {
                        for (k2 = 1; k2 <= KD; k2++)
                        {
                            j = k1 * N + k2;
                            nodeNumber = rawConnection[iel - 1 + k1 * nelem];

                            if (nodeNumber > 0)
                            {
                                int test1 = (nodeNumber - 1) * N + k2;
                                M[j - 1] = test1;
                            }

                            else
                                if (nodeNumber < 0) M[j - 1] = (nodeNumber + 1) * N - k2;
                        }
                    }
                    int[] N2 = new int[nd];

                    // N2 gives each local dof a front slot: the slot already holding the same
                    // global dof, or else the first free slot, widening INBOX if that slot lies
                    // past it.
                    for (j1 = 0; j1 < nd; ++j1)
                    {
                        j = Math.Abs(M[j1]);
                        l14 = 0;
                        i1 = 1;
                        for (; i1 <= INBOX; i1++)
                        {
                            if (j == MTYP[i1 - 1])
                            {
                                ++nk;
                                l14 = 1;
                                N2[nk - 1] = i1;
                            }
                        }

                        if (l14 == 0)
                        {
                            for (i1 = 1; i1 <= matrixSize; i1++)
                            {
                                if (MTYP[i1 - 1] == 0)
                                {
                                    MTYP[i1 - 1] = j;
                                    ++nk;
                                    N2[nk - 1] = i1;
                                    break;
                                }
                            }

                            if (N2[nk - 1] > INBOX) INBOX = N2[nk - 1];
                        }
                    }

                    // storing of region of integration & loadvec.
                    for (k = 1; k <= nd; ++k)
                    {
                        // The element's load k adds into its dof's slot. Stiffness terms go to the
                        // packed upper triangle, with the smaller of the two slots used as the
                        // row.
                        int j6 = N2[k - 1];

                        F[j6 - 1] += P[nelem * (k - 1) + (iel - 1)];

                        if (l1slm <= 1)
                        {
                            for (i = 1; i <= k; i++)
                            {
                                int k3, kk;
                                int j21 = N2[i - 1];
                                k3 = (int)((j21 * j21 - j21) / 2 + j6);
                                kk = (j6 * j6 - j6) / 2 + j21;

                                if (j21 >= j6)
                                    AA[k3 - 1] += coef[k - 1 + (i - 1) * elemMaxDof];

                                if (j21 < j6)
                                    AA[kk - 1] += coef[k - 1 + (i - 1) * elemMaxDof];
                            }
                        }
                    }

                    // Eliminates, in local order, each dof whose node ends at this element
                    // (negative M); non-negative entries are skipped.
                    for (ii = 1; ii <= nd; ii++)
                    {
                        j = -M[ii - 1];
                        if (j <= 0) continue;
                        j1 = 1;
                        for (; j1 <= INBOX; j1++)
                        {
                            if (MTYP[j1 - 1] != j) continue;
                            if (l1slm <= 1)
                            {
                                // Copies the whole symmetric row of the slot into TI, taking the
                                // larger of slot and i as the packed column, and zeroes it in AA
                                // so the eliminated equation leaves the front.
                                for (i = 1; i <= matrixSize; ++i)
                                {
                                    k = 0;

                                    if (j1 < i)
                                        k = (int)((i * i - i) / 2 + j1);

                                    if (j1 >= i)
                                        k = (int)((j1 * j1 - j1) / 2 + i);

                                    TI[i - 1] = AA[k - 1];
                                    AA[k - 1] = 0;
                                }
                            }

                            AI = F[j1 - 1];

                            F[j1 - 1] = 0;
                            ++nq;

                            // The row is saved before its pivot entry is cleared, so the stored
                            // copy keeps the diagonal term.
                            if (l1slm <= 1)
                            {
                                UU.AddRange(TI);
                                FF.Add(AI);
                                II.Add(j1);
                                IID.Add(j);
                            }

                            // A zero pivot is replaced by 1 so the updates divide by 1 instead of
                            // 0.
                            PIV = TI[j1 - 1];

                            if (PIV == 0)
                                PIV = 1;

                            TI[j1 - 1] = 0;
                            // Free dofs are eliminated by Gaussian reduction of the remaining
                            // front: F_i -= K_ij F_j / K_jj, and the upper triangle loses the
                            // product of the row over the pivot, skipping rows with zero coupling.
                            // A prescribed dof only moves its known displacement to the right
                            // side: F_i -= K_ij * DX_j.
                            if (KDIS[j - 1] == 0 || KDIS[j - 1] == 2)
                            {
                                for (i1 = 1; i1 <= INBOX; i1++)
                                {
                                    F[i1 - 1] -= TI[i1 - 1] * AI / PIV;
                                    if (l1slm <= 1)
                                    {
                                        if (TI[i1 - 1] > 0 || TI[i1 - 1] < 0)
                                        {
                                            k2 = (int)((i1 * i1 - i1) / 2);
                                            for (kklm = 1; kklm <= i1; kklm++)
                                            {
                                                jklm = kklm + k2;
                                                AA[jklm - 1] -= TI[i1 - 1] * TI[kklm - 1] / PIV;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (i1 = 1; i1 <= INBOX; i1++)
                                {
                                    F[i1 - 1] -= DX[j - 1] * TI[i1 - 1];
                                }
                            }

                            // The slot is then freed for later dofs.
                            TI[j1 - 1] = PIV;
                            MTYP[j1 - 1] = 0;
                            break;
                        }

                        // Trims INBOX back past trailing free slots, so later searches and updates
                        // cover only the occupied front.
                        do
                        {
                            if (MTYP[INBOX - 1] != 0)
                                break;

                            --INBOX;
                        } while (INBOX > 0);
                    }
                }

                // array[0] receives the displacement of each global dof at index dof - 1, with
                // length equal to the number of eliminated dofs.
                double[][] array = new double[1][] { new double[nq] };

                // Back substitution replays eliminations from last to first, with U holding solved
                // values by front slot. Each saved row couples only to dofs eliminated later,
                // which the reverse order has already solved.
                for (nnodes = 1; nnodes <= nq; nnodes++)
                {
                    for (lklm = 0; lklm < matrixSize; ++lklm)
                        TI[lklm] = UU[(nq - nnodes) * matrixSize + lklm];

                    AI = FF[nq - nnodes];
                    j1 = II[nq - nnodes];
                    j = IID[nq - nnodes];
                    PIV = TI[j1 - 1];

                    if (PIV == 0)
                        PIV = 1;

                    // A prescribed dof takes its given value. A free dof has its diagonal zeroed
                    // so the sum below leaves it out, then solves U = (F - sum K U) / pivot. For a
                    // prescribed dof the residual keeps its own term, and its negation, K u - F,
                    // is written into DX as the reaction.
                    if (KDIS[j - 1] == 1)
                        U[j1 - 1] = DX[j - 1];

                    if (KDIS[j - 1] == 0)
                        TI[j1 - 1] = 0;

                    for (ll = 1; ll <= matrixSize; ++ll)
                        AI -= U[ll - 1] * TI[ll - 1];

                    if (KDIS[j - 1] == 0)
                        U[j1 - 1] = AI / PIV;

                    if (KDIS[j - 1] == 1)
                        DX[j - 1] = -AI;

                    array[0][j - 1] = U[j1 - 1];
                }

                // Post process for old Fea's routine
                int op = 0;
                // DX now holds reactions at prescribed dofs and 0 at free ones, read N at a time
                // per vertex into a six-entry array padded with zeros.
                foreach (Node node in femMesh._vertices)
                {
                    if (node.Reactions == null) node.Reactions = new double[N];
                    node.Reactions = new double[] { DX[op], DX[op + 1], (N > 2) ? DX[op + 2] : 0, (N > 3) ? DX[op + 3] : 0, (N > 4) ? DX[op + 4] : 0, (N > 5) ? DX[op + 5] : 0 };
                    op += N;
                }

                PostProcessing(worker, doWorkEventArgs, array, drawDeformed, elementType);
            }
        }

        /// <summary>
        /// Computes the largest front width, in dofs, of the element order NR without changing it;
        /// REDUCE uses it to score each trial order.
        /// </summary>
        private void REDPID(int[] IX, int[] NR, out int INBOX)
        {
            int i, J, IC, K, K5, K6, KK;
            char[] NAME;
            int[] MQA;

            int dimension = femMesh.Vertices.Length;
            int NBOX = femMesh.Elements.Length;
            int N7 = NBOX;

            int N1 = dimension;
            int N = femMesh.NumberOfDegreesOfFreedom;

            int JJA = 1;
            NAME = new char[N1 - JJA + 1];

            for (i = 1; i <= N1; ++i)
                NAME[i - 1] = ' ';

            MQA = new int[NBOX];
            // First pass: each node adds N dofs to the first element in the order that uses it.
            for (J = 0; J < NBOX; ++J)
            {
                K = NR[J];
                K5 = femMesh.Elements[K - 1].NumberOfNodes;
                for (i = 0; i < K5; ++i)
                {
                    IC = IX[K - 1 + i * N7] - 1;
                    // Zero connectivity entries give -1 and are skipped.
                    if (IC == -1) continue;
                    if (NAME[IC] == 'F') continue;
                    MQA[K - 1] += N;
                    NAME[IC] = 'F';
                }
            }

            // Second pass from the end: each node's last element subtracts N from the element
            // after it, since the node has left the front by then; the last element has no
            // successor.
            for (J = 1; J <= NBOX; ++J)
            {
                KK = NBOX - J + 1;
                K = NR[KK - 1];
                K5 = femMesh.Elements[K - 1].NumberOfNodes;
                for (i = 0; i < K5; ++i)
                {
                    IC = IX[K - 1 + i * N7] - 1;
                    if (IC == -1) continue;
                    if (NAME[IC] == 'L') continue;
                    if (KK < NBOX) MQA[NR[KK] - 1] -= N;
                    NAME[IC] = 'L';
                }
            }

            // A running sum along the order gives the front size at each element, and its maximum
            // is the width. With N = 2, A on nodes 1,2 and B on nodes 2,3 in order A,B: A gets 4,
            // B gets 2 - 2 = 0, the sums are 4 and 4, and the width is 4.
            i = 0;
            K6 = 0;
            for (J = 0; J < NBOX; ++J)
            {
                int J1 = NR[J];
                K6 += MQA[J1 - JJA];
                if (K6 > i) i = K6;
            }
            INBOX = i;
        }

        /// <summary>
        /// Reorders NOR to cut the front width; INBOX must hold the width of the incoming order. On
        /// return NOR and INBOX hold the narrowest order found.
        /// </summary>
        private void REDUCE(int[] IB, int[] NOR, ref int INBOX)
        {
            // Each node lists at most MAXWI attached elements, and each element at most MAXWI
            // neighbours.
            const int MAXWI = 150;
            int I, J, K, L, IC, NE, NN, IV, KNT, KMIN, KMAX, KSUM, NOCHG, IPASS, NEWBOX;
            int IFREE = 0;

            int NELEM = femMesh.Elements.Length;
            int NNODE = femMesh.Vertices.Length;

            int[] NEIGH = new int[NELEM * MAXWI];
            int[] KRANGE = new int[NELEM];
            double[] AVG = new double[NELEM];
            int[] KTOT = new int[NELEM];
            int[] BEST = new int[NELEM];
            int[] NODEL = new int[NNODE * MAXWI];
            int[] NCOUNT = new int[NNODE];

            NOCHG = 0;
            for (I = 1; I <= NELEM; I++)
            {
                BEST[I - 1] = NOR[I - 1];
                for (J = 1; J <= MAXWI; J++)
                    NEIGH[I - 1 + (J - 1) * NELEM] = 0;
            }

            IPASS = 1;
            // Each round rebuilds adjacency for the current order, sorts, then scores the result;
            // five rounds in a row without a narrower front end the search.
            while (NOCHG != 5)
            {
                for (I = 1; I <= NELEM; I++)
                {
                    for (J = 1; J <= MAXWI; J++)
                        NEIGH[I - 1 + (J - 1) * NELEM] = 0;
                }

                for (I = 1; I <= NNODE; I++)
                {
                    NCOUNT[I - 1] = 0;
                    for (J = 1; J <= MAXWI; J++)
                        NODEL[I - 1 + (J - 1) * NNODE] = 0;
                }

                // elements attached to each node
                for (I = 1; I <= NELEM; I++)
                {
                    // NODEL stores the order positions of the elements attached to each node, not
                    // their element numbers.
                    NE = NOR[I - 1];
                    NN = femMesh.Elements[NE - 1].NumberOfNodes;
                    for (J = 1; J <= NN; J++)
                    {
                        IC = IB[NE - 1 + (J - 1) * NELEM];
                        if (IC != 0)
                        {
                            NCOUNT[IC - 1]++;
                            NODEL[IC - 1 + (NCOUNT[IC - 1] - 1) * NNODE] = I;
                        }
                    }
                }

                // neighbours of each element
                for (I = 1; I <= NELEM; I++)
                {
                    // For the element at position I, NEIGH collects the distinct positions of all
                    // elements sharing a node with it, itself included; each list ends at its
                    // first zero.
                    NE = NOR[I - 1];
                    NN = femMesh.Elements[NE - 1].NumberOfNodes;
                    for (J = 1; J <= NN; J++)
                    {
                        IC = IB[NE - 1 + (J - 1) * NELEM];
                        for (K = 1; K <= MAXWI; K++)
                        {
                            IV = NODEL[IC - 1 + (K - 1) * NNODE];
                            if (IV > 0)
                            {
                                int IADD = 1;
                                for (L = 1; L <= MAXWI; L++)
                                {
                                    if (NEIGH[I - 1 + (L - 1) * NELEM] == 0)
                                    {
                                        IFREE = L;
                                        break;
                                    }

                                    if (NEIGH[I - 1 + (L - 1) * NELEM] == IV)
                                    {
                                        IADD = 0;
                                        break;
                                    }
                                }

                                if (IADD == 1)
                                    NEIGH[I - 1 + (IFREE - 1) * NELEM] = IV;
                            }

                            if (IV == 0)
                                break;
                        }
                    }
                }

                for (I = 1; I <= NELEM; I++)
                {
                    // KRANGE is the smallest plus largest neighbour position, KTOT their sum and
                    // AVG their mean; neighbours at 2, 3 and 7 give 9, 12 and 4.
                    KMIN = 999999;
                    KMAX = 0;
                    KSUM = 0;
                    KNT = 0;
                    for (K = 1; K <= MAXWI; K++)
                    {
                        IV = NEIGH[I - 1 + (K - 1) * NELEM];
                        if (IV == 0)
                            break;

                        KNT++;
                        if (IV < KMIN) KMIN = IV;
                        if (IV > KMAX) KMAX = IV;
                        KSUM += IV;
                    }

                    KRANGE[I - 1] = KMAX + KMIN;
                    KTOT[I - 1] = KSUM;
                    AVG[I - 1] = (double)KTOT[I - 1] / KNT;
                }

                int NSWAP;
                // The first phase sorts by KRANGE until a sort makes no swaps; later rounds sort
                // by AVG, and a no-swap AVG sort ends the loop at once.
                if (IPASS == 1)
                {
                    SortByRange(NOR, KRANGE, AVG, NELEM, out NSWAP);
                    if (NSWAP == 0) IPASS = 0;
                }
                else
                {
                    SortByAverage(NOR, KTOT, AVG, NELEM, out NSWAP);
                    if (NSWAP == 0) break;
                }

                // Only a strictly narrower order resets the stall counter and is copied to BEST.
                REDPID(IB, NOR, out NEWBOX);
                if (NEWBOX >= INBOX) NOCHG++;
                if (NEWBOX < INBOX)
                {
                    NOCHG = 0;
                    INBOX = NEWBOX;
                    for (L = 1; L <= NELEM; L++)
                        BEST[L - 1] = NOR[L - 1];
                }
            }

            // Restores the best order, which may be the input order.
            for (L = 1; L <= NELEM; L++)
                NOR[L - 1] = BEST[L - 1];
        }

        /// <summary>
        /// Sets INBOX to the front width of order NR the same way REDPID does, except that each of
        /// an element's first NumberOfNodes entries is used as a node without a zero check.
        /// </summary>
        private void PISLEM(int[] IX, int[] NR, ref int INBOX)
        {
            int i, J, IC, K, K5, KK, J1, J2;
            int N1, NELEM, N7, N, KD, JJA;
            char[] NAME;
            int[] MQA;

            NELEM = femMesh.Elements.Length;
            N7 = NELEM;
            KD = femMesh.NumberOfDimensions;
            N = femMesh.NumberOfDegreesOfFreedom;
            N1 = femMesh.Vertices.Length;
            JJA = 1;

            NAME = new char[N1 - JJA + 1];

            for (i = 1; i <= N1; i++)
                NAME[i - JJA] = ' ';

            MQA = new int[NELEM];

            for (i = 0; i < NELEM; i++)
                MQA[i] = 0;

            for (J = 0; J < NELEM; ++J)
            {
                K = NR[J];
                K5 = femMesh.Elements[K - 1].NumberOfNodes;
                for (i = 0; i < K5; ++i)
                {
                    IC = IX[K - 1 + i * N7] - 1;
                    if (NAME[IC] == 'F') continue;
                    MQA[K - 1] += N;
                    NAME[IC] = 'F';
                }
            }
            for (J = 1; J <= NELEM; ++J)
            {
                KK = NELEM - J + 1;
                K = NR[KK - 1];
                K5 = femMesh.Elements[K - 1].NumberOfNodes;
                for (i = 0; i < K5; ++i)
                {
                    IC = IX[K - 1 + i * N7] - 1;
                    if (NAME[IC] == 'L') continue;
                    if (KK < NELEM) MQA[NR[KK] - 1] -= N;
                    NAME[IC] = 'L';
                }
            }

            J2 = 0;
            J1 = 0;
            for (J = 0; J < NELEM; ++J)
            {
                int J3 = NR[J];
                J1 += MQA[J3 - 1];
                if (J1 > J2) J2 = J1;
            }

            J1 = J2;
            INBOX = J2;
        }

        /// <summary>
        /// A Shell sort with halving gaps that moves NOR, KEY and AVG together into ascending KEY,
        /// breaking ties by ascending AVG, and counts swaps in NSWAP.
        /// </summary>
        private void SortByRange(int[] NOR, int[] KEY, double[] AVG, int NELEM, out int NSWAP)
        {
            NSWAP = 0;
            int I, J, K, L, M, ITMP;
            // NPASS is floor(log2 NELEM), since 1.4427 is 1/ln 2. NELEM = 10 gives 3 passes with
            // gaps 5, 2, 1, and a single element gives none.
            int NPASS = (int)(Math.Log((double)NELEM) * 1.4426950216293335 + 1e-05);
            M = NELEM;
            for (L = 1; L <= NPASS; L++)
            {
                M /= 2;
                int K1 = NELEM - M;
                for (I = 1; I <= K1; I++)
                {
                    J = I;
                    do
                    {
                        K = J + M;
                        // Stops stepping down once the pair is in order; otherwise it swaps and
                        // steps back by the gap, as in insertion sort.
                        if (KEY[K - 1] >= KEY[J - 1] && (KEY[K - 1] != KEY[J - 1] || !(AVG[K - 1] < AVG[J - 1])))
                            break;

                        NSWAP++;
                        ITMP = KEY[J - 1];
                        KEY[J - 1] = KEY[K - 1];
                        KEY[K - 1] = ITMP;
                        ITMP = NOR[J - 1];
                        NOR[J - 1] = NOR[K - 1];
                        NOR[K - 1] = ITMP;
                        double DTMP = AVG[J - 1];
                        AVG[J - 1] = AVG[K - 1];
                        AVG[K - 1] = DTMP;
                        J -= M;
                    } while (J >= 1);
                }
            }
        }

        /// <summary>
        /// The same Shell sort keyed on ascending AVG, with averages within 1e-6 of each other
        /// falling back to ascending KEY.
        /// </summary>
        private void SortByAverage(int[] NOR, int[] KEY, double[] AVG, int NELEM, out int NSWAP)
        {
            NSWAP = 0;
            int I, J, K, L, M, ITMP;
            int NPASS = (int)(Math.Log((double)NELEM) * 1.4426950216293335 + 1e-05);
            M = NELEM;
            for (L = 1; L <= NPASS; L++)
            {
                M /= 2;
                int K1 = NELEM - M;
                for (I = 1; I <= K1; I++)
                {
                    J = I;
                    do
                    {
                        K = J + M;
                        // A strictly smaller AVG further along is moved up even when the two lie
                        // within the 1e-6 tolerance.
                        if (!(AVG[K - 1] < AVG[J - 1]) && (!(Math.Abs(AVG[K - 1] - AVG[J - 1]) < 1e-06) || KEY[K - 1] >= KEY[J - 1]))
                            break;

                        NSWAP++;
                        ITMP = KEY[J - 1];
                        KEY[J - 1] = KEY[K - 1];
                        KEY[K - 1] = ITMP;
                        ITMP = NOR[J - 1];
                        NOR[J - 1] = NOR[K - 1];
                        NOR[K - 1] = ITMP;
                        double DTMP = AVG[J - 1];
                        AVG[J - 1] = AVG[K - 1];
                        AVG[K - 1] = DTMP;
                        J -= M;
                    } while (J >= 1);
                }
            }
        }

        #endregion
    }
}
