/*
 * Holds a byte payload, a ushort index list, Vertex2 vertices, a Box header and a validity flag,
 * and its operations return new instances. Clone deep-copies the three arrays, Transform appends
 * another state's vertices and rebased indices, and Create passes every vertex through nau and
 * nav. Create keeps the validity flag, while Clone and Transform mark their result invalid.
 * Instances made by Transform or Create share arrays with their source, so changing an array
 * returned by a getter affects every instance that holds it.
 */
using System;

internal sealed class SubstitutionRule : IGraphicsState, IModelTransformer, IInstanceFactory
{
    private readonly Box header;
    private readonly byte[] bytes;
    private readonly ushort[] indices;
    private readonly Vertex2[] vertices;
    private readonly bool valid;

    public SubstitutionRule(bool valid, byte[] bytes, ushort[] indices, Vertex2[] vertices, Box header)
    {
        this.valid = valid;
        this.bytes = bytes;
        this.indices = indices;
        this.vertices = vertices;
        this.header = header;
    }

    public Box GetHeader()
    {
        return this.header;
    }

    public byte[] GetBytes()
    {
        return this.bytes;
    }

    public ushort[] GetIndices()
    {
        return this.indices;
    }

    public Vertex2[] GetVertices()
    {
        return this.vertices;
    }

    public bool IsValid()
    {
        return this.valid;
    }

    /// <summary>
    /// An instance with no vertices counts as dirty, so CreateEmpty's result is both valid and
    /// dirty.
    /// </summary>
    public bool IsDirty()
    {
        return this.GetVertices().Length == 0;
    }

    public static IGraphicsState CreateEmpty(Box header)
    {
        return new SubstitutionRule(true, new byte[0], new ushort[0], new Vertex2[0], header);
    }

    public IGraphicsState Clone()
    {
        byte[] array = new byte[this.GetBytes().Length];
        Array.Copy(this.GetBytes(), array, this.GetBytes().Length);
        ushort[] array2 = new ushort[this.GetIndices().Length];
        Array.Copy(this.GetIndices(), array2, this.GetIndices().Length);
        Vertex2[] array3 = new Vertex2[this.GetVertices().Length];
        Array.Copy(this.GetVertices(), array3, this.GetVertices().Length);
        return new SubstitutionRule(false, array, array2, array3, this.GetHeader());
    }

    public IGraphicsState Transform(IGraphicsState other)
    {
        // The bytes and header stay this instance's, and those of other are dropped.
        Vertex2[] newVertices = this.MergeVertices(other);
        ushort[] newIndices = this.MergeIndices(other);
        return new SubstitutionRule(false, this.GetBytes(), newIndices, newVertices, this.GetHeader());
    }

    private Vertex2[] MergeVertices(IGraphicsState other)
    {
        Vertex2[] array = new Vertex2[this.GetVertices().Length + other.GetVertices().Length];
        for (int i = 0; i < this.GetVertices().Length; i++)
        {
            array[i] = this.GetVertices()[i];
        }
        for (int j = 0; j < other.GetVertices().Length; j++)
        {
            array[j + this.GetVertices().Length] = other.GetVertices()[j];
        }
        return array;
    }

    private ushort[] MergeIndices(IGraphicsState other)
    {
        // The other outline's indices are shifted by this one's vertex count, so if this holds
        // 3 vertices the other's 0 becomes 3, matching the order used by MergeVertices.
        int num = this.GetVertices().Length;
        ushort[] array = new ushort[this.GetIndices().Length + other.GetIndices().Length];
        for (int i = 0; i < this.GetIndices().Length; i++)
        {
            array[i] = this.GetIndices()[i];
        }
        for (int j = 0; j < other.GetIndices().Length; j++)
        {
            // The sum is cast back to ushort, so a shifted index above 65535 wraps around.
            array[j + this.GetIndices().Length] = (ushort)(other.GetIndices()[j] + num);
        }
        return array;
    }

    public IGraphicsState Create(amp mapping)
    {
        Vertex2[] array = new Vertex2[this.GetVertices().Length];
        // Each vertex's two components are widened to int, passed through nau and then nav, and
        // cast back to short, while pnq is carried over unchanged. Each index is written exactly
        // once, so the loop direction does not affect the result.
        for (int i = this.GetVertices().Length - 1; i >= 0; i--)
        {
            Vertex2 vertex = this.GetVertices()[i];
            Coordinate coordinate = mapping.nau(new Coordinate((int)vertex.pno(), (int)vertex.pnp()));
            coordinate = mapping.nav(coordinate);
            array[i] = new Vertex2((short)coordinate.xki(), (short)coordinate.xkj(), vertex.pnq());
        }
        return new SubstitutionRule(this.IsValid(), this.GetBytes(), this.GetIndices(), array, this.GetHeader());
    }

    public override string ToString()
    {
        // The text combines the validity label, two header values and the vertex count.
        string text = (this.IsValid() ? StringResolver.GetString(-436589999) : StringResolver.GetString(-436587380));
        string text2 = string.Format(StringResolver.GetString(-436570693), new object[]
        {
            text,
            this.GetHeader().tii(),
            this.GetHeader().tij(),
            this.GetVertices().Length
        });
        return text2;
    }
}
