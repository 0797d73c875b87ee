/// <summary>
/// Bundles two rectangle-and-node pairs, labelled A and B, with a depth, a swapped flag, a work
/// unit, a BackgroundWorker with its DoWorkEventArgs, a cancelled flag and a path string. It has no
/// behavior of its own: each field is reached only through a matching Get and Set pair. Neither
/// accessor checks or transforms the value, so null is accepted for every reference field.
/// </summary>
internal sealed class RenderWorkItem
{
    private devDept.Eyeshot.OrientedBoundingRect boundsA;
    private devDept.Geometry.QuadEntityDataNode nodeA;
    private devDept.Eyeshot.OrientedBoundingRect boundsB;
    private devDept.Geometry.QuadEntityDataNode nodeB;
    private int depth;
    private bool isSwapped;
    private devDept.WorkUnit unit;
    private System.ComponentModel.BackgroundWorker worker;
    private System.ComponentModel.DoWorkEventArgs workArgs;
    private bool isCancelled;
    private System.String path;

    /// <summary>
    /// Pairs obr1 with node1 as A and obr2 with node2 as B, storing everything through the setters;
    /// isCancelled has no parameter and always starts false.
    /// </summary>
    public RenderWorkItem(devDept.Eyeshot.OrientedBoundingRect obr1, devDept.Geometry.QuadEntityDataNode node1, devDept.Eyeshot.OrientedBoundingRect obr2, devDept.Geometry.QuadEntityDataNode node2, int depth, bool isSwapped, devDept.WorkUnit workUnit, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e, System.String path) {
        SetBoundsA(obr1);
        SetBoundsB(obr2);
        SetNodeA(node1);
        SetNodeB(node2);
        SetDepth(depth);
        SetIsSwapped(isSwapped);
        SetUnit(workUnit);
        SetWorker(worker);
        SetWorkArgs(e);
        SetIsCancelled(false);
        SetPath(path);
    }
    public devDept.Eyeshot.OrientedBoundingRect GetBoundsA()
    {
        return boundsA;
    }
    public void SetBoundsA(devDept.Eyeshot.OrientedBoundingRect value)
    {
        boundsA = value;
    }
    public devDept.Geometry.QuadEntityDataNode GetNodeA()
    {
        return nodeA;
    }
    public void SetNodeA(devDept.Geometry.QuadEntityDataNode value)
    {
        nodeA = value;
    }
    public devDept.Eyeshot.OrientedBoundingRect GetBoundsB()
    {
        return boundsB;
    }
    public void SetBoundsB(devDept.Eyeshot.OrientedBoundingRect value)
    {
        boundsB = value;
    }
    public devDept.Geometry.QuadEntityDataNode GetNodeB()
    {
        return nodeB;
    }
    public void SetNodeB(devDept.Geometry.QuadEntityDataNode value)
    {
        nodeB = value;
    }
    /// <summary>
    /// Depth is stored as given, with no range enforced.
    /// </summary>
    public int GetDepth()
    {
        return depth;
    }
    public void SetDepth(int value)
    {
        depth = value;
    }
    /// <summary>
    /// The flag is only stored; nothing here exchanges A and B in response to it.
    /// </summary>
    public bool GetIsSwapped()
    {
        return isSwapped;
    }
    public void SetIsSwapped(bool value)
    {
        isSwapped = value;
    }
    public devDept.WorkUnit GetUnit()
    {
        return unit;
    }
    public void SetUnit(devDept.WorkUnit value)
    {
        unit = value;
    }
    public System.ComponentModel.BackgroundWorker GetWorker()
    {
        return worker;
    }
    public void SetWorker(System.ComponentModel.BackgroundWorker value)
    {
        worker = value;
    }
    public System.ComponentModel.DoWorkEventArgs GetWorkArgs()
    {
        return workArgs;
    }
    public void SetWorkArgs(System.ComponentModel.DoWorkEventArgs value)
    {
        workArgs = value;
    }
    /// <summary>
    /// After construction, SetIsCancelled is the only way this flag changes.
    /// </summary>
    public bool GetIsCancelled()
    {
        return isCancelled;
    }
    public void SetIsCancelled(bool value)
    {
        isCancelled = value;
    }
    public System.String GetPath()
    {
        return path;
    }
    public void SetPath(System.String value)
    {
        path = value;
    }
}
