using System;
using System.Collections.Generic;

/// <summary>
/// Breadth-first traversal helpers used to renumber graph nodes.
/// </summary>
internal sealed class GraphTraversal
{
    public GraphTraversal()
    {
    }

    /// <summary>
    /// Visits every node reachable from the start node, letting the tracker
    /// choose the order, and returns the number of nodes visited.
    /// </summary>
    public static uint CountReachable(Graph graph, uint start, NodeCostTracker tracker)
    {
        // Node ids index this list directly, so every id must be below the vertex count.
        var visited = new List<bool>();
        for (int i = 0; i < graph.GetVertexCount(); i++)
        {
            visited.Add(false);
        }

        var range = new Tuple<uint, uint>(0u, 0u);
        var queue = new Queue<uint>();
        queue.Enqueue(start);
        tracker.AddNode(start);
        uint count = 0u;
        // The start node counts as visited.
        count++;
        visited[Convert.ToInt32(start)] = true;

        while (queue.Count > 0)
        {
            uint current = queue.Dequeue();
            IndexedSequence adjacency = graph.GetAdjacency(current, ref range);
            bool anyUnvisited;
            // After each pick the same adjacency is rescanned, because the pick changes the
            // tracker's neighbour counts. Neighbours of current are taken one at a time until none
            // is left.
            do
            {
                anyUnvisited = false;
                for (uint index = range.Item1; index != range.Item2; index++)
                {
                    bool isVisited = visited[Convert.ToInt32(adjacency.GetAt(index))];
                    anyUnvisited |= !isVisited;
                    if (!isVisited && !tracker.Consider(adjacency.GetAt(index)))
                    {
                        // A false result ends the scan, but the best node found so far is still
                        // taken.
                        break;
                    }
                }

                if (anyUnvisited)
                {
                    uint next = tracker.SelectBest();
                    tracker.AddNode(next);
                    count++;
                    visited[Convert.ToInt32(next)] = true;
                    queue.Enqueue(next);
                }
            } while (anyUnvisited);
        }

        return count;
    }

    /// <summary>
    /// Visits every node reachable from the start node level by level,
    /// letting the tracker choose the order, and returns the number of nodes visited.
    /// </summary>
    public static uint CountReachable(Graph graph, uint start, Tracker tracker)
    {
        var visited = new List<bool>();
        for (int i = 0; i < graph.GetVertexCount(); i++)
        {
            visited.Add(false);
        }

        var range = new Tuple<uint, uint>(0u, 0u);
        var queue = new Queue<uint>();
        queue.Enqueue(start);
        tracker.AddNode(start);
        uint count = 0u;
        uint level = 0u;
        count++;
        level++;
        visited[Convert.ToInt32(start)] = true;
        // lastOfLevel marks the final queued node of the level now being dequeued.
        uint lastOfLevel = start;

        while (queue.Count > 0)
        {
            uint current = queue.Dequeue();
            IndexedSequence adjacency = graph.GetAdjacency(current, ref range);
            bool anyUnvisited;
            do
            {
                anyUnvisited = false;
                for (uint index = range.Item1; index != range.Item2; index++)
                {
                    bool isVisited = visited[Convert.ToInt32(adjacency.GetAt(index))];
                    anyUnvisited |= !isVisited;
                    if (!isVisited && !tracker.Consider(adjacency.GetAt(index), level))
                    {
                        break;
                    }
                }

                if (anyUnvisited)
                {
                    uint next = tracker.SelectBest();
                    tracker.AddNode(next);
                    count++;
                    visited[Convert.ToInt32(next)] = true;
                    queue.Enqueue(next);
                }
            } while (anyUnvisited);

            // The last node of the current level was processed: move to the next level
            if (current == lastOfLevel && queue.Count > 0)
            {
                // Once that node is dequeued, the queue holds exactly the next level, so its tail
                // becomes the new boundary. The queue is copied once per level.
                lastOfLevel = queue.ToArray()[queue.Count - 1];
                level++;
            }
        }

        return count;
    }

    /// <summary>
    /// Repeats the traversal from the farthest node found until the
    /// farthest node no longer changes.
    /// </summary>
    public static void RefineWindow(Graph graph, IndexedSequence sequence, ref Tuple<uint, uint> window, ref uint levelCount)
    {
        // One tracker serves every pass; its LastNode and LevelCount are read after each
        // traversal.
        var tracker = new Tracker(window.Item1, sequence);
        window = new Tuple<uint, uint>(window.Item1, window.Item1);
        while (true)
        {
            CountReachable(graph, window.Item1, tracker);
            if (tracker.LastNode == window.Item2)
            {
                break;
            }
            // The window keeps the newly found far node together with the previous start.
            window = new Tuple<uint, uint>(tracker.LastNode, window.Item1);
        }
        levelCount = tracker.LevelCount;
    }
}
