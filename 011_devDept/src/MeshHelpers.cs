/*
 * Static helpers that walk a PixelGrid of element node indices row by row and feed those indices
 * into sets, vectors, collectors or geometric reductions. Most walks start at the grid's offset
 * and step by its pitch once per row. Each row's length comes from an element object evaluated at
 * that row's offset. The Remap and range variants instead take row numbers from a UIntVector, skip
 * entries equal to uint.MaxValue and find each row through RowOffset. Bounds and averages read
 * coordinates from a Geometry2, whose row count gives the dimension and whose ToOffset maps a node
 * to its first coordinate.
 */
using System; 



using System.Collections.Generic; 

internal static class MeshHelpers
{
	/// <summary>
	/// Runs over the half-open range [first, last) of the list and hands each segment's whole index
	/// array, from 0 to its length, to the collector. first must be at most last.
	/// </summary>
	public static void WriteEntityBlocks(int first, int last, List<Segment2> segments, MeshUtilities2.IndexCollector collector)
	{
	    for (; first != last; first++)
	    {
	        MeshUtilities.ForEach(0u, (uint)segments[first].GetIndices().Length, segments[first].GetIndices(), collector);
	    }
	}
	/// <summary>
	/// Marks every value stored in each row. A fresh TetraElement's NFromHere at the row's offset
	/// gives the row's length, so a row at offset 10 with length 4 contributes the values at 10 to
	/// 13 before the offset moves on by pitch.
	/// </summary>
	public static void VisitNodeIndices(PixelGrid grid, FlagNotifier notifier, TetraElement element)
	{
	    uint offset, index, row;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    for (row = 0; row < height; row++)
	    {
	        uint count = new TetraElement().NFromHere(offset);
	        for (index = offset; index < offset + count; index++)
	        {
	            uint value = grid.GetValueAt(index);
	            notifier.Mark(value);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Same row walk, except that the triangle's CountSides gives each row's length and each value
	/// goes through the HashSetAdder.
	/// </summary>
	public static void VisitSolidNodeIndices(PixelGrid grid, MeshUtilities2.HashSetAdder adder, Triangle4 triangle)
	{
	    uint offset, index, row;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    if (!grid.IsEmpty())
	    {
	        uint width = grid.GetWidth();
	        triangle.GetVertexCount();
	    }
	    for (row = 0; row < height; row++)
	    {
	        uint count = triangle.CountSides(offset);
	        for (index = offset; index < offset + count; index++)
	        {
	            uint value = grid.GetValueAt(index);
	            adder.Add(value);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Same row walk, with the segment's NodeLimit giving each row's length.
	/// </summary>
	public static void VisitEntityNodeIndices(PixelGrid grid, MeshUtilities2.HashSetAdder adder, Segment2 segment)
	{
	    uint offset, index, row;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    if (!grid.IsEmpty())
	    {
	        uint width = grid.GetWidth();
	        segment.GetVertexCount();
	    }
	    for (row = 0; row < height; row++)
	    {
	        uint count = segment.NodeLimit(offset);
	        for (index = offset; index < offset + count; index++)
	        {
	            uint value = grid.GetValueAt(index);
	            adder.Add(value);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Appends each row's values to target in row order and reads them through the grid indexer
	/// instead of GetValueAt.
	/// </summary>
	public static void VisitIndexedNodes(PixelGrid grid, UIntVector target, TetraElement element)
	{
	    uint offset, index, row;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    for (row = 0; row < height; row++)
	    {
	        uint count = new TetraElement().NFromHere(offset);
	        for (index = offset; index < offset + count; index++)
	        {
	            uint value = grid[index];
	            target.Append(value);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Values go into a standard HashSet, so a node id that occurs in several rows is stored once.
	/// </summary>
	public static void CollectNodeIndices(PixelGrid grid, HashSet<uint> target, Triangle4 triangle)
	{
	    uint offset, index, row;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    for (row = 0; row < height; row++)
	    {
	        uint count = triangle.CountSides(offset);
	        for (index = offset; index < offset + count; index++)
	        {
	            uint value = grid.GetValueAt(index);
	            target.Add(value);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Copies only the rows that are listed. Each entry is a row number, and uint.MaxValue marks a
	/// slot to skip. RowOffset gives the row's start, and CopyRange copies NFromHere values from
	/// there. The position CopyRange returns is passed into the next copy, and the final one is
	/// returned.
	/// </summary>
	public static uint RemapIndices(PixelGrid grid, UIntVector rows, uint position, UIntVector target)
	{
	    for (uint index = rows.GetBaseOffset(); index != rows.GetEndOffset(); index++)
	    {
	        if (rows.GetValueAt(index) != uint.MaxValue)
	        {
	            uint start = grid.RowOffset(rows.GetValueAt(index));
	            uint count = new TetraElement().NFromHere(start);
	            position = ArrayFiller.CopyRange(start, start + count, (UIntVector)grid, position, target);
	        }
	    }
	    return position;
	}
	
	/// <summary>
	/// Same as RemapIndices, but the segment's NodeLimit gives each row's length.
	/// </summary>
	public static uint RemapEntityIndices(PixelGrid grid, UIntVector rows, uint position, ScratchSet target, Segment2 segment)
	{
	    for (uint index = rows.GetBaseOffset(); index != rows.GetEndOffset(); index++)
	    {
	        if (rows.GetValueAt(index) != uint.MaxValue)
	        {
	            uint start = grid.RowOffset(rows.GetValueAt(index));
	            uint count = segment.NodeLimit(start);
	            position = ArrayFiller.CopyRange(start, start + count, (UIntVector)grid, position, target);
	        }
	    }
	    return position;
	}
	
	/// <summary>
	/// Same as RemapIndices, but the triangle's CountSides gives each row's length.
	/// </summary>
	public static uint RemapSolidIndices(PixelGrid grid, UIntVector rows, uint position, ScratchSet target, Triangle4 triangle)
	{
	    for (uint index = rows.GetBaseOffset(); index != rows.GetEndOffset(); index++)
	    {
	        if (rows.GetValueAt(index) != uint.MaxValue)
	        {
	            uint start = grid.RowOffset(rows.GetValueAt(index));
	            uint count = triangle.CountSides(start);
	            position = ArrayFiller.CopyRange(start, start + count, (UIntVector)grid, position, target);
	        }
	    }
	    return position;
	}
	
	/// <summary>
	/// Unlike the Remap methods, this one advances position itself, once per node handed to the
	/// collector. Starting at 0 with two listed rows of 4 nodes each, it returns 8. A uint.MaxValue
	/// entry adds nothing.
	/// </summary>
	public static uint CollectFaceIndices(PixelGrid grid, UIntVector rows, uint position, MeshUtilities2.IndexCollector collector)
	{
	    for (uint index = rows.GetBaseOffset(); index != rows.GetEndOffset(); index++)
	    {
	        if (rows.GetValueAt(index) != uint.MaxValue)
	        {
	            uint start = grid.RowOffset(rows.GetValueAt(index));
	            for (uint count = new TetraElement().NFromHere(start), node = start; node < start + count; node++)
	            {
	                collector.Collect(grid.GetValueAt(node));
	                position++;
	            }
	        }
	    }
	    return position;
	}
	
	/// <summary>
	/// For each row, WhichN reports which local face carries marker. A result of NBR_BOUNDARIES or
	/// more counts as no match, so only matching rows append that face's node ids through
	/// NodeIndicesFromLocalFaceNumber.
	/// </summary>
	public static void CollectBoundaryNodes(PixelGrid grid, UIntVector boundary, uint marker)
	{
	    uint offset, row, side;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    uint sides = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
	    for (row = 0; row < height; row++)
	    {
	        side = TetraElement.WhichN(marker, offset, grid);
	        if (side < sides)
	        {
	            boundary = TetraElement.NodeIndicesFromLocalFaceNumber(side, offset, (UIntVector)grid, boundary);
	        }
	        offset += pitch;
	    }
	}
	
	/// <summary>
	/// Same face test, but only for the listed rows, skipping uint.MaxValue entries. boundary is
	/// passed by ref, so the vector that NodeIndicesFromLocalFaceNumber returns replaces the
	/// caller's.
	/// </summary>
	public static void CollectBoundaryNodesInRange(PixelGrid grid, UIntVector rows, uint unused, ref UIntVector boundary, uint marker)
	{
	    uint sides = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
	    for (uint index = rows.GetBaseOffset(); index != rows.GetEndOffset(); index++)
	    {
	        if (rows.GetValueAt(index) != uint.MaxValue)
	        {
	            uint start = grid.RowOffset(rows.GetValueAt(index));
	            uint side = TetraElement.WhichN(marker, start, grid);
	            if (side < sides)
	            {
	                boundary = TetraElement.NodeIndicesFromLocalFaceNumber(side, start, (UIntVector)grid, boundary);
	            }
	        }
	    }
	}
	
	/// <summary>
	/// result is zeroed first. For count nodes starting at nodes[start], each node's block of
	/// dimension coordinates is accumulated into result at offset 0, and the sum is then scaled by
	/// 1/count. For 4 nodes whose x values are 0, 2, 4 and 6, the x component becomes 12 * 0.25 =
	/// 3.
	/// </summary>
	public static void ComputeAverageField(Geometry2 geometry, uint start, uint[] nodes, double[] result)
	{
	    uint dimension = geometry.GetRows();
	    uint count = new TetraElement().NFromHere(start);
	    uint target = 0;
	    VectorMath.Fill(0, result);
	    uint index = 0;
	    while (index < count)
	    {
	        VectorKernels.AccumulateBlock(geometry.ToOffset(nodes[(int)start]), geometry, target, result, dimension);
	        index++;
	        start++;
	    }
	    VectorMath.Scale(1.0 / count, result);
	}
	
	/// <summary>
	/// Averages over the element's own index array, beginning at position 0.
	/// </summary>
	public static void ComputeAverageFieldForEntity(Geometry2 geometry, TetraElement element, double[] result)
	{
	    ComputeAverageField(geometry, 0, element.GetIndices(), result);
	}
	
	/// <summary>
	/// Copies center twice and shifts the copies through AddScalar by -range and +range. The index
	/// then reindexes using these lower and upper corners.
	/// </summary>
	public static void ApplyRangeLimits(NearestNeighborIndex index, double[] center, double range, uint count, UIntVector result)
	{
	    double[] lower = ArrayOps.CopyFrom(0, center);
	    double[] upper = ArrayOps.CopyFrom(0, center);
	    VectorMath.AddScalar(-range, lower);
	    VectorMath.AddScalar(range, upper);
	    index.Reindex(lower, upper, count, result);
	}
	
	/// <summary>
	/// Adds Measure for every row whose row number passes IsValidTag. The row number is what gets
	/// tested, while Measure receives the row's offset.
	/// </summary>
	public static double SumSelectedValues(Geometry2 geometry, PixelGrid grid, DomainGraph.TagView tags)
	{
	    uint row, offset;
	    double sum;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    sum = 0;
	    for (row = 0; row < height; row++)
	    {
	        if (tags.IsValidTag(row))
	        {
	            sum = sum + TetraElement.Measure(geometry, offset, grid);
	        }
	        offset += pitch;
	    }
	    return sum;
	}
	
	/// <summary>
	/// Seeds minimum with Double.MaxValue and maximum with -Double.MaxValue, so the first
	/// coordinate compared on each axis replaces both. An empty range leaves these seeds in place.
	/// </summary>
	public static void ComputeBounds(Geometry2 geometry, uint first, uint last, UIntVector nodes, double[] minimum, double[] maximum)
	{
	    ArrayOps.FillArray(minimum, System.Double.MaxValue);
	    ArrayOps.FillArray(maximum, -System.Double.MaxValue);
	    UpdateBoundsRange(geometry, first, last, nodes, minimum, maximum);
	}
	
	/// <summary>
	/// Walks node positions [first, last), maps each node id to its coordinate offset and widens
	/// the bounds with it. first must be at most last.
	/// </summary>
	public static void UpdateBoundsRange(Geometry2 geometry, uint first, uint last, UIntVector nodes, double[] minimum, double[] maximum)
	{
	    uint dimension = geometry.GetRows();
	    for (; first != last; first++)
	    {
	        UpdateMinMax(geometry.ToOffset(nodes.GetValueAt(first)), geometry, minimum, maximum, dimension);
	    }
	}
	
	/// <summary>
	/// Reads dimension consecutive coordinates starting at offset, one per axis. With dimension 3
	/// and offset 6, coordinates 6, 7 and 8 update axes 0, 1 and 2.
	/// </summary>
	public static void UpdateMinMax(uint offset, Geometry2 geometry, double[] minimum, double[] maximum, uint dimension)
	{
	    uint axis = 0;
	    while (axis < dimension)
	    {
	        double bound = minimum[(int)axis];
	        if (geometry.GetAt(offset) < bound)
	        {
	            minimum[(int)axis] = geometry.GetAt(offset);
	        }
	        bound = maximum[(int)axis];
	        if (geometry.GetAt(offset) > bound)
	        {
	            maximum[(int)axis] = geometry.GetAt(offset);
	        }
	        axis++;
	        offset++;
	    }
	}

	/// <summary>
	/// Returns -1 without handing anything to the grid when the grid cannot grow in place to its
	/// current height plus one row per triangle, at the triangle row width. Otherwise it passes
	/// each triangle's index array to MatchesMask and returns the set's size.
	/// </summary>
	public static int AppendNodeIds(HashSet<Triangle4> triangles, PixelGrid grid)
	{
	    uint count = (uint)triangles.Count;
	    uint width = (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;
	    if (!grid.CanExpandInPlace(width, grid.GetHeight() + count, 1))
	    {
	        return -1;
	    }
	    HashSet<Triangle4>.Enumerator enumerator = triangles.GetEnumerator();
	    while (enumerator.MoveNext())
	    {
	        grid.MatchesMask(enumerator.Current.GetIndices(), 1);
	    }
	    return (int)count;
	}
	
	/// <summary>
	/// Same as the triangle overload, except the row width is TetraElement's NBR_NODES.
	/// </summary>
	public static int AppendNodeIds(HashSet<Segment2> segments, PixelGrid grid)
	{
	    uint count = (uint)segments.Count;
	    uint width = (uint)TetraElement.TetraTopology.NBR_NODES;
	    if (!grid.CanExpandInPlace(width, grid.GetHeight() + count, 1))
	    {
	        return -1;
	    }
	    HashSet<Segment2>.Enumerator enumerator = segments.GetEnumerator();
	    while (enumerator.MoveNext())
	    {
	        grid.MatchesMask(enumerator.Current.GetIndices(), 1);
	    }
	    return (int)count;
	}
	
	/// <summary>
	/// Each row's first NBR_BOUNDARIES values, read from its offset, are copied into a new
	/// Triangle4 that is added to target. count grows once per row even if the set already holds an
	/// equal triangle. An empty grid returns 0 rather than the incoming count.
	/// </summary>
	public static uint ReadSolidRecords(PixelGrid grid, uint count, HashSet<Triangle4> target, Triangle4 template)
	{
	    uint offset, row;
	    Triangle4 triangle;
	    uint height = grid.GetHeight();
	    uint pitch = grid.GetPitch();
	    offset = grid.GetOffset();
	    if (grid.IsEmpty())
	    {
	        return 0;
	    }
	    for (row = 0; row < height; row++)
	    {
	        triangle = new Triangle4();
	        VectorKernels.CopyStrided(offset, grid, 0, triangle.GetIndices(), (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES);
	        target.Add(triangle);
	        count++;
	        offset += pitch;
	    }
	    return count;
	}
}
