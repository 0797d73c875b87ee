/*
 * Solves a system laid out as a binary tree of blocks, using cyclic reduction over 1-based
 * column-major arrays addressed by base offsets. ComputeSpine fills iwork with three per-node
 * integers and returns the level and node counts. With mode 0 the method multiplies coefA blocks
 * for the upper half of the nodes, copies one row per node, then calls LevelReducer from the
 * deepest level up to the root. With mode 1 it calls LevelReducer from the root down, then
 * multiplies coefB blocks for the upper half of the nodes. All collaborators share one ErrorLog
 * when built by the default constructor.
 */
using System;

internal sealed class CyclicReductionSolver
{
    private WorkspaceBuffer buffer;
    private Builder builder;
    private LevelReducer reducer;
    private Workspace workspace;
    private ErrorLog errorLog;
    /// <summary>
    /// Takes every collaborator from the caller, so tests or other setups can share or replace
    /// instances.
    /// </summary>
    public CyclicReductionSolver(WorkspaceBuffer buffer, Builder builder, LevelReducer reducer, Workspace workspace, ErrorLog errorLog)
    {
        this.buffer = buffer;
        this.builder = builder;
        this.reducer = reducer;
        this.workspace = workspace;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Builds the whole dependency graph itself; one StringMatcher, ErrorLog and Context instance
    /// is shared by every component that needs one, so the builder, multiplier, initializer and
    /// reducer all report into the same log as errorLog.
    /// </summary>
    public CyclicReductionSolver()
    {
        WorkspaceBuffer newBuffer = new WorkspaceBuffer();
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        BoundsChecker boundsChecker = new BoundsChecker();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        VectorMath4 vectorMath = new VectorMath4();
        Workspace newWorkspace = new Workspace();
        Builder newBuilder = new Builder(matcher, log);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        LayoutConverter layoutConverter = new LayoutConverter(matcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
        Initializer initializer = new Initializer(matcher, adapterFactory, log);
        LevelReducer newReducer = new LevelReducer(newBuffer, multiplier, layoutConverter, initializer, boundsChecker, columnScaler, log, context, vectorMath);
        buffer = newBuffer;
        builder = newBuilder;
        reducer = newReducer;
        workspace = newWorkspace;
        errorLog = log;
    }
    /// <summary>
    /// mode selects the direction: 0 runs the upward pass and 1 runs the downward pass. info is set
    /// to a negative parameter position on bad input; otherwise it is left to whatever the reducer
    /// calls write into it.
    /// </summary>
    public void ComputeCoefficients(int mode, int minSize, int n, int nrhs, ref double[] rhs, int rhsOffset, int ldRhs, ref double[] result, int resultOffset, int ldResult, double[] coefA, int coefAOffset, int ldCoef, double[] coefB, int coefBOffset, int[] indexA, int indexAOffset, double[] coefC, int coefCOffset, double[] coefD, int coefDOffset, double[] coefE, int coefEOffset, double[] coefF, int coefFOffset, int[] indexB, int indexBOffset, int[] indexC, int indexCOffset, int ldIndex, int[] indexD, int indexDOffset, double[] coefG, int coefGOffset, double[] scaleA, int scaleAOffset, double[] scaleB, int scaleBOffset, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
    {
        int levels = 0;
        int nodeCount = 0;
        int levelPos;
        int flag = 0;
        int node;
        int slot;
        int nodeEnd;
        int nodeStart;
        int nodeLast;
        int shift;
        int afterEnd;
        int level;
        int levelIndex;
        int levelFirst;
        int levelLast;
        int startCol;
        int endCol;

        // Each base lets 1-based indices (i, j) be read as base + i + j*ld; with rhsOffset 0 and
        // ldRhs 5, element (1,1) maps to -1-5+1+5 = 0.
        int rhsBase = -1 - ldRhs + rhsOffset;
        int resultBase = -1 - ldResult + resultOffset;
        int coefABase = -1 - ldCoef + coefAOffset;
        int coefBBase = -1 - ldCoef + coefBOffset;
        int indexABase = -1 + indexAOffset;
        int coefCBase = -1 - ldCoef + coefCOffset;
        int coefDBase = -1 - ldCoef + coefDOffset;
        int coefEBase = -1 - ldCoef + coefEOffset;
        int coefFBase = -1 - ldCoef + coefFOffset;
        int indexBBase = -1 + indexBOffset;
        int indexCBase = -1 - ldIndex + indexCOffset;
        int indexDBase = -1 - ldIndex + indexDOffset;
        int coefGBase = -1 - ldCoef + coefGOffset;
        int scaleABase = -1 + scaleAOffset;
        int scaleBBase = -1 + scaleBOffset;
        int iworkBase = -1 + iworkOffset;

        // Error codes give the position of the bad parameter when array offsets are not counted,
        // e.g. ldIndex is the 19th, so -19. Only the first failing check is reported.
        info = 0;
        if ((mode < 0 || mode > 1))
        {
            info = -1;
        }
        else if (minSize < 3)
        {
            info = -2;
        }
        else if (n < minSize)
        {
            info = -3;
        }
        else if (nrhs < 1)
        {
            info = -4;
        }
        else if (ldRhs < n)
        {
            info = -6;
        }
        else if (ldResult < n)
        {
            info = -8;
        }
        else if (ldCoef < n)
        {
            info = -10;
        }
        else if (ldIndex < n)
        {
            info = -19;
        }
        if (info != 0)
        {
            // The log receives the position as a positive number, and nothing is computed after an
            // error.
            errorLog.ReportIllegalValue(StringResources.GetString(923159486), -info);
            return;
        }

        // iwork holds three consecutive length-n tables starting at relative positions 1, n+1 and
        // 2n+1, read below as nodeEnd, nodeStart and nodeLast for each node.
        int firstPtr = 1;
        int secondPtr = firstPtr + n;
        int thirdPtr = secondPtr + n;
        // minSize (at least 3) is passed on to ComputeSpine along with n, and levels and nodeCount
        // come back by reference.
        workspace.ComputeSpine(n, ref levels, ref nodeCount, ref iwork, firstPtr + iworkBase, ref iwork, secondPtr + iworkBase, ref iwork, thirdPtr + iworkBase, minSize);

        // Mode 0 runs the upward pass: it works on the upper half of the nodes first, then reduces
        // from the deepest level to the root.
        if (mode != 1)
        {
            // Nodes from (nodeCount+1)/2 upward form the upper half; with nodeCount 7 these are
            // nodes 4 to 7.
            for (node = (nodeCount + 1) / 2; node <= nodeCount; node++)
            {
                slot = node - 1;
                nodeEnd = iwork[firstPtr + slot + iworkBase];
                nodeStart = iwork[secondPtr + slot + iworkBase];
                nodeLast = iwork[thirdPtr + slot + iworkBase];
                shift = nodeEnd - nodeStart;
                afterEnd = nodeEnd + 1;
                // Two square products per node: a nodeStart-sized block starting at row shift, and
                // a nodeLast-sized block starting just after nodeEnd. Both are called with the
                // scalar arguments 1 and 0.
                builder.ExpandPoly(StringResources.GetString(923160620), StringResources.GetString(923160896), nodeStart, nrhs, nodeStart, 1d, coefA, shift + ldCoef + coefABase, ldCoef, rhs, shift + ldRhs + rhsBase, ldRhs, 0d, ref result, shift + ldResult + resultBase, ldResult);
                builder.ExpandPoly(StringResources.GetString(923160620), StringResources.GetString(923160896), nodeLast, nrhs, nodeLast, 1d, coefA, afterEnd + ldCoef + coefABase, ldCoef, rhs, afterEnd + ldRhs + rhsBase, ldRhs, 0d, ref result, afterEnd + ldResult + resultBase, ldResult);
            }
            // Row nodeEnd of every node is copied unchanged from rhs into result.
            for (node = 1; node <= nodeCount; node++)
            {
                nodeEnd = iwork[firstPtr + node - 1 + iworkBase];
                buffer.copy_coords_(nrhs, rhs, nodeEnd + ldRhs + rhsBase, ldRhs, ref result, nodeEnd + ldResult + resultBase, ldResult);
            }
            // levelPos is decremented before each call, so with levels 3 it runs from 7 down to 1
            // across the 7 calls.
            levelPos = (int)Math.Pow(2d, (double)levels);
            flag = 0;
            for (level = levels; level >= 1; level--)
            {
                // The C, E and D arrays are read at column level, and G, F, D-coefficients and
                // indexC at column 2*level-1.
                levelIndex = 2 * level - 1;
                if (level == 1)
                {
                    levelFirst = 1;
                    levelLast = 1;
                }
                else
                {
                    // Level L holds nodes 2^(L-1) to 2^L-1; with level 3 this is nodes 4 to 7.
                    levelFirst = (int)Math.Pow(2d, (double)(level - 1));
                    levelLast = 2 * levelFirst - 1;
                }
                for (node = levelFirst; node <= levelLast; node++)
                {
                    slot = node - 1;
                    nodeEnd = iwork[firstPtr + slot + iworkBase];
                    nodeStart = iwork[secondPtr + slot + iworkBase];
                    nodeLast = iwork[thirdPtr + slot + iworkBase];
                    shift = nodeEnd - nodeStart;
                    levelPos--;
                    // In this direction result is passed as the first array and rhs as the second,
                    // and flag is always 0.
                    reducer.SupContourLevelA(mode, nodeStart, nodeLast, flag, nrhs, ref result, shift + ldResult + resultBase, ldResult, ref rhs, shift + ldRhs + rhsBase, ldRhs, indexD, shift + level * ldIndex + indexDBase, indexB[levelPos + indexBBase], indexC, shift + levelIndex * ldIndex + indexCBase, ldIndex, coefG, shift + levelIndex * ldCoef + coefGBase, ldCoef, coefF, shift + levelIndex * ldCoef + coefFBase, coefC, shift + level * ldCoef + coefCBase, coefD, shift + levelIndex * ldCoef + coefDBase, coefE, shift + level * ldCoef + coefEBase, indexA[levelPos + indexABase], scaleA[levelPos + scaleABase], scaleB[levelPos + scaleBBase], ref work, workOffset, ref info);
                }
            }
            return;
        }

        // Mode 1 runs the downward pass: from the root to the deepest level, with levelPos rising
        // from 1.
        levelPos = 0;
        for (level = 1; level <= levels; level++)
        {
            levelIndex = 2 * level - 1;
            if (level == 1)
            {
                levelFirst = 1;
                levelLast = 1;
            }
            else
            {
                levelFirst = (int)Math.Pow(2d, (double)(level - 1));
                levelLast = 2 * levelFirst - 1;
            }
            // Nodes within a level are visited in reverse, so each node gets the same levelPos as
            // in mode 0. With levels 3, node 4 gets 7 and node 7 gets 4 in both modes.
            for (node = levelLast; node >= levelFirst; node--)
            {
                slot = node - 1;
                nodeEnd = iwork[firstPtr + slot + iworkBase];
                nodeStart = iwork[secondPtr + slot + iworkBase];
                nodeLast = iwork[thirdPtr + slot + iworkBase];
                shift = nodeEnd - nodeStart;
                // flag is 0 only for the first node visited in each level, the highest-numbered
                // one.
                if (node == levelLast)
                {
                    flag = 0;
                }
                else
                {
                    flag = 1;
                }
                levelPos++;
                // Here rhs comes first and result second, the reverse of mode 0.
                reducer.SupContourLevelA(mode, nodeStart, nodeLast, flag, nrhs, ref rhs, shift + ldRhs + rhsBase, ldRhs, ref result, shift + ldResult + resultBase, ldResult, indexD, shift + level * ldIndex + indexDBase, indexB[levelPos + indexBBase], indexC, shift + levelIndex * ldIndex + indexCBase, ldIndex, coefG, shift + levelIndex * ldCoef + coefGBase, ldCoef, coefF, shift + levelIndex * ldCoef + coefFBase, coefC, shift + level * ldCoef + coefCBase, coefD, shift + levelIndex * ldCoef + coefDBase, coefE, shift + level * ldCoef + coefEBase, indexA[levelPos + indexABase], scaleA[levelPos + scaleABase], scaleB[levelPos + scaleBBase], ref work, workOffset, ref info);
            }
        }

        // The downward pass ends with coefB products over the same upper-half nodes that mode 0
        // handles first.
        for (node = (nodeCount + 1) / 2; node <= nodeCount; node++)
        {
            slot = node - 1;
            nodeEnd = iwork[firstPtr + slot + iworkBase];
            nodeStart = iwork[secondPtr + slot + iworkBase];
            nodeLast = iwork[thirdPtr + slot + iworkBase];
            startCol = nodeStart + 1;
            // Every node but the last uses one more row than nodeLast; the last node, nodeCount,
            // keeps nodeLast. startCol is always nodeStart+1.
            if (node == nodeCount)
            {
                endCol = nodeLast;
            }
            else
            {
                endCol = nodeLast + 1;
            }
            shift = nodeEnd - nodeStart;
            afterEnd = nodeEnd + 1;
            builder.ExpandPoly(StringResources.GetString(923160620), StringResources.GetString(923160896), startCol, nrhs, startCol, 1d, coefB, shift + ldCoef + coefBBase, ldCoef, rhs, shift + ldRhs + rhsBase, ldRhs, 0d, ref result, shift + ldResult + resultBase, ldResult);
            builder.ExpandPoly(StringResources.GetString(923160620), StringResources.GetString(923160896), endCol, nrhs, endCol, 1d, coefB, afterEnd + ldCoef + coefBBase, ldCoef, rhs, afterEnd + ldRhs + rhsBase, ldRhs, 0d, ref result, afterEnd + ldResult + resultBase, ldResult);
        }
    }
}
