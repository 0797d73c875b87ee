/*
 * Walks the nodes reachable from a start index breadth first: IndexedBuffer.Lookup gives each
 * node's neighbour slice, and a visitor or ComponentLabeler is offered the unvisited neighbours
 * and picks the next node to visit. FloodFillLabeled also tracks the breadth-first level and
 * passes it with each offer. TraceComponent reruns the labeled fill from the labeler's Candidate
 * until a fill reports its own start, then returns the labeler's Depth.
 */
using System;
using System.Collections.Generic;

internal sealed class ComponentTraversal
{
    public static uint FloodFill(IndexedBuffer buffer, uint start, TraversalVisitor visitor)
    {
        uint current = start;
        uint visitedCount = 0;

        List<bool> visited = new List<bool>();
        for (int k = 0; k < buffer.GetLastIndex(); k++)
            visited.Add(false);

        Tuple<uint, uint> range = new Tuple<uint, uint>(0, 0);
        Queue<uint> queue = new Queue<uint>();

        queue.Enqueue(current);
        visitor.Visit(current);
        visitedCount++;
        visited[Convert.ToInt32(current)] = true;

        while (queue.Count > 0)
        {
            current = queue.Peek();
            queue.Dequeue();

            // Lookup fills range with the half-open slice [Item1, Item2) of neighbours that
            // belongs to current.
            UIntVector neighbours = buffer.Lookup(current, ref range);

            bool found;
            // Each pass visits one node chosen by Next and repeats until current has no unvisited
            // neighbour; an Offer returning false only ends that pass's offers early.
            do
            {
                found = false;
                for (uint f = range.Item1; f != range.Item2; f++)
                {
                    found |= !visited[Convert.ToInt32(neighbours.GetValueAt(f))];

                    if (!visited[Convert.ToInt32(neighbours.GetValueAt(f))] && !visitor.Offer(neighbours.GetValueAt(f)))
                        break;
                }

                if (found)
                {
                    uint next = visitor.Next();
                    visitor.Visit(next);
                    visitedCount++;
                    visited[Convert.ToInt32(next)] = true;
                    queue.Enqueue(next);
                }
            } while (found);
        }

        return visitedCount;
    }

    public static uint FloodFillLabeled(IndexedBuffer buffer, uint start, ComponentLabeler labeler)
    {
        uint current = start;
        uint visitedCount = 0;
        uint level = 0;
        uint levelEnd = start;

        List<bool> visited = new List<bool>();
        for (int k = 0; k < buffer.GetLastIndex(); k++)
            visited.Add(false);

        Tuple<uint, uint> range = new Tuple<uint, uint>(0, 0);
        Queue<uint> queue = new Queue<uint>();

        queue.Enqueue(current);
        labeler.Visit(current);
        visitedCount++;
        level++;
        visited[Convert.ToInt32(current)] = true;

        while (queue.Count > 0)
        {
            current = queue.Peek();
            queue.Dequeue();

            UIntVector neighbours = buffer.Lookup(current, ref range);

            bool found;
            do
            {
                found = false;
                for (uint f = range.Item1; f != range.Item2; f++)
                {
                    found |= !visited[Convert.ToInt32(neighbours.GetValueAt(f))];

                    if (!visited[Convert.ToInt32(neighbours.GetValueAt(f))] && !labeler.Offer(neighbours.GetValueAt(f), level))
                        break;
                }

                if (found)
                {
                    uint next = labeler.Next();
                    labeler.Visit(next);
                    visitedCount++;
                    visited[Convert.ToInt32(next)] = true;
                    queue.Enqueue(next);
                }
            } while (found);

            // When the last node of the current level is dequeued, the newest queued node ends the
            // next level. Example: start s offers neighbours a and b at level 1; after s is done,
            // levelEnd becomes b and level becomes 2.
            if (current == levelEnd && queue.Count > 0)
            {
                levelEnd = queue.ToArray()[queue.Count - 1];
                level++;
            }
        }

        return visitedCount;
    }

    public static void TraceComponent(IndexedBuffer buffer, UIntVector values, ref Tuple<uint, uint> range, ref uint result)
    {
        ComponentLabeler labeler = new ComponentLabeler(range.Item1, values);
        range = new Tuple<uint, uint>(range.Item1, range.Item1);

        while (true)
        {
            FloodFillLabeled(buffer, range.Item1, labeler);

            // Ends when a fill reports its own start as Candidate; otherwise range becomes
            // (candidate, previous start), e.g. (s, s) with candidate c turns into (c, s) and the
            // next fill starts at c.
            if (labeler.Candidate == range.Item1)
                break;

            range = new Tuple<uint, uint>(range.Item1, labeler.Candidate);
            range = new Tuple<uint, uint>(range.Item2, range.Item1);
        }

        result = labeler.Depth;
    }
}
