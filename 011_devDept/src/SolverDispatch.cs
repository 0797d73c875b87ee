/// <summary>
/// Validates a mesh selection request and runs a GreedySelector over the node adjacency built from
/// the element grid. ExecuteChecked and ExecuteSplit apply the same checks and return 0 for an
/// empty grid or a tolerance of double.MaxValue. They return negative codes for bad input, then
/// build a 2D or 3D selector from the row count of geometry. ExecuteCore builds the graph, sets the
/// seed marks and returns the selector's result.
/// </summary>
internal static class SolverDispatch
{
    public static int ExecuteCore(Geometry2 geometry, PixelGrid grid, GreedySelector selector, UIntVector seeds, bool inverted, int limit, double tolerance, BoundedWork work)
    {
        int result;
        UIntVector order;
        UIntVector marks;
        uint position;
        UIntVector structureStarts = new UIntVector();
        UIntVector structureIndices = new UIntVector();
        UIntVector adjacencyStarts = new UIntVector();
        UIntVector adjacencyIndices = new UIntVector();
        order = new UIntVector();
        marks = new UIntVector();
        result = 0;
        // marks and order get one slot per geometry column; if either resize fails the method
        // returns -199.
        if (marks.Resize(geometry.GetColumns()) && order.Resize(geometry.GetColumns()))
        {
            // Every node starts at one mark value and each seed is set to the other. With inverted
            // false, four columns and seed 2, marks become MaxValue, MaxValue, 0, MaxValue.
            VectorMath.Fill(inverted ? 0u : uint.MaxValue, marks);
            // order starts as the sequence 0, 1, 2 and so on over all nodes.
            ArrayFiller.FillSequential(order, 0u, order.GetEndOffset());
            // The adjacency step runs only if building the structure succeeded; a negative code
            // from either step is returned before the seeds are applied.
            result = SparseGraphAlgorithms.BuildGraphStructure(grid, structureStarts, structureIndices, true);
            if (result >= 0)
            {
                result = SparseGraphAlgorithms.BuildAdjacency(grid, structureStarts, structureIndices, adjacencyStarts, adjacencyIndices);
            }
            if (result < 0)
            {
                return result;
            }
            for (position = seeds.GetBaseOffset(); position != seeds.GetEndOffset(); position++)
            {
                marks.SetAt(seeds.GetValueAt(position), inverted ? uint.MaxValue : 0u);
            }
            return selector.GreedySelect(geometry, adjacencyStarts, adjacencyIndices, order, marks, limit, tolerance, work);
        }
        return -199;
    }

    public static int ExecuteChecked(Geometry2 geometry, PixelGrid grid, Cm2ElementType elementType, UIntVector seeds, bool inverted, int limit, double tolerance, IDoubleVector values)
    {
        // Geometry rows give the dimension, and columns give the node count used for the index
        // checks.
        uint dimension = geometry.GetRows();
        uint nodeCount = geometry.GetColumns();
        int result = 0;
        // The two zero returns come before any validation, so an empty grid succeeds even with
        // otherwise invalid arguments.
        if (grid.IsEmpty())
        {
            return 0;
        }
        if (tolerance == double.MaxValue)
        {
            return 0;
        }
        if ((dimension != 2) && (dimension != 3))
        {
            return -1;
        }
        if (!MeshElementUtils.CheckIndices(grid, elementType, nodeCount))
        {
            return -2;
        }
        if (!MeshElementUtils.CheckIndices(seeds, nodeCount))
        {
            return -4;
        }
        if (tolerance < 0.0)
        {
            return -7;
        }
        // values must have an entry for the largest index the grid uses, else -8.
        if (MeshElementUtils.GetMaxIndex(grid) >= values.GetLength())
        {
            return -8;
        }
        if (dimension == 2)
        {
            // The same BoundedWork holding values goes both to the selector and to ExecuteCore.
            BoundedWork work = new BoundedWork(values, new DimensionTag(2));
            GreedySelector selector = new GreedySelector(new DimensionProvider(new DimensionTag(2)), work);
            return ExecuteCore(geometry, grid, selector, seeds, inverted, limit, tolerance, work);
        }
        if (dimension == 3)
        {
            BoundedWork work = new BoundedWork(values, new DimensionTag(3));
            GreedySelector selector = new GreedySelector(new DimensionProvider(new DimensionTag(3)), work);
            result = ExecuteCore(geometry, grid, selector, seeds, inverted, limit, tolerance, work);
        }
        return result;
    }

    public static int ExecuteSplit(Geometry2 geometry, PixelGrid grid, Cm2ElementType elementType, UIntVector seeds, bool inverted, int limit, double tolerance, IDoubleVector values)
    {
        uint dimension = geometry.GetRows();
        DimensionTag tag2;
        DimensionTag tag3;
        uint nodeCount = geometry.GetColumns();
        int result = 0;
        if (grid.IsEmpty())
        {
            return 0;
        }
        if (tolerance == double.MaxValue)
        {
            return 0;
        }
        if ((dimension != 2) && (dimension != 3))
        {
            return -1;
        }
        if (!MeshElementUtils.CheckIndices(grid, elementType, nodeCount))
        {
            return -2;
        }
        if (!MeshElementUtils.CheckIndices(seeds, nodeCount))
        {
            return -4;
        }
        if (tolerance < 0.0)
        {
            return -7;
        }
        if (MeshElementUtils.GetMaxIndex(grid) >= values.GetLength())
        {
            return -8;
        }
        if (dimension == 2)
        {
            tag2 = new DimensionTag(2);
            BoundedWork work = new BoundedWork(values, tag2);
            DimensionAdapter adapter = new DimensionAdapter(tag2);
            // Unlike ExecuteChecked, the selector here gets a DimensionAdapter and a BoundedWork
            // built from the tag alone, separate from the one holding values that goes to
            // ExecuteCore.
            BoundedWork selectorWork = new BoundedWork(tag2);
            GreedySelector selector = new GreedySelector(adapter, selectorWork);
            result = ExecuteCore(geometry, grid, selector, seeds, inverted, limit, tolerance, work);
        }
        else if (dimension == 3)
        {
            tag3 = new DimensionTag(3);
            BoundedWork work = new BoundedWork(values, tag3);
            DimensionAdapter adapter = new DimensionAdapter(tag3);
            BoundedWork selectorWork = new BoundedWork(tag3);
            GreedySelector selector = new GreedySelector(adapter, selectorWork);
            result = ExecuteCore(geometry, grid, selector, seeds, inverted, limit, tolerance, work);
        }
        return result;
    }
}
