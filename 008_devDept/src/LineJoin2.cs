/// <summary>
/// Int enum: Miter 0, Round 1, Bevel 2, so a default value is Miter.
/// </summary>
internal enum LineJoin2 : int
{
	Miter,
	Round,
	Bevel
}
