using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal abstract class GraphNode : ICounter
{

	private GraphNode parent;

	private IList<GraphNode> children;

	private IList<ICounter> dependencies;

	private IDictionary<ICounter, ICounter> mappings;

	[SpecialName]
	public abstract int GetCount();

	public abstract int[] GetIndices();

	public abstract int[] GetRanges();

	public abstract GraphNode Clone(GraphNode node);

	public GraphNode()
	{
		this.children = new List<GraphNode>();
		this.dependencies = new List<ICounter>();
		this.mappings = new Dictionary<ICounter, ICounter>();
	}

	public virtual void SetParent(GraphNode node)
	{
		this.parent = node;
	}

	public virtual GraphNode GetParent()
	{
		return this.parent;
	}

	public virtual void AddChild(GraphNode node)
	{
		this.children.Add(node);
	}

	public virtual IList<GraphNode> GetChildren()
	{
		return this.children;
	}

	/// <summary>
	/// Dependencies and mappings ignore duplicates. For a mapping, the first target set for a key
	/// is the one kept.
	/// </summary>
	public virtual void AddDependency(ICounter dependency)
	{
		if (!this.dependencies.Contains(dependency))
		{
			this.dependencies.Add(dependency);
		}
	}

	public virtual IList<ICounter> GetDependencies()
	{
		return this.dependencies;
	}

	public virtual void SetDependencies(IList<ICounter> items)
	{
		this.dependencies = items;
	}

	public virtual void AddMapping(ICounter key, ICounter target)
	{
		if (!this.mappings.ContainsKey(key))
		{
			this.mappings[key] = target;
		}
	}

	public virtual IDictionary<ICounter, ICounter> GetMappings()
	{
		return this.mappings;
	}

	public virtual void SetMappings(IDictionary<ICounter, ICounter> items)
	{
		this.mappings = items;
	}
}
