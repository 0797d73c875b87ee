/// <summary>
/// The kind of curve a value source samples: a straight segment (the default) or a circular arc.
/// </summary>
internal enum DistributionKind
{
	Line,
	Arc,
}
