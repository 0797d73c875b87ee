/*
 * Transforms a list of CompositeBounds into a sequence of CompositeBounds.
 */
using System.Collections.Generic;

internal interface IRangeProcessor
{
	IEnumerable<CompositeBounds> Process(IReadOnlyList<CompositeBounds> items);
}
