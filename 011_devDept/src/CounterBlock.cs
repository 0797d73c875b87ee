/// <summary>
/// Groups thirty-four long counters as public fields of one sealed class, so every reference to the
/// same instance reads and writes the same values. The class has no methods; a new instance starts
/// with every counter at zero, and callers update the fields directly.
/// </summary>
internal sealed class CounterBlock
{
	public long Counter1;

	public long Counter2;

	public long Counter3;

	public long Counter4;

	public long Counter5;

	public long Counter6;

	public long Counter7;

	public long Counter8;

	public long Counter9;

	public long Counter10;

	public long Counter11;

	public long Counter12;

	public long Counter13;

	public long Counter14;

	public long Counter15;

	public long Counter16;

	public long Counter17;

	public long Counter18;

	public long Counter19;

	public long Counter20;

	public long Counter21;

	public long Counter22;

	public long Counter23;

	public long Counter24;

	public long Counter25;

	public long Counter26;

	public long Counter27;

	public long Counter28;

	public long Counter29;

	public long Counter30;

	public long Counter31;

	public long Counter32;

	public long Counter33;

	public long Counter34;
}
