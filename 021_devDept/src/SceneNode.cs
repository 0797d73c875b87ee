using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal abstract class SceneNode : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int HitCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Depth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected TriangleHitTester SpatialIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected EntityCollection Context;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected SpatialIndex NeighborCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected ItemList<BoundsSelection> Items;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Index;

    public abstract void Draw();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<SceneNode> Children = new List<SceneNode>();

    public SceneNode()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Setters push the value down the whole child tree. Overrides must keep doing this for
    /// children to stay in sync.
    /// </summary>
    public virtual void SetContext(EntityCollection context)
    {
        Context = context;
        foreach (SceneNode current in Children)
        {
            current.SetContext(context);
        }
    }

    public virtual void SetSpatialIndex(TriangleHitTester hitTester)
    {
        this.SpatialIndex = hitTester;
        foreach (SceneNode current in Children)
        {
            current.SetSpatialIndex(this.SpatialIndex);
        }
    }

    public void SetIndex(uint value)
    {
        Index = value;
        foreach (SceneNode current in Children)
        {
            current.SetIndex(Index);
        }
    }

    public int GetIndex()
    {
        int num = (int)Index;
        return num;
    }

    public int GetDepth()
    {
        int num = (int)Depth;
        return num;
    }

    public void SetDepth(uint value)
    {
        Depth = value;
        foreach (SceneNode current in Children)
        {
            current.SetDepth(Depth);
        }
    }

    public int GetHitCount()
    {
        int result = HitCount;
        return result;
    }

    public virtual void SetScale(double value)
    {
        Scale = value;
        foreach (SceneNode current in Children)
        {
            current.SetScale(Scale);
        }
    }

    public virtual double GetScale()
    {
        double result = Scale;
        return result;
    }

    public virtual void ProcessItem(TrackedPoint point)
    {
    }

    public virtual void ProcessItem(SegmentSet segments)
    {
    }

    public virtual void Prepare()
    {
    }

    public virtual List<TrackedPoint> GetPoints()
    {
        List<TrackedPoint> list = new List<TrackedPoint>();
        List<TrackedPoint> result = list;
        return result;
    }

    public virtual void Flush()
    {
    }

    public virtual void Process(TrackedPoint point)
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Finish()
    {
    }

    public virtual void Apply(SegmentSet segments)
    {
    }

    public virtual List<SegmentSet> GetEntities()
    {
        return null;
    }
}
