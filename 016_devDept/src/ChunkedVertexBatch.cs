/*
 * Keeps all geometry in one dynamic GPU vertex buffer and an optional dynamic index buffer, both
 * sized at construction, while the inherited CPU-side float and index lists hold the actual data.
 * Each UpdateVertices call wipes the lists and sections, recomputes the layout and refills them
 * through AddChunked. Render then copies the lists into the GPU buffers with WriteDiscard on every
 * draw. Because one GPU buffer backs every chunk list, a non-indexed section spread over several
 * lists is uploaded and drawn one list at a time. Rebuild replays the stored first list through
 * the same path.
 */
using System.Collections.Generic;
using System.Linq;
using devDept;
using devDept.Geometry;
using devDept.Graphics;
using SharpDX.Direct3D11;

using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using D3DRenderContext = devDept.Graphics.D3DRenderContext;
using Format = SharpDX.DXGI.Format;

class ChunkedVertexBatch : VertexBatchBase {

    /// <summary>
    /// Capacities of the two GPU buffers in elements: _maxVertices counts floats in the vertex
    /// buffer and _maxIndices counts ints in the index buffer, zero when no index buffer was
    /// created.
    /// </summary>
    readonly int _maxVertices;
    readonly int _maxIndices;

    /// <summary>
    /// maxVertices sizes the vertex buffer in floats, not vertices; a maxIndices of zero or less
    /// skips the index buffer and leaves indexBuffers unset.
    /// </summary>
    public ChunkedVertexBatch(Device device, int maxVertices, int maxIndices) {
        vertexData = new List<List<float>>();
        indexData = new List<List<int>>();
        vertexBuffers = new List<Buffer>() { Buffer.Create( device, BindFlags.VertexBuffer, new float[maxVertices], 0, ResourceUsage.Dynamic, CpuAccessFlags.Write, 0, 0)};

        //create index buffer if requested
        if (maxIndices > 0)
            indexBuffers = new List<Buffer>() { Buffer.Create(device, BindFlags.IndexBuffer, new int[maxIndices], 0, ResourceUsage.Dynamic, CpuAccessFlags.Write, 0, 0)};

        _maxVertices = maxVertices;
        _maxIndices = maxIndices;

        chunks = new List<vertexBufferData>();

        {
            // A placeholder section with Undefined topology and a single zero count exists until
            // the first UpdateVertices clears it; Render returns early while vertexData is empty,
            // so the placeholder is never drawn.
            vertexBufferData temp = new vertexBufferData();
            temp.jbg(SharpDX.Direct3D.PrimitiveTopology.Undefined);
            temp.nElementsPerChunk.Add(0);
            chunks.Add(temp);
        }
    }

    /// <summary>
    /// Sizes both buffers to exactly the given arrays and fills them at once; the stride argument
    /// is passed on to UpdateVertices as its vertex count.
    /// </summary>
    public ChunkedVertexBatch(Device device, float[] vertexData, int[] indexData, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride)
        : this(device, vertexData.Length, indexData != null ? indexData.Length : 0) {
        UpdateVertices(vertexData, 0, vertexData.Length, stride, indexData, 0, indexData != null ? indexData.Length : 0, primitiveTopology);
    }

    public int GetVertexCapacity()
    {
	    return (_maxVertices);
    }

    public int GetIndexCapacity()
    {
	    return (_maxIndices);
    }

    /// <summary>
    /// Each setter flattens the points into floats through a DXUtils helper and replaces all
    /// current contents.
    /// </summary>
    public void SetPoints2D(IList<devDept.Geometry.Point2D> vertexData, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride) {
        UpdateVertices(DXUtils.ivb(vertexData), primitiveTopology, stride);
    }
    public void SetPoints3D(IList<devDept.Geometry.Point3D> vertexData, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride) {
        UpdateVertices(DXUtils.ivc(vertexData), primitiveTopology, stride);
    }
    public void SetPointsRgb(IList<devDept.Geometry.PointRGB> vertexData, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride) {
        UpdateVertices(DXUtils.ivd(vertexData), primitiveTopology, stride);
    }

    public void UpdateVertices(float[] vertexData, int index, int count, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride) {
        UpdateVertices(vertexData, index, count, stride, null, 0, 0, primitiveTopology);
    }

    /// <summary>
    /// Here stride acts as the vertex count: UpdateLayout takes floats per vertex as count /
    /// stride, so 300 floats with stride 100 give 3 floats, 12 bytes per vertex and a per-list
    /// limit of _maxVertices / 3.
    /// </summary>
    public void UpdateVertices(float[] vertexData, int index, int count, int stride, int[] indexData, int indicesIndex, int indicesCount, SharpDX.Direct3D.PrimitiveTopology primitiveTopology) {
        // A zero stride would divide by zero in UpdateLayout, so such a call leaves the batch
        // unchanged.
        if (stride == 0)
            return;

        ClearData();
        chunks.Clear();
        this.UpdateLayout(_maxVertices, count, stride);

        // Index 0 together with the emptied lists makes AddChunked start a fresh first list and
        // open a new section.
        AddChunked(vertexData, indexData, primitiveTopology, stride, indicesCount, true, 0);
    }
    public void UpdateVertices(float[] vertexData, SharpDX.Direct3D.PrimitiveTopology primitiveTopology, int stride) {
        UpdateVertices(vertexData, 0, vertexData.Length, stride, null, 0, 0, primitiveTopology);
    }

    public void Rebuild() {

        // The ToArray snapshots are taken before UpdateVertices clears the lists, so the data
        // survives the reset; usedVertices serves as the vertex count and the first section
        // supplies the topology.
        if (indexData.Count > 0)
            UpdateVertices((vertexData[0]).ToArray(), 0, (vertexData[0]).Count, usedVertices, (indexData[0]).ToArray(), 0, (indexData[0]).Count, chunks[0].jbf());
        else
            UpdateVertices((vertexData[0]).ToArray(), 0, (vertexData[0]).Count, usedVertices, null, 0, 0, chunks[0].jbf());
    }

    internal void ClearData() {
        vertexData.Clear();
        indexData.Clear();
        usedVertices = 0;
    }

    /// <summary>
    /// Requests larger than the whole capacity throw. Otherwise an empty batch has room, and a
    /// filled one has room while the first list's float count plus numVertices stays within
    /// capacity: with capacity 1000 and 900 stored, 100 fits but 101 does not.
    /// </summary>
    internal bool HasRoomFor(int numVertices) {
        if (numVertices > GetVertexCapacity())
            throw new GraphicsException(ResourceStrings.GetString(-538779));

        return vertexData.Count == 0 || !(vertexData[0].Count + numVertices > GetVertexCapacity());
    }

    public override void Render(D3DRenderContext d3dRenderContext, int chunk, uint? indexStart = null, uint? nElementsPerChunk = null) {
        if (chunks.Count == 0 || vertexData.Count == 0)
            return;        

        d3dRenderContext.UpdateConstantBufferPerObject();
        SetCurrentBatch(chunk);
        
        var context = d3dRenderContext.iqq;

        context.InputAssembler.PrimitiveTopology = chunks[chunk].jbf();

        var currentbuffer = chunks[chunk];

        // Every list shares vertexBuffers[0], so both paths use the same binding.
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffers[0], GetVertexStride(), 0));
        
        // A non-negative startIndex marks an indexed section; an index list longer than the index
        // buffer throws a GraphicsException before anything is uploaded.
        if (currentbuffer.startIndex >= 0) {
            if (indexData[0].Count > _maxIndices)
                throw new GraphicsException(ResourceStrings.GetString(-538691));

            // WriteDiscard drops the previous buffer contents, so the whole list is rewritten
            // before every draw.
            context.MapSubresource(vertexBuffers[0], MapMode.WriteDiscard, MapFlags.None, out var stream);
            stream.WriteRange((vertexData[0]).ToArray(), currentbuffer.startVertex, vertexData[0].Count);
            context.UnmapSubresource(vertexBuffers[0], 0);

            context.MapSubresource(indexBuffers[0], MapMode.WriteDiscard, MapFlags.None, out stream);
            stream.WriteRange((indexData[0]).ToArray(), currentbuffer.startIndex, indexData[0].Count);
            context.UnmapSubresource(indexBuffers[0], 0);

            context.InputAssembler.SetIndexBuffer(indexBuffers[0], Format.R32_UInt, 0);

            // The section's first count is the index count, and startVertex is added to each
            // index.
            context.DrawIndexed(currentbuffer.nElementsPerChunk[0], currentbuffer.startIndex, currentbuffer.startVertex);

        }
        else {
            // Lists are uploaded into the same buffer and drawn one after another; only the first
            // list is offset by startVertex.
            for (int i = currentbuffer.firstChunk; i <= currentbuffer.lastChunk; i++) {
                context.MapSubresource(vertexBuffers[0], MapMode.WriteDiscard, MapFlags.None, out var stream);
                stream.WriteRange((vertexData[i]).ToArray(), (i == 0 ? currentbuffer.startVertex : 0), vertexData[i].Count);
                context.UnmapSubresource(vertexBuffers[0], 0);
                context.Draw(currentbuffer.nElementsPerChunk[i], (i == 0 ? currentbuffer.startVertex : 0));
            }
        }
    }
}
