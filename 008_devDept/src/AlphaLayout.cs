/// <summary>
/// Int-backed enum of seven layouts. None is 0, so it is also the default value.
/// </summary>
internal enum AlphaLayout : int
{
	None,
	A1B,
	A1A,
	A2B,
	A2A,
	A3B,
	A3A
}
