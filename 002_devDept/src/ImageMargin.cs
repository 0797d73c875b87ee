/// <summary>
/// The margin an image style keeps on each side, stored and read back as its number; None when
/// the side has no margin.
/// </summary>
internal enum ImageMargin
{
	None
}
