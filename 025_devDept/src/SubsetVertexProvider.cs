/*
 * Gathers vertex, normal and color values for a chosen list of vertex indices from larger shared
 * sources. Each getter copies three consecutive entries per index, in index order. Normals and
 * colors return null when their source is absent.
 */
using System.Collections.Generic;

internal sealed class SubsetVertexProvider
{
	private wp vertexSource;

	private ahs normalSource;

	private akj colorSource;

	private IList<int> indices;

	public SubsetVertexProvider(wp vertices, ahs normals, BitLayout layout, akj colors, IList<int> indices)
	{
		vertexSource = vertices;
		normalSource = normals;
		colorSource = colors;
		this.indices = indices;
	}

	public IList<double> GetVertices()
	{
		var source = vertexSource.GetVertices();
		IList<double> result = new List<double>();
		foreach (var index in indices)
		{
			// Index i reads entries 3i to 3i+2, so index 2 copies source[6], source[7] and
			// source[8]. A repeated index copies the same triple again.
			result.Add(source[(index * 3)]);
			result.Add(source[(index * 3) + 1]);
			result.Add(source[(index * 3) + 2]);
		}

		return result;
	}

	/// <summary>
	/// Gives null when the provider was read without normals.
	/// </summary>
	public IList<double> GetNormals()
	{
		if (normalSource == null)
		{
			return null;
		}

		var source = normalSource.GetNormals();
		IList<double> result = new List<double>();
		foreach (var index in indices)
		{
			result.Add(source[(index * 3)]);
			result.Add(source[(index * 3) + 1]);
			result.Add(source[(index * 3) + 2]);
		}

		return result;
	}

	public IList<float> GetColors()
	{
		if (colorSource == null)
		{
			return null;
		}

		var source = colorSource.GetColors();
		IList<float> result = new List<float>();
		foreach (var index in indices)
		{
			result.Add(source[(index * 3)]);
			result.Add(source[(index * 3) + 1]);
			result.Add(source[(index * 3) + 2]);
		}

		return result;
	}

	/// <summary>
	/// Arguments are evaluated left to right, so the reader is consumed as vertices, normals,
	/// layout, colors and then indices, not in parameter order. A zero flag skips that part and
	/// passes null.
	/// </summary>
	public static SubsetVertexProvider ReadSubset(Reader reader, int hasLayout, int hasColors, int hasNormals) => new SubsetVertexProvider(wp.jji(reader),
		hasNormals != 0 ? ahs.mwk(reader) : null,
		hasLayout != 0 ? BitLayout.Read(reader) : null,
		hasColors != 0 ? akj.ofq(reader) : null,
		ValueDecoder.DecodeList(reader,
			FilterMode.Packed));
}
