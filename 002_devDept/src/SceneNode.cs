/*
 * Abstract base for a tree of drawing nodes. Each node holds opacity, depth, mode, style, context,
 * palette and tag, plus a Children list. The setters for context, style, tag, mode and opacity
 * store the value and then push it to every child recursively, so setting it on a root reaches the
 * whole subtree. Only Draw() is abstract; the other virtual members are empty hooks or return
 * empty or null defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

internal abstract class PaletteSceneNode : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double Opacity;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected int Depth;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected uint Mode;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Material4 Style;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected IndexLineCollector Context;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Palette2 Palette;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Collection<ViewportBounds> Items;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected uint Tag;

	public abstract void Draw();

	/// <summary>
	/// Children starts empty and nothing here adds to it. The nodes must form a tree, because a
	/// node reachable from itself would make the setters recurse without end.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<PaletteSceneNode> Children = new List<PaletteSceneNode>();

	public PaletteSceneNode()
	{
	}

	public virtual void Dispose()
	{
	}

	public virtual void SetContext(IndexLineCollector context)
	{
		Context = context;
		foreach (PaletteSceneNode child in Children)
		{
			child.SetContext(context);
		}
	}

	public virtual void SetStyle(Material4 style)
	{
		Style = style;
		foreach (PaletteSceneNode child in Children)
		{
			child.SetStyle(Style);
		}
	}

	public void SetTag(uint tag)
	{
		Tag = tag;
		foreach (PaletteSceneNode child in Children)
		{
			child.SetTag(Tag);
		}
	}

	/// <summary>
	/// Tag and Mode are stored as uint and cast to int. In an unchecked context, 0xFFFFFFFF comes
	/// back as -1.
	/// </summary>
	public int GetTag()
	{
		return (int)Tag;
	}

	public int GetMode()
	{
		return (int)Mode;
	}

	public void SetMode(uint mode)
	{
		Mode = mode;
		foreach (PaletteSceneNode child in Children)
		{
			child.SetMode(Mode);
		}
	}

	/// <summary>
	/// Depth has no setter here, so it stays 0 unless a subclass assigns it.
	/// </summary>
	public int GetDepth()
	{
		return Depth;
	}

	public virtual void SetOpacity(double opacity)
	{
		Opacity = opacity;
		foreach (PaletteSceneNode child in Children)
		{
			child.SetOpacity(Opacity);
		}
	}

	public virtual double GetOpacity()
	{
		return Opacity;
	}

	public virtual void Draw(Layer2 layer)
	{
	}

	public virtual void Draw(Annotation3 annotation)
	{
	}

	public virtual void Reset()
	{
	}

	/// <summary>
	/// Returns a new empty list on each call, while GetAnnotations returns null, so callers must
	/// check that one for null.
	/// </summary>
	public virtual List<Layer2> GetEntries()
	{
		return new List<Layer2>();
	}

	public virtual void Load()
	{
	}

	public virtual void Attach(Layer2 layer)
	{
	}

	public virtual void Detach()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Apply(Annotation3 annotation)
	{
	}

	public virtual List<Annotation3> GetAnnotations()
	{
		return null;
	}
}
