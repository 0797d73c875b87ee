/*
 * Keeps vertex floats and indices in CPU-side lists and writes them into one dynamic, CPU-writable
 * Direct3D 11 vertex buffer, plus an index buffer when indices exist, on each Draw. Capacities are
 * fixed at construction: maxVertices floats and maxIndices ints. Every Set and Update overload
 * ends in the eight-argument Update, which clears the lists and the per-chunk info, then calls
 * InnerAllocate and InnerSetVertices. Draw reads the chunk info in vertexBufferData to choose
 * between indexed drawing and a loop of plain draws per chunk.
 */
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Generic;

internal class ChunkedVertexBuffer : EntityDrawBuffer
{
    /// <summary>
    /// Capacity in floats, not vertices: the GPU buffer is created from new float[maxVertices], and
    /// the second constructor passes vb.Length here.
    /// </summary>
    private int maxVertices;
    private int maxIndices;

    #region Constructors

    public ChunkedVertexBuffer(SharpDX.Direct3D11.Device device, int maxVertices, int maxIndices)
    {
        vb = new List<List<float>>();
        ib = new List<List<int>>();

        // Create buffers resources
        vertexBuffer = new List<SharpDX.Direct3D11.Buffer>(
            new[] { SharpDX.Direct3D11.Buffer.Create<float>(device, SharpDX.Direct3D11.BindFlags.VertexBuffer, new float[maxVertices], 0, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0) });

        // No index buffer is created for zero indices; Draw only touches indexBuffer when a
        // chunk's startIndex is zero or more.
        if (maxIndices > 0)
        {
            indexBuffer = new List<SharpDX.Direct3D11.Buffer>(
                new[] { SharpDX.Direct3D11.Buffer.Create<int>(device, SharpDX.Direct3D11.BindFlags.IndexBuffer, new int[maxIndices], 0, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0) });
        }

        this.maxVertices = maxVertices;
        this.maxIndices = maxIndices;

        // Render a single vertex buffer
        vertexBufferData = new List<devDept.Graphics.vertexBufferData>();
        // Adds one entry with a single zero-count chunk so vertexBufferData is not empty after
        // construction.
        var meshVertexInfo = new devDept.Graphics.vertexBufferData();
        meshVertexInfo.SetVertexBuffer(SharpDX.Direct3D.PrimitiveTopology.Undefined);
        meshVertexInfo.nElementsPerChunk.Add(0);
        vertexBufferData.Add(meshVertexInfo);
    }

    /// <summary>
    /// Sizes both buffers exactly to the given arrays, then fills them. The dim argument lands in
    /// the verticesPerChunk parameter of Update, so a dim of 0 loads no data.
    /// </summary>
    public ChunkedVertexBuffer(SharpDX.Direct3D11.Device device, float[] vb, int[] ib, SharpDX.Direct3D.PrimitiveTopology pt, int dim) : this(device, vb.Length, ib != null ? ib.Length : 0)
    {
        Update(vb, 0, vb.Length, dim, ib, 0, ib != null ? ib.Length : 0, pt);
    }

    /// <summary>
    /// Returns the float capacity set at construction, not the number of values currently stored.
    /// </summary>
    public int GetVertexCount()
    {
        return maxVertices;
    }

    public int GetIndexCount()
    {
        return maxIndices;
    }

    #endregion

    #region Methods

    public void SetPoints2D(IList<Point2D> vb, SharpDX.Direct3D.PrimitiveTopology primitiveType, int verticesPerChunk)
    {
        Update(DXUtils.Vectorize(vb), primitiveType, verticesPerChunk);
    }

    public void SetPoints3D(IList<Point3D> vb, SharpDX.Direct3D.PrimitiveTopology primitiveType, int verticesPerChunk)
    {
        Update(DXUtils.Vectorize(vb), primitiveType, verticesPerChunk);
    }

    public void SetPointsRgb(IList<PointRGB> vb, SharpDX.Direct3D.PrimitiveTopology primitiveType, int verticesPerChunk)
    {
        Update(DXUtils.Vectorize(vb), primitiveType, verticesPerChunk);
    }

    public void Update(float[] vb, int startVertex, int length, SharpDX.Direct3D.PrimitiveTopology primitiveType, int verticesPerChunk)
    {
        Update(vb, startVertex, length, verticesPerChunk, null, 0, 0, primitiveType);
    }

    public void Update(float[] vb, SharpDX.Direct3D.PrimitiveTopology primitiveType, int verticesPerChunk)
    {
        Update(vb, 0, vb.Length, verticesPerChunk, null, 0, 0, primitiveType);
    }

    public void Update()
    {
        // The lists and the topology of vertexBufferData[0] are read into arguments before the
        // called Update runs ClearData, so the current data survives the clearing and is rebuilt
        // with this.dim.
        if (ib.Count > 0)
            Update(this.vb[0].ToArray(), 0, this.vb[0].Count, this.dim, this.ib[0].ToArray(), 0, this.ib[0].Count, this.vertexBufferData[0].GetVertexBuffer());
        else
            Update(this.vb[0].ToArray(), 0, this.vb[0].Count, this.dim, null, 0, 0, this.vertexBufferData[0].GetVertexBuffer());
    }

    public void Update(float[] vb, int startVertex, int length, int verticesPerChunk, int[] ib, int startIndex, int indexCount, SharpDX.Direct3D.PrimitiveTopology primitiveType)
    {
        // A zero chunk size returns before anything is cleared, so the previous data stays in
        // place; startVertex and startIndex are not used in this method.
        if (verticesPerChunk == 0)
            return;

        ClearData();
        vertexBufferData.Clear();

        InnerAllocate(maxVertices, length, verticesPerChunk);
        InnerSetVertices(vb, ib, primitiveType, verticesPerChunk, indexCount, true, 0);
    }

    /// <summary>
    /// Clears the lists of vertices and indices before setting a new set of vertices or indices.
    /// </summary>
    internal void ClearData()
    {
        this.vb.Clear();
        this.ib.Clear();
        this.dim = 0;
    }

    internal bool CanAppend(int vertsCount)
    {
        // Asking for more floats than the whole capacity throws; otherwise the result says whether
        // the floats still fit after vb[0]. With capacity 300 and 240 stored, 60 fits and 61 does
        // not.
        if (vertsCount > this.GetVertexCount())
        {
            throw new devDept.GraphicsException(ResourceStrings.GetString(984981263));
        }

        return (vb.Count == 0 || !(vb[0].Count + vertsCount > this.GetVertexCount()));
    }

    #endregion

    #region Methods : ISurface Members

    public override void Draw(D3DRenderContext renderContext, int chunk, uint? indexCount = null, uint? instanceCount = null)
    {
        if (vertexBufferData.Count == 0 || vb.Count == 0)
            return;

        renderContext.UpdateConstantBufferPerObject();

        BeforePrimitivesTopologySet(chunk);

        var d3dImContext = renderContext.ImmediateContext;
        // The chunk argument only selects the vertexBufferData entry whose topology and counts are
        // used.
        d3dImContext.InputAssembler.PrimitiveTopology = vertexBufferData[chunk].GetVertexBuffer();

        var vbInfo = vertexBufferData[chunk];

        d3dImContext.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(vertexBuffer[0], GetStride(), 0));

        SharpDX.DataStream mappedResource;

        if (vbInfo.startIndex >= 0)
        {
            // Indexed path: the index list must fit the index buffer allocated at construction.
            if (ib[0].Count > maxIndices)
            {
                throw new devDept.GraphicsException(ResourceStrings.GetString(984981287));
            }

            // Copy vertices to vertex buffer
            d3dImContext.MapSubresource(vertexBuffer[0], SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out mappedResource);
            mappedResource.WriteRange<float>(vb[0].ToArray(), vbInfo.startVertex, vb[0].Count);        // Use startVertex as offset for writing
            d3dImContext.UnmapSubresource(vertexBuffer[0], 0);

            // copy indices to index buffer
            d3dImContext.MapSubresource(indexBuffer[0], SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out mappedResource);
            mappedResource.WriteRange<int>(ib[0].ToArray(), vbInfo.startIndex, ib[0].Count);       // use startIndex as offset for writing
            d3dImContext.UnmapSubresource(indexBuffer[0], 0);

            d3dImContext.InputAssembler.SetIndexBuffer(indexBuffer[0], SharpDX.DXGI.Format.R32_UInt, 0);


            // The first chunk's element count is the index count, startIndex is the first index,
            // and startVertex is added to each index.
            d3dImContext.DrawIndexed(vbInfo.nElementsPerChunk[0], vbInfo.startIndex, vbInfo.startVertex);

        }
        else
        {
            // Non-indexed path: each chunk from firstChunk to lastChunk is written into the same
            // vertex buffer and drawn before the next chunk is written. Mapping with WriteDiscard
            // gives fresh buffer memory each time, so an already queued draw keeps its data.
            for (int i = vbInfo.firstChunk; i <= vbInfo.lastChunk; i++)
            {
                // Copy vertices to vertex buffer
                d3dImContext.MapSubresource(vertexBuffer[0], SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out mappedResource);
                mappedResource.WriteRange<float>(vb[i].ToArray(), i == 0 ? vbInfo.startVertex : 0, vb[i].Count);      // Use startVertex as offset for writing
                d3dImContext.UnmapSubresource(vertexBuffer[0], 0);

                // Only chunk 0 starts at startVertex; later chunks start at vertex 0 of the
                // freshly written buffer.
                d3dImContext.Draw(vbInfo.nElementsPerChunk[i], i == 0 ? vbInfo.startVertex : 0);
            }
        }
    }
    #endregion
}
