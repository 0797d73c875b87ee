/*
 * Reads a parameter block into a normalizer and rescales integer grid values into float
 * coordinates. Read takes, in stream order, a ValueSet, two aligned bytes and a mode byte. It then
 * reads either one packed index list (mode 0) or four integer lists (mode 1); any other mode
 * throws ArgumentException. The constructor keeps the ValueSet and the three axis lists, and those
 * lists are non-null only when the mode was 1. GetPoints maps each axis list linearly into the
 * range the ValueSet gives for that axis, then interleaves the results as x, y, z triples.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CoordinateNormalizer
{
	private ValueSet values;
	private IList<int> xValues;
	private IList<int> yValues;
	private IList<int> zValues;

	public CoordinateNormalizer(ValueSet values, int first, int second, IList<int> xValues, IList<int> yValues, IList<int> zValues, IList<int> extraValues, IList<int> packedValues)
	{
		this.values = values;
		this.xValues = xValues;
		this.yValues = yValues;
		this.zValues = zValues;
	}

	public IList<float> GetPoints()
	{
		// Index 0 of each range is the target for the smallest value and index 1 the target for
		// the largest, so a range whose second entry is lower reverses the order of the axis.
		float[] xRange = values.GetFirstCoords();
		float xSpan = xRange[1] - xRange[0];
		float xMin = xValues.Min();
		float xMax = xValues.Max();
		// Maps the smallest integer to the low end of the range and the largest to the high end;
		// e.g. values 0..10 with range 2..4 give scale 0.2 and offset 2. Equal values give scale 0,
		// and empty lists throw in Min.
		float xScale = xMax == xMin ? 0f : xSpan / (xMax - xMin);
		float xOffset = xRange[0] - xScale * xMin;

		float[] yRange = values.GetSecondCoords();
		float ySpan = yRange[1] - yRange[0];
		float yMin = yValues.Min();
		float yMax = yValues.Max();
		float yScale = yMax == yMin ? 0f : ySpan / (yMax - yMin);
		float yOffset = yRange[0] - yScale * yMin;

		float[] zRange = values.GetThirdCoords();
		float zSpan = zRange[1] - zRange[0];
		float zMin = zValues.Min();
		float zMax = zValues.Max();
		float zScale = zMax == zMin ? 0f : zSpan / (zMax - zMin);
		float zOffset = zRange[0] - zScale * zMin;

		IList<float> xs = new List<float>();
		for (int i = 0; i < xValues.Count; i++)
			xs.Add(xScale * xValues[i] + xOffset);

		IList<float> ys = new List<float>();
		for (int i = 0; i < yValues.Count; i++)
			ys.Add(yScale * yValues[i] + yOffset);

		IList<float> zs = new List<float>();
		for (int i = 0; i < zValues.Count; i++)
			zs.Add(zScale * zValues[i] + zOffset);

		// The loop count comes from xValues, so yValues and zValues need at least as many entries;
		// two input points give six floats, x0 y0 z0 x1 y1 z1.
		IList<float> points = new List<float>();
		for (int i = 0; i < xValues.Count; i++)
		{
			points.Add(xs[i]);
			points.Add(ys[i]);
			points.Add(zs[i]);
		}

		return points;
	}

	public static CoordinateNormalizer Read(ParameterBlock block)
	{
		ByteBuffer buffer = block.GetSource();
		ValueSet values = ValueSet.Read(block);
		// These three bytes follow the ValueSet directly, and their order must match the stream,
		// because every later read continues from the same buffer position.
		int first = buffer.ReadAlignedByte();
		int second = buffer.ReadAlignedByte();
		int mode = buffer.ReadAlignedByte();

		if (mode != 0 && mode != 1)
			throw new ArgumentException(StringResources.GetString(923152351) + mode.ToString());

		IList<int> xValues = null;
		IList<int> yValues = null;
		IList<int> zValues = null;
		IList<int> extraValues = null;
		IList<int> packedValues = null;

		// The mode chooses which index lists follow, so only the branch that was taken consumes
		// bytes from the block.
		if (mode == 0)
		{
			packedValues = IndexReader.ReadMaskedIndices(block, ElementKind.Packed);
		}
		else
		{
			xValues = IndexReader.ReadMaskedIndices(block, ElementKind.Integer);
			yValues = IndexReader.ReadMaskedIndices(block, ElementKind.Integer);
			zValues = IndexReader.ReadMaskedIndices(block, ElementKind.Integer);
			extraValues = IndexReader.ReadMaskedIndices(block, ElementKind.Integer);
		}

		return new CoordinateNormalizer(values, first, second, xValues, yValues, zValues, extraValues, packedValues);
	}
}
