/// <summary>
/// Three node slots and a count. Reset and CopyFrom reuse the existing Slots array instead of
/// replacing it.
/// </summary>
internal sealed class Triangle3
{
	/// <summary>
	/// The indices to the nodes
	/// </summary>
	public int[] Slots;
	/// <summary>
	/// The associated count value.
	/// </summary>
	public int Count;

	/// <summary>
	/// Constructor.
	/// </summary>
	public Triangle3()
	{
		this.Slots = new int[3];
		this.Count = 0;
	}

	/// <summary>
	/// Copies the values of another instance.
	/// </summary>
	/// <param name="input"></param>
	public void CopyFrom(Triangle3 input)
	{
		this.Count = input.Count;
		// Both arrays hold three entries from the constructor, so as long as neither Slots is
		// replaced, every slot is copied.
		for (int i = 0; i < input.Slots.Length; ++i)
		{
			this.Slots[i] = input.Slots[i];
		}
	}

	/// <summary>
	/// Clears all values to zero.
	/// </summary>
	public void Reset()
	{
		this.Count = 0;
		for (int i = 0; i < Slots.Length; ++i)
		{
			this.Slots[i] = 0;
		}
	}
}
