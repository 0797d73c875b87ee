/// <summary>
/// Pairs a ShapeCore with two float arrays and passes dimension, size and offset queries straight
/// to the shape. DeepCopy clones the shape, the arrays and, recursively, every child under the new
/// copy.
/// </summary>
internal sealed class ShapeWrapper : IndexedArrayBase
{
	private ShapeCore shape;
	private float[] values;
	private float[] vector;

	public ShapeWrapper(ShapeCore shape, float[] values, float[] vector)
	{
		this.shape = shape;
		this.values = values;
		this.vector = vector;
	}

	public override int GetDimension()
	{
		return shape.GetDimension();
	}

	public override int[] GetSizes()
	{
		return shape.GetSizes();
	}

	public override int[] GetOffsets()
	{
		return shape.GetOffsets();
	}

	public override IndexedArrayBase DeepCopy(IndexedArrayBase parent)
	{
		ShapeWrapper copy = new ShapeWrapper(shape.DeepCopy(), DataConversion.CloneArray(values), DataConversion.CloneArray(vector));
		copy.SetName(GetName());
		copy.SetFlags(GetFlags());
		copy.SetParent(parent);

		foreach (IndexedArrayBase child in GetChildren())
			copy.AddChild(child.DeepCopy(copy));

		return copy;
	}

	public static ShapeWrapper FromShape(EntitySnapshot snapshot)
	{
		ByteBuffer buffer = snapshot.GetSource();
		// Arguments evaluate left to right, so ShapeCore.FromSnapshot runs first, then the float
		// array is read from the buffer, then the vector.
		return new ShapeWrapper(ShapeCore.FromSnapshot(snapshot), buffer.ReadFloatArray(), buffer.ReadVector3());
	}
}
