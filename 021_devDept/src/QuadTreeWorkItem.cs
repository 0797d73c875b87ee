using System.ComponentModel;

/// <summary>
/// Holds the state of one unit of quad-tree work: two bounded nodes compared at a tree level, with
/// optional background-worker context.
/// </summary>
internal sealed class QuadTreeWorkItem
{
    private devDept.Geometry.OrientedBoundingRect primaryBounds;
    private devDept.Geometry.QuadEntityDataNode primaryNode;
    private devDept.Geometry.OrientedBoundingRect secondaryBounds;
    private devDept.Geometry.QuadEntityDataNode secondaryNode;
    private int level;
    private bool isEnabled;
    private devDept.WorkUnit workUnit;
    private BackgroundWorker worker;
    private DoWorkEventArgs workArgs;
    private bool isCompleted;

    /// <summary>
    /// The tree arguments are not kept. The item starts at level 0 with no work unit and no worker.
    /// </summary>
    internal QuadTreeWorkItem(devDept.Geometry.OrientedBoundingRect primaryBounds, devDept.Geometry.QuadTree primaryTree, devDept.Geometry.QuadEntityDataNode primaryNode, devDept.Geometry.OrientedBoundingRect secondaryBounds, devDept.Geometry.QuadTree secondaryTree, devDept.Geometry.QuadEntityDataNode secondaryNode, bool isEnabled = true)
        : this(primaryBounds, primaryNode, secondaryBounds, secondaryNode, 0, isEnabled, null, null, null)
    {
    }

    internal QuadTreeWorkItem(devDept.Geometry.OrientedBoundingRect primaryBounds, devDept.Geometry.QuadEntityDataNode primaryNode, devDept.Geometry.OrientedBoundingRect secondaryBounds, devDept.Geometry.QuadEntityDataNode secondaryNode, int level = 0, bool isEnabled = true, devDept.WorkUnit workUnit = null, BackgroundWorker worker = null, DoWorkEventArgs workArgs = null)
    {
        SetPrimaryBounds(primaryBounds);
        SetSecondaryBounds(secondaryBounds);
        SetPrimaryNode(primaryNode);
        SetSecondaryNode(secondaryNode);
        SetLevel(level);
        SetIsEnabled(isEnabled);
        SetWorkUnit(workUnit);
        SetWorker(worker);
        SetWorkArgs(workArgs);
        // Every new item starts as not completed, whatever the other arguments are.
        SetIsCompleted(false);
    }

    internal devDept.Geometry.OrientedBoundingRect GetPrimaryBounds()
    {
        return primaryBounds;
    }

    internal void SetPrimaryBounds(devDept.Geometry.OrientedBoundingRect value)
    {
        primaryBounds = value;
    }

    internal devDept.Geometry.QuadEntityDataNode GetPrimaryNode()
    {
        return primaryNode;
    }

    internal void SetPrimaryNode(devDept.Geometry.QuadEntityDataNode value)
    {
        primaryNode = value;
    }

    internal devDept.Geometry.OrientedBoundingRect GetSecondaryBounds()
    {
        return secondaryBounds;
    }

    internal void SetSecondaryBounds(devDept.Geometry.OrientedBoundingRect value)
    {
        secondaryBounds = value;
    }

    internal devDept.Geometry.QuadEntityDataNode GetSecondaryNode()
    {
        return secondaryNode;
    }

    internal void SetSecondaryNode(devDept.Geometry.QuadEntityDataNode value)
    {
        secondaryNode = value;
    }

    internal int GetLevel()
    {
        return level;
    }

    internal void SetLevel(int value)
    {
        level = value;
    }

    internal bool GetIsEnabled()
    {
        return isEnabled;
    }

    internal void SetIsEnabled(bool value)
    {
        isEnabled = value;
    }

    internal devDept.WorkUnit GetWorkUnit()
    {
        return workUnit;
    }

    internal void SetWorkUnit(devDept.WorkUnit value)
    {
        workUnit = value;
    }

    internal BackgroundWorker GetWorker()
    {
        return worker;
    }

    internal void SetWorker(BackgroundWorker value)
    {
        worker = value;
    }

    internal DoWorkEventArgs GetWorkArgs()
    {
        return workArgs;
    }

    internal void SetWorkArgs(DoWorkEventArgs value)
    {
        workArgs = value;
    }

    internal bool GetIsCompleted()
    {
        return isCompleted;
    }

    internal void SetIsCompleted(bool value)
    {
        isCompleted = value;
    }
}
