/*
 * Sorts output segments into six shape lists, points through hexahedra; the constructor creates
 * every list empty so callers can add to any of them without null checks.
 */
using System.Collections.Generic;

internal sealed class ElementGroups
{
	public List<OutputSegment> Points;
	public List<OutputSegment> Lines;
	public List<OutputSegment> Triangles;
	public List<OutputSegment> Quads;
	public List<OutputSegment> Tetrahedra;

	public List<OutputSegment> Hexahedra;

	public ElementGroups()
	{
		Points = new List<OutputSegment>();
		Lines = new List<OutputSegment>();
		Triangles = new List<OutputSegment>();
		Quads = new List<OutputSegment>();
		Tetrahedra = new List<OutputSegment>();
		Hexahedra = new List<OutputSegment>();
	}
}
