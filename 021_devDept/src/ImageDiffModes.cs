/// <summary>
/// How strictly ImageDiffer matches pixels; SetMode sets the channel tolerances for each value.
/// </summary>
internal enum DitherMode
{
	/// <summary>Zero tolerance: only equal channels match.</summary>
	Exact,
	/// <summary>Tolerance 16 per channel, brightness 16..240.</summary>
	Normal,
	/// <summary>Wider tolerances; pixels on edges are judged by luminance alone.</summary>
	Tolerant,
	/// <summary>Colours are ignored; pixels are compared by luminance.</summary>
	Luminance
}

/// <summary>
/// How ImageDiffer draws a differing pixel in the result image.
/// </summary>
internal enum BlendKind
{
	/// <summary>The tint colour as it is.</summary>
	Solid,
	/// <summary>The tint mixed half and half with the second image's pixel.</summary>
	Light,
	/// <summary>The tint with the colour distance as alpha.</summary>
	DifferenceAlpha,
	/// <summary>The second image's pixel mixed with the tint by the colour distance.</summary>
	Difference
}
