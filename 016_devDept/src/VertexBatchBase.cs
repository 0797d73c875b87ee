/*
 * Holds vertex data as a list of float lists, each becoming its own GPU vertex buffer. It also
 * keeps a list of sections (vertexBufferData) recording the topology, start vertex, start index,
 * range of lists covered and element count per list. AppendVertices and AddChunked fill the lists
 * and split non-indexed data at whole-primitive boundaries once a list reaches the per-list vertex
 * limit from UpdateLayout; SetMaxChunkSize opens or extends sections and advances usedVertices.
 * CreateBuffers turns the lists into default-usage GPU buffers, and Render walks a section's
 * lists, binding and drawing each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Graphics;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using D3DRenderContext = devDept.Graphics.D3DRenderContext;
using Format = SharpDX.DXGI.Format;
using SharpDX.Direct3D;
using devDept.Geometry;

class VertexBatchBase : IDisposable {	//Base vertex buffer

    /// <summary>
    /// Floats per vertex.
    /// </summary>
    private int _stride;
    /// <summary>
    /// Bytes per vertex, used as the stride of the vertex-buffer binding.
    /// </summary>
    private int _vertexStreamStride;
    /// <summary>
    /// Most vertices one list may hold.
    /// </summary>
    private int _maxChunkSize;
    /// <summary>
    /// Section last passed to Render; Render(selected) draws the one after it.
    /// </summary>
    private int _currentIndex;

    protected List<Buffer> vertexBuffers;
    protected List<Buffer> indexBuffers;

    /// <summary>
    /// Sections in the order they were opened; Render's chunk argument indexes this list.
    /// </summary>
    internal List<vertexBufferData> chunks;
    /// <summary>
    /// CPU data kept per list in parallel; indexData may stay null when no indices were given, and
    /// both are set to null once GPU buffers are created.
    /// </summary>
    internal List<List<int>> indexData;
    internal List<List<float>> vertexData;
    /// <summary>
    /// Vertices written to the current last list; reset to zero whenever a new list starts.
    /// </summary>
    internal int usedVertices;

    public VertexBatchBase() {
        chunks = new List<vertexBufferData>();
    }

    public VertexBatchBase(int maxVertices, Device device, IList<Point3D> vertexData, int[] indexData, PrimitiveTopology primitiveTopology, int stride)
        : this(maxVertices, device, DXUtils.ivc(vertexData), indexData, primitiveTopology, stride) {
    }

    /// <summary>
    /// After the buffers are created the CPU lists are released, so this instance cannot take
    /// further AppendVertices calls.
    /// </summary>
    public VertexBatchBase(int maxVertices, Device device, float[] vertexData, int[] indexData, PrimitiveTopology primitiveTopology, int stride)
        : this() {
        this.vertexData = new List<List<float>>();
        // The index list is created here only for a non-empty index array.
        if (indexData != null && indexData.Length > 0)
            this.indexData = new List<List<int>>();

        AppendVertices(maxVertices, vertexData, indexData, primitiveTopology, stride, indexData == null ? 0 : indexData.Length, true);

        // Create buffers
        CreateBuffers(device, this.vertexData, this.indexData);

        this.vertexData = null;
        this.indexData = null;
    }

    public int GetVertexStride() {
        return (_vertexStreamStride);
    }
    public void SetVertexStride(int value) {
        _vertexStreamStride = value;
    }
    protected int GetComponentsPerVertex() {
        return (_stride);
    }
    protected void SetComponentsPerVertex(int value) {
        _stride = value;
    }
    protected int GetChunkVertexLimit() {
        return (_maxChunkSize);
    }
    private void SetChunkVertexLimit(int value) {
        _maxChunkSize = value;
    }

    internal void CreateBuffers(Device device, List<List<float>> vertexData, List<List<int>> indexData) {

        // Empty data creates no buffers and leaves both buffer lists as they were.
        if (vertexData.Count == 0)
            return;

        vertexBuffers = new List<Buffer>();
        if (indexData != null && indexData.Count > 0)
            indexBuffers = new List<Buffer>();

        for (int i = 0; i < vertexData.Count; i++) {
            // Each list gets its own default-usage buffer without CPU access, so its contents
            // cannot be rewritten from the CPU; an index buffer is added only for lists that carry
            // indices.
            Buffer buffer = Buffer.Create(device, BindFlags.VertexBuffer, vertexData[i].ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
            vertexBuffers.Add(buffer);

            if (indexData != null && i < indexData.Count && indexData[i] != null && indexData[i].Count > 0) {
                Buffer indiceBuffer = Buffer.Create(device, BindFlags.IndexBuffer, indexData[i].ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
                indexBuffers.Add(indiceBuffer);
            }
        }
    }

    internal void CreateBuffers(Device device) {
        CreateBuffers(device, vertexData, indexData);
        vertexData = null;
        indexData = null;
    }

    /// <summary>
    /// Derives the layout from the float count and the vertex count passed as stride. For example,
    /// count 300 and stride 100 give 12 bytes and 3 floats per vertex, and maxVertices 3000 then
    /// allows 1000 vertices per list. Integer division truncates, so 301 floats give the same
    /// result.
    /// </summary>
    internal void UpdateLayout(int maxVertices, int count, int stride) {
        SetVertexStride(ComputeVertexStreamStride(count, stride));
        SetComponentsPerVertex(GetVertexStride() / sizeof(float));
        SetChunkVertexLimit(maxVertices / GetComponentsPerVertex());
    }

    /// <summary>
    /// A zero stride throws DivideByZeroException.
    /// </summary>
    private static int ComputeVertexStreamStride(int count, int stride) {
        return count / stride * sizeof(float);
    }

    /// <summary>
    /// Both lists are set to null after disposal, so a second Dispose does nothing.
    /// </summary>
    public void Dispose() {
        if (vertexBuffers != null) {
            foreach (Buffer buffer in vertexBuffers)
                buffer.Dispose();

            vertexBuffers = null;
        }

        if (indexBuffers != null) {
            foreach (Buffer buffer in indexBuffers)
                buffer.Dispose();

            indexBuffers = null;
        }
    }

    public int GetCurrentBatch() {
        return _currentIndex;
    }
    public void SetCurrentBatch(int value) {
        _currentIndex = value;
    }

    public void Render(D3DRenderContext d3dRenderContext) {
        Render(d3dRenderContext, 0, null, null);
    }
    public void Render(RenderContextBase renderContextBase, bool selected) {
        // Selecting draws the section after the one last rendered.
        if (selected)
            Render((D3DRenderContext)renderContextBase, GetCurrentBatch() + 1, null, null);
        else
            Render((D3DRenderContext)renderContextBase, GetCurrentBatch(), null, null);

    }
    public void Render(RenderContextBase renderContextBase, int chunk) {
        Render((D3DRenderContext)renderContextBase, chunk, null, null);
    }

    /// <summary>
    /// indexStart and nElementsPerChunk replace the section's own index range only when both are
    /// supplied.
    /// </summary>
    public virtual void Render(D3DRenderContext d3dRenderContext, int chunk, uint? indexStart, uint? nElementsPerChunk) {
        if (chunks.Count == 0)
            return;

        d3dRenderContext.UpdateConstantBufferPerObject();
        SetCurrentBatch(chunk);

        DeviceContext context = d3dRenderContext.iqq;

        context.InputAssembler.PrimitiveTopology = chunks[chunk].jbf();

        vertexBufferData currentbuffer = chunks[chunk];

        // Each list in the section's range is bound in turn as vertex buffer slot 0.
        for (int i = currentbuffer.firstChunk; i <= currentbuffer.lastChunk; i++) {
            context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffers[i], GetVertexStride(), 0));

            if (indexBuffers != null && currentbuffer.startIndex >= 0) {
                bool useSpecifiedIndexAndNElements = indexStart.HasValue && nElementsPerChunk.HasValue;
                // Indexed sections draw from the first index buffer, with startVertex added to
                // each index.
                context.InputAssembler.SetIndexBuffer(indexBuffers[0], Format.R32_UInt, 0);
                context.DrawIndexed(useSpecifiedIndexAndNElements ? (int)nElementsPerChunk.Value : currentbuffer.nElementsPerChunk[0], useSpecifiedIndexAndNElements ? (int)indexStart.Value : currentbuffer.startIndex, currentbuffer.startVertex);
            }
            else
                context.Draw(currentbuffer.nElementsPerChunk[i - currentbuffer.firstChunk], (i == currentbuffer.firstChunk ? currentbuffer.startVertex : 0));
        }
    }



    /// <summary>
    /// Empty input is ignored. The first append computes the layout, resets usedVertices and,
    /// before creating the first list, gives the last existing section the topology and a start
    /// index of -1 for non-indexed or 0 for indexed data.
    /// </summary>
    internal void AppendVertices(int maxVertices, float[] vertexData, int[] indices, PrimitiveTopology primitiveTopology, int stride, int nIndices, bool newSection) {
        if (vertexData.Length == 0)
            return;

        if (this.vertexData.Count == 0) {
            this.UpdateLayout(maxVertices, vertexData.Length, stride);
            usedVertices = 0;

            if (chunks.Count > 0) {
                int i = chunks.Count - 1;
                vertexBufferData currentBuffer = chunks[i];
                currentBuffer.jbg(primitiveTopology);
                currentBuffer.startIndex = indices == null ? -1 : 0;
            }

            this.vertexData.Add(new List<float>());
        }

        int index = this.vertexData.Count - 1;

        // Data that fits strictly below the limit, or any indexed data, goes into the current list
        // whole; with a limit of 1000 and 900 used, 50 vertices fit, while 100 are split by
        // AddChunked.
        if (usedVertices + stride < GetChunkVertexLimit() || indices != null) {
            int indicesIndex = AddVertexToVertexBuffer(vertexData, indices, index, 0, vertexData.Length);
            SetMaxChunkSize(index, primitiveTopology, stride, nIndices, newSection, usedVertices, indicesIndex);
        }
        else
            AddChunked(vertexData, indices, primitiveTopology, stride, nIndices, newSection, index);
    }

    /// <summary>
    /// Splits stride vertices across lists: count tracks vertices still to write, verticesIndex the
    /// start vertex in the current list and indicesIndex the float offset into the source. With
    /// limit 1000, 900 used, 3 floats per vertex and 250 TriangleList vertices, 99 go to the
    /// current list and open a section at vertex 900. Then 150 fill a new list and extend the
    /// section, and the last vertex, too few for a triangle, ends the loop unstored.
    /// </summary>
    protected void AddChunked(float[] vertexData, int[] indices, PrimitiveTopology primitiveTopology, int stride, int nIndices, bool newSection, int index) {
        int count = stride;
        int verticesToAdd = Math.Min(GetChunkVertexLimit() - usedVertices, stride);
        int verticesIndex = usedVertices;

        // A full current chunk sends the data straight to a new one.
        if (verticesToAdd <= 0) {
            index++;
            verticesToAdd = Math.Min(GetChunkVertexLimit(), stride);
        }

        int indicesIndex = 0;

        while (verticesToAdd > 0) {
            // Non-indexed pieces are trimmed to whole primitives: an even count for line lists, a
            // multiple of three for triangle lists and at least three for strips; 100 free slots
            // take 99 triangle-list vertices.
            if (nIndices == 0) {
                switch (primitiveTopology) {
                    case PrimitiveTopology.LineList:
                        if (verticesToAdd % 2 == 1)
                            verticesToAdd--;

                        break;
                    case PrimitiveTopology.TriangleList:
                        verticesToAdd -= verticesToAdd % 3;
                        break;
                    case PrimitiveTopology.TriangleStrip:
                        if (verticesToAdd < 3)
                            verticesToAdd = 0;

                        break;
                }
                if (verticesToAdd == 0) {
                    // Once a fresh list is already due, a remainder too small for one primitive
                    // stops the loop without being stored, so no empty list is added.
                    if (index >= this.vertexData.Count)
                        break;
                    // Too little room left in the current chunk; continue in a new one.
                    index++;
                    verticesToAdd = Math.Min(count, GetChunkVertexLimit());
                    continue;
                }
            }
            // A new list starts counting vertices from zero.
            if (index >= this.vertexData.Count) {
                this.vertexData.Add(new List<float>());
                verticesIndex = 0;
                usedVertices = 0;
            }
                

            int floatsToAdd = verticesToAdd * GetComponentsPerVertex();
            int currentIndicesIndex = AddVertexToVertexBuffer(vertexData, indices, index, indicesIndex, floatsToAdd);
            SetMaxChunkSize(index, primitiveTopology, verticesToAdd, nIndices, newSection, verticesIndex, currentIndicesIndex);

            index++;

            // Only the first piece opens a section; later pieces extend it across lists.
            if (newSection)
                newSection = false;

            indicesIndex += floatsToAdd;
            count -= verticesToAdd;
            verticesToAdd = Math.Min(count, GetChunkVertexLimit());

            // Indexed data is written as a single piece.
            if (nIndices > 0)
                break;
        }
    }


    /// <summary>
    /// Appends the source floats from vertexIndex up to vertexIndex + vertexCount to list index,
    /// adding the whole array without a copy when the range covers it. Indices are appended
    /// unchanged after growing indexData to reach list index. The position where they begin is
    /// returned as the section's start index, or -1 when there are no indices.
    /// </summary>
    private int AddVertexToVertexBuffer(float[] vertexData, int[] indices, int index, int vertexIndex, int vertexCount) {
        int newIndex = vertexIndex + vertexCount;

        if (vertexIndex == 0 && vertexCount == vertexData.Length)
            this.vertexData[index].AddRange(vertexData);
        else {
            float[] temp = new float[newIndex - vertexIndex];
            Array.Copy(vertexData, vertexIndex, temp, 0, temp.Length);

            this.vertexData[index].AddRange(temp);
        }

        int currentIndicesIndex = -1;

        if (indices != null) {
            if (indexData == null)
                indexData = new List<List<int>>();

            while (indexData.Count < index + 1)
                indexData.Add(new List<int>());

            currentIndicesIndex = indexData[index].Count;
            indexData[index].AddRange(indices);
        }

        return currentIndicesIndex;
    }

    /// <summary>
    /// The element count is the vertex count for non-indexed data and the index count otherwise. A
    /// new section records its starting list and offsets; otherwise the last section either gains a
    /// count for a later list or adds to its last count, so 150 plus another 30 in the same list
    /// gives 180.
    /// </summary>
    private void SetMaxChunkSize(int index, PrimitiveTopology primitiveTopology, int count, int nIndices, bool newSection, int verticesIndex, int indicesIndex) {
        var nElementsPerChunk = nIndices == 0 ? count : nIndices;

        if (newSection || chunks.Count == 0) {

            vertexBufferData temp = new vertexBufferData();
            temp.jbg(primitiveTopology);
            temp.startVertex = verticesIndex;
            temp.startIndex = indicesIndex;
            temp.firstChunk = index;
            temp.lastChunk = index;
            vertexBufferData toAdd = temp;
            toAdd.nElementsPerChunk.Add(nElementsPerChunk);

            chunks.Add(toAdd);
        }
        else {
            vertexBufferData currentPrimitive = chunks[chunks.Count - 1];

            if (index > currentPrimitive.lastChunk) {
                currentPrimitive.lastChunk = index;
                currentPrimitive.nElementsPerChunk.Add(nElementsPerChunk);
            }
            else
                currentPrimitive.nElementsPerChunk[currentPrimitive.nElementsPerChunk.Count - 1] += nElementsPerChunk;
        }

        // usedVertices grows by the vertex count on every call, indexed data included.
        usedVertices += count;
    }
}
