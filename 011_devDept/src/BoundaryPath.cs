/*
 * Builds a packed, read-only R-tree over axis-aligned 2D boxes and searches it. The sized
 * constructor lays out flat arrays for a given item count. AddBox appends each leaf box and widens
 * the overall bounds. Build sorts the leaves along a Hilbert curve of their centres, then writes
 * parent boxes level by level right after the leaves, each covering up to BlockSize consecutive
 * children, ending with one root. The query and visit methods walk from the root, which is the
 * last node, depth first, with an explicit stack of (offset, level) pairs, and pass each leaf
 * match to a callback that can stop the walk by returning false. Calls must come in order:
 * constructor, exactly count AddBox calls, Build, then queries.
 */
using System;
using System.Collections.Generic;

internal sealed class BoundaryPath
{
    /// <summary>
    /// Overall bounds of every added box. They start at the infinities so that the first AddBox
    /// sets them. Build uses them as the root box when there are few items, and to normalise box
    /// centres otherwise.
    /// </summary>
    private double minX;
    private double minY;
    private double maxX;
    private double maxY;
    /// <summary>
    /// Number of leaf boxes. Leaves fill doubles 0 to itemCount * 4 - 1, and traversals compare a
    /// block offset with itemCount * 4 to tell leaf blocks from parent blocks.
    /// </summary>
    private uint itemCount;
    /// <summary>
    /// Number of levels, counting both the leaf level and the single-root level; 100 items give 3
    /// (100 leaves, 7 parents, 1 root).
    /// </summary>
    private uint levelCount;
    /// <summary>
    /// For each level, the exclusive end offset of that level's nodes in boxes; for 100 items this
    /// is {400, 428, 432}.
    /// </summary>
    private uint[] levelEnds;
    /// <summary>
    /// Total node count over all levels (108 for 100 items). The root is the last node, at offset 4
    /// * nodeCount - 4.
    /// </summary>
    private uint nodeCount;
    /// <summary>
    /// Node boxes stored as consecutive (x1, y1, x2, y2) quadruples: leaves first, then each parent
    /// level in order.
    /// </summary>
    private double[] boxes;
    /// <summary>
    /// One entry per node. For a leaf it is its item number in AddBox order, which moves with its
    /// box during sorting; for a parent it is the boxes offset of its first child.
    /// </summary>
    private uint[] nodeIndices;
    /// <summary>
    /// Next free offset in boxes. AddBox and Build both append here, so the parents follow the
    /// leaves directly.
    /// </summary>
    private uint position;
    /// <summary>
    /// Children per parent. It is static and assigned only by the sized constructor, so every
    /// instance shares the last value set.
    /// </summary>
    public static uint BlockSize;
    public BoundaryPath() { }
    public BoundaryPath(uint count)
    {
        itemCount = count;
        uint levelSize = count;
        uint total = count;
        // BlockSize is assigned before CountLevels runs because CountLevels divides by it.
        BlockSize = 16u;
        levelCount = CountLevels(count);
        levelEnds = new uint[levelCount];
        // Each level holds ceil(previous / BlockSize) nodes, and levelEnds stores running totals
        // times four. For 100 items the sizes go 100, 7, 1 and total ends at 108.
        levelEnds[0] = levelSize * 4u;
        uint level = 1u;
        do
        {
            levelSize = (uint)System.Math.Ceiling((float)levelSize / (float)BlockSize);
            total += levelSize;
            levelEnds[level] = total * 4u;
            level++;
        }
        while (levelSize != 1u);
        nodeCount = total;
        boxes = new double[total * 4];
        nodeIndices = new uint[total];
        position = 0u;
        minX = double.PositiveInfinity;
        minY = double.PositiveInfinity;
        maxX = double.NegativeInfinity;
        maxY = double.NegativeInfinity;
    }
    public double GetMinX()
    {
        return minX;
    }
    public double GetMinY()
    {
        return minY;
    }
    public double GetMaxX()
    {
        return maxX;
    }
    public double GetMaxY()
    {
        return maxY;
    }
    /// <summary>
    /// Records position / 4 as the leaf's item number, then stores the box. The overall bounds
    /// treat (x1, y1) as the low corner and (x2, y2) as the high corner.
    /// </summary>
    public void AddBox(double x1, double y1, double x2, double y2)
    {
        uint index = position >> 2;
        nodeIndices[index] = index;
        boxes[position++] = x1;
        boxes[position++] = y1;
        boxes[position++] = x2;
        boxes[position++] = y2;
        if (x1 < minX) minX = x1;
        if (y1 < minY) minY = y1;
        if (x2 > maxX) maxX = x2;
        if (y2 > maxY) maxY = y2;
    }
    /// <summary>
    /// When every item fits under one parent, no sort is done and the root is just the overall
    /// bounds, with first-child offset 0. For example, 10 items give nodeCount 11 and put the root
    /// at offset 40.
    /// </summary>
    public void Build()
    {
        if (itemCount <= BlockSize)
        {
            nodeIndices[position >> 2] = 0u;
            boxes[position++] = minX;
            boxes[position++] = minY;
            boxes[position++] = maxX;
            boxes[position++] = maxY;
            return;
        }
        uint pos, item, level;
        double nodeMinX, nodeMinY, nodeMaxX, nodeMaxY;
        uint child;
        uint[] codes;
        uint levelEnd;
        double left, bottom, right, top;
        // Each box centre is mapped onto a 65536 by 65536 grid spanning the overall bounds: a
        // centre at the low corner gets cell 0 and one at the high corner gets 65535. The cell
        // pair then becomes one curve position that serves as the sort key.
        double width = maxX - minX;
        double height = maxY - minY;
        codes = new uint[itemCount];
        pos = 0u;
        for (item = 0u; item < itemCount;item++)
        {
            pos = 4u * item;
            double boxLeft = boxes[pos++];
            double boxBottom = boxes[pos++];
            double boxRight = boxes[pos++];
            double boxTop = boxes[pos++];
            double scale = 65535d;
            uint cellX = (uint)System.Math.Floor(scale * ((boxLeft + boxRight) / 2d - minX) / width);
            uint cellY = (uint)System.Math.Floor(scale * ((boxBottom + boxTop) / 2d - minY) / height);
            codes[item] = EncodeMorton(cellX, cellY);
        }
        // The sort reorders codes, boxes and nodeIndices together, so each leaf keeps its original
        // item number.
        Sort(codes, boxes, ref nodeIndices, 0u, itemCount - 1u);
        // pos reads children while position writes parents. pos is not reset between levels,
        // because each level's parents sit right after the level just read, so finishing level 0
        // leaves pos at the start of level 1.
        pos = 0u;
        for (level = 0u; level < levelCount - 1u; level++)
        {
            levelEnd = levelEnds[level];
            while (pos < levelEnd)
            {
                nodeMinX = double.PositiveInfinity;
                nodeMinY = double.PositiveInfinity;
                nodeMaxX = double.NegativeInfinity;
                nodeMaxY = double.NegativeInfinity;
                // Children are grouped in runs of up to BlockSize, cut at the level end. For 100
                // items, level 0 yields six parents of 16 and one of 4, and level 1 yields the
                // root over those 7.
                uint firstChild = pos;
                for (child = 0u; child < BlockSize && pos < levelEnd; child++)
                {
                    left = boxes[pos++];
                    bottom = boxes[pos++];
                    right = boxes[pos++];
                    top = boxes[pos++];
                    if (left < nodeMinX) nodeMinX = left;
                    if (bottom < nodeMinY) nodeMinY = bottom;
                    if (right > nodeMaxX) nodeMaxX = right;
                    if (top > nodeMaxY) nodeMaxY = top;
                }
                // The parent keeps the offset of its first child; traversals scan from there for
                // at most BlockSize boxes.
                nodeIndices[position >> 2] = firstChild;
                boxes[position++] = nodeMinX;
                boxes[position++] = nodeMinY;
                boxes[position++] = nodeMaxX;
                boxes[position++] = nodeMaxY;
            }
        }
    }
    /// <summary>
    /// Walks every node depth first from the root without any box test, passing each box and its
    /// level to AddRun, which counts runs of consecutive visits at one level. For 100 items runs
    /// becomes {1, 7, 100}: the root, its 7 children, then all leaf blocks back to back, since
    /// leaves push nothing.
    /// </summary>
    internal void VisitNodes(List<uint> runs, Dictionary<uint, List<FourDoubles>> boxesByRun)
    {
        List<uint> stack;
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        uint level = levelCount - 1u;
        stack = new List<uint>();
        stack.Capacity = 16;
        bool done = false;
        uint end, index;
        uint runCount = 0u;
        uint lastLevel = uint.MaxValue;
        uint runIndex = 0u;
        while (!done)
        {
            // A block runs from nodePos for BlockSize boxes or up to the level end, whichever
            // comes first, so a short last block never spills into the next level.
            for (end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]), pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (!AddRun(runs, boxesByRun, level, boxes[pos], boxes[pos + 1], boxes[pos + 2], boxes[pos + 3], ref lastLevel, ref runCount, ref runIndex))
                {
                    return;
                }
                // The test here is the inverse of the one in the queries: a block at or past the
                // leaf area holds parents, so each node pushes its first-child offset together
                // with the level below.
                if (nodePos >= itemCount * 4u)
                {
                    stack.Add(index);
                    stack.Add(level - 1u);
                }
            }
            // Pairs are pushed as offset then level, so the pop reads the level first. Fewer than
            // two entries means nothing is left to visit.
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Visits only the leaf level, in stored order (curve order after Build), passing each leaf's
    /// item number and box to Link2.AddIntersectionBox; a false return ends the scan.
    /// </summary>
    internal void VisitIntersecting(Contour contour, List<Link2> links, HashSet<Tuple<uint, uint>> pairs)
    {
        for (uint pos = 0u; pos < levelEnds[0]; pos += 4u)
        {
            if (!Link2.AddIntersectionBox(contour, this, nodeIndices[pos >> 2], boxes[pos], boxes[pos + 1], boxes[pos + 2], boxes[pos + 3], links, pairs))
            {
                return;
            }
        }
    }
    /// <summary>
    /// Appends every leaf's item number in stored order. This AddHit always returns true, so all
    /// itemCount leaves are covered.
    /// </summary>
    public void CollectIndices(List<uint> result)
    {
        for (uint pos = 0u; pos < levelEnds[0]; pos += 4u)
        {
            if (!AddHit(result, nodeIndices[pos >> 2], boxes[pos], boxes[pos + 1], boxes[pos + 2], boxes[pos + 3]))
            {
                return;
            }
        }
    }
    public void Query(double x1, double y1, double x2, double y2, List<uint> result)
    {
        QueryRange(x1, y1, x2, y2, result);
    }
    public void Query(double x1, double y1, double x2, double y2, List<uint> result, List<uint> stack)
    {
        QueryRange(x1, y1, x2, y2, result, stack);
    }
    /// <summary>
    /// Allocates a fresh stack for each call; the overload that takes a stack lets a caller reuse
    /// one across many queries.
    /// </summary>
    public void QueryRange(double x1, double y1, double x2, double y2, List<uint> result)
    {
        List<uint> stack = new List<uint>();
        stack.Capacity = 16;
        QueryRange(x1, y1, x2, y2, result, stack);
    }
    /// <summary>
    /// Ends up in the overload that uses the two-entry AddHit, so the search can stop once result
    /// reaches two entries.
    /// </summary>
    public void QueryRange(double x1, double y1, double x2, double y2, List<uint> result, bool firstPairOnly)
    {
        List<uint> stack = new List<uint>();
        stack.Capacity = 16;
        QueryRange(x1, y1, x2, y2, result, stack, firstPairOnly);
    }
    /// <summary>
    /// Depth-first search that appends the item number of every leaf whose box overlaps the
    /// rectangle (x1, y1)-(x2, y2). A box that only touches the rectangle still counts, since the
    /// rejections use strict comparisons. result is not cleared; stack is cleared and used as
    /// scratch space.
    /// </summary>
    public void QueryRange(double x1, double y1, double x2, double y2, List<uint> result, List<uint> stack)
    {
        uint pos;
        // The walk starts on the top level at the root. Because the top level's end is the root's
        // end, the first block is the root alone.
        uint nodePos = 4u * nodeCount - 4u;
        bool done;
        uint level = levelCount - 1u;
        stack.Clear();
        done = false;
        while (!done)
        {
            uint index;
            // The end is clipped to the level end so that a short last block of siblings does not
            // read into the next level.
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                // Rejects the box when it is disjoint from the query rectangle on either axis.
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                // An offset below itemCount * 4 means the block is in the leaf level, so index is
                // an item number to report; otherwise index is a child block offset to push.
                if (nodePos < itemCount * 4u)
                {
                    // A false return from the callback sets done and breaks the loop. The pop
                    // below may still run, but the outer loop then ends.
                    done = !AddHit(result, index);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Same traversal as QueryRange, but each hit goes to OffsetOps.HitTestSegment, which can end the search
    /// by returning false.
    /// </summary>
    internal void QueryRange(double x1, double y1, double x2, double y2, List<uint> stack, Contour contour, Vector2 point, ref bool result, double limit)
    {
        // result is passed by reference to every HitTestSegment call, so it carries the combined
        // outcome across hits and is not reset here; only stack is cleared.
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        bool done;
        uint level = levelCount - 1u;
        stack.Clear();
        done = false;
        while (!done)
        {
            uint index;
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                if (nodePos < itemCount * 4u)
                {
                    done = !OffsetOps.HitTestSegment(contour, point, ref result, limit, index);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Same traversal, with each hit passed to OffsetOps.HitTestSegment together with both segments.
    /// </summary>
    internal void QueryRange(double x1, double y1, double x2, double y2, List<uint> stack, BulgedSegment first, BulgedSegment second, Contour contour, ref bool result)
    {
        // The traversal is the same as in the overload above; first, second, contour and the
        // shared result go unchanged to each HitTestSegment call.
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        bool done;
        uint level = levelCount - 1u;
        stack.Clear();
        done = false;
        while (!done)
        {
            uint index;
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                if (nodePos < itemCount * 4u)
                {
                    done = !OffsetOps.HitTestSegment(first, second, ref result, contour, index);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Same traversal again. Each overlapping leaf goes to Link2.AddPairIntersections with both
    /// segments, both ids and the shared links and pairs collections, and a false return stops the
    /// search.
    /// </summary>
    internal void QueryRange(double x1, double y1, double x2, double y2, List<uint> stack, Contour contour, BulgedSegment first, BulgedSegment second, List<Link2> links, HashSet<Tuple<uint, uint>> pairs, uint firstId, uint secondId)
    {
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        bool done;
        uint level = levelCount - 1u;
        stack.Clear();
        done = false;
        while (!done)
        {
            uint index;
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                if (nodePos < itemCount * 4u)
                {
                    done = !Link2.AddPairIntersections(contour, first, second, links, pairs, index, firstId, secondId);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Unlike the other overloads, this one clears result first and allocates its own stack.
    /// </summary>
    public void QueryRange(double x1, double y1, double x2, double y2, List<uint> result, int unused)
    {
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        bool done; uint level = levelCount - 1u;
        result.Clear();
        List<uint> stack = new List<uint>();
        stack.Capacity = 16;
        done = false;
        while (!done)
        {
            uint index;
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                if (nodePos < itemCount * 4u)
                {
                    done = !AddHit(result, index);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1); nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Uses AddHit(index, result), which returns false when the list holds exactly two entries.
    /// From an empty list the search stops after the second hit; a list that already holds two or
    /// more never reaches that count, so every hit is appended.
    /// </summary>
    public void QueryRange(double x1, double y1, double x2, double y2, List<uint> result, List<uint> stack, bool firstPairOnly)
    {
        uint pos;
        uint nodePos = 4u * nodeCount - 4u;
        bool done;
        uint level = levelCount - 1u;
        stack.Clear();
        done = false;
        while (!done)
        {
            uint index;
            uint end = System.Math.Min(nodePos + BlockSize * 4u, levelEnds[level]);
            for (pos = nodePos; pos < end; pos += 4u)
            {
                index = nodeIndices[pos >> 2];
                if (x2 < boxes[pos]) continue;
                if (y2 < boxes[pos + 1]) continue;
                if (x1 > boxes[pos + 2]) continue;
                if (y1 > boxes[pos + 3]) continue;
                if (nodePos < itemCount * 4u)
                {
                    done = !AddHit(index, result);
                    if (!done) continue;
                    break;
                }
                stack.Add(index);
                stack.Add(level - 1u);
            }
            if (stack.Count > 1)
            {
                level = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                nodePos = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            else
            {
                done = true;
            }
        }
    }
    /// <summary>
    /// Appends index and always returns true, so scans using it never stop early.
    /// </summary>
    public static bool AddHit(List<uint> result, uint index, double x1, double y1, double x2, double y2)
    {
        result.Add(index);
        return true;
    }
    public static bool AddHit(List<uint> result, uint index)
    {
        result.Add(index);
        return true;
    }
    /// <summary>
    /// The count is checked after the add, so the add that brings the count to 2 is the one that
    /// returns false.
    /// </summary>
    public static bool AddHit(uint index, List<uint> result)
    {
        result.Add(index);
        return !(result.Count == 2);
    }
    /// <summary>
    /// A level different from the previous call's starts a new run with count 1 and takes the next
    /// run index; the same level extends the last run. An existing key is reached through
    /// boxesByRun.Count - 1, which is the same key when the dictionary started empty, because keys
    /// 0, 1, 2 and so on are added in order.
    /// </summary>
    internal static bool AddRun(List<uint> runs, Dictionary<uint, List<FourDoubles>> boxesByRun, uint level, double x1, double y1, double x2, double y2, ref uint lastLevel, ref uint runCount, ref uint runIndex)
    {
        if (lastLevel != level)
        {
            lastLevel = level;
            runs.Add(1u);
            runIndex = runCount++;
        }
        else
        {
            runs[runs.Count - 1] += 1u;
        }
        if (boxesByRun.ContainsKey(runIndex))
        {
            boxesByRun[(uint)boxesByRun.Count - 1].Add(new FourDoubles(x1, y1, x2, y2));
        }
        else
        {
            boxesByRun.Add(runIndex, new List<FourDoubles>() { new FourDoubles(x1, y1, x2, y2) });
        }
        return true;
    }
    /// <summary>
    /// Returns the position of cell (x, y) along a Hilbert curve over a 65536 by 65536 grid. The
    /// first stages compute the curve's orientation state for every bit, combining neighbouring bit
    /// groups with shifts of 1, 2, 4 and 8. The two resulting bit words are then interleaved. Only
    /// the low 16 bits of x and y are meaningful, and the result uses all 32 bits.
    /// </summary>
    public static uint EncodeMorton(uint x, uint y)
    {
        uint stateB;
        uint stateA = x ^ y;
        stateB = 65535u ^ stateA;
        uint evenBits;
        uint stateC = 65535u ^ (x | y);
        uint stateD = x & (y ^ 65535u);
        uint nextC, nextD;
        uint nextA = stateA | (stateB >> 1);
        uint nextB = (stateA >> 1) ^ stateA;
        nextC = (stateC >> 1) ^ (stateB & (stateD >> 1)) ^ stateC;
        nextD = stateA & (stateC >> 1) ^ (stateD >> 1) ^ stateD;
        stateA = nextA;
        stateB = nextB;
        stateC = nextC;
        stateD = nextD;
        nextA = (stateA & (stateA >> 2)) ^ (stateB & (stateB >> 2));
        nextB = (stateA & (stateB >> 2)) ^ (stateB & ((stateA ^ stateB) >> 2));
        nextC ^= (stateA & (stateC >> 2)) ^ (stateB & (stateD >> 2));
        nextD ^= (stateB & (stateC >> 2)) ^ ((stateA ^ stateB) & (stateD >> 2));
        stateA = nextA;
        stateB = nextB;
        stateC = nextC;
        stateD = nextD;
        nextA = (stateA & (stateA >> 4)) ^ (stateB & (stateB >> 4));
        nextB = (stateA & (stateB >> 4)) ^ (stateB & ((stateA ^ stateB) >> 4));
        nextC ^= stateA & stateC >> 4 ^ stateB & stateD >> 4;
        nextD ^= stateB & stateC >> 4 ^ (stateA ^ stateB) & stateD >> 4;
        stateA = nextA;
        stateB = nextB;
        stateC = nextC;
        stateD = nextD;
        nextC ^= stateA & stateC >> 8 ^ stateB & stateD >> 8;
        nextD ^= stateB & stateC >> 8 ^ (stateA ^ stateB) & stateD >> 8;
        stateA = nextC ^ (nextC >> 1);
        stateB = nextD ^ (nextD >> 1);
        evenBits = x ^ y;
        uint oddBits = stateB | 65535u ^ (evenBits | stateA);
        // Each step spreads the 16 bits of a word onto alternate positions; the odd word is
        // shifted left by one so its bits fill the odd positions.
        evenBits = (evenBits | evenBits << 8) & 16711935u;
        evenBits = (evenBits | evenBits << 4) & 252645135u;
        evenBits = (evenBits | evenBits << 2) & 858993459u;
        evenBits = (evenBits | evenBits << 1) & 1431655765u;
        uint spread1 = (oddBits | oddBits << 8) & 16711935u;
        uint spread2 = (spread1 | spread1 << 4) & 252645135u;
        uint spread3 = (spread2 | spread2 << 2) & 858993459u;
        return ((spread3 | spread3 << 1) & 1431655765u) << 1 | evenBits;
    }
    /// <summary>
    /// Counts the leaf level plus one more level for each division by BlockSize, until a level of
    /// one node remains. For 100 items the sizes go 100, 7, 1 and the result is 3; any count from 1
    /// to BlockSize gives 2.
    /// </summary>
    private static uint CountLevels(uint count)
    {
        uint levelSize = count;
        uint levels = 1u;
        do
        {
            levelSize = (uint)System.Math.Ceiling((float)levelSize / (float)BlockSize);
            levels++;
        }
        while (levelSize != 1u);
        return levels;
    }
    /// <summary>
    /// Quicksort with Hoare partitioning on the curve codes, carrying boxes and indices along. A
    /// range that lies inside one block of BlockSize items is left unsorted, since that whole block
    /// goes under one parent anyway. For example, low 32 and high 47 stop (2 &gt;= 2), while low 30
    /// and high 33 still split.
    /// </summary>
    private static void Sort(uint[] codes, double[] values, ref uint[] indices, uint low, uint high)
    {
        if (low / BlockSize >= high / BlockSize) return;
        uint pivot = codes[(low + high) >> 1];
        // When low is 0, low - 1 wraps to uint.MaxValue and the first left++ wraps it back to 0;
        // this relies on unchecked arithmetic.
        uint left = low - 1u;
        uint right = high + 1u;
        while (true)
        {
            left++;
            // left moves past codes below the pivot. Once it stops, right moves down past codes
            // above the pivot, and the pair is swapped unless the two indices have met.
            if (codes[left] >= pivot)
            {
                do
                {
                    right--;
                }
                while (codes[right] > pivot);
                if (left >= right) break;
                Swap(codes, values, indices, left, right);
            }
        }
        Sort(codes, values, ref indices, low, right);
        Sort(codes, values, ref indices, right + 1u, high);
    }
    /// <summary>
    /// Swaps the codes, the four doubles of each box at offsets 4 * first and 4 * second, and the
    /// item numbers, keeping all three arrays aligned.
    /// </summary>
    private static void Swap(uint[] codes, double[] values, uint[] indices, uint first, uint second)
    {
        uint code = codes[first];
        codes[first] = codes[second];
        codes[second] = code;
        uint firstPos = 4u * first;
        uint secondPos = 4u * second;
        double x1 = values[firstPos];
        double y1 = values[firstPos + 1];
        double x2 = values[firstPos + 2];
        double y2 = values[firstPos + 3];
        values[firstPos] = values[secondPos];
        values[firstPos + 1] = values[secondPos + 1];
        values[firstPos + 2] = values[secondPos + 2];
        values[firstPos + 3] = values[secondPos + 3];
        values[secondPos] = x1;
        values[secondPos + 1] = y1;
        values[secondPos + 2] = x2;
        values[secondPos + 3] = y2;
        uint index = indices[first];
        indices[first] = indices[second];
        indices[second] = index;
    }
}
