/// <summary>
/// Characters of the STEP exchange structure that the block parser looks for.
/// </summary>
internal static class Constant
{
	/// <summary>Opens a block's argument list.</summary>
	internal const char BlockSatrt = '(';
}
