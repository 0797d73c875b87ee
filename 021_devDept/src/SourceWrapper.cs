/// <summary>
/// Wraps a ShapeSource as an IndexedArrayBase node whose Dimension, Shape and Strides come straight
/// from the source. CopyInto builds a copy with a copied source, the same name and tag, the given
/// parent, and each child copied recursively under it.
/// </summary>
internal sealed class SourceWrapper : IndexedArrayBase
{
	private ShapeSource source;

	public SourceWrapper(ShapeSource source)
	{
		this.source = source;
	}

	public override int Dimension
	{
		get { return source.Dimension; }
	}

	public override int[] Shape
	{
		get { return source.Shape; }
	}

	public override int[] Strides
	{
		get { return source.Strides; }
	}

	public override IndexedArrayBase CopyInto(IndexedArrayBase parent)
	{
		SourceWrapper copy = new SourceWrapper(source.Copy());
		copy.SetName(GetName());
		copy.SetTag(GetTag());
		copy.SetParent(parent);
		foreach (IndexedArrayBase child in GetChildren())
		{
			copy.AddChild(child.CopyInto(copy));
		}
		return copy;
	}

	public static SourceWrapper FromSource(EntitySnapshot snapshot)
	{
		return new SourceWrapper(ShapeSource.FromSnapshot(snapshot));
	}
}
