/*
 * Greedily moves nodes whose kernel value against a CSR neighbor exceeds threshold. offsets and
 * neighbors give each row's neighbor list, nodes maps rows to node ids, and every over-threshold
 * pair goes into a list kept as a heap by MeshUtilities. Entries are taken from heap[0] and
 * checked against per-row stamps, so entries pushed before a row moved are skipped. TryGetStep
 * picks a step and sign, and TryRelocate refines the step with ObjectiveFunction and writes the
 * moved value into BoundedWork. Each move re-pushes that row's pairs.
 */
using System;
using System.Collections.Generic;

sealed class GreedySelector
{
    /// <summary>
    /// Shared by GreedySelect, TryGetStep and every ObjectiveFunction, so all of them judge pairs
    /// with the same kernel.
    /// </summary>
    private AnalysisKernelBase kernel;
    private BoundedWork work;
    public GreedySelector(AnalysisKernelBase analysisKernel, BoundedWork boundedWork)
    {
        kernel = analysisKernel;
        work = boundedWork;
    }

    /// <summary>
    /// Returns the count of moved rows whose stamp was 0. It returns 0 when there are no rows or
    /// threshold is double.MaxValue, and -199 when a vector cannot be resized or the heap size
    /// stops matching heapCount. stamps holds, per row, the step at which the row last moved.
    /// </summary>
    public int GreedySelect(
        Geometry2 geometry,
        UIntVector offsets,
        UIntVector neighbors,
        UIntVector nodes,
        UIntVector stamps,
        int initialSign,
        double threshold,
        BoundedWork boundedWork)
    {
        uint row;
        System.Collections.Generic.List<System.Tuple<float, uint[]>> heap;
        uint position;
        double value;
        uint neighbor;
        uint heapCount;
        uint step;
        uint column;
        uint end;
        // offsets holds rowCount + 1 entries; row r's neighbors run from neighbors[offsets[r]] up
        // to just before offsets[r + 1], shifted by the vector's base offset.
        uint rowCount = offsets.GetLength() - 1;
        heap = new System.Collections.Generic.List<System.Tuple<float, uint[]>>();
        uint node;
        IIntVector signs = new IIntVector();
        UIntVector candidates = new UIntVector();
        value = 0;
        neighbor = 0;
        step = 0;
        uint changed = 0;
        if (rowCount == 0 || threshold == double.MaxValue)
        {
            return 0;
        }

        if (!stamps.ResizeFill(rowCount, uint.MaxValue) || !signs.ResizeFill(rowCount, initialSign))
        {
            return -199;
        }

        uint otherNode;
        uint entryStep;
        uint entryRow;
        uint entryNeighbor;
        uint stamp;
        // Computed once, after the resize. When any stamp is 0, candidates stays empty for the
        // whole run, so TryRelocate accepts moves without the objective search.
        bool containsZero = VectorMath.Contains(stamps, 0);
        heapCount = 0;
        row = 0;
        while (row < rowCount)
        {
            // Seed pass: each row whose stamp is not uint.MaxValue pushes every neighbor pair
            // above threshold, tagged with step 0.
            if (stamps.GetValueAt(row) != uint.MaxValue)
            {
                node = nodes.GetValueAt(row);
                position = neighbors.GetBaseOffset() + offsets.GetValueAt(row);
                end = neighbors.GetBaseOffset() + offsets.GetValueAt(row + 1);
                while (position < end)
                {
                    column = neighbors.GetValueAt(position);
                    position++;
                    otherNode = nodes.GetValueAt(column);
                    value = kernel.Evaluate(geometry, boundedWork, node, otherNode);
                    if (value > threshold)
                    {
                        // Clamping keeps the float cast finite, since a double above
                        // float.MaxValue would cast to infinity.
                        value = Math.Min(value, float.MaxValue);
                        heap.Add(
                            Tuple.Create(
                                (float)(value),
                                new uint[]
                                {
                                    step,
                                    row,
                                    column
                                }));
                        MeshUtilities.ReplaceHeapTop(0, heap.Count, heap);
                        // heapCount tracks the expected list size; any mismatch aborts with -199.
                        if (heap.Count != ++heapCount)
                        {
                            return -199;
                        }
                    }
                }
            }

            row++;
        }

        while (heap.Count > 0)
        {
            // heap[0] is read before PopHeapMin reorders the list, and the last slot is dropped
            // after that call.
            value = heap[0].Item1;
            uint[] entry = heap[0].Item2;
            MeshUtilities.PopHeapMin(0, heap.Count, heap);
            heap.RemoveAt(heap.Count - 1);
            heapCount -= 1;
            stamp = entry[0];
            row = entry[1];
            column = entry[2];
            stamps.GetValueAt(row);
            // Staleness test: once a row moves at step 7 its stamp is 7, so an entry tagged 3
            // fails 7 <= 3 and is skipped. The column passes if it has not moved since the tag or
            // still has stamp uint.MaxValue.
            if (stamps.GetValueAt(row) <= stamp)
            {
                if (stamps.GetValueAt(column) <= stamp || stamps.GetValueAt(column) >= uint.MaxValue)
                {
                    node = nodes.GetValueAt(row);
                    otherNode = nodes.GetValueAt(column);
                    candidates.Clear();
                    // Candidates are the nodes of neighbors whose stamp is uint.MaxValue;
                    // ObjectiveFunction scores the move against only these.
                    if (!containsZero)
                    {
                        position = neighbors.GetBaseOffset() + offsets.GetValueAt(row);
                        end = neighbors.GetBaseOffset() + offsets.GetValueAt(row + 1);
                        while (position < end)
                        {
                            neighbor = neighbors.GetValueAt(position);
                            position++;
                            if (stamps.GetValueAt(neighbor) == uint.MaxValue)
                            {
                                candidates.Append(nodes.GetValueAt(neighbor));
                            }
                        }
                    }

                    // The sign carries over between moves of the same row; TryRelocate may set it
                    // from 0, and it is stored only when the move succeeds.
                    int sign = signs[row];
                    if (TryRelocate(geometry, boundedWork, node, otherNode, candidates, threshold, ref sign))
                    {
                        signs.SetAt(row, sign);
                        // Counted before the stamp is replaced by step, which is at least 1, so a
                        // row adds to changed at most once.
                        if (stamps.GetValueAt(row) == 0)
                        {
                            changed += 1;
                        }

                        step++;
                        stamps.SetAt(row, step);
                        position = neighbors.GetBaseOffset() + offsets.GetValueAt(row);
                        end = neighbors.GetBaseOffset() + offsets.GetValueAt(row + 1);
                        while (position < end)
                        {
                            neighbor = neighbors.GetValueAt(position);
                            position++;
                            uint neighborNode = nodes.GetValueAt(neighbor);
                            value = kernel.Evaluate(geometry, boundedWork, node, neighborNode);
                            // Re-pushes each over-threshold pair of the moved row under the new
                            // step. It also pushes the mirrored pair when the neighbor's stamp is
                            // not uint.MaxValue, so both ends get another chance.
                            if (value > threshold)
                            {
                                value = Math.Min(value, float.MaxValue);
                                entryStep = step;
                                entryRow = row;
                                entryNeighbor = neighbor;
                                heap.Add(
                                    Tuple.Create(
                                        (float)(value),
                                        new uint[]
                                        {
                                            entryStep,
                                            entryRow,
                                            entryNeighbor
                                        }));
                                MeshUtilities.ReplaceHeapTop(0, heap.Count, heap);
                                if (heap.Count != ++heapCount)
                                {
                                    return -199;
                                }

                                if (stamps.GetValueAt(neighbor) != uint.MaxValue)
                                {
                                    entryStep = step;
                                    entryRow = row;
                                    entryNeighbor = neighbor;
                                    heap.Add(
                                        Tuple.Create(
                                            (float)(value),
                                            new uint[]
                                            {
                                                entryStep,
                                                entryNeighbor,
                                                entryRow
                                            }));
                                    MeshUtilities.ReplaceHeapTop(0, heap.Count, heap);
                                    if (heap.Count != ++heapCount)
                                    {
                                        return -199;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return (int)(changed);
    }

    /// <summary>
    /// Accepts a move when TryGetStep yields a step above 0.001 in the row's sign. When there are
    /// candidates, the Minimizer calls narrow the step between 0 and its first value using
    /// ObjectiveFunction. The node's value then becomes the start-to-target interpolation at step,
    /// added to or subtracted from the start by sign. It is written only if its ratio to the start
    /// exceeds 1.000000000001.
    /// </summary>
    private bool TryRelocate(
        Geometry2 geometry,
        BoundedWork boundedWork,
        uint node,
        uint target,
        UIntVector candidates,
        double threshold,
        ref int sign)
    {
        bool accepted;
        Sample moved;
        Sample start = new Sample();
        double cost;
        double step;
        GreedySelector.ObjectiveFunction objective;
        Sample end = new Sample();
        moved = new Sample();
        step = 0;
        accepted = false;
        accepted = TryGetStep(geometry, boundedWork, node, target, threshold, ref sign, ref step);
        accepted = accepted && step > 0.001;
        if (accepted && !candidates.IsEmpty())
        {
            objective = new GreedySelector.ObjectiveFunction(geometry, boundedWork, node, target, kernel, threshold, candidates, sign);
            double initialCost = cost = objective.Evaluate(0);
            // A zero starting cost skips the search and keeps the step. A starting cost of
            // double.MaxValue resets cost to 0, so any step above 0.001 passes the check below.
            if (cost > 0 && cost < double.MaxValue)
            {
                double lower = 0;
                double upper = step;
                Minimizer.FindMinimumSampled(ref lower, ref step, ref upper, objective, 6, ref cost);
                Minimizer.SearchMinimumDefault(ref lower, ref step, ref upper, objective, 0, 0.001, ref cost);
            }
            else if (cost == double.MaxValue)
            {
                cost = 0;
            }

            // A nonzero starting cost must be strictly lowered by the search, or the move is dropped.
            accepted = step > 0.001 && (cost < initialCost || initialCost == 0);
        }

        if (accepted)
        {
            boundedWork.CopyValueTo(node, start);
            boundedWork.CopyValueTo(target, end);
            accepted = Sample.Interpolate(step, start, end, moved);
            if (accepted)
            {
                // Mirrors ObjectiveFunction.Evaluate, so the written value is the point the search
                // scored; any sign other than 1 or -1 keeps the plain interpolation.
                if (sign == 1)
                {
                    accepted = Sample.Add(start, moved, moved);
                }

                if (sign == -1)
                {
                    accepted = Sample.Subtract(start, moved, moved);
                }

                if (accepted)
                {
                    // The ratio of start to moved must exceed 1 by more than 1e-12, otherwise the
                    // move is refused.
                    accepted = Sample.Ratio((double)start, (double)moved) > 1.000000000001;
                }

                if (accepted)
                {
                    boundedWork.SetValue(node, (double)moved);
                }
            }
        }

        return accepted;
    }

    /// <summary>
    /// Asks kernel.UpdateCell for a direction and a step; -2 is only the value before that call. A
    /// step of 1e-12 or less fails without changing sign. A sign of 0 adopts the direction and
    /// succeeds; otherwise the direction must match, so sign 1 against direction -1 fails.
    /// </summary>
    private bool TryGetStep(
        Geometry2 geometry,
        BoundedWork boundedWork,
        uint node,
        uint target,
        double threshold,
        ref int sign,
        ref double step)
    {
        bool found = false;
        int direction = -2;
        kernel.UpdateCell(geometry, boundedWork, node, target, threshold, ref direction, ref step);
        if (step > 1e-12)
        {
            if (sign == 0)
            {
                sign = direction;
            }

            found = sign == direction;
        }

        return found;
    }

    /// <summary>
    /// Scores a step t as the sum of the squared amounts by which the kernel exceeds Threshold at
    /// the moved point, over all candidates. Start and End are filled once in the constructor, from
    /// the node and the target.
    /// </summary>
    internal sealed class ObjectiveFunction : ProductIntegrator.LogLikelihoodTerm
    {
        public readonly Geometry2 Domain;
        public readonly BoundedWork Basis;
        public readonly uint Index;
        public readonly AnalysisKernelBase Evaluator;
        public readonly double Threshold;
        public readonly UIntVector Candidates;
        public readonly int Sign;
        public Sample Start = new Sample();
        public Sample End = new Sample();
        public ObjectiveFunction(
            Geometry2 domain,
            BoundedWork basis,
            uint index,
            uint target,
            AnalysisKernelBase evaluator,
            double threshold,
            UIntVector candidates,
            int sign)
        {
            Domain = domain;
            Basis = basis;
            Index = index;
            Evaluator = evaluator;
            Threshold = threshold;
            Candidates = candidates;
            Sign = sign;
            basis.CopyValueTo(index, Start);
            basis.CopyValueTo(target, End);
        }

        override public double Evaluate(double t)
        {
            Sample point;
            double total;
            uint candidateIndex;
            double excess;
            uint count = Candidates.GetLength();
            point = new Sample();
            total = 0;
            // A failed interpolation scores 0.
            if (!Sample.Interpolate(t, Start, End, point))
            {
                return 0;
            }

            if (Sign == 1)
            {
                Sample.Add(Start, point, point);
            }

            if (Sign == -1)
            {
                Sample.Subtract(Start, point, point);
            }

            for (candidateIndex = 0; candidateIndex < count; candidateIndex++)
            {
                uint candidate = Candidates[candidateIndex];
                excess = Evaluator.Evaluate(Domain, Basis, Index, candidate, point) - Threshold;
                if (excess > 0)
                {
                    // An excess at or above the square root of double.MaxValue would overflow when
                    // squared, so the total saturates at double.MaxValue. With threshold 0.5,
                    // kernel values 0.7 and 0.4 contribute only 0.2 squared, giving 0.04.
                    if (excess < Math.Sqrt(double.MaxValue))
                    {
                        total += excess * excess;
                    }
                    else
                    {
                        total = double.MaxValue;
                        break;
                    }
                }
            }

            return total;
        }
    }
}
