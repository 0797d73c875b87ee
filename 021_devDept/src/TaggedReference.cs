/*
 * Holds a reference to another StackValue for a value that passes 24 to its base constructor.
 * CopyFrom accepts only sources whose bvh() returns 24, and both CopyFrom and Clone share the
 * inner object rather than copying it.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

internal sealed class TaggedReference : TaggedValueBase
{
	public TaggedReference() : base(24)
	{
	}

	public StackValue GetInner()
	{
		return this.inner;
	}

	public void SetInner(StackValue value)
	{
		this.inner = value;
	}

	public override StackValue CopyFrom(StackValue source)
	{
		// This happens before the check, so a rejected source still overwrites this state.
		base.bvj(source.bvi());
		if (source.bvh() == 24)
		{
			this.SetInner(((TaggedReference)source).GetInner());
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override StackValue Clone()
	{
		TaggedReference copy = new TaggedReference();
		copy.SetInner(this.GetInner());
		copy.bvj(this.bvi());
		return copy;
	}

	private StackValue inner;
}
