/*
 * Indexes point ids of a Geometry2 in a tree, where each point is item_count consecutive values
 * and each node splits its cell into 2^item_count children, one per combination of coordinate
 * bits. Query sets the box that maps coordinates onto a grid of 2^31 cells per axis and empties
 * the tree, so it must come before TryAdd. Each node is a row of the BitStore points: a leaf row
 * holds a count below 2^item_count followed by ids, and an internal row holds child row ids, and
 * is_leaf tells them apart by that threshold. Inserts split full leaves, deletes fold empty
 * subtrees back, and the range and nearest searches walk the tree with explicit stacks.
 */
using System;

internal sealed class BloomFilterSet : SelectionIndex
{
    private readonly Geometry2 curveData;
    /// <summary>
    /// Lower grid corner per axis: the Query box minimum minus epsilon.
    /// </summary>
    private double[] points_min;
    /// <summary>
    /// Per-axis scale, 2^31 divided by the widened box width; a coordinate v maps to floor((v -
    /// points_min) * points_kx).
    /// </summary>
    private double[] points_kx;
    /// <summary>
    /// Node pool: each row is one node, reached from its id through RowOffset.
    /// </summary>
    private BitStore points;
    /// <summary>
    /// Number of ids currently stored, kept up to date by TryAdd and TryRemove.
    /// </summary>
    private uint total_points_number;
    /// <summary>
    /// The grid uses point_size - 1 = 31 bits, so there are 2^31 cells per axis and the tree has at
    /// most 31 levels below the root.
    /// </summary>
    private uint point_size;
    /// <summary>
    /// Coordinates per point (d): every internal node has 2^d children, and 2^d is also the root
    /// row id and the leaf/internal threshold.
    /// </summary>
    private uint item_count;

    public BloomFilterSet(Geometry2 data, uint item_index)
    {
        point_size = 32;
        curveData = data;
        item_count = item_index;
        double[] min = new double[item_index];
        ArrayOps.FillArray(min, 0.0);
        double[] max = new double[item_index];
        ArrayOps.FillArray(max, 1.0);
        points_min = new double[item_count];
        points_kx = new double[item_count];
        points = new BitStore(Convert.ToUInt32(1u << Convert.ToInt32(item_index)));
        // Starts from the unit box [0,1] on every axis, which also builds the empty root through
        // ResetMarks.
        Query(min, max);
    }

    public override Geometry2 GetDatabase()
    {
        return curveData;
    }

    public override void ResetMarks()
    {
        // An all-zero row reads as an empty leaf with count 0.
        uint[] single_point = new uint[(int)points.GetElementSize()];
        points.Clear();
        total_points_number = 0;

        // Runs 2^d + 1 times because of <=, which is nine rows for d = 3; every descent starts at
        // row id 2^d, the root.
        for (uint i = 0; i <= (1u << Convert.ToInt32(item_count)); ++i)
        {
            points.Allocate(single_point);
        }
    }

    public override void ClearMarks()
    {
        // Resets the pool itself before the empty root rows are rebuilt.
        points.Reset();
        ResetMarks();
    }

    public override bool ContainsItem(uint arg_points_number)
    {
        // find out the number of iterations and fix size
        uint avg_level = 2 * arg_points_number / ((1u << Convert.ToInt32(item_count)) - 1);
        uint k = 1, iterations = 1;
        // k grows by powers of 2^d until it reaches avg_level, and iterations counts the levels.
        // For d = 2 and 30 points: avg_level = 60 / 3 = 20, k goes 1, 4, 16, 64, so iterations =
        // 4.
        while (k < avg_level)
        {
            k *= 1u << Convert.ToInt32(item_count);
            iterations++;
        }

        int c_exp = Convert.ToInt32(Convert.ToInt32(item_count) * (iterations - 1));
        // Adds (2^(d*(iterations-1)) - 1) / (2^d - 1), the node count of a full tree with
        // iterations - 1 levels; in the example (64 - 1) / 3 = 21, so part = 41.
        uint part = Convert.ToUInt32(avg_level + ((1 << c_exp) - 1) / (long)((1u << Convert.ToInt32(item_count)) - 1));
        // Asks the pool to reserve 2^d rows plus part, 4 + 41 = 45 in the example, and returns
        // whether that succeeded.
        return points.Reserve((1u << Convert.ToInt32(item_count)) + part);
    }

    public override uint Query()
    {
        double[] min = new double[item_count];
        ArrayOps.FillArray(min, 0.0);
        double[] max = new double[item_count];
        ArrayOps.FillArray(max, 1.0);

        // Same unit box as the constructor, which also empties the tree.
        return Query(min, max);
    }

    public override uint Query(double[] arg_min, double[] arg_max)
    {
        uint x;

        double[] min = ArrayOps.CopyFrom(0, arg_min);
        double[] max = ArrayOps.CopyFrom(0, arg_max);

        double[] diff = new double[item_count];

        // Every stored id is dropped, because grid cells computed under the old box would no
        // longer match the new mapping.
        ResetMarks();

        VectorKernels.DiffAll(max, min, diff);

        // Widens the box by a margin proportional to its narrowest extent, so a coordinate equal
        // to max maps just below 2^31 instead of onto it. A zero extent falls back to 1e-12, which
        // keeps every width nonzero. Example: box [0,1] gives epsilon 1e-12 and width 1 + 2e-12.
        double epsilon = 1e-12 * VectorMath.Min(diff);
        if (epsilon == 0) epsilon = 1e-12;

        VectorMath.AddScalar(-epsilon, min);
        VectorMath.AddScalar(epsilon, max);

        points_min = min;

        VectorKernels.DiffAll(max, min, points_kx);
        // points_kx changes from widths to cells per unit, 2^31 / width; for width 2 on an axis,
        // one cell is 2^-30 units wide.
        for (x = 0; x < item_count; ++x)
        {
            double cells = Convert.ToDouble(1u << (int)(point_size - 1));
            points_kx[x] = cells / points_kx[x];
        }

        // Always 0; the result carries no count.
        return 0;
    }

    public uint GetCount2()
    {
        return total_points_number;
    }

    /// <summary>
    /// True when nothing is stored; the searches and TryRemove use it to return early on an empty
    /// tree.
    /// </summary>
    public override bool IsIndexed()
    {
        return total_points_number == 0;
    }

    public bool TryAdd(uint index)
    {
        // Starts at the root at height 31. An id whose coordinates fall outside the Query box is
        // refused by insert, so the count is not raised.
        bool inserted = insert(1u << Convert.ToInt32(item_count), point_size - 1 /*height*/, index);
        if (inserted) total_points_number++;
        return inserted;
    }

    public bool TryRemove(uint index)
    {
        bool removed = false;

        uint root_idx = 1u << Convert.ToInt32(item_count);

        // An empty tree has nothing to delete, so del is not entered.
        if (!IsIndexed())
        {
            removed = del(root_idx, point_size - 1, index);
        }

        if (removed) total_points_number--;

        return removed;
    }

    public bool Lookup(uint idx)
    {
        uint[] index_coords = new uint[item_count];

        uint root_idx = 1u << Convert.ToInt32(item_count);
        uint parent_idx = 0;
        uint pk = point_size - 1;
        // False for a point outside the grid, since insert never stores such ids.
        if (!convert(curveData.ToOffset(idx), curveData, index_coords))
            return false;
        depth_control(index_coords, ref root_idx, ref pk, ref parent_idx);
        // Only the single leaf that covers the point's cell is checked.
        return find(root_idx, idx);
    }

    public uint FindNearest(double[] reference_point, ValidVertexFilter filter)
    {
        // Same search as NearestNeighbor, with no distance bound to start from. uint.MaxValue is
        // also the result when no stored point passes the filter.
        double min_sq_dst = double.MaxValue;
        return NearestNeighbor(reference_point, ref min_sq_dst, filter);
    }

    /// <summary>
    /// Returns the id nearest to reference_point among ids accepted by filter, but only one whose
    /// squared distance is below min_sq_dst on entry; on success min_sq_dst holds that squared
    /// distance. An empty tree or no match gives uint.MaxValue.
    /// </summary>
    public uint NearestNeighbor(double[] reference_point, ref double min_sq_dst, ElementFilter filter)
    {
        uint[] index_coords = new uint[item_count];
        uint[] lower_bound, upper_bound;
        uint not_found;
        uint[] path = new uint[item_count];
        lower_bound = new uint[item_count];
        upper_bound = new uint[item_count];
        uint result = 0;
        uint height = 0;
        uint branch = 0;
        uint root_idx = 0;
        uint start_idx = 0;
        not_found = uint.MaxValue;

        if (IsIndexed()) return not_found;

        // A point outside the box is clamped to the nearest border cell, so the search still
        // starts from the closest leaf.
        convert(reference_point, index_coords);
        // First pass: finds some candidate near the reference. It returns in start_idx the subtree
        // it already searched fully, plus search bounds in grid cells.
        find_min_traversing_octree(reference_point, ref min_sq_dst, ref result, index_coords, ref lower_bound, ref upper_bound, ref start_idx, ref height, ref branch, filter);
        if (result == not_found) return not_found;

        // A 0 in lower_bound means the box is still the whole grid left from a first-leaf hit, or
        // it touches the low border; rebuilding it from the current distance keeps later pruning
        // tight.
        if (VectorMath.Contains(lower_bound, 0u))
        {
            double dist = Math.Sqrt(min_sq_dst);
            copy_stride_to_bounds(index_coords, dist, lower_bound, upper_bound);
        }

        // Restarts from the deepest node whose cell covers the whole box, skipping start_idx
        // because it was already searched.
        common_prefix_node(lower_bound, upper_bound, ref root_idx, ref height, ref branch, path);
        closest_point_search(reference_point, ref min_sq_dst, ref result, index_coords, lower_bound, upper_bound, root_idx, height, branch, path, start_idx, 0, filter);
        return result;
    }

    public uint SearchRange(double[] lower, double[] upper, uint count, UIntVector output, ElementFilter filter)
    {
        // count is a running total that matches are added to; on an empty tree it comes back
        // unchanged.
        if (IsIndexed()) return count;

        uint[] lower_idx = new uint[item_count];
        uint[] upper_idx = new uint[item_count];
        // Corners are clamped to the grid, so a query box larger than the Query box still reaches
        // the border cells.
        convert(lower, lower_idx);
        convert(upper, upper_idx);
        return range_search(lower, upper, lower_idx, upper_idx, count, output, filter);
    }

    public override uint CollectInRange(double[] lower, double[] upper, uint count, UIntVector output)
    {
        return SearchRange(lower, upper, count, output, new ElementFilter());
    }

    /// <summary>
    /// Maps the point at offset in source to a grid cell on each axis. An axis below the grid is
    /// clamped to 0, and one at or above 2^31 is clamped to 2^31 - 1; either makes the result
    /// false, but all axes are still filled. Example with points_min 0 and points_kx 2^31: 0.5
    /// gives cell 2^30, while 1.2 gives 2^31 - 1 and false.
    /// </summary>
    private bool convert(uint offset, Geometry2 source, uint[] idx)
    {
        bool convertible = true;
        uint grid_size = 1u << (int)(point_size - 1);

        for (uint c = 0; c < item_count; c++)
        {
            double val = (source.GetAt(offset + c) - points_min[c]) * points_kx[c];

            if (val < 0)
            {
                idx[c] = 0;
                convertible = false;
            }
            else if (val >= grid_size)
            {
                idx[c] = grid_size - 1;
                convertible = false;
            }
            else
            {
                idx[c] = Convert.ToUInt32(Math.Floor(val));
            }
        }
        return convertible;
    }

    /// <summary>
    /// Same mapping and clamping for a point held in an array, read from its first item_count
    /// entries.
    /// </summary>
    private bool convert(uint offset, double[] point, uint[] idx)
    {
        bool convertible = true;
        uint grid_size = 1u << (int)(point_size - 1);

        for (uint c = 0; c < item_count; c++)
        {
            double val = (point[c] - points_min[c]) * points_kx[c];

            if (val < 0)
            {
                idx[c] = 0;
                convertible = false;
            }
            else if (val >= grid_size)
            {
                idx[c] = grid_size - 1;
                convertible = false;
            }
            else
            {
                idx[c] = Convert.ToUInt32(Math.Floor(val));
            }
        }
        return convertible;
    }

    private bool convert(double[] point, uint[] idx)
    {
        return convert(0u, point, idx);
    }

    /// <summary>
    /// Turns a real distance into a box of grid cells around reference_point, with step = truncated
    /// stride * points_kx on each axis, clipped to the grid. Example: reference 10 and step 3 give
    /// [7, 13]; reference 2 and step 5 give a lower bound of 0.
    /// </summary>
    private void copy_stride_to_bounds(uint[] reference_point, double stride, uint[] lower, uint[] upper)
    {
        uint grid_size = 1u << (int)(point_size - 1);

        for (uint c = 0; c < item_count; c++)
        {
            uint step = (uint)(stride * points_kx[c]);

            // Compares before subtracting so the unsigned value cannot wrap below 0.
            if (step > reference_point[c])
                lower[c] = 0;
            else
                lower[c] = reference_point[c] - step;

            // Compares against grid_size - step instead of adding, since the sum could pass the
            // grid or overflow.
            if (step >= grid_size || reference_point[c] >= grid_size - step)
            {
                upper[c] = grid_size - 1;
            }
            else
            {
                upper[c] = reference_point[c] + step;
            }
        }
    }

    /// <summary>
    /// Clears the low shift bits of every coordinate, leaving the corner of the 2^shift cell that
    /// holds it; for shift 2, 13 becomes 12.
    /// </summary>
    private void round_shift(uint shift, uint[] set)
    {
        uint mask = uint.MaxValue << (int)shift;
        for (uint c = 0; c < item_count; c++)
        {
            set[c] = set[c] & mask;
        }
    }

    /// <summary>
    /// Inverse of get_index_set_indexes for one level: bit i of value becomes bit shift of
    /// coordinate i. Example with d = 2, shift 1, value 2: coordinate 0 gets bit 1 cleared and
    /// coordinate 1 gets it set.
    /// </summary>
    private void round_shift_new(uint shift, uint value, uint[] set)
    {
        uint bitset = ~(1u << (int)shift);
        uint i = 0;
        while (i < item_count)
        {
            uint set_value = set[i];
            set[i] = set_value & bitset;
            set_value = set[i];
            set[i] = set_value | ((value & 1) << (int)shift);
            i += 1;
            value = value >> 1;
        }
    }

    /// <summary>
    /// Builds a child branch from bit index of every coordinate, with coordinate i going to bit i.
    /// Example with d = 2, coordinates 5 and 2, index 1: the bits are 0 and 1, so the branch is 2.
    /// </summary>
    private uint get_index_set_indexes(uint[] idx_set, uint index)
    {
        // index of current bit: pow(2, index) ==  1 << index (idx)
        uint bit_value = 1u << Convert.ToInt32(index);
        uint result = 0;
        for (uint i = 0; i < item_count; i++)
        {
            uint value = (idx_set[i] & bit_value) >> (int)index;
            result |= value << Convert.ToInt32(i);
        }
        return result;
    }

    //checks if the stored point lies inside the search region
    private bool intersect_bounds_to_point(uint index, Geometry2 spaceData, double[] lower, double[] upper)
    {
        bool yesno = true;
        uint curr_item_index = index;
        // Reads item_count consecutive values starting at index; both bounds are inclusive.
        for (uint c = 0; c < item_count; c++)
        {
            yesno &= spaceData.GetAt(curr_item_index) >= lower[c];
            curr_item_index++;
        }

        if (yesno)
        {
            curr_item_index = index;
            for (uint c = 0; c < item_count; c++)
            {
                yesno &= spaceData.GetAt(curr_item_index) <= upper[c];
                curr_item_index++;
            }
        }

        return yesno;
    }

    /// <summary>
    /// Two closed boxes overlap when, on every axis, each lower corner is at most the other box's
    /// upper corner.
    /// </summary>
    private bool intersect_bounds(uint[] lower, uint[] upper, uint[] lower_neighbor, uint[] upper_neighbor)
    {
        bool yesno = true;
        for (uint c = 0; c < item_count; c++)
        {
            yesno &= lower[c] <= upper_neighbor[c];
        }
        if (yesno)
        {
            for (uint c = 0; c < item_count; c++)
            {
                yesno &= lower_neighbor[c] <= upper[c];
            }
        }
        return yesno;
    }

    /// <summary>
    /// Treats the cell at lower as [lower, lower + 2^bit_shift], so a region that only touches its
    /// far edge still counts as overlapping.
    /// </summary>
    private bool intersect_bounds(uint bit_shift, uint[] lower, uint[] lower_neighbor, uint[] upper_neighbor)
    {
        int cell = 1 << (int)bit_shift;
        uint[] upper = ArrayHelpers.CopyUintArrayFrom(0, lower);
        VectorMath.AddScalar((uint)cell, upper);
        return intersect_bounds(lower, upper, lower_neighbor, upper_neighbor);
    }

    /// <summary>
    /// True when the first box lies wholly inside the region on every axis.
    /// </summary>
    private bool inside_bounds(uint[] lower, uint[] upper, uint[] lower_region, uint[] upper_region)
    {
        bool yesno = true;
        for (uint c = 0; c < item_count; c++)
        {
            yesno &= lower_region[c] <= lower[c];
        }
        if (yesno)
        {
            for (uint c = 0; c < item_count; c++)
            {
                yesno &= upper[c] <= upper_region[c];
            }
        }
        return yesno;
    }

    /// <summary>
    /// Uses the same cell box as the overlap test; a leaf that passes needs no per-point check.
    /// </summary>
    private bool inside_bounds(uint bit_shift, uint[] lower, uint[] lower_region, uint[] upper_region)
    {
        int cell = 1 << (int)bit_shift;
        uint[] upper = ArrayHelpers.CopyUintArrayFrom(0, lower);
        VectorMath.AddScalar((uint)cell, upper);
        return inside_bounds(lower, upper, lower_region, upper_region);
    }

    /// <summary>
    /// Descends from node toward the leaf holding items_kx, choosing at each level the child given
    /// by the coordinate bits at shift - 1. shift ends as the leaf's height, and parent ends as the
    /// last internal node passed, or as node itself if node is already a leaf.
    /// </summary>
    private void depth_control(uint[] items_kx, ref uint node, ref uint shift, ref uint parent)
    {
        uint slot = 0;
        parent = node;
        while (!is_leaf(node, ref slot))
        {
            shift -= 1;
            uint value = get_index_set_indexes(items_kx, shift);
            parent = node;
            node = points.GetValueAt(slot + value);
        }
    }

    /// <summary>
    /// Same descent, but each chosen branch is also written into path, so a zeroed path ends as the
    /// leaf cell's corner; the last branch is returned in value.
    /// </summary>
    private void depth_control(uint[] items_kx, ref uint node, ref uint shift, ref uint value, uint[] path, ref uint parent)
    {
        uint slot = 0;
        parent = node;
        while (!is_leaf(node, ref slot))
        {
            shift -= 1;
            value = get_index_set_indexes(items_kx, shift);
            round_shift_new(shift, value, path);
            parent = node;
            node = points.GetValueAt(slot + value);
        }
    }

    /// <summary>
    /// Finds the deepest node whose cell holds both corners. If b is the highest bit where any axis
    /// of lower and upper differs, the descent stops at height b + 1 or at an earlier leaf.
    /// Example: lower (4,4) and upper (6,5) differ in 010 | 001 = 011, so b = 1 and the walk stops
    /// at height 2, the block of 4 cells starting at 4 on both axes.
    /// </summary>
    private void common_prefix_node(uint[] lower, uint[] upper, ref uint node, ref uint height, ref uint branch, uint[] path)
    {
        uint differing_bits = 0;
        uint bit = point_size - 1 - 1;
        uint slot = 0;
        node = 1u << Convert.ToInt32(item_count);
        height = point_size - 1;
        branch = 0;
        ArrayHelpers.FillUintArray(path, 0);

        for (uint c = 0; c < item_count; c++)
        {
            differing_bits |= lower[c] ^ upper[c];
        }

        // bit starts at 30 because coordinates stay below 2^31. With no differing bit it ends at
        // 0, and the descent then goes to height 1.
        while (bit != 0 && (differing_bits >> (int)bit) == 0)
        {
            bit--;
        }
        bit++;

        while (height > bit && !is_leaf(node, ref slot))
        {
            height -= 1;
            // Leaves node, height, branch and path in the form the search stacks use: a node at
            // height h, with its branch stored at bit h of path.
            branch = get_index_set_indexes(lower, height);
            round_shift_new(height, branch, path);
            node = points.GetValueAt(slot + branch);
        }
    }

    /// <summary>
    /// Ids outside the grid are refused. When the target leaf is full, it is split and the id is
    /// inserted again through the new children.
    /// </summary>
    private bool insert(uint node, uint height, uint index)
    {
        uint[] index_coords = new uint[item_count];
        uint parent = 0;

        if (!convert(curveData.ToOffset(index), curveData, index_coords))
            return false;

        depth_control(index_coords, ref node, ref height, ref parent);
        // leaf_insert fails only when the leaf already holds 2^d - 1 ids.
        return leaf_insert(node, index) || split(node, height, index);
    }

    private bool del(uint node, uint height, uint index)
    {
        uint[] index_coords = new uint[item_count];
        uint parent = 0;

        if (!convert(curveData.ToOffset(index), curveData, index_coords))
            return false;

        depth_control(index_coords, ref node, ref height, ref parent);

        // Once a leaf becomes empty, every parent whose children are all empty leaves is folded
        // back into an empty leaf, one level at a time. After each fold the walk descends again
        // from the root to find the next parent.
        bool removed = leaf_erase(node, index);
        if (!removed || !is_empty(node))
            return removed;

        uint root_idx = 1u << Convert.ToInt32(item_count);
        while (children_empty(parent))
        {
            // The root has no parent to fold into, so the loop ends when the root is itself the
            // leaf.
            if (node == root_idx && parent == root_idx)
                break;

            release_children(parent);
            node = root_idx;
            height = point_size - 1;
            depth_control(index_coords, ref node, ref height, ref parent);
        }
        return true;
    }

    /// <summary>
    /// Depth-first walk from the common prefix node, using a stack of pairs: key = (height &lt;&lt;
    /// d) + branch, followed by the node id. A leaf wholly inside the integer box is collected
    /// whole, while one crossing the box edge is tested point by point against the real bounds.
    /// Returns count plus the number of ids appended to output.
    /// </summary>
    private uint range_search(double[] lower, double[] upper, uint[] lower_idx, uint[] upper_idx, uint count, UIntVector output, ElementFilter filter)
    {
        uint top, height, branch, slot;
        uint[] path, stack;
        uint key, node, leaf_count;
        uint branch_mask = ~(uint.MaxValue << Convert.ToInt32(item_count));

        path = new uint[item_count];
        node = 0;
        height = 0;
        branch = 0;
        // Room for 2^d pairs at each of up to point_size levels, since each internal node pushes
        // at most 2^d pairs.
        stack = ArrayFactory.NewUintArray(2u * point_size * (1u << Convert.ToInt32(item_count)));
        top = 0;

        common_prefix_node(lower_idx, upper_idx, ref node, ref height, ref branch, path);
        stack[top++] = (height << Convert.ToInt32(item_count)) + branch;
        stack[top++] = node;

        while (top > 0)
        {
            node = stack[--top];
            key = stack[--top];
            branch = key & branch_mask;
            height = key >> Convert.ToInt32(item_count);
            slot = points.RowOffset(node);

            if (is_empty(slot, points))
                continue;

            // Bits at and above height still hold the ancestors' choices. Clearing the lower bits
            // and setting bit height from branch restores this node's cell corner after deeper
            // siblings changed it.
            round_shift(height, path);
            round_shift_new(height, branch, path);

            if (is_leaf(slot, points))
            {
                leaf_count = 0;
                leaf_range(ref slot, points, ref leaf_count);
                if (inside_bounds(height, path, lower_idx, upper_idx))
                {
                    count = MeshUtilities2.CountAndCollect(slot, slot + leaf_count, points, count, output, filter);
                }
                else
                {
                    count = collect_leaf_in_box(slot, slot + leaf_count, points, 0, lower, 0, upper, count, output, filter);
                }
            }
            else
            {
                // Children sit one level down, so their corners and keys use height - 1.
                height -= 1;
                key = height << (int)item_count;
                branch = (1u << (int)item_count) - 1;
                uint current;
                // Pushes branches from 2^d - 1 down to 0 so they pop in ascending order; testing
                // current in the do-while ends the loop after branch 0 without wrapping below it.
                do
                {
                    round_shift_new(height, branch, path);
                    // Only children whose cells overlap the query box are pushed.
                    if (intersect_bounds(height, path, lower_idx, upper_idx))
                    {
                        stack[top++] = key + branch;
                        stack[top++] = points.GetValueAt(slot + branch);
                    }
                    current = branch;
                    branch = current - 1;
                } while (current != 0);
            }
        }
        return count;
    }

    /// <summary>
    /// Same stack walk as range_search, with four differences. It starts from a given node, skips
    /// the subtree skip_node, and drops cells that miss the current bounds. Whenever a leaf yields
    /// a closer id, it shrinks the bounds around index_coords. It also stops as soon as a distance
    /// of 0 is reached.
    /// </summary>
    private void closest_point_search(double[] reference_point, ref double min_sq_dst, ref uint result, uint[] index_coords, uint[] lower_bound, uint[] upper_bound, uint node, uint height, uint branch, uint[] path, uint skip_node, uint start_branch, ElementFilter filter)
    {
        uint top, slot;
        uint[] stack;
        uint key, child;
        uint branch_mask = ~(uint.MaxValue << (int)item_count);

        slot = 0;
        stack = ArrayFactory.NewUintArray(2u * point_size * (1u << (int)item_count));
        top = 0;
        stack[top++] = (height << (int)item_count) + branch;
        stack[top++] = node;

        while (top > 0)
        {
            if (min_sq_dst == 0)
                break;

            node = stack[--top];
            key = stack[--top];

            if (node == skip_node)
                continue;

            branch = key & branch_mask;
            height = key >> (int)item_count;
            slot = points.RowOffset(node);

            if (is_empty(slot, points))
                continue;

            round_shift(height, path);
            round_shift_new(height, branch, path);

            if (!intersect_bounds(height, path, lower_bound, upper_bound))
                continue;

            if (is_leaf(slot, points))
            {
                uint leaf_count = 0;
                leaf_range(ref slot, points, ref leaf_count);
                if (scan_leaf_closest(slot, slot + leaf_count, reference_point, ref min_sq_dst, ref result, filter))
                {
                    double dist = Math.Sqrt(min_sq_dst);
                    copy_stride_to_bounds(index_coords, dist, lower_bound, upper_bound);
                }
            }
            else
            {
                height -= 1;
                key = height << (int)item_count;
                child = (1u << (int)item_count) - 1;
                uint current;
                do
                {
                    // Rotates the child order so start_branch pops first. For d = 2 and
                    // start_branch 2, the pushes are 1, 0, 3, 2 and the pops are 2, 3, 0, 1.
                    branch = (start_branch + child) % (1u << (int)item_count);
                    stack[top++] = key + branch;
                    stack[top++] = points.GetValueAt(slot + branch);
                    current = child;
                    child = current - 1;
                } while (current != 0);
            }
        }
    }

    /// <summary>
    /// Finds a first candidate in up to three widening steps. It tries the leaf holding the
    /// reference cell, then the parent's subtree without that leaf, then the whole tree without
    /// that parent. node returns the last subtree fully searched.
    /// </summary>
    private void find_min_traversing_octree(double[] reference_point, ref double min_sq_dst, ref uint result, uint[] index_coords, ref uint[] lower_bound, ref uint[] upper_bound, ref uint node, ref uint height, ref uint branch, ElementFilter filter)
    {
        uint[] path = new uint[item_count];
        uint parent, start_branch, slot, not_found;
        uint leaf_count = 0;
        slot = 0;
        not_found = uint.MaxValue;
        result = not_found;
        branch = 0;

        // Bounds start as the whole grid, so nothing is pruned until a distance is known.
        ArrayHelpers.FillUintArray(lower_bound, 0);
        ArrayHelpers.FillUintArray(upper_bound, (1u << (int)(point_size - 1)) - 1);

        node = 1u << (int)item_count;
        parent = node;
        height = point_size - 1;
        ArrayHelpers.FillUintArray(path, 0);

        depth_control(index_coords, ref node, ref height, ref branch, path, ref parent);

        if (leaf_range(node, ref slot, ref leaf_count))
        {
            scan_leaf_closest(slot, slot + leaf_count, reference_point, ref min_sq_dst, ref result, filter);
        }

        if (result != not_found)
            return;

        // The sibling across the axis with the smallest scale, which is the widest extent, is
        // popped first.
        uint finest_axis = VectorMath.ArgMin(points_kx);
        start_branch = branch ^ (1u << (int)finest_axis);

        // Steps up from the leaf to its parent's height, unless the leaf is the root.
        if (height < point_size - 1)
            height += 1;

        // branch and path are recomputed for the parent, in the node-at-height-h form that the
        // stack walk expects.
        branch = get_index_set_indexes(index_coords, height);
        round_shift(height, path);
        closest_point_search(reference_point, ref min_sq_dst, ref result, index_coords, lower_bound, upper_bound, parent, height, branch, path, node, start_branch, filter);
        // Reported back to the caller as already searched.
        node = parent;

        if (result != uint.MaxValue)
            return;

        // Last resort: the whole tree from the root, skipping the parent subtree just searched.
        node = 1u << (int)item_count;
        height = point_size - 1;
        branch = 0;
        start_branch = 0;
        ArrayHelpers.FillUintArray(path, 0);
        closest_point_search(reference_point, ref min_sq_dst, ref result, index_coords, lower_bound, upper_bound, node, height, branch, path, parent, start_branch, filter);
    }

    private bool leaf_insert(uint node, uint index)
    {
        uint slot = points.RowOffset(node);
        uint count = points.GetValueAt(slot);
        // A leaf row holds its count, followed by at most 2^d - 1 ids.
        bool inserted = count < (1u << Convert.ToInt32(item_count)) - 1;

        if (inserted)
        {
            ArrayFiller.Find((PixelGrid)points, (int)slot + 1, (int)slot + 1 + (int)count, index);
            count++;
            points.SetAt(slot, count);
            // The new id is appended after the last entry, and the entries are sorted again so the
            // leaf stays ordered.
            points.SetAt(slot + count, index);
            ArrayFiller.Sort(slot + 1, slot + 1 + count, (UIntVector)points);
        }
        return inserted;
    }

    private bool find(uint node, uint index)
    {
        uint slot = points.RowOffset(node);
        uint count = points.GetValueAt(slot);
        // Searches only the count entries after the count slot; a result equal to their end means
        // the id is absent.
        return ArrayFiller.Find((PixelGrid)points, (int)slot + 1, (int)slot + 1 + (int)count, index) != slot + 1 + count;
    }

    private bool leaf_erase(uint node, uint index)
    {
        uint slot = points.RowOffset(node);
        uint count = points.GetValueAt(slot);
        // The removal counts as done when ArrayFiller.Remove returns a new end one short of the
        // old one; the stored count is then lowered to match.
        bool erased = ArrayFiller.Remove(slot + 1, slot + 1 + count, points, index) == slot + count;

        if (erased)
        {
            count--;
            points.SetAt(slot, count);
        }
        return erased;
    }

    private bool split(uint node, uint height, uint index)
    {
        // A cell at height 0 cannot be divided, so a full leaf there refuses further ids.
        if (height == 0)
            return false;

        uint i;
        bool ok;
        uint[] children;
        uint slot;
        uint[] empty_block = new uint[(int)points.GetElementSize()];
        children = new uint[(int)points.GetElementSize()];
        ok = true;
        uint child_count = 1u << Convert.ToInt32(item_count);

        // Allocates 2^d new empty leaves, which become the node's children.
        for (i = 0; i < child_count; i++)
        {
            children[i] = points.Allocate(empty_block);
        }

        slot = points.RowOffset(node);
        for (i = 0; i < child_count; i++)
        {
            uint child = children[i];
            // Swaps each slot: the node gets the new child id, and children keeps the old slot
            // value. That leaves children[0] holding the old count and children[1..] holding the
            // old ids.
            uint previous = points.GetValueAt(slot + i);
            points.SetAt(slot + i, child);
            children[i] = previous;
        }

        // Starts at 1 to skip the old count; the leaf was full, so all 2^d - 1 ids are present.
        // Reinserting through node now routes each id into a child, and any child that overflows
        // splits in turn.
        for (i = 1; i < child_count & ok; i++)
        {
            ok = insert(node, height, children[i]);
        }

        ok = ok && insert(node, height, index);
        return ok;
    }

    /// <summary>
    /// Turns an internal node back into an empty leaf: each child id is passed to points.Occupy and
    /// its slot is zeroed, so slot 0 reads as count 0.
    /// </summary>
    private void release_children(uint node)
    {
        uint slot = points.RowOffset(node);
        uint child_count = 1u << Convert.ToInt32(item_count);
        uint i = 0;
        while (i < child_count)
        {
            points.Occupy(points.GetValueAt(slot));
            points.SetAt(slot, 0);
            i++;
            slot++;
        }
    }

    private bool leaf_range(uint node, ref uint slot, ref uint count)
    {
        slot = points.RowOffset(node);
        return leaf_range(ref slot, points, ref count);
    }

    private bool leaf_range(ref uint slot, PixelGrid grid, ref uint count)
    {
        // For an internal row, count stays 0 and slot is left unchanged.
        count = 0;
        uint stored = grid.GetValueAt(slot);
        // Only stored counts below 2^d are taken as leaf entries; anything else yields an empty
        // range.
        if (stored < (1u << Convert.ToInt32(item_count)))
        {
            count = stored;
            slot += 1;
        }
        return count != 0;
    }

    /// <summary>
    /// Appends every id in [begin, end) whose point lies in the closed real box and passes filter,
    /// and returns count raised by the number appended.
    /// </summary>
    private uint collect_leaf_in_box(uint begin, uint end, PixelGrid grid, uint lower_offset, double[] lower, uint upper_offset, double[] upper, uint count, UIntVector output, ElementFilter filter)
    {
        while (begin < end)
        {
            uint candidate = grid.GetValueAt(begin);
            begin++;
            if (intersect_bounds_to_point(curveData.ToOffset(candidate), curveData, lower, upper) && filter.Accepts(candidate))
            {
                output.Append(candidate);
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Compares squared distances, and only a strictly smaller value replaces the best, so ties
    /// keep the earlier id. The current result and ids rejected by filter keep dist at min_sq_dst,
    /// so they cannot win. Returns whether this leaf improved the best.
    /// </summary>
    private bool scan_leaf_closest(uint begin, uint end, double[] reference_point, ref double min_sq_dst, ref uint result, ElementFilter filter)
    {
        double initial_dst = min_sq_dst;
        while (begin < end)
        {
            uint candidate = points.GetValueAt(begin);
            begin++;
            double dist = min_sq_dst;
            if (candidate != result && filter.Accepts(candidate))
            {
                dist = VectorKernels.DistSquaredAll(curveData.GetCursorAt(candidate), reference_point);
            }
            if (dist < min_sq_dst)
            {
                min_sq_dst = dist;
                result = candidate;
            }
        }
        return min_sq_dst < initial_dst;
    }

    /// <summary>
    /// A row is a leaf when slot 0 is below 2^d, meaning it holds a count; an internal row's slot 0
    /// holds a child id.
    /// </summary>
    private bool is_leaf(uint node, ref uint slot)
    {
        slot = points.RowOffset(node);
        return points.GetValueAt(slot) < (1u << Convert.ToInt32(item_count));
    }

    private bool is_leaf(uint slot, BitStore store)
    {
        return store.GetValueAt(slot) < (1u << Convert.ToInt32(item_count));
    }

    /// <summary>
    /// Empty means a leaf whose count is 0.
    /// </summary>
    private bool is_empty(uint node)
    {
        uint slot = points.RowOffset(node);
        return points.GetValueAt(slot) == 0;
    }

    private bool is_empty(uint slot, BitStore store)
    {
        return store.GetValueAt(slot) == 0;
    }

    /// <summary>
    /// For an internal node, true only if every child is an empty leaf, since an internal child
    /// counts as non-empty. For a leaf, true when its count is 0.
    /// </summary>
    private bool children_empty(uint node)
    {
        uint slot = points.RowOffset(node);
        bool empty = true;
        uint child_count = 1u << Convert.ToInt32(item_count);

        if (points.GetValueAt(slot) >= child_count)
        {
            uint i = 0;
            while (i < child_count & empty)
            {
                empty = is_empty(points.GetValueAt(slot));
                i++;
                slot++;
            }
        }
        else
        {
            empty = points.GetValueAt(slot) == 0;
        }
        return empty;
    }
}
