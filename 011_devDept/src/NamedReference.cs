/*
 * Accepts only a wrapper whose handle is ValueKind.Label and keeps its inner LabelledItem, so that
 * GetText can return that item's label.
 */
using System;

internal sealed class NamedReference : ItemWrapper
{
	private LabelledItem item;

	public NamedReference()
	{
	}

	public NamedReference(ItemWrapper wrapper)
	{
		if (wrapper.GetHandle() != ValueKind.Label)
			throw new Exception();
		LabelledItem labelled = wrapper.Inner as LabelledItem;
		item = labelled;
	}

	public string GetText()
	{
		return item.GetLabel();
	}
}
