using System.Collections.Generic;

/// <summary>
/// Pairs a surface with the region it is split into; both are references and may be null when
/// default.
/// </summary>
internal struct ReferencePair
{
	public SplittableSurface Primary;
	public SplitRegion Secondary;
}
