/*
 * Accepts an item only when its GetHandle reports ValueKind.Boundary, throwing otherwise, and
 * keeps its Inner as a SourceContext; id, wrapped item and attribute evaluation all delegate to
 * it, with results rewrapped.
 */
using System;
using System.Collections.Generic;

internal sealed class BoundaryWrapper
{
	public SourceContext handle;

	public BoundaryWrapper(ItemWrapper item)
	{
		if (item.GetHandle() != ValueKind.Boundary)
		{
			throw new Exception();
		}

		SourceContext context = item.Inner as SourceContext;
		handle = context;
	}

	public long GetId()
	{
		return handle.GetId();
	}

	public ItemWrapper GetWrapped()
	{
		return new ItemWrapper(handle.GetWrapped());
	}

	public FeatureSet Evaluate(List<BufferAttribute> attributes)
	{
		List<BufferAttribute> source = attributes;
		return new FeatureSet(handle.Evaluate(source));
	}
}
