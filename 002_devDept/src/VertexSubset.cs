/*
 * Extracts the vertex attributes for a chosen subset of vertices. For each index in the list, it
 * copies three consecutive components from the full position, normal or texture-coordinate buffer.
 * Output order follows the index list, so duplicate indexes yield duplicate entries. Normals and
 * texture coordinates may be absent, and then their getters return null. Create reads every buffer
 * from one source, in a fixed sequence.
 */
using System.Collections.Generic;

internal sealed class VertexSubset
{
    private PositionBuffer positions;
    private NormalBuffer normals;
    private TexCoordBuffer texCoords;
    private IList<int> indexes;

    public VertexSubset(PositionBuffer positions, NormalBuffer normals, ColorBuffer colors, TexCoordBuffer texCoords, IList<int> indexes)
    {
        this.positions = positions;
        this.normals = normals;
        this.texCoords = texCoords;
        this.indexes = indexes;
    }

    /// <summary>
    /// A new list is built on each call. For example, index 2 copies source elements 6, 7 and 8.
    /// </summary>
    public IList<double> GetPositions()
    {
        IList<double> list = positions.GetPositions();
        IList<double> list2 = new List<double>();

        foreach (int i in indexes)
        {
            list2.Add(list[i * 3]);
            list2.Add(list[i * 3 + 1]);
            list2.Add(list[i * 3 + 2]);
        }
        return list2;
    }

    public IList<double> GetNormals()
    {
        if (normals == null)
            return null;

        IList<double> list = normals.GetNormals();
        IList<double> list2 = new List<double>();

        foreach (int i in indexes)
        {
            list2.Add(list[i * 3]);
            list2.Add(list[i * 3 + 1]);
            list2.Add(list[i * 3 + 2]);
        }
        return list2;
    }

    public IList<float> GetTexCoords()
    {
        if (texCoords == null)
            return null;

        IList<float> list = texCoords.GetTexCoords();
        IList<float> list2 = new List<float>();

        foreach (int i in indexes)
        {
            // Texture coordinates are read with the same stride of three values per index as
            // positions and normals.
            list2.Add(list[i * 3]);
            list2.Add(list[i * 3 + 1]);
            list2.Add(list[i * 3 + 2]);
        }
        return list2;
    }

    public static VertexSubset Create(DataSource source, int hasColors, int hasTexCoords, int hasNormals)
    {
        // C# evaluates arguments left to right, so the source is read as positions, normals,
        // colors, texture coordinates, then indices; a flag of zero skips that buffer's read
        // entirely.
        return new VertexSubset(
            PositionBuffer.Read(source),
            hasNormals != 0 ? NormalBuffer.Read(source) : null,
            hasColors != 0 ? ColorBuffer.Read(source) : null,
            hasTexCoords != 0 ? TexCoordBuffer.Read(source) : null,
            ArrayReader.ReadIndices(source, ReadMode.Indices));
    }
}
