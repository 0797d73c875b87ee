using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Base for a tree of nodes; each Set method stores the value and pushes it to every child, so a
/// whole subtree shares scale, flags, offset, context and target.
/// </summary>
abstract internal class SceneNode : IDisposable
{
    #region protected fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected IPoint Context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected Context Target;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected DataSource Source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected ItemList<ItemRecord2> Items;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Offset;

    #endregion

    public abstract void Update();

    #region protected List<SceneNode> Children - List containing the components

    /// <summary>
    /// Children are propagated to by every Set call; a child added after a Set keeps its old values
    /// until the next Set on the parent.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<SceneNode> Children = new System.Collections.Generic.List<SceneNode>();

    #endregion

    #region SceneNode()

    public SceneNode()
    {

    }
    #endregion

    public virtual void Dispose()
    {
    }

    public virtual void SetTarget(Context context)
    {
        this.Target = context;

        // Recursion goes depth-first through Children; a cycle in the tree would recurse without
        // end.
        foreach (SceneNode item in this.Children)
        {
            item.SetTarget((Context)this.Target);
        }
    }

    public virtual void SetContext(IPoint point)
    {
        this.Context = (IPoint)point;

        foreach (SceneNode item in this.Children)
        {
            item.SetContext(this.Context);
        }
    }

    public void SetOffset(uint value)
    {
        this.Offset = value;

        foreach (SceneNode item in this.Children)
        {
            item.SetOffset((uint)this.Offset);
        }
    }
    /// <summary>
    /// Offset is stored as uint, so values above int.MaxValue come back negative from this cast.
    /// </summary>
    public int GetOffset()
    {
        return (int)this.Offset;
    }
    /// <summary>
    /// Flags are stored as uint; values with the high bit set come back negative here.
    /// </summary>
    public int GetFlags()
    {
        return (int)this.Flags;
    }
    public void SetFlags(uint value)
    {
        this.Flags = value;

        foreach (SceneNode item in this.Children)
        {
            item.SetFlags((uint)this.Flags);
        }
    }

    /// <summary>
    /// Depth is never set in this class; it stays 0 unless a derived class assigns it.
    /// </summary>
    public int GetDepth()
    {
        return this.Depth;
    }

    public virtual void SetScale(double value)
    {
        this.Scale = value;

        foreach (SceneNode item in this.Children)
        {
            item.SetScale((double)this.Scale);
        }
    }

    public virtual double GetScale()
    {
        return this.Scale;
    }

    public virtual void Update(ControlPoint point)
    {
    }

    public virtual void Update(Item2 item)
    {
    }
    public virtual void Reset()
    {
    }
    /// <summary>
    /// Returns a new empty list by default, so callers can add to it without affecting the node.
    /// </summary>
    public virtual System.Collections.Generic.List<ControlPoint> GetItems()
    {
        return new System.Collections.Generic.List<ControlPoint>();
    }
    public virtual void Initialize()
    {
    }

    public virtual void RemoveItem(ControlPoint point)
    {
    }

    public virtual void Validate()
    {
    }

    public virtual void Refresh()
    {
    }
    public virtual void Attach(Item2 item)
    {
    }

    /// <summary>
    /// Returns null rather than an empty list by default, unlike GetItems.
    /// </summary>
    public virtual System.Collections.Generic.List<Item2> GetLayouts()
    {
        return null;
    }
}
