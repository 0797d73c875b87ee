/*
 * Carries one hidden-line wire segment: the base output segment plus a line type, four offsets and
 * three display flags. The first public constructor gives every new wire the next id from a static
 * counter. The copy constructor instead keeps the source's id and settings and only swaps the
 * vertex array.
 */
using System.Collections.Generic;

internal sealed class HiddenLinesWire : OutputSegment
{
	/// <summary>
	/// Shared by all instances and incremented once per call of the first public constructor;
	/// nothing here resets it.
	/// </summary>
	private static int nextId;

	public bool showHiddenEdges;

	public bool showSilhouette;

	public bool showBackEdges;

	public devDept.Eyeshot.HiddenLinesViewSettings.lineType LineType;

	public int offsetOne;

	public int offsetTwo;

	public int offsetThree;

	public int offsetFour;

	public List<double[]> Segments;

	public HiddenLinesWire(double[] vertices, devDept.Eyeshot.HiddenLinesViewSettings.lineType lineType, devDept.Eyeshot.Environment.GfxAttributesWire attributes, devDept.Eyeshot.AssemblyLeaf leaf, int offsetOne, int offsetTwo, int offsetThree, int offsetFour, int groupIndex, bool flag, bool showHiddenEdges = false, bool showSilhouette = false)
		: this(vertices, nextId++, lineType, attributes, leaf, offsetOne, offsetTwo, offsetThree, offsetFour, groupIndex, flag, false, showHiddenEdges, showSilhouette)
	{
	}

	/// <summary>
	/// Passes false for the base flag and keeps the source's showBackEdges, which the first public
	/// constructor always sets to false.
	/// </summary>
	public HiddenLinesWire(HiddenLinesWire source, double[] vertices)
		: this(vertices, source.xiu(), source.LineType, source.pun(), source.pul(), source.offsetOne, source.offsetTwo, source.offsetThree, source.offsetFour, source.puj(), false, source.showBackEdges, source.showHiddenEdges, source.showSilhouette)
	{
	}

	private HiddenLinesWire(double[] vertices, int id, devDept.Eyeshot.HiddenLinesViewSettings.lineType lineType, devDept.Eyeshot.Environment.GfxAttributesWire attributes, devDept.Eyeshot.AssemblyLeaf leaf, int offsetOne, int offsetTwo, int offsetThree, int offsetFour, int groupIndex, bool flag, bool showBackEdges, bool showHiddenEdges, bool showSilhouette)
		: base(vertices, attributes, id, leaf, groupIndex, flag)
	{
		this.offsetOne = offsetOne;
		this.offsetTwo = offsetTwo;
		this.offsetThree = offsetThree;
		this.offsetFour = offsetFour;
		LineType = lineType;
		this.showBackEdges = showBackEdges;
		this.showHiddenEdges = showHiddenEdges;
		this.showSilhouette = showSilhouette;
	}

	/// <summary>
	/// Sets only the last two offsets; every other field keeps its default.
	/// </summary>
	internal HiddenLinesWire(int offsetThree, int offsetFour)
	{
		this.offsetThree = offsetThree;
		this.offsetFour = offsetFour;
	}
}
