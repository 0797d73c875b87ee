using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;

/// <summary>
/// Collects points and improves each one against triangles. processedCount counts the Apply calls
/// whose CanImprove check passed.
/// </summary>
internal class ToolpathTask : ToolpathCommand
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<IncumbentPoint> pendingItems;
    public ToolpathTask()
    {
        pendingItems = new List<IncumbentPoint>();
        processedCount = 0;
        evaluator = null;
        leafSize = 1u;
        tree = new SpatialTree();
    }
    public override void Dispose()
    {
        pendingItems.Clear();
        if (tree != null)
        {
            tree.Initialize();
        }
        base.Dispose();
    }
    /// <summary>
    /// Must run before any Apply method that queries the tree. The leaf capacity is set before
    /// Build so that it takes effect.
    /// </summary>
    public override void BeginScan(TriangleCollector _collector)
    {
        source = _collector;
        tree.SelectDimensionsA();
        tree.SetLeafCapacity((int)leafSize);
        tree.Build(_collector.faces);
    }
    public override void AddItem(IncumbentPoint _item)
    {
        pendingItems.Add(_item);
    }
    public override void Recompute()
    {
        ApplyWithPoints(null);
    }
    public void ApplyToPoints(Point3D[] _points)
    {
        ApplyWithPoints(_points);
    }
    public override List<IncumbentPoint> GetItems()
    {
        return pendingItems;
    }
    public override void ClearItems()
    {
        pendingItems.Clear();
    }
    /// <summary>
    /// Brute force over every face, without the tree and without the Accepts filter.
    /// </summary>
    protected void ApplyToAll()
    {
        processedCount = 0;
        foreach (IncumbentPoint _item in pendingItems)
        {
            foreach (LevelTriangle _triangle in source.faces)
            {
                if (_item.CanImprove(_triangle))
                {
                    evaluator.Apply(_item, _triangle, null);
                    processedCount++;
                }
            }
        }
    }
    protected void ApplyToCandidates()
    {
        processedCount = 0;
        foreach (IncumbentPoint _item in pendingItems)
        {
            foreach (LevelTriangle _triangle in tree.QueryCircle(evaluator, _item))
            {
                if (_item.CanImprove(_triangle))
                {
                    evaluator.Apply(_item, _triangle, null);
                    processedCount++;
                }
            }
        }
    }
    protected void ApplyToCandidatesChecked()
    {
        processedCount = 0;
        foreach (IncumbentPoint _item in pendingItems)
        {
            foreach (LevelTriangle _triangle in tree.QueryCircle(evaluator, _item))
            {
                if (evaluator.Accepts((Vector32)_item, _triangle) && _item.CanImprove(_triangle))
                {
                    evaluator.Apply(_item, _triangle, null);
                    processedCount++;
                }
            }
        }
    }
    protected void ApplyInThreePasses()
    {
        processedCount = 0;
        int __l_applied = 0;
        // The count is read once, so items added during the loop are not processed.
        int __l_count = pendingItems.Count;
        List<IncumbentPoint> __l_items = pendingItems;
        for (int __l_i = 0; __l_i < __l_count; __l_i++)
        {
            IncumbentPoint __l_item = __l_items[__l_i];
            // Candidates are copied once so that all three passes walk the same set. Each pass
            // re-checks Accepts and CanImprove because an earlier pass can change the item. Only
            // first-pass applications are counted.
            LinkedList<LevelTriangle> __l_triangles = new LinkedList<LevelTriangle>(tree.QueryCircle(evaluator, __l_item));
            foreach (LevelTriangle _triangle in __l_triangles)
            {
                if (evaluator.Accepts((Vector32)__l_item, _triangle) && __l_item.CanImprove(_triangle))
                {
                    evaluator.ApplyFirst(__l_item, _triangle, null);
                    __l_applied++;
                }
            }
            foreach (LevelTriangle _triangle in __l_triangles)
            {
                if (evaluator.Accepts((Vector32)__l_item, _triangle) && __l_item.CanImprove(_triangle))
                {
                    evaluator.ApplySecond(__l_item, _triangle, null);
                }
            }
            foreach (LevelTriangle _triangle in __l_triangles)
            {
                if (evaluator.Accepts((Vector32)__l_item, _triangle) && __l_item.CanImprove(_triangle))
                {
                    evaluator.ApplyThird(__l_item, _triangle, null);
                }
            }
        }
        processedCount = __l_applied;
    }
    /// <summary>
    /// Same as the checked candidate scan, but forwards _points to Apply. Recompute passes null.
    /// </summary>
    protected void ApplyWithPoints(Point3D[] _points)
    {
        processedCount = 0;
        int __l_applied = 0;
        int __l_count = pendingItems.Count;
        List<IncumbentPoint> __l_items = pendingItems;
        for (int __l_i = 0; __l_i < __l_count; __l_i++)
        {
            IncumbentPoint __l_item = __l_items[__l_i];
            LinkedList<LevelTriangle> __l_triangles = new LinkedList<LevelTriangle>(tree.QueryCircle(evaluator, __l_item));
            foreach (LevelTriangle _triangle in __l_triangles)
            {
                if (evaluator.Accepts((Vector32)__l_item, _triangle) && __l_item.CanImprove(_triangle))
                {
                    evaluator.Apply(__l_item, _triangle, _points);
                    __l_applied++;
                }
            }
        }
        processedCount = __l_applied;
    }
}
