/*
 * Holds two lists of Contour objects, both empty when created.
 */
using System.Collections.Generic;

internal sealed class ElementBuckets
{
	public List<Contour> FirstList = new List<Contour>();
	public List<Contour> SecondList = new List<Contour>();

	public ElementBuckets()
	{
	}
}
