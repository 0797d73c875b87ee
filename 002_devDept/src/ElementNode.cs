/*
 * An abstract tree node whose subclasses supply a count and two integer arrays. The base class
 * keeps a parent link, a child list, a duplicate-free dependency list and a counter-to-counter
 * mapping table. Getters return the live collections, and the setters replace the collection
 * references outright. Subclasses' CloneUnder passes these collections to the copy, so a node and
 * its clones share them.
 */
using System;
using System.Collections.Generic;

abstract class ElementNode : ICounter
{
	private ElementNode parent;
	private IList<ElementNode> children;
	private IList<ICounter> dependencies;
	private IDictionary<ICounter, ICounter> mappings;
	public abstract int GetCount();
	public abstract int[] GetSizes();
	public abstract int[] GetOffsets();
	/// <summary>
	/// Subclasses return a copy whose parent is the given node and whose children are cloned
	/// beneath it.
	/// </summary>
	public abstract ElementNode CloneUnder(ElementNode parent);
	public ElementNode()
	{
		children = new List<ElementNode>();
		dependencies = new List<ICounter>();
		mappings = new Dictionary<ICounter, ICounter>();
	}

	public virtual void SetParent(ElementNode value)
	{
		parent = value;
	}

	public virtual ElementNode GetParent()
	{
		return parent;
	}

	public virtual void AddChild(ElementNode value)
	{
		children.Add(value);
	}

	public virtual IList<ElementNode> GetChildren()
	{
		return children;
	}

	/// <summary>
	/// Duplicates are skipped through the list's Contains, which uses each counter's equality.
	/// </summary>
	public virtual void AddDependency(ICounter value)
	{
		if (!dependencies.Contains(value))
		{
			dependencies.Add(value);
		}
	}

	public virtual IList<ICounter> GetDependencies()
	{
		return dependencies;
	}

	/// <summary>
	/// Replaces the reference rather than copying the list, so any later AddDependency on either
	/// node shows up in both.
	/// </summary>
	public virtual void SetDependencies(IList<ICounter> value)
	{
		dependencies = value;
	}

	/// <summary>
	/// The first mapping for a key wins. Later calls with the same key are ignored instead of
	/// overwriting it.
	/// </summary>
	public virtual void AddMapping(ICounter value, ICounter b)
	{
		if (!mappings.ContainsKey(value))
		{
			mappings[value] = b;
		}
	}

	public virtual IDictionary<ICounter, ICounter> GetMappings()
	{
		return mappings;
	}

	public virtual void SetMappings(IDictionary<ICounter, ICounter> value)
	{
		mappings = value;
	}
}
