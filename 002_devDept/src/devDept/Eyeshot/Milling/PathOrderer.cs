/*
 * Computes a vertex reordering of a GlyphMap's adjacency that reduces bandwidth, using the reverse
 * Cuthill–McKee scheme. ComputeOrdering sets the node count and the graph that every other method
 * reads, so it must run first. It builds a permutation component by component, inverts it,
 * measures the new bandwidth and, when diagnostics are on, logs the old and new values. Row starts
 * are 1-based positions into a flat neighbor array of 0-based node ids, hence the j - 1 indexing,
 * and a nonzero mask entry marks a node not yet placed.
 */
namespace devDept.Eyeshot.Milling {
    using System;
    using System.Linq;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed class PathOrderer
    {
        private int nodeCount;
        private GraphAdapter graph;

        public PathOrderer()
        {
        }

        /// <summary>
        /// Returns the inverse permutation, which gives each original vertex its new position:
        /// permutation [2, 0, 1] yields [1, 2, 0].
        /// </summary>
        public int[] ComputeOrdering(GlyphMap map)
        {
            this.nodeCount = map.Vertices.Count;
            map.Prepare(ModelFlag.Adjacency);
            this.graph = new GraphAdapter(map);
            // Measured before reordering, used only in the log message.
            int initialBandwidth = this.graph.GetBandwidth();
            int[] permutation = this.ComputePermutation();
            int[] inverse = this.InvertPermutation(this.nodeCount, permutation);
            int bandwidth = this.ComputeBandwidth(permutation, inverse);
            bool logging = DiagnosticsHelper.IsEnabled();
            if (logging)
            {
                DiagnosticsHelper.GetLog().WriteLine(string.Format(StringTable.Get(-908862308), initialBandwidth, bandwidth));
            }

            int[] result = inverse;
            return result;
        }

        /// <summary>
        /// Counts bandwidth in the permuted order. For row r, which holds original node
        /// permutation[r], each neighbor's new column c widens the lower band by r - c or the upper
        /// band by c - r, and the result is lower + 1 + upper. A path 0-1-2 in identity order gives
        /// 1 + 1 + 1 = 3.
        /// </summary>
        private int ComputeBandwidth(int[] permutation, int[] inverse)
        {
            int[] rowStarts = this.graph.GetRowStarts();
            int[] adjacency = this.graph.GetAdjacency();
            int lower = 0;
            int upper = 0;
            for (int row = 0; row < this.nodeCount; row++)
            {
                for (int j = rowStarts[permutation[row]]; j <= rowStarts[permutation[row] + 1] - 1; j++)
                {
                    int column = inverse[adjacency[j - 1]];
                    lower = System.Math.Max(lower, (row - column));
                    upper = System.Math.Max(upper, (column - row));
                }
            }

            int result = lower + 1 + upper;
            return result;
        }

        /// <summary>
        /// Walks the nodes in index order, and each still-unplaced node starts a new connected
        /// component. That component's pseudo-peripheral root is found, then its nodes are written
        /// into permutation from position next - 1. FindRoot uses the same slots of permutation as
        /// scratch space for the component's level structure, and OrderComponent then overwrites
        /// them with the final order.
        /// </summary>
        private int[] ComputePermutation()
        {
            int[] permutation = new int[this.nodeCount];
            int componentSize = 0;
            // Holds one slot per level plus a closing sentinel, so nodeCount + 1 covers a path in
            // which every level holds one node.
            int[] levelRows = new int[this.nodeCount + 1];
            int[] mask = new int[this.nodeCount];
            int levelCount = 0;
            for (int i = 0; i < this.nodeCount; i++)
            {
                mask[i] = 1;
            }

            int next = 1;
            for (int i = 0; i < this.nodeCount; i++)
            {
                if (mask[i] != 0)
                {
                    int root = i;
                    this.FindRoot(ref root, mask, ref levelCount, levelRows, permutation, next - 1);
                    this.OrderComponent(root, mask, permutation, next - 1, ref componentSize);
                    next = next + componentSize;
                    // Stops once all nodes are placed, skipping the rest of the scan.
                    if (this.nodeCount < next)
                    {
                        break;
                    }
                }
            }

            return permutation;
        }

        /// <summary>
        /// Runs Cuthill–McKee on one component: a breadth-first walk from root in which each node's
        /// newly found neighbors are insertion-sorted by ascending degree, after which the whole
        /// slice is reversed. Nodes placed here keep mask 0, which is how ComputePermutation skips
        /// them. size returns the component's node count.
        /// </summary>
        private void OrderComponent(int root, int[] mask, int[] permutation, int offset, ref int size)
        {
            int[] rowStarts = this.graph.GetRowStarts();
            int[] adjacency = this.graph.GetAdjacency();
            int[] degrees = new int[this.nodeCount];
            this.ComputeDegrees(root, mask, degrees, ref size, permutation, offset);
            mask[root] = 0;
            // A single isolated node is already in place and needs no walk.
            if (size <= 1)
            {
                return;
            }

            int levelEnd = 0;
            int last = 1;
            while (levelEnd < last)
            {
                int levelStart = levelEnd + 1;
                levelEnd = last;
                for (int position = levelStart; position <= levelEnd; position++)
                {
                    int node = permutation[offset + position - 1];
                    int start = rowStarts[node];
                    int stop = rowStarts[node + 1] - 1;
                    // 1-based position where this node's unvisited neighbors will start.
                    int first = last + 1;
                    for (int j = start; j <= stop; j++)
                    {
                        int neighbor = adjacency[j - 1];
                        if (mask[neighbor] != 0)
                        {
                            last++;
                            mask[neighbor] = 0;
                            permutation[offset + last - 1] = neighbor;
                        }
                    }

                    // Insertion-sorts positions first to last, shifting higher-degree nodes right.
                    // Ties keep discovery order because the shift stops at an equal degree.
                    if (last > first)
                    {
                        int k = first;
                        while (k < last)
                        {
                            int slot = k;
                            k++;
                            int current = permutation[offset + k - 1];
                            while (first < slot)
                            {
                                int previous = permutation[offset + slot - 1];
                                if (degrees[previous] <= degrees[current])
                                {
                                    break;
                                }

                                permutation[offset + slot] = previous;
                                slot = slot - 1;
                            }

                            permutation[offset + slot] = current;
                        }
                    }
                }
            }

            // Reversing turns the Cuthill–McKee order into the reverse order.
            this.Reverse(permutation, offset, size);
        }

        /// <summary>
        /// Searches for a pseudo-peripheral root. It builds levels, picks a minimum-degree node
        /// from the deepest level, rebuilds from that node, and repeats while the number of levels
        /// grows. For a path a-b-c started at b, the levels {b},{a,c} give two levels; a is picked,
        /// its structure has three levels, which equals the component size, so the search stops
        /// with root a.
        /// </summary>
        private void FindRoot(ref int root, int[] mask, ref int levelCount, int[] levelRows, int[] levels, int offset)
        {
            int[] rowStarts = this.graph.GetRowStarts();
            int[] adjacency = this.graph.GetAdjacency();
            int newLevelCount = 0;
            this.BuildLevels(ref root, mask, ref levelCount, levelRows, levels, offset);
            int componentSize = levelRows[levelCount] - 1;
            // One level means a lone node, and as many levels as nodes means every level holds one
            // node, so no deeper structure exists.
            if (levelCount == 1 || levelCount == componentSize)
            {
                return;
            }

            for (; ; )
            {
                int minDegree = componentSize;
                int lastLevelStart = levelRows[levelCount - 1];
                root = levels[offset + lastLevelStart - 1];
                // When the last level holds just one node, that node becomes the root without a
                // degree scan.
                if (lastLevelStart < componentSize)
                {
                    for (int position = lastLevelStart; position <= componentSize; position++)
                    {
                        int node = levels[offset + position - 1];
                        int degree = 0;
                        int start = rowStarts[node];
                        int stop = rowStarts[node + 1] - 1;
                        for (int j = start; j <= stop; j++)
                        {
                            int neighbor = adjacency[j - 1];
                            // BuildLevels restored mask to 1 for the component, so this counts
                            // every neighbor within it.
                            if (mask[neighbor] > 0)
                            {
                                degree++;
                            }
                        }

                        if (degree < minDegree)
                        {
                            root = node;
                            minDegree = degree;
                        }
                    }
                }

                this.BuildLevels(ref root, mask, ref newLevelCount, levelRows, levels, offset);
                // A search that gains no depth ends here, and root keeps the last candidate tried.
                if (newLevelCount <= levelCount)
                {
                    break;
                }

                levelCount = newLevelCount;
                if (componentSize <= levelCount)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a breadth-first level structure from root, written into levels from offset.
        /// levelRows[k] holds the 1-based start position of level k + 1, and levelRows[levelCount]
        /// holds the position one past the last node, so the component size is that value minus
        /// one. Nodes are masked while they are visited and all reset to 1 at the end, leaving mask
        /// as the caller had it.
        /// </summary>
        private void BuildLevels(ref int root, int[] mask, ref int levelCount, int[] levelRows, int[] levels, int offset)
        {
            int[] rowStarts = this.graph.GetRowStarts();
            int[] adjacency = this.graph.GetAdjacency();
            mask[root] = 0;
            levels[offset] = root;
            levelCount = 0;
            int levelEnd = 0;
            int last = 1;
            for (; ; )
            {
                int levelStart = levelEnd + 1;
                levelEnd = last;
                levelCount = levelCount + 1;
                levelRows[levelCount - 1] = levelStart;
                for (int position = levelStart; position <= levelEnd; position++)
                {
                    int node = levels[offset + position - 1];
                    int start = rowStarts[node];
                    int stop = rowStarts[node + 1] - 1;
                    for (int j = start; j <= stop; j++)
                    {
                        int neighbor = adjacency[j - 1];
                        if (mask[neighbor] != 0)
                        {
                            last++;
                            levels[offset + last - 1] = neighbor;
                            mask[neighbor] = 0;
                        }
                    }
                }

                // Stops after a level that found no new nodes, so no empty level is counted.
                if (last - levelEnd <= 0)
                {
                    break;
                }
            }

            levelRows[levelCount] = levelEnd + 1;
            for (int i = 0; i < last; i++)
            {
                mask[levels[offset + i]] = 1;
            }
        }

        /// <summary>
        /// Walks root's component breadth-first, recording each node's count of unmasked neighbors
        /// in degrees and the visit order in levels. Instead of touching mask, it negates entries
        /// of the row-start array as visited marks and flips them back at the end. The row starts
        /// must therefore be positive, and they return to their original values.
        /// </summary>
        private void ComputeDegrees(int root, int[] mask, int[] degrees, ref int size, int[] levels, int offset)
        {
            int[] rowStarts = this.graph.GetRowStarts();
            int[] adjacency = this.graph.GetAdjacency();
            int added = 1;
            levels[offset] = root;
            rowStarts[root] = -(rowStarts[root]);
            int levelEnd = 0;
            size = 1;
            while (added > 0)
            {
                int levelStart = levelEnd + 1;
                levelEnd = size;
                for (int position = levelStart; position <= levelEnd; position++)
                {
                    int node = levels[offset + position - 1];
                    int start = -(rowStarts[node]);
                    // The next row's start may already be negated, so its absolute value is used.
                    int stop = Math.Abs(rowStarts[node + 1]) - 1;
                    int degree = 0;
                    for (int j = start; j <= stop; j++)
                    {
                        int neighbor = adjacency[j - 1];
                        if (mask[neighbor] != 0)
                        {
                            degree++;
                            if (0 <= rowStarts[neighbor])
                            {
                                rowStarts[neighbor] = -(rowStarts[neighbor]);
                                size = size + 1;
                                levels[offset + size - 1] = neighbor;
                            }
                        }
                    }

                    degrees[node] = degree;
                }

                added = size - levelEnd;
            }

            for (int i = 0; i < size; i++)
            {
                int node = levels[offset + i];
                rowStarts[node] = -(rowStarts[node]);
            }
        }

        /// <summary>
        /// Reads only the first count entries of permutation, and each value must be a node index
        /// below nodeCount.
        /// </summary>
        private int[] InvertPermutation(int count, int[] permutation)
        {
            int[] inverse = new int[this.nodeCount];
            for (int i = 0; i < count; i++)
            {
                inverse[permutation[i]] = i;
            }

            return inverse;
        }

        /// <summary>
        /// Swaps the ends of the count-long slice inward, leaving the middle element in place when
        /// count is odd.
        /// </summary>
        private void Reverse(int[] values, int offset, int count)
        {
            for (int i = 0; i < count / 2; i++)
            {
                int temp = values[offset + i];
                values[offset + i] = values[offset + count - 1 - i];
                values[offset + count - 1 - i] = temp;
            }
        }
    }
}
