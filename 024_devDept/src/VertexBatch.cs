using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Holds vertex data split into GPU buffers of at most GetVertexCount() vertices each. Each entry
/// in chunks is a draw range covering buffers firstChunk to lastChunk, with one element count per
/// buffer. The class owns the GPU buffers and releases them in Dispose.
/// </summary>
internal class VertexBatch : IDisposable
{
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int stride;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int componentCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int vertexCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int currentChunk;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<GpuBuffer> vertexBuffers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<GpuBuffer> indexBuffers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal List<devDept.Graphics.vertexBufferData> chunks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal List<List<int>> indexData;

    /// <summary>
    /// CPU staging lists, one per GPU buffer. AddData needs vertexData allocated first, and both
    /// lists are null once uploaded.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal List<List<float>> vertexData;

    /// <summary>
    /// Counts vertices, not indices, in the current buffer. AddData resets it on first use,
    /// AddDataInChunks on each new buffer, and EndRange adds to it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int elementsWritten;

    #endregion

    #region Constructors

    /// <summary>
    /// Default constructor
    /// </summary>
    public VertexBatch()
    {
        chunks = new List<devDept.Graphics.vertexBufferData>();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="stride">vertices type size in byte</param>
    /// <param name="device">Graphic device</param>
    /// <param name="vertices">vertices array</param>
    /// <param name="indices">indices array</param>
    /// <param name="type">Drawing primitives type</param>
    /// <param name="elementSize">Elements byte size.</param>
    public VertexBatch(int stride, NativeSession device, IList<Point3D> vertices, int[] indices, NativePoint type, int elementSize)
        : this(stride, device, DXUtils.GetPoint3DData(vertices), indices, type, elementSize)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="stride">vertices type size in byte</param>
    /// <param name="device">Graphic device</param>
    /// <param name="vertices">vertices array</param>
    /// <param name="indices">indices array</param>
    /// <param name="type">Drawing primitives type</param>
    /// <param name="elementSize">Elements byte size.</param>
    public VertexBatch(int stride, NativeSession device, float[] vertices, int[] indices, NativePoint type, int elementSize)
        : this()
    {
        vertexData = new List<List<float>>();
        if (indices != null && indices.Length != 0)
        {
            indexData = new List<List<int>>();
        }

        // force is true, so this data opens a new draw range.
        AddData(stride, vertices, indices, type, elementSize, indices == null ? 0 : indices.Length, true);

        CreateBuffers(device, vertexData, indexData);

        // The CPU copies are dropped after upload, so a later AddData or CreateBuffers(device) on
        // this instance dereferences null.
        vertexData = null;
        indexData = null;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Return the vertices type size in byte.
    /// </summary>
    public int GetStride()
    {
        return stride;
    }

    /// <summary>
    /// Set the vertices type size in byte
    /// </summary>
    public void SetStride(int stride)
    {
        this.stride = stride;
    }

    protected int GetComponentCount()
    {
        return componentCount;
    }

    protected void SetComponentCount(int count)
    {
        componentCount = count;
    }

    /// <summary>
    /// Return the max number of vertices per chunk.
    /// </summary>
    protected int GetVertexCount()
    {
        return vertexCount;
    }

    /// <summary>
    /// Set the max number of vertices per chunk.
    /// </summary>
    private void SetVertexCount(int max)
    {
        vertexCount = max;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Build the graphics data from the passed data.
    /// </summary>
    /// <remarks>
    /// it create the vertex buffer and index ones
    /// </remarks>
    internal void CreateBuffers(NativeSession device, List<List<float>> vertices, List<List<int>> indices)
    {
        if (vertices.Count == 0)
        {
            return;
        }

        // Create vertex buffers 
        vertexBuffers = new List<GpuBuffer>();
        if (indices != null && indices.Count > 0)
        {
            indexBuffers = new List<GpuBuffer>();
        }

        for (int i = 0; i < vertices.Count; i++)
        {
            // Create VertexBuffer
            GpuBuffer buffer = GpuBuffer.uvb<float>(device, BufferAccess.VertexBuffer, vertices[i].ToArray(), 0, BufferUsage.Default, BufferMode.None, BufferLock.None, 0);
            vertexBuffers.Add(buffer);

            // A chunk gets an index buffer only if it has indices.
            if (indices != null && i < indices.Count && indices[i] != null && indices[i].Count > 0)
            {
                GpuBuffer buffer2 = GpuBuffer.uvb<int>(device, BufferAccess.IndexBuffer, indices[i].ToArray(), 0, BufferUsage.Default, BufferMode.None, BufferLock.None, 0);
                indexBuffers.Add(buffer2);
            }
        }
    }

    /// <summary>
    /// Build the graphics data.
    /// </summary>
    /// <remarks>
    /// it create the vertex buffer and index ones
    /// </remarks>
    internal void CreateBuffers(NativeSession device)
    {
        // Uploads, then drops the CPU lists; a second call throws NullReferenceException on the
        // null vertex list.
        CreateBuffers(device, vertexData, indexData);
        vertexData = null;
        indexData = null;
    }

    /// <summary>
    /// verticesCount is the number of floats and verticesPerChunk the number of vertices they hold,
    /// so the computed stride is floats per vertex times 4 bytes. The stride argument, not that
    /// result, divided by floats per vertex gives the per-chunk vertex cap. Example: 30 floats for
    /// 10 vertices give stride 12 and 3 components, and a stride argument of 300000 then caps each
    /// buffer at 100000 vertices. A verticesPerChunk of 0, or fewer floats than vertices, ends in a
    /// division by zero.
    /// </summary>
    internal void SetLayout(int stride, int verticesCount, int verticesPerChunk)
    {
        SetStride(ComputeStride(verticesCount, verticesPerChunk));
        SetComponentCount(GetStride() / 4);
        SetVertexCount(stride / GetComponentCount());
    }

    /// <summary>
    /// Integer division truncates: 31 floats over 10 vertices still give 12.
    /// </summary>
    private static int ComputeStride(int total, int verticesPerChunk)
    {
        return total / verticesPerChunk * 4;
    }

    /// <summary>
    /// Frees any unmanaged resources associated with an instance of the class.
    /// </summary>
    public void Dispose()
    {
        // The lists are nulled after disposal, so a second Dispose does nothing; the draw ranges
        // in chunks are kept.
        if (vertexBuffers != null)
        {
            foreach (GpuBuffer buffer in vertexBuffers)
            {
                buffer.Dispose();
            }

            vertexBuffers = null;
        }

        if (indexBuffers != null)
        {
            foreach (GpuBuffer buffer in indexBuffers)
            {
                buffer.Dispose();
            }

            indexBuffers = null;
        }
    }

    /// <summary>
    /// Return the index of the actually rendered entity.
    /// </summary>
    public int GetCurrentChunk()
    {
        return currentChunk;
    }

    /// <summary>
    /// Set the index of the actually rendered entity.
    /// </summary>
    public void SetCurrentChunk(int index)
    {
        currentChunk = index;
    }

    /// <summary>
    /// Draw the entity.
    /// </summary>
    public void Render(devDept.Graphics.D3DRenderContext context)
    {
        Render(context, 0, null, null);
    }

    public void Render(devDept.Graphics.RenderContextBase context, bool nextVBufferChunk)
    {
        if (nextVBufferChunk)
        {
            // There is no bounds check: currentChunk + 1 must be a valid index into chunks, and
            // context must be a D3DRenderContext, or the call throws.
            Render((devDept.Graphics.D3DRenderContext)context, GetCurrentChunk() + 1, null, null);
        }
        else
        {
            Render((devDept.Graphics.D3DRenderContext)context, GetCurrentChunk(), null, null);
        }
    }

    public void Render(devDept.Graphics.RenderContextBase context, int entityIdx)
    {
        Render((devDept.Graphics.D3DRenderContext)context, entityIdx, null, null);
    }

    /// <summary>
    /// Draw the entity.
    /// </summary>
    public virtual void Render(devDept.Graphics.D3DRenderContext context, int entityIdx, uint? instanceIndexCount, uint? instanceStartIndex)
    {
        // entityIdx selects a draw range in chunks, not a GPU buffer. With no ranges, nothing is
        // drawn.
        if (chunks.Count == 0)
        {
            return;
        }

        context.UpdateConstantBufferPerObject();
        // Recorded so that Render(context, true) can step to the following range.
        SetCurrentChunk(entityIdx);
        DrawContext device = context.ahom;
        device.RasterizerState().yop(chunks[entityIdx].ahyw());

        devDept.Graphics.vertexBufferData dataRange = chunks[entityIdx];
        for (int i = dataRange.firstChunk; i <= dataRange.lastChunk; i++)
        {
            device.RasterizerState().yol(0, new SizedRegion(vertexBuffers[i], GetStride(), 0));

            // Draw
            if (indexBuffers != null && dataRange.startIndex >= 0)
            {
                // A negative startIndex marks a non-indexed range. Indexed draws always use the
                // first index buffer and the first count, since AddData appends indexed data whole
                // to the current buffer. Instancing needs both values set; if either is missing,
                // the range's own count and start index are used.
                bool instancingDrawing = instanceIndexCount.HasValue && instanceStartIndex.HasValue;
                // R32_UInt matches the int arrays uploaded in CreateBuffers.
                device.RasterizerState().yor(indexBuffers[0], ColorValue3.R32_UInt, 0);
                device.okb(instancingDrawing ? (int)instanceIndexCount.Value : dataRange.nElementsPerChunk[0], instancingDrawing ? (int)instanceStartIndex.Value : dataRange.startIndex, dataRange.startVertex);
            }
            else
            {
                // Only the range's first buffer gets its startVertex; later buffers get 0,
                // matching the reset of vertexBufferChunkStart in AddDataInChunks.
                device.okc(dataRange.nElementsPerChunk[i - dataRange.firstChunk], i == dataRange.firstChunk ? dataRange.startVertex : 0);
            }
        }
    }

    /// <summary>
    /// Chunks large vertex arrays to optimize graphic memory usage.
    /// </summary>
    internal void AddData(int stride, float[] vertices, int[] indices, NativePoint type, int elementSize, int indicesLenght, bool force)
    {
        // Empty input adds nothing, not even a range.
        if (vertices.Length == 0)
        {
            return;
        }

        // Setup buffers
        int thisChunk;
        // First data since the lists were allocated: the layout comes from this call's arrays, so
        // later calls must use the same floats per vertex.
        if (vertexData.Count == 0)
        {
            this.SetLayout(stride, vertices.Length, elementSize);

            elementsWritten = 0;

            // If ranges already exist, the last one takes this call's primitive type, and a
            // startIndex of -1 marks it as non-indexed for Render.
            if (chunks.Count > 0)
            {
                thisChunk = chunks.Count - 1;
                var vertexBufferData = chunks[thisChunk];
                vertexBufferData.ahyx(type);
                vertexBufferData.startIndex = indices == null ? -1 : 0;
            }

            vertexData.Add(new List<float>());
        }

        // Check to see if a new chunk needs to be appended to the last index of Meshs
        thisChunk = vertexData.Count - 1;

        // Indices refer to vertex positions, so indexed data is always appended whole to the
        // current buffer. Unindexed data is appended whole only if it stays below the per-chunk
        // cap.
        if (elementsWritten + elementSize < GetVertexCount() || indices != null)
        {
            int indicesChunkStart = AddToCurrChunk(vertices, indices, thisChunk, 0, vertices.Length);
            EndRange(thisChunk, type, elementSize, indicesLenght, force, elementsWritten, indicesChunkStart);
        }
        else
        {
            AddDataInChunks(vertices, indices, type, elementSize, indicesLenght, force, thisChunk);
        }
    }

    /// <summary>
    /// Splits unindexed data into buffers of at most GetVertexCount() vertices, trimming each piece
    /// to whole primitives. Example: a cap of 100000 and a 250000-vertex TriangleList give pieces
    /// of 99999, 99999 and 50001, and the single leftover vertex is dropped.
    /// </summary>
    protected void AddDataInChunks(float[] vertices, int[] indices, NativePoint type, int elementSize, int indicesLenght, bool force, int thisChunk)
    {
        int remaining = elementSize;
        int chunkTotal = Math.Min(GetVertexCount() - elementsWritten, elementSize);
        int vertexBufferChunkStart = elementsWritten;
        int vertexStart = 0;

        // A full current buffer sends the data straight to a new one.
        if (chunkTotal <= 0)
        {
            thisChunk++;
            chunkTotal = Math.Min(GetVertexCount(), elementSize);
        }

        while (chunkTotal > 0)
        {
            // Make sure that primitive lists consist of full primitives for each chunk
            if (indicesLenght == 0)
            {
                switch (type)
                {
                    case NativePoint.LineList:
                        if (chunkTotal % 2 == 1)
                        {
                            chunkTotal--;
                        }

                        break;

                    case NativePoint.TriangleList:
                        chunkTotal -= chunkTotal % 3;

                        break;

                    case NativePoint.TriangleStrip:
                        if (chunkTotal < 3)
                        {
                            chunkTotal = 0;
                        }

                        break;
                }

                // A piece too small for one primitive continues in a new buffer; in a new buffer it
                // ends the split, and its vertices are not stored.
                if (chunkTotal == 0)
                {
                    if (thisChunk >= vertexData.Count)
                    {
                        break;
                    }

                    thisChunk++;
                    chunkTotal = Math.Min(remaining, GetVertexCount());
                    continue;
                }
            }

            // It might be that the triangle list is too large to fit into a single vertex buffer,
            //	so check if we need to append a new chunk
            if (thisChunk >= vertexData.Count)
            {
                // We need a new chunk
                vertexData.Add(new List<float>());
                // reset vertex to 0 as we have a new buffer
                vertexBufferChunkStart = 0;
                elementsWritten = 0;
            }

            // Copy as much as possibly into the current chunk of ours
            int chunckLength = chunkTotal * GetComponentCount();
            // Lengths and offsets here are in floats, that is vertices times floats per vertex.
            int indicesChunkStart = AddToCurrChunk(vertices, indices, thisChunk, vertexStart, chunckLength);
            EndRange(thisChunk, type, chunkTotal, indicesLenght, force, vertexBufferChunkStart, indicesChunkStart);

            thisChunk++;
            // Only the first piece may open a new range; later pieces extend it through lastChunk.
            force = false;
            vertexStart += chunckLength;
            remaining -= chunkTotal;
            chunkTotal = Math.Min(remaining, GetVertexCount());
            if (indicesLenght > 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Copies length floats starting at startIndex into buffer thisChunk, and appends the whole
    /// index array unchanged. Returns where the new indices begin in that list, or -1 without
    /// indices.
    /// </summary>
    private int AddToCurrChunk(float[] vertices, int[] indices, int thisChunk, int startIndex, int length)
    {
        int endIndex = startIndex + length;

        // Whole-array calls skip the intermediate copy.
        if (startIndex == 0 && length == vertices.Length)
        {
            vertexData[thisChunk].AddRange(vertices);
        }
        else
        {
            float[] part = new float[endIndex - startIndex];
            Array.Copy(vertices, startIndex, part, 0, part.Length);
            vertexData[thisChunk].AddRange(part);
        }

        int indicesChunkStart = -1;
        if (indices != null)
        {
            if (indexData == null)
            {
                indexData = new List<List<int>>();
            }

            while (indexData.Count < thisChunk + 1)
            {
                indexData.Add(new List<int>());
            }

            indicesChunkStart = indexData[thisChunk].Count;
            // Indices are stored as given, not offset by vertices already in this buffer.
            indexData[thisChunk].AddRange(indices);
        }

        return indicesChunkStart;
    }

    /// <summary>
    /// Counts are indices when indicesLenght is nonzero, otherwise vertices. A forced call, or the
    /// first one, opens a new range. Otherwise, a piece in a new buffer adds a count for that
    /// buffer, and a piece in the same buffer adds to the last count.
    /// </summary>
    private void EndRange(int thisChunk, NativePoint type, int elementSize, int indicesLenght, bool force, int vertexBufferChunkStart, int indicesChunkStart)
    {
        int el = indicesLenght == 0 ? elementSize : indicesLenght;

        if (force || chunks.Count == 0)
        {
            var vertexBufferData = new devDept.Graphics.vertexBufferData();
            vertexBufferData.ahyx(type);
            vertexBufferData.startVertex = vertexBufferChunkStart;
            vertexBufferData.startIndex = indicesChunkStart;
            vertexBufferData.firstChunk = thisChunk;
            vertexBufferData.lastChunk = thisChunk;
            vertexBufferData.nElementsPerChunk.Add(el);

            chunks.Add(vertexBufferData);
        }
        else
        {
            var last = chunks[chunks.Count - 1];
            if (thisChunk > last.lastChunk)
            {
                last.lastChunk = thisChunk;
                last.nElementsPerChunk.Add(el);
            }
            else
            {
                last.nElementsPerChunk[last.nElementsPerChunk.Count - 1] += el;
            }
        }

        // Always advances by vertices, even when the range counts indices.
        elementsWritten += elementSize;
    }

    #endregion
}
