/*
 * Two public, initially empty ResultBundle lists named inputs and outputs, with no other
 * behaviour.
 */
using System.Collections.Generic;

internal sealed class ItemCollections
{
	public List<ResultBundle> inputs = new List<ResultBundle>();
	public List<ResultBundle> outputs = new List<ResultBundle>();

	public ItemCollections()
	{
	}
}
