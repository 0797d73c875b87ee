/// <summary>
/// How strictly ImageDiffer compares pixel colours (its SetMode sets the channel tolerances of each).
/// </summary>
internal enum DitherMode
{
	Exact,
	Less,
	Normal,
	Tolerant,
	Luminance
}

/// <summary>
/// How ImageDiffer marks a differing pixel in the result image.
/// </summary>
internal enum BlendKind
{
	Solid,
	Light,
	Difference,
	DifferenceAlpha
}
