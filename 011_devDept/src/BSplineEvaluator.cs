/*
 * Provides three separate pieces of support code: a binary tree node that keeps its own copy of
 * its items and disposes its subtree, an evaluator that builds a vector from the boundary rows of
 * square blocks at one tree node and then carries it up through ancestor levels, and an in-place
 * sort of a slice of a double array. The evaluator and the sorter both emulate 1-based indexing by
 * subtracting one from each caller offset. Both report a bad argument to an ErrorLog as its
 * positive position. Two classes are empty.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Binary tree node with a numeric key, a position, a level and its own list of items; the caller
/// sets the parent and child links.
/// </summary>
internal sealed class TreeNodeBox<T> : IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Level;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Index;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Key;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNodeBox<T> Parent;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNodeBox<T> Left;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNodeBox<T> Right;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public LinkedList<T> Items;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool HasItems;

    public TreeNodeBox(int index, double key, TreeNodeBox<T> parent, TreeNodeBox<T> left, TreeNodeBox<T> right, LinkedList<T> items, int level)
    {
        Index = index;
        Key = key;
        Parent = parent;
        Left = left;
        Right = right;
        Items = new LinkedList<T>();
        Level = level;
        HasItems = false;
        // Items is always a new list, so later changes to the caller's list do not reach the node.
        // HasItems records only that a list was passed, so an empty list still sets it to true.
        if (items != null)
        {
            HasItems = true;
            foreach (T item in items)
            {
                Items.AddLast(item);
            }
        }
    }

    /// <summary>
    /// Disposes the whole subtree below this node, depth first and left before right; the node's
    /// items and its Parent are left untouched.
    /// </summary>
    public void Dispose()
    {
        if (Left != null && Left != null)
        {
            Left.Dispose();
        }

        if (Right != null && Right != null)
        {
            Right.Dispose();
        }
    }

    /// <summary>
    /// Prints Index under the label key and Key under the label d, so Index 3 with Key 0.5 gives
    /// key=3 , d=0.5; Key uses the current culture's number format.
    /// </summary>
    public override string ToString()
    {
        return "key=" + Index.ToString() + " , d=" + Key.ToString();
    }
}

/// <summary>
/// Holds the collaborators used by ComputeBasisDerivatives: a vector copier, a matrix-vector
/// multiplier, a rotation applier and an error sink.
/// </summary>
internal sealed class BSplineEvaluator
{
    private WorkspaceBuffer workspace;

    private MatrixMultiplier multiplier;

    private BoundsChecker rotator;

    private ErrorLog errorLog;

    public BSplineEvaluator(WorkspaceBuffer workspace, MatrixMultiplier multiplier, BoundsChecker rotator, ErrorLog errorLog)
    {
        this.workspace = workspace;
        this.multiplier = multiplier;
        this.rotator = rotator;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// The multiplier gets the same ErrorLog as this evaluator, so errors from both go to one log.
    /// </summary>
    public BSplineEvaluator()
    {
        WorkspaceBuffer inst = new WorkspaceBuffer();
        StringMatcher inst2 = new StringMatcher();
        ErrorLog log = new ErrorLog();
        BoundsChecker inst3 = new BoundsChecker();
        MatrixMultiplier inst4 = new MatrixMultiplier(inst2, log);
        workspace = inst;
        multiplier = inst4;
        rotator = inst3;
        errorLog = log;
    }

    /// <summary>
    /// Fills result[1..size], 1-based from resultOffset, from the blocks of one bottom-level node,
    /// then applies each ancestor level from 1 to level-1. Each offset gives the array position of
    /// element 1. work must hold leftCount+rightCount entries for the widest level. info is set to
    /// -1 when size is negative.
    /// </summary>
    public void ComputeBasisDerivatives(int size, int levels, int level, int nodeIndex, int[] blockPtr, int blockPtrOffset, int[] perm, int permOffset, int[] rotationPtr, int rotationPtrOffset, int[] rotationPairs, int rotationPairsOffset, double[] rotationValues, int rotationValuesOffset, double[] matrices, int matricesOffset, int[] matrixPtr, int matrixPtrOffset, ref double[] result, int resultOffset, ref double[] work, int workOffset, ref int info)
    {
        int leftSize = 0;
        int rightSize = 0;
        int node = 0;
        int mid = 0;
        int step = 0;
        int rightCount = 0;
        int nodeBase = 0;
        int idx = 0;
        int leftCount = 0;
        int leftStart = 0;
        int blockPtrBase = -1 + blockPtrOffset;
        int permBase = -1 + permOffset;
        int rotationPtrBase = -1 + rotationPtrOffset;
        // Rotation pairs and values store two entries per rotation, so the -3 base puts rotation
        // idx at relative positions 2*idx-2 and 2*idx-1.
        int pairBase = -3 + rotationPairsOffset;
        int valueBase = -3 + rotationValuesOffset;
        int matrixBase = -1 + matricesOffset;
        int matrixPtrBase = -1 + matrixPtrOffset;
        int resultBase = -1 + resultOffset;
        int workBase = -1 + workOffset;
        info = 0;
        if (size < 0)
        {
            info = -1;
        }

        if (info != 0)
        {
            errorLog.ReportIllegalValue("n", -info);
            return;
        }

        // A size of zero is valid and leaves result untouched.
        if (size == 0)
        {
            return;
        }

        // mid is the first position of the right half: size 7 gives mid 4, so the left half is
        // 1..3 and the right half 4..7.
        mid = size / 2 + 1;
        nodeBase = 1;
        // Bottom-level node number; level 2 with nodeIndex 1 gives 1 + 4 + 2 - 1 = 6.
        node = (int)(nodeBase + (double)nodeIndex * Math.Pow(2.0, level) + Math.Pow(2.0, level - 1) - 1.0);
        // Blocks are square, so the dimension is the square root of the entry count between
        // neighbouring pointers, rounded to nearest: 9 entries give 3.5, which truncates to 3.
        leftSize = Convert.ToInt32(Math.Truncate(0.5 + Math.Sqrt(Convert.ToDouble(matrixPtr[node + 1 + matrixPtrBase] - matrixPtr[node + matrixPtrBase]))));
        rightSize = Convert.ToInt32(Math.Truncate(0.5 + Math.Sqrt(Convert.ToDouble(matrixPtr[node + 2 + matrixPtrBase] - matrixPtr[node + 1 + matrixPtrBase]))));
        step = 1;
        // Zeros the part of the left half that the left block does not reach, so the copied row
        // ends at mid-1: mid 4 with leftSize 2 zeros position 1 and copies into 2 and 3.
        while (step <= mid - leftSize - 1)
        {
            result[step + resultBase] = 0.0;
            step++;
        }

        // Reads leftSize entries with stride leftSize from the block's leftSize-th entry, which is
        // its last row when stored column by column. The right block's first row then lands at
        // mid.
        workspace.CopyVector(leftSize, matrices, matrixPtr[node + matrixPtrBase] + leftSize - 1 + matrixBase, leftSize, ref result, mid - leftSize + resultBase, 1);
        workspace.CopyVector(rightSize, matrices, matrixPtr[node + 1 + matrixPtrBase] + matrixBase, rightSize, ref result, mid + resultBase, 1);
        // Zeros the rest of the right half after the copied row.
        step = mid + rightSize;
        while (step <= size)
        {
            result[step + resultBase] = 0.0;
            step++;
        }

        // Upper levels number their nodes after the bottom-level slots; with levels 3, nodeBase is
        // 9, then 13, then 15.
        nodeBase = (int)Math.Pow(2.0, levels) + 1;
        step = 1;
        while (step <= level - 1)
        {
            // Same node formula as the bottom level, using level-step, so it picks the ancestor
            // that covers nodeIndex.
            node = (int)(nodeBase + (double)nodeIndex * Math.Pow(2.0, level - step) + Math.Pow(2.0, level - step - 1) - 1.0);
            leftCount = blockPtr[node + 1 + blockPtrBase] - blockPtr[node + blockPtrBase];
            rightCount = blockPtr[node + 2 + blockPtrBase] - blockPtr[node + 1 + blockPtrBase];
            // leftStart aligns the left half so that it ends at mid-1.
            leftStart = mid - leftCount;
            // This node's left-half rotations are rotationPtr[node] to rotationPtr[node+1]-1, and
            // its right-half rotations run up to rotationPtr[node+2]-1. Each pair holds two
            // 1-based positions inside its half.
            idx = rotationPtr[node + rotationPtrBase];
            while (idx <= rotationPtr[node + 1 + rotationPtrBase] - 1)
            {
                rotator.ApplyRotation(1, ref result, leftStart + rotationPairs[1 + idx * 2 + pairBase] - 1 + resultBase, 1, ref result, leftStart + rotationPairs[2 + idx * 2 + pairBase] - 1 + resultBase, 1, rotationValues[1 + idx * 2 + valueBase], rotationValues[2 + idx * 2 + valueBase]);
                idx++;
            }

            idx = rotationPtr[node + 1 + rotationPtrBase];
            while (idx <= rotationPtr[node + 2 + rotationPtrBase] - 1)
            {
                rotator.ApplyRotation(1, ref result, mid - 1 + rotationPairs[1 + idx * 2 + pairBase] + resultBase, 1, ref result, mid - 1 + rotationPairs[2 + idx * 2 + pairBase] + resultBase, 1, rotationValues[1 + idx * 2 + valueBase], rotationValues[2 + idx * 2 + valueBase]);
                idx++;
            }

            leftCount = blockPtr[node + 1 + blockPtrBase] - blockPtr[node + blockPtrBase];
            rightCount = blockPtr[node + 2 + blockPtrBase] - blockPtr[node + 1 + blockPtrBase];
            // Gathers both halves into work in perm order, left entries first, so the multiplies
            // below read from a copy and not from the result they overwrite.
            idx = 0;
            while (idx <= leftCount - 1)
            {
                work[idx + 1 + workBase] = result[leftStart + perm[blockPtr[node + blockPtrBase] + idx + permBase] - 1 + resultBase];
                idx++;
            }

            idx = 0;
            while (idx <= rightCount - 1)
            {
                work[leftCount + idx + 1 + workBase] = result[mid + perm[blockPtr[node + 1 + blockPtrBase] + idx + permBase] - 1 + resultBase];
                idx++;
            }

            leftSize = Convert.ToInt32(Math.Truncate(0.5 + Math.Sqrt(Convert.ToDouble(matrixPtr[node + 1 + matrixPtrBase] - matrixPtr[node + matrixPtrBase]))));
            rightSize = Convert.ToInt32(Math.Truncate(0.5 + Math.Sqrt(Convert.ToDouble(matrixPtr[node + 2 + matrixPtrBase] - matrixPtr[node + 1 + matrixPtrBase]))));
            // Only the first leftSize entries go through the block, with 0.0 dropping the old
            // result; the remaining leftCount-leftSize entries are copied unchanged, and a
            // zero-size block skips the multiply.
            if (leftSize > 0)
            {
                multiplier.Multiply("bs1b", leftSize, leftSize, 1.0, matrices, matrixPtr[node + matrixPtrBase] + matrixBase, leftSize, work, 1 + workBase, 1, 0.0, ref result, leftStart + resultBase, 1);
            }

            workspace.CopyVector(leftCount - leftSize, work, leftSize + 1 + workBase, 1, ref result, leftStart + leftSize + resultBase, 1);
            if (rightSize > 0)
            {
                multiplier.Multiply("bs1b", rightSize, rightSize, 1.0, matrices, matrixPtr[node + 1 + matrixPtrBase] + matrixBase, rightSize, work, leftCount + 1 + workBase, 1, 0.0, ref result, mid + resultBase, 1);
            }

            workspace.CopyVector(rightCount - rightSize, work, leftCount + rightSize + 1 + workBase, 1, ref result, mid + rightSize + resultBase, 1);
            // Moves nodeBase past this level's nodes before the next ancestor.
            nodeBase += (int)Math.Pow(2.0, levels - step);
            step++;
        }
    }
}

/// <summary>
/// Has no fields and no behaviour beyond its empty constructor.
/// </summary>
internal sealed class ReservedHelper
{
    public ReservedHelper()
    {
    }
}

/// <summary>
/// Like ReservedHelper, it holds nothing and does nothing.
/// </summary>
internal sealed class ReservedMarker
{
    public ReservedMarker()
    {
    }
}

/// <summary>
/// Sorts a slice of doubles in place, keeping pending index ranges on an explicit stack.
/// </summary>
internal sealed class Normalizer
{

    private StringMatcher matcher;

    private ErrorLog errorLog;

    /// <summary>
    /// Holds up to 32 pending (left, right) ranges as consecutive pairs; the instance reuses it on
    /// every call.
    /// </summary>
    private int[] stack = new int[64];
    public Normalizer(StringMatcher matcher, ErrorLog errorLog) {
        this.matcher = matcher;
        this.errorLog = errorLog;
    }

    public Normalizer() {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        this.matcher = matcher;
        this.errorLog = log;
    }

    /// <summary>
    /// The first character of qsort sets the order: one matching H sorts descending, one matching u
    /// ascending. base_ is the element count and key the array position of element 1, so element j
    /// is compare[j+key-1]. size returns 0 on success, -1 for a bad order flag and -2 for a
    /// negative count.
    /// </summary>
    public void SortInPlace(string qsort, int base_, ref double[] compare, int key, ref int size) {
        int i, m, top, l, r;
        double temp = 0, median = 0, firstSortKey = 0, rightSortKey = 0;
        // st0 of -3 places range m at stack[2m-2] and stack[2m-1].
        int o_cmp = 0, st0 = -3, maxelts = -1 + key;
        qsort = qsort.Substring(0, 1);
        size = 0;
        o_cmp = -1;
        if (this.matcher.IsSameInitial(qsort, "H"))
            o_cmp = 0;
        else if (this.matcher.IsSameInitial(qsort, "u"))
            o_cmp = 1;
        if (o_cmp == -1)
            size = -1;
        else if (base_ < 0)
            size = -2;
        if (size != 0) {
            this.errorLog.ReportIllegalValue("compare", -size);
            return;
        }
        // A count of 0 or 1 is already sorted.
        if (base_ <= 1)
            return;
        m = 1;
        this.stack[3 + st0] = 1;
        this.stack[4 + st0] = base_;
        do {
            l = this.stack[1 + m * 2 + st0];
            r = this.stack[2 + m * 2 + st0];
            m--;
            // Ranges of at most 21 elements use insertion sort, swapping each new element back
            // while it is out of order. A one-element range matches neither branch and is dropped.
            if (r - l <= 20 && r - l > 0) {
                if (o_cmp == 0) {
                    for (i = l + 1; i <= r; i++)
                        for (top = i; top >= l + 1 && compare[top + maxelts] > compare[-1 + top + maxelts]; top--) {
                            temp = compare[top + maxelts];
                            compare[top + maxelts] = compare[-1 + top + maxelts];
                            compare[-1 + top + maxelts] = temp;
                        }
                } else {
                    for (i = l + 1; i <= r; i++)
                        for (top = i; top >= l + 1 && compare[top + maxelts] < compare[-1 + top + maxelts]; top--) {
                            temp = compare[top + maxelts];
                            compare[top + maxelts] = compare[-1 + top + maxelts];
                            compare[-1 + top + maxelts] = temp;
                        }
                }
            } else if (r - l > 20) {
                // Pivot is the median of the two ends and the middle: ends 3 and 9 with middle 5
                // give 5, and with middle 12 they give 9.
                firstSortKey = compare[l + maxelts];
                rightSortKey = compare[r + maxelts];
                i = (l + r) / 2;
                median = compare[i + maxelts];
                median = firstSortKey < rightSortKey ?
                    (median < firstSortKey ? firstSortKey : (median < rightSortKey ? median : rightSortKey)) :
                    (median < rightSortKey ? rightSortKey : (median < firstSortKey ? median : firstSortKey));
                // Partition: top moves down past elements already on its side, i moves up past
                // elements on the other side, and each out-of-place pair is swapped until the two
                // indices meet. l..top and top+1..r are then the two parts.
                i = l - 1;
                top = r + 1;
                if (o_cmp == 0) {
                    while (true) {
                        top--;
                        if (compare[top + maxelts] < median)
                            continue;
                        do {
                            i++;
                        } while (compare[i + maxelts] > median);
                        if (i >= top)
                            break;
                        temp = compare[i + maxelts];
                        compare[i + maxelts] = compare[top + maxelts];
                        compare[top + maxelts] = temp;
                    }
                } else {
                    while (true) {
                        top--;
                        if (compare[top + maxelts] > median)
                            continue;
                        do {
                            i++;
                        } while (compare[i + maxelts] < median);
                        if (i >= top)
                            break;
                        temp = compare[i + maxelts];
                        compare[i + maxelts] = compare[top + maxelts];
                        compare[top + maxelts] = temp;
                    }
                }
                // Pushes the larger part first so that the smaller part is popped and split next.
                if (top - l > r - top - 1) {
                    m++;
                    this.stack[1 + m * 2 + st0] = l;
                    this.stack[2 + m * 2 + st0] = top;
                    m++;
                    this.stack[1 + m * 2 + st0] = top + 1;
                    this.stack[2 + m * 2 + st0] = r;
                } else {
                    m++;
                    this.stack[1 + m * 2 + st0] = top + 1;
                    this.stack[2 + m * 2 + st0] = r;
                    m++;
                    this.stack[1 + m * 2 + st0] = l;
                    this.stack[2 + m * 2 + st0] = top;
                }
            }
        } while (m > 0);
    }
}
