/*
 * Computes a non-decreasing value within start..start + range from a count of finished units plus
 * weighted child nodes, forming a tree. Leaves are advanced through IncreaseMinCount or
 * SetMinCount. Evaluate recurses into every child on each call, so a parent reflects its children
 * at that moment.
 */
using System;
using System.Collections.Generic;

internal sealed class ScaledNode
{
	public ScaledNode()
	{
		this.Initialize(0U, 0.0, 0.0);
	}

	public ScaledNode(uint total, double start, double range)
	{
		this.Initialize(total, start, range);
	}

	public void Initialize(uint total, double start, double range)
	{
		this.done = 0U;
		this.total = total;
		this.start = (this.lastValue = start);
		this.range = range;
		if (total > 0U)
		{
			// step is the value per unit. A total of 0 gives step 0, so Evaluate then returns
			// start or the last returned value.
			this.step = range / total;
			return;
		}
		this.step = 0.0;
	}

	public double Evaluate()
	{
		int count = this.children.Count;
		int index = 0;
		// The own count is capped at total, then children add weighted units. For example, total
		// 4, start 0 and range 1 give step 0.25; done 2 plus one weight-1 child at 0.5 gives (2 +
		// 0.5) × 0.25 = 0.625.
		double value = Math.Min(this.done, this.total);
		for (uint i = 0U; i < count; i += 1U)
		{
			value += this.children[index].Weight * this.children[index].Child.Evaluate();
			index += 1;
		}
		value *= this.step;
		value = Math.Min(value, this.range);
		value += this.start;
		// The result never drops below the previous one, even after children are removed.
		value = Math.Max(value, this.lastValue);
		this.lastValue = value;
		return value;
	}

	public void IncreaseMinCount(uint count)
	{
		this.done += count;
	}

	public void SetMinCount(uint count)
	{
		this.done = count;
	}

	public ScaledNode GetChild(int index)
	{
		return this.children[index].Child;
	}

	public ScaledNode AddChild(double weight, uint total)
	{
		// Each child spans 0 to 1, so its weight is how many parent units it is worth when
		// complete.
		ScaledNode child = new ScaledNode(total, 0.0, 1.0);
		this.children.Add(new ScaledNode.WeightedChild(child, weight));
		return child;
	}

	public void AddChildren(Bounds2 bounds)
	{
		for (uint i = 0U; i < bounds.__n3db1bf75c6db1c774521b348(); i += 1U)
		{
			this.AddChild(bounds.zvd(i), 1U);
		}
	}

	public void RemoveChildren(uint count)
	{
		// Removes from the end and stops early if fewer children exist.
		while (this.children.Count > 0 && count != 0U)
		{
			this.children.RemoveAt(this.children.Count - 1);
			count -= 1U;
		}
	}

	public void ClearChildren()
	{
		while (this.children.Count > 0)
		{
			this.children.RemoveAt(this.children.Count - 1);
		}
		// Marks the node complete: done reaches total and the floor rises to start + range.
		this.done = this.total;
		this.lastValue = this.start + this.range;
	}

	public void ResetChild(int index)
	{
		this.GetChild(index).ClearChildren();
	}

	private uint done;

	private uint total;

	private double start;

	private double step;

	private double range;

	private double lastValue;

	private List<ScaledNode.WeightedChild> children = new List<ScaledNode.WeightedChild>();

	private sealed class WeightedChild
	{
		public WeightedChild(ScaledNode child, double weight)
		{
			this.Child = child;
			this.Weight = weight;
		}

		public double Weight;

		public ScaledNode Child = new ScaledNode();
	}
}
