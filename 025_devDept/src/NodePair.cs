/*
 * Pairs two Element3 values with an integer slot. GetSlot reads them by index 0 or 1, and
 * FirstCount and SecondCount return each one's xpc field.
 */
using System;

#pragma warning disable 0169, 1591
internal sealed class NodePair : IIndexedSource, Base2
{
	private Element3 first;
	private Element3 second;
	private int slot;
	public NodePair(Element3 first, Element3 second) : this(first, second, 0)
	{
	}
	public NodePair(Element3 first, Element3 second, int slot)
	{
		this.first = first;
		this.second = second;
		this.slot = slot;
	}
	public int Slot()
	{
		return this.slot;
	}
	public void SetSlot(int value)
	{
		this.slot = value;
	}
	public int FirstCount()
	{
		return this.first.xpc;
	}
	public int SecondCount()
	{
		return this.second.xpc;
	}
	/// <summary>
	/// Any index other than 0 or 1 throws IndexOutOfRangeException.
	/// </summary>
	public Element3 GetSlot(int index)
	{
		if (index == 0)
		{
			return this.first;
		}
		if (index == 1)
		{
			return this.second;
		}
		throw new System.IndexOutOfRangeException();
	}
}
