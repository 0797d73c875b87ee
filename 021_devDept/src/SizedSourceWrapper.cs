/// <summary>
/// Wraps a ShapeSource as an IndexedArrayBase, passing Dimension, Shape and Strides straight
/// through. It also stores a size and a count. FromSourceWithSize reads these from the snapshot's
/// buffer after the source, in argument order. CopyInto copies the source and copies each child
/// recursively under the new wrapper.
/// </summary>
internal sealed class SizedSourceWrapper : IndexedArrayBase
{
	private ShapeSource source;
	private int size;
	private int count;

	public SizedSourceWrapper(ShapeSource source, int size, int count)
	{
		this.source = source;
		this.size = size;
		this.count = count;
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
		SizedSourceWrapper copy = new SizedSourceWrapper(source.Copy(), size, count);
		copy.SetName(GetName());
		copy.SetTag(GetTag());
		copy.SetParent(parent);
		foreach (IndexedArrayBase child in GetChildren())
		{
			copy.AddChild(child.CopyInto(copy));
		}
		return copy;
	}

	public static SizedSourceWrapper FromSourceWithSize(EntitySnapshot snapshot)
	{
		ByteBuffer buffer = snapshot.GetSource();
		return new SizedSourceWrapper(ShapeSource.FromSnapshot(snapshot), buffer.ReadUShortCount(), buffer.ReadCount());
	}
}
