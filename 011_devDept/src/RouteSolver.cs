/*
 * Keeps a geometry with 2 or 3 rows in the matching slot and builds a fresh NearestNeighborIndex
 * over it on every Compute or Query call. Initialize validates and stores the geometry, then runs
 * Compute. Compute inserts a shuffled copy of the indices. Query returns uint.MaxValue while no
 * geometry is stored.
 */
using System.Linq;

internal sealed class RouteSolver
{

    private Geometry2 geometry2D;
    private Geometry2 geometry3D;

    public RouteSolver()
    {
        geometry2D = null;
        geometry3D = null;
    }

    public void Reset()
    {
        geometry2D = null;
        geometry3D = null;
    }

    public int Initialize(Geometry2 geometry, UIntVector indices)
    {
        uint count = geometry.GetCount();
        int status = 0;
        // Returns -1 for a row count other than 2 or 3 and -2 when CheckIndices rejects the
        // indices; in neither case is the stored geometry changed.
        if (geometry.GetRows() != 2U && geometry.GetRows() != 3U)
        {
            return -1;
        }

        if (!MeshElementUtils.CheckIndices(indices, count))
        {
            return -2;
        }

        // Clearing both slots first means only the new geometry's slot is set.
        Reset();
        if (geometry.GetRows() == 2U)
        {
            NearestNeighborIndex index2D = new NearestNeighborIndex(geometry, 2U);
            index2D.IsVisited(indices.GetLength());
            geometry2D = geometry;
        }
        else if (geometry.GetRows() == 3U)
        {
            NearestNeighborIndex index3D = new NearestNeighborIndex(geometry, 3U);
            index3D.IsVisited(indices.GetLength());
            geometry3D = geometry;
        }

        if (status == 0)
        {
            Compute(indices);
        }

        return status;
    }

    public uint Compute(UIntVector indices)
    {
        // The shuffle works on a copy, using a generator seeded with 1, so the caller's vector
        // keeps its order.
        BoundedRandom random = new BoundedRandom(1U);
        UIntVector shuffled = new UIntVector();
        uint inserted = 0U;
        shuffled.TryCopyFrom(indices);
        MeshElementUtils.Shuffle(shuffled, random);
        if (geometry2D != null)
        {
            NearestNeighborIndex index2D = new NearestNeighborIndex(geometry2D, 2U);
            inserted = index2D.InsertPoint(shuffled.GetBaseOffset(), shuffled.GetEndOffset(), shuffled);
        }
        else if (geometry3D != null)
        {
            NearestNeighborIndex index3D = new NearestNeighborIndex(geometry3D, 3U);
            inserted = index3D.InsertPoint(shuffled.GetBaseOffset(), shuffled.GetEndOffset(), shuffled);
        }

        return inserted;
    }

    public uint Query(uint point)
    {
        uint result = uint.MaxValue;
        if (geometry2D != null)
        {
            NearestNeighborIndex index2D = new NearestNeighborIndex(geometry2D, 2U);
            result = index2D.CountWithin(point);
        }
        else if (geometry3D != null)
        {
            NearestNeighborIndex index3D = new NearestNeighborIndex(geometry3D, 3U);
            result = index3D.CountWithin(point);
        }

        return result;
    }

}
