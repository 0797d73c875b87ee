/*
 * Groups items into clusters: each item links to at most one nearby partner, and the connected
 * components of those links are returned as lists of items. The three BuildNeighborGroups
 * overloads differ only in how a partner is found: the single nearest point from a
 * NearestSearchTree, the first acceptable one among several nearest points, or a line-based search
 * through CostFunctions.xfg. Each overload fills a parents array in parallel, and each slot is
 * written only by its own iteration. ConnectedGroups then turns the array into an undirected
 * adjacency list and walks it with CollectComponent. The methods are iterators, so no searching
 * runs until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

static class ConnectedComponents
{
    public static IEnumerable<IReadOnlyList<T>> BuildNeighborGroups<T>(IReadOnlyList<T> items, Func<DoublePoint, DoublePoint, double> pointDistance,
        Func<T, T, double> cost, Func<T, DoublePoint> toPointA, Func<T, DoublePoint> toPointB, Func<T, bool> filter,
        Func<T, T, bool> isCompatible, int degree)
    {
        // maps a shape to its best candidate
        var parents = Enumerable.Repeat(-1, items.Count).ToArray();
        // The tree is indexed by toPointB, while queries use toPointA, so an item's A point is
        // matched against other items' B points.
        var index = new NearestSearchTree<T>(items, toPointB);
        var options = new ParallelOptions { MaxDegreeOfParallelism = degree };
        Parallel.For(0, items.Count, options, k =>
        {
            var item = items[k];
            if (!filter(item)) return;
            var nearest = index.FindNearest(item, toPointA, pointDistance, out var nearestIndex, out var distance);
            // A link is kept only when the neighbour is compatible and its distance is strictly
            // below the cost. An index of -1 means nothing was found.
            if (nearestIndex != -1 && isCompatible(item, nearest) && distance < cost(item, nearest))
                parents[k] = nearestIndex;
        });

        foreach (var group in ConnectedGroups(parents))
            yield return group.Select(x => items[x]).ToList();
    }

    public static IEnumerable<IReadOnlyList<T>> BuildNeighborGroups<T>(IReadOnlyList<T> items, int limit,
        Func<DoublePoint, DoublePoint, double> pointDistance, Func<T, T, double> cost, Func<T, DoublePoint> toPointA,
        Func<T, DoublePoint> toPointB, Func<T, bool> filter, Func<T, T, bool> isCompatible, int degree)
    {
        // maps a shape to its best candidate
        var parents = Enumerable.Repeat(-1, items.Count).ToArray();
        var index = new NearestSearchTree<T>(items, toPointB);
        var options = new ParallelOptions { MaxDegreeOfParallelism = degree };
        Parallel.For(0, items.Count, options, k =>
        {
            var item = items[k];
            if (!filter(item)) return;
            // Candidates are taken in the order FindNearestK yields them, and the first one that
            // passes wins.
            foreach (var w in index.FindNearestK(item, limit, toPointA, pointDistance))
            {
                // The negated comparison also skips NaN distances, because NaN < cost is false.
                if (!isCompatible(item, w.Item1) || !(w.Item3 < cost(item, w.Item1))) continue;
                parents[k] = w.Item2;
                // This return ends only this item's lambda, so later candidates are ignored.
                return;
            }
        });

        foreach (var group in ConnectedGroups(parents))
            yield return group.Select(x => items[x]).ToList();
    }

    public static IEnumerable<IReadOnlyList<T>> BuildNeighborGroups<T>(IReadOnlyList<T> items, Func<Line, Line, double> pointDistance,
        Func<T, T, double> cost, Func<T, Line> toPointA, Func<T, Line> toPointB, Func<T, bool> filter,
        Func<T, T, bool> isCompatible, int degree)
    {
        // maps a shape to its best candidate
        var parents = Enumerable.Repeat(-1, items.Count).ToArray();
        var options = new ParallelOptions { MaxDegreeOfParallelism = degree };
        Parallel.For(0, items.Count, options, k =>
        {
            var item = items[k];
            if (!filter(item)) return;
            var nearestIndex = CostFunctions.xfg(item, items, toPointA, toPointB, pointDistance, out double distance);
            // Items with no match keep -1 and become roots or singletons.
            if (nearestIndex == -1) return;
            var nearest = items[nearestIndex];
            if (isCompatible(item, nearest) && distance < cost(item, nearest))
                parents[k] = nearestIndex;
        });

        foreach (var group in ConnectedGroups(parents))
            yield return group.Select(x => items[x]).ToList();
    }

    /// <summary>
    /// Each node's neighbours are its own parent plus every index that names it as parent, so the
    /// graph is symmetric. Building it scans the whole array once per node. Example: parents
    /// [1,-1,1] gives 0:{1}, 1:{0,2}, 2:{1}, which forms the single group {0,1,2}. Groups come out
    /// in order of their lowest index.
    /// </summary>
    internal static List<HashSet<int>> ConnectedGroups(int[] clusterIds)
    {
        var graph = new int[clusterIds.Length][];
        for (var i = 0; i < clusterIds.Length; i++)
        {
            var set = new HashSet<int>();
            if (clusterIds[i] != -1)
                set.Add(clusterIds[i]);
            for (var j = 0; j < clusterIds.Length; j++)
                if (clusterIds[j] == i)
                    set.Add(j);
            graph[i] = set.ToArray();
        }

        var result = new List<HashSet<int>>();
        var visited = new bool[clusterIds.Length];

        for (var i = 0; i < clusterIds.Length; i++)
        {
            if (visited[i]) continue;
            result.Add(CollectComponent(i, graph, ref visited));
        }

        return result;
    }

    /// <summary>
    /// Same as the single-parent version, but each row may list several parents. Entries of -1 are
    /// skipped.
    /// </summary>
    internal static List<HashSet<int>> ConnectedGroups(int[][] clusterIds)
    {
        var graph = new int[clusterIds.Length][];
        for (var i = 0; i < clusterIds.Length; ++i)
        {
            var set = new HashSet<int>();
            for (var j = 0; j < clusterIds[i].Length; ++j)
                if (clusterIds[i][j] != -1)
                    set.Add(clusterIds[i][j]);
            for (var j = 0; j < clusterIds.Length; ++j)
                for (var k = 0; k < clusterIds[j].Length; ++k)
                    if (clusterIds[j][k] == i)
                        set.Add(j);
            graph[i] = set.ToArray();
        }

        var result = new List<HashSet<int>>();
        var visited = new bool[clusterIds.Length];

        for (var i = 0; i < clusterIds.Length; ++i)
        {
            if (visited[i])
                continue;
            result.Add(CollectComponent(i, graph, ref visited));
        }

        return result;
    }

    /// <summary>
    /// Iterative depth-first search. A node can be pushed more than once, so the visited check
    /// after each pop stops it from being added twice. Because visited is shared across calls,
    /// every index lands in exactly one group.
    /// </summary>
    private static HashSet<int> CollectComponent(int i, int[][] graph, ref bool[] visited)
    {
        var result = new HashSet<int>();

        var stack = new Stack<int>();
        stack.Push(i);

        while (stack.Count > 0)
        {
            var item = stack.Pop();
            if (visited[item])
                continue;

            result.Add(item);
            visited[item] = true;

            foreach (var child in graph[item])
                stack.Push(child);
        }

        return result;
    }
}
