/*
 * Groups a list of Contour items with a start offset, an end offset and a length.
 */
using System.Collections.Generic;

internal sealed class ContourRun
{
	public List<Contour> items = new List<Contour>();

	public uint startOffset;

	public uint endOffset;

	public uint length;
}
