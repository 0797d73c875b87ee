/*
 * GroupView wraps a PathNode and exposes its children by name or by index, returning each one in a
 * new ItemWrapper, and SetValue attaches the wrapper's inner value under a key. The ItemWrapper
 * constructor accepts only a Group handle and throws otherwise. The parameterless constructor
 * leaves store null.
 */
using System;

internal sealed class GroupView
{
	public GroupView()
	{
	}

	public GroupView(PathNode node)
	{
		this.store = node;
	}

	public GroupView(ItemWrapper wrapper)
	{
		if (wrapper.GetHandle() != ValueKind.Group)
		{
			throw new Exception();
		}
		PathNode node = wrapper.Inner as PathNode;
		this.store = node;
	}

	public bool HasKey(string key)
	{
		return this.store.HasChildName(key);
	}

	public ItemWrapper GetValue(string key)
	{
		return new ItemWrapper(this.store.ResolveChild(key));
	}

	public ItemWrapper GetValueByIndex(int index)
	{
		return new ItemWrapper(this.store.GetAt(index));
	}

	public void SetValue(string key, ItemWrapper value)
	{
		this.store.AttachChild(key, value.GetInner(), false);
	}

	public int GetCount()
	{
		return (int)this.store.Count();
	}

	protected PathNode store;
}
