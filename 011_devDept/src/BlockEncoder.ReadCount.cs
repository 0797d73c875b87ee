/// <summary>
/// The format version stored as a count, moved unchanged out of BlockEncoder.cs: TextUtilities
/// sets it.
/// </summary>
internal sealed partial class BlockEncoder
{
	public static uint ReadCount = 0u;
}
