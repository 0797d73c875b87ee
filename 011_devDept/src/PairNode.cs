/*
 * Holds two TaggedPlanePoint values and an integer index behind the IElementSource and
 * ICountedItem members. Count returns the stored index, and Total and Used return the Id of the
 * first and second point. GetPoint accepts only positions 0 and 1, and GetSubset always throws.
 */
using System;

internal sealed class PairNode : IElementSource, ICountedItem
{
	private TaggedPlanePoint first;

	private TaggedPlanePoint second;

	private int index;

	public PairNode(TaggedPlanePoint curve0, TaggedPlanePoint curve1)
		: this(curve0, curve1, 0)
	{
	}

	public PairNode(TaggedPlanePoint curve0, TaggedPlanePoint curve1, int indice)
	{
		this.first = curve0;
		this.second = curve1;
		this.index = indice;
	}

	public int Count()
	{
		return this.index;
	}

	public void SetIndex(int value)
	{
		this.index = value;
	}

	public int Total()
	{
		return this.first.Id;
	}

	public int Used()
	{
		return this.second.Id;
	}

	public TaggedPlanePoint GetPoint(int position)
	{
		switch (position)
		{
		case 0:
			return this.first;
		case 1:
			return this.second;
		default:
			throw new IndexOutOfRangeException();
		}
	}

	public IIndexedValues GetSubset(int position)
	{
		throw new NotSupportedException();
	}
}
