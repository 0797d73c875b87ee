/// <summary>
/// Byte enum starting at 1, so a zeroed value matches neither member.
/// </summary>
internal enum ColourMode : byte
{
	Coloured = 1,
	Uncoloured = 2
}
