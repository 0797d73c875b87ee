/*
 * Holds two public lists, one of Link2 values and one of Arc2 values.
 */
using System.Collections.Generic;

internal sealed class ContourLists
{
	public List<Link2> Segments = new List<Link2>();

	public List<Arc2> Arcs = new List<Arc2>();
}
