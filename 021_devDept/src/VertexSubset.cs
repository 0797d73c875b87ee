/*
 * Gathers positions, normals and colors for a chosen list of vertex indices, with three
 * consecutive values per vertex in every array. Create reads the parts from one snapshot in
 * argument order, which C# evaluates left to right. It reads points first, then normals, layer and
 * colors only when their flags are nonzero, and finally the indices.
 */
using System.Collections.Generic;

internal sealed class VertexSubset
{
	private InterleavedValues points;
	private PointSetBuilder normals;
	private CoordinateScaler colors;
	private IList<int> indices;

	public VertexSubset(InterleavedValues points, PointSetBuilder normals, MeshLayer layer, CoordinateScaler colors, IList<int> indices)
	{
		this.points = points;
		this.normals = normals;
		this.colors = colors;
		this.indices = indices;
	}

	public IList<double> GetSelectedPoints()
	{
		IList<double> source = points.Interleave();
		IList<double> result = new List<double>();
		// Index i selects source elements 3i to 3i+2, so index 2 copies elements 6, 7 and 8.
		// Duplicate indices repeat a vertex, and Interleave is called again on every call.
		foreach (int index in indices)
		{
			result.Add(source[index * 3]);
			result.Add(source[index * 3 + 1]);
			result.Add(source[index * 3 + 2]);
		}
		return result;
	}

	public IList<double> GetSelectedNormals()
	{
		// Normals are optional; without them the result is null rather than an empty list.
		if (normals == null)
			return null;

		IList<double> source = normals.GetValues();
		IList<double> result = new List<double>();
		foreach (int index in indices)
		{
			result.Add(source[index * 3]);
			result.Add(source[index * 3 + 1]);
			result.Add(source[index * 3 + 2]);
		}
		return result;
	}

	public IList<float> GetSelectedColors()
	{
		if (colors == null)
		{
			return null;
		}
		// Colors come back from the scaler as floats and are picked with the same stride of 3 as
		// the positions.
		IList<float> source = colors.BuildScaledPoints();
		IList<float> result = new List<float>();
		foreach (int index in indices)
		{
			result.Add(source[index * 3]);
			result.Add(source[index * 3 + 1]);
			result.Add(source[index * 3 + 2]);
		}
		return result;
	}

	public static VertexSubset Create(EntitySnapshot snapshot, int hasLayer, int hasColors, int hasNormals)
	{
		return new VertexSubset(
			InterleavedValues.Create(snapshot),
			hasNormals != 0 ? PointSetBuilder.Read(snapshot) : null,
			hasLayer != 0 ? MeshLayer.Read(snapshot) : null,
			hasColors != 0 ? CoordinateScaler.Read(snapshot) : null,
			SequenceDecoder.DecodeValues(snapshot, ElementKind2.Indices));
	}
}
