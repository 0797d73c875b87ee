using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class AssignmentSolver
{
    private readonly MeshBuilder2 vx;

    public AssignmentSolver(MeshBuilder2 mesh)
    {
        vx = mesh;
    }

    /// <summary>
    /// Sets a thickness for each active node, limits jumps between neighbours, and writes the
    /// rounded sum to numActive; returns 0 on success or when there are no active nodes, and -199
    /// if allocation fails.
    /// </summary>
    public int ComputeAssignment(double minThickness, Sample cut, ref uint numActive)
    {
        uint nbr_voxels = vx.Adjacency.GetHeight();
        uint num_active = vx.CountActiveNodes();
        // Blending is used only when minThickness is positive, finite and the cut sample is
        // finite.
        bool bound = minThickness > 0d && minThickness < double.MaxValue && cut.IsFinite();

        OverlapRatio result = new OverlapRatio();
        IDoubleVector thickness = new IDoubleVector();

        double log_scale = 0;
        numActive = 0u;

        if (0 == num_active) return 0;

        if (!thickness.TryAllocate(nbr_voxels, 0d)) return -199;

        if (bound)
        {
            // Adding 1 keeps the logarithm positive for any positive minThickness.
            log_scale = 1f / System.Math.Log(minThickness + 1f);
        }

        for (uint voxel_num = 0u; voxel_num < nbr_voxels; voxel_num++)
        {
            if (!vx.IsActiveNode(voxel_num))
            {
                continue;
            }

            uint coordinates = vx.Adjacency.RowOffset(voxel_num);
            double tool_thickness = result.Ratio(vx.Points, vx.Values, coordinates, vx.Adjacency);

            if (bound)
            {
                var voxel_thickness = result.RatioToVector(vx.Points, cut, coordinates, vx.Adjacency);
                // Voxel thickness is floored at 1, so the guard below only checks the tool
                // thickness.
                voxel_thickness = System.Math.Max(voxel_thickness, 1f);
                double tmp = 0d;

                if ((voxel_thickness > 0f) && (tool_thickness > 0f))
                {
                    // The weight grows with the log ratio; it is the same whether voxel or tool is
                    // larger.
                    tmp = System.Math.Abs(System.Math.Log(voxel_thickness / tool_thickness)) * log_scale;
                }

                // Maps tmp into [0,1); with tmp 1 and tool 3 the weight is 0.25, so the result
                // lies a quarter of the way from voxel to tool.
                tmp /= (tmp + tool_thickness);
                tool_thickness = voxel_thickness + tmp * (tool_thickness - voxel_thickness);
            }

            // Active nodes never drop below 1; inactive ones stay 0 and Adjust skips them.
            tool_thickness = System.Math.Max(tool_thickness, 1f);
            thickness.SetAt(voxel_num, tool_thickness);
        }

        // Ratio 1.5: a node may be at most 1.5 times a neighbour after weighting by Numerator.
        Adjust(1.5f, thickness);

        double num = VectorMath.Sum(thickness);
        // Convert.ToUInt32 rounds the sum and throws if it is negative or too large.
        numActive = System.Convert.ToUInt32(num);

        return 0;
    }

    /// <summary>
    /// Lowers each node that exceeds max_dif_ratio times a weighted neighbour, then rechecks that
    /// node's neighbours.
    /// </summary>
    private void Adjust(double max_dif_ratio, IDoubleVector thickness)
    {
        uint num_voxels = vx.Adjacency.GetHeight();

        OverlapRatio vk = new OverlapRatio();
        var queue = new List<Tuple<double, uint[]>>();

        double colWeight, vt, tt;
        double priorityRec;
        uint[] pairRec = new uint[2];

        uint numNeighbors = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;

        uint thisVoxel, otherVoxel;

        for (thisVoxel = 0u; thisVoxel < num_voxels; thisVoxel++)
        {
            tt = thickness.GetAt(thisVoxel);
            if (tt == 0f)
            {
                continue;
            }

            uint srcCoord = vx.Adjacency.RowOffset(thisVoxel);
            var a = vk.Numerator(vx.Points, srcCoord, vx.Adjacency);

            for (uint nth = 0u; nth < numNeighbors; nth++)
            {
                otherVoxel = vx.AdjacencyOrder.ElementIndex(nth, thisVoxel);
                // Each pair is visited once, from its higher index, and both directions are
                // tested.
                if (otherVoxel > thisVoxel)
                {
                    continue;
                }

                vt = thickness.GetAt(otherVoxel);
                if (vt == 0f)
                {
                    continue;
                }

                uint dstCoord = vx.Adjacency.RowOffset(otherVoxel);
                var b = vk.Numerator(vx.Points, dstCoord, vx.Adjacency);

                priorityRec = RecPriority(tt, a, vt, b);

                // Limit priorityRec to max float.
                priorityRec = System.Math.Min(priorityRec, float.MaxValue);
                if (priorityRec > max_dif_ratio)
                {
                    queue.Add(System.Tuple.Create(priorityRec, new uint[] { thisVoxel, otherVoxel }));
                }

                // The reverse ratio of the same pair checks whether the other node is the one too
                // large.
                priorityRec = 1.0 / priorityRec;
                if (priorityRec > max_dif_ratio)
                {
                    queue.Add(System.Tuple.Create(priorityRec, new uint[] { otherVoxel, thisVoxel }));
                }
            }
        }

        while (queue.Count > 0)
        {
            priorityRec = queue[0].Item1;
            pairRec = queue[0].Item2;
            // The queue is handled in insertion order, not sorted by priority.
            queue.RemoveAt(0);

            thisVoxel = pairRec[0];
            otherVoxel = pairRec[1];

            uint srcCoord = vx.Adjacency.RowOffset(thisVoxel);
            uint dstCoord = vx.Adjacency.RowOffset(otherVoxel);

            var z = vk.Numerator(vx.Points, srcCoord, vx.Adjacency);
            var o = vk.Numerator(vx.Points, dstCoord, vx.Adjacency);

            tt = thickness.GetAt(thisVoxel);
            vt = thickness.GetAt(otherVoxel);

            var mt = max_dif_ratio * vt * (z / o);
            // A small tolerance stops values that are already at the limit from being requeued
            // forever.
            if (tt < mt * 1.000000000001)
            {
                continue;
            }
            thickness.SetAt(thisVoxel, mt);
            tt = mt;

            for (uint numNeighbor = 0u; numNeighbor < numNeighbors; numNeighbor++)
            {
                uint srcNeighbor = vx.AdjacencyOrder.ElementIndex(numNeighbor, thisVoxel);
                // uint.MaxValue marks a missing neighbour; the neighbour that caused this
                // reduction is skipped.
                if (srcNeighbor == uint.MaxValue || srcNeighbor == otherVoxel)
                {
                    continue;
                }

                vt = thickness.GetAt(srcNeighbor);
                if (vt == 0f)
                {
                    continue;
                }
                dstCoord = vx.Adjacency.RowOffset(srcNeighbor);
                o = vk.Numerator(vx.Points, dstCoord, vx.Adjacency);

                colWeight = RecPriority(vt, o, tt, z);
                colWeight = System.Math.Min(colWeight, float.MaxValue);

                if (colWeight > max_dif_ratio)
                {
                    queue.Add(System.Tuple.Create(colWeight, new uint[] { srcNeighbor, thisVoxel }));
                }
            }
        }
    }

    private static double RecPriority(double thicknessDst, double densityDst, double thicknessSrc, double densitySrc)
    {
        return thicknessDst * densitySrc / (thicknessSrc * densityDst);
    }
}
