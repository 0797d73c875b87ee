/// <summary>
/// Groups thirty-four public 64-bit integer fields, Counter01 through Counter34, in one reference
/// type with no methods or logic, so any code holding an instance reads and writes them directly;
/// every field starts at zero when an instance is created.
/// </summary>
internal sealed class CounterBlock
{
	// fields
	public long Counter01;

	public long Counter02;

	public long Counter03;

	public long Counter04;

	public long Counter05;

	public long Counter06;

	public long Counter07;

	public long Counter08;

	public long Counter09;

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
