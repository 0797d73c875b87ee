/// <summary>
/// Groups three index vectors, a double vector and a Generation counter so they can be emptied
/// together; Apply fills Primary from a source starting at Primary's base offset.
/// </summary>
internal sealed class WorkBuffers
{
	public uint Generation;

	public UIntVector Primary = new UIntVector();

	public UIntVector Secondary = new UIntVector();

	public UIntVector Tertiary = new UIntVector();

	public IDoubleVector Values = new IDoubleVector();

	public UIntVector GetPrimary()
	{
		return this.Primary;
	}

	public UIntVector GetSecondary()
	{
		return this.Secondary;
	}

	public IDoubleVector GetValues()
	{
		return this.Values;
	}

	/// <summary>
	/// Reset and Clear both zero Generation; they differ only in which method they call on each
	/// vector.
	/// </summary>
	public void Reset()
	{
		this.Generation = 0u;
		this.Primary.Clear();
		this.Secondary.Clear();
		this.Tertiary.Clear();
		this.Values.Clear();
	}

	public void Clear()
	{
		this.Generation = 0u;
		this.Primary.Reset();
		this.Secondary.Reset();
		this.Tertiary.Reset();
		this.Values.Reset();
	}

	public void SetPrimaryValue(uint itemCount)
	{
		this.Primary.Append(itemCount);
	}

	public void Apply(uint itemCount, uint stride, UIntVector coordsSource)
	{
		ArrayFiller.Fill(itemCount, stride, coordsSource, this.Primary.GetBaseOffset(), this.Primary);
	}
}
