using System.Collections.Generic;

internal sealed class MeshRange {
    private IList<int> rowIndices;
    private IList<int> columnIndices;
    private TripletData dataBlock;
    private PointCloudData secondaryBlock;
    private BodyLeaf bodyLeaf;
    public MeshRange(int id, int first, int second, IList<int> parents, IList<int> rows, IList<int> columns, int third, long flags, QuadrupleInt bounds, int payloadCount) : this(id, first, second, parents, rows, columns, third, flags, bounds, payloadCount, -1, null, -1, null, null, null, null, null) {
    }
    public MeshRange(int id, int first, int second, IList<int> parents, IList<int> rows, IList<int> columns, int third, long flags, QuadrupleInt bounds, int payloadCount, int materialId, IList<int> children, int levelCount, TripletData data, PointCloudData points, BodyLeaf body, MatrixData[] matrices, IndexList indices) {
        rowIndices = rows;
        columnIndices = columns;
        dataBlock = data;
        secondaryBlock = points;
        bodyLeaf = body;
    }
    public TripletData GetDataBlock() {
        return dataBlock;
    }
    public PointCloudData GetSecondaryBlock() {
        return secondaryBlock;
    }
    public BodyLeaf GetBodyLeaf() {
        return bodyLeaf;
    }
    public IList<int> GetRowIndices() {
        return rowIndices;
    }
    public IList<int> GetColumnIndices() {
        return columnIndices;
    }
    /// <summary>
    /// Fields are read in stream order. An extended record adds an id and a parent list. A zero
    /// payload count ends the record with every optional block null.
    /// </summary>
    public static MeshRange ReadRecord(ParameterBlock block, bool extended) {
        ByteBuffer buffer = block.GetSource();
        int id = -1;
        if (extended) {
            id = buffer.ReadAlignedInt();
        }
        int first = buffer.ReadAlignedInt();
        int second = buffer.ReadAlignedInt();
        IList<int> parents = null;
        if (extended) {
            parents = IndexReader.ReadMappedIndices(block, ElementKind.Index);
        }
        IList<int> rows = IndexReader.ReadMappedIndices(block, ElementKind.Index);
        IList<int> columns = IndexReader.ReadMappedIndices(block, ElementKind.Index);
        int third = buffer.ReadAlignedInt();
        ulong flags = (ulong)buffer.ReadAlignedLongLow();
        QuadrupleInt bounds = QuadrupleInt.ReadFrom(block);
        int payloadCount = buffer.ReadAlignedInt();
        if (payloadCount == 0) {
            return new MeshRange(id, first, second, parents, rows, columns, third, (long)flags, bounds, payloadCount);
        }
        int materialId = buffer.ReadAlignedInt();
        IList<int> children = IndexReader.ReadMappedIndices(block, ElementKind.Index);
        int levelCount = buffer.ReadAlignedInt();
        TripletData data = null;
        // Each flag group gates one optional block, read in this fixed order. Bits 0-2 give the
        // data block, bit 3 the point cloud and bits 4-5 the body. Then one nibble per matrix slot
        // runs from bits 8-11 up to 36-39, and the top bit gives the index list.
        if ((flags & 0x7ul) != 0ul) {
            data = TripletData.ReadMatrixData(block);
        }
        PointCloudData points = null;
        if ((flags & 0x8ul) != 0ul) {
            points = PointCloudData.ReadFrom(block);
        }
        BodyLeaf body = null;
        if ((flags & 0x30ul) != 0ul) {
            body = BodyLeaf.Read(block);
        }
        // Slots whose nibble is clear stay null.
        MatrixData[] matrices = new MatrixData[8];
        if ((flags & 0xF00ul) != 0ul) {
            matrices[0] = MatrixData.Read(block);
        }
        if ((flags & 0xF000ul) != 0ul) {
            matrices[1] = MatrixData.Read(block);
        }
        if ((flags & 0xF0000ul) != 0ul) {
            matrices[2] = MatrixData.Read(block);
        }
        if ((flags & 0xF00000ul) != 0ul) {
            matrices[3] = MatrixData.Read(block);
        }
        if ((flags & 0xF000000ul) != 0ul) {
            matrices[4] = MatrixData.Read(block);
        }
        if ((flags & 0xF0000000ul) != 0ul) {
            matrices[5] = MatrixData.Read(block);
        }
        if ((flags & 0xF00000000ul) != 0ul) {
            matrices[6] = MatrixData.Read(block);
        }
        if ((flags & 0xF000000000ul) != 0ul) {
            matrices[7] = MatrixData.Read(block);
        }
        IndexList indices = null;
        if ((flags & 0x8000000000000000ul) != 0ul) {
            indices = IndexList.Read(block);
        }
        return new MeshRange(id, first, second, parents, rows, columns, third, (long)flags, bounds, payloadCount, materialId, children, levelCount, data, points, body, matrices, indices);
    }
}
