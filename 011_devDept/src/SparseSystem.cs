using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using devDept;
using devDept.Geometry;

internal sealed class SparseSystem {
    private IList<IList<int>> groups;

    private IList<int> rowIndices;

    private IList<int> columnIndices;

    private IList<int> nodeIndices;

    private IList<IList<int>> blockGroups;

    private IList<int> blockRows;

    private IList<int> blockColumns;

    private long[] offsets;

    private IList<int> markers;

    private IList<int> levels;

    private SystemHeader header;

    public SparseSystem(IList<IList<int>> groups, IList<int> rowIndices, IList<int> columnIndices, IList<int> nodeIndices, IList<IList<int>> blockGroups, IList<int> blockRows, IList<int> blockColumns, long[] offsets, IList<int> markers, IList<int> levels, long size, SystemHeader header) {
        this.groups = groups;
        this.rowIndices = rowIndices;
        this.columnIndices = columnIndices;
        this.nodeIndices = nodeIndices;
        this.blockGroups = blockGroups;
        this.blockRows = blockRows;
        this.blockColumns = blockColumns;
        this.offsets = offsets;
        this.markers = markers;
        this.levels = levels;
        this.header = header;
    }

    public IList<IList<int>> Assemble() {
        SystemAssembler assembler = new SystemAssembler();
        assembler.SetData(rowIndices, groups, columnIndices, nodeIndices, blockGroups, blockRows, blockColumns, offsets, markers, levels);
        return assembler.Build();
    }

    public SystemHeader GetHeader() {
        return header;
    }

    /// <summary>
    /// Fields are read in a fixed order, namely eight index lists, the row, column and node lists,
    /// eight more lists, the block lists, offsets, markers, levels, size and header. Reordering any
    /// read misaligns every field that follows.
    /// </summary>
    public static SparseSystem ReadFrom(ParameterBlock block) {
        int groupIndex;
        int blockGroupIndex;
        ByteBuffer buffer = block.GetSource();
        IList<IList<int>> groupList;
        groupList = new List<IList<int>>();
        for (groupIndex = 0; groupIndex < 8; groupIndex++) {
            groupList.Add(IndexReader.ReadMappedIndices(block, ElementKind.Int32));
        }

        IList<int> rowIndices = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
        IList<int> columnIndices = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
        // Node indices and markers are stored as bytes, while the other lists are stored as 32-bit
        // values.
        IList<int> nodeIndices = IndexReader.ReadMappedIndices(block, ElementKind.Byte);
        IList<IList<int>> blockGroupList;
        blockGroupList = new List<IList<int>>();
        for (blockGroupIndex = 0; blockGroupIndex < 8; blockGroupIndex++) {
            blockGroupList.Add(IndexReader.ReadMappedIndices(block, ElementKind.Int32));
        }

        IList<int> blockRows = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
        IList<int> blockColumns = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
        long[] offsets = buffer.ReadLongArray();
        IList<int> markers = IndexReader.ReadMappedIndices(block, ElementKind.Byte);
        IList<int> levels = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
        // The size is read only to move the stream past it; the constructor does not keep it.
        long size = buffer.ReadAlignedUInt();
        SystemHeader header = SystemHeader.Read(block);
        return new SparseSystem(groupList, rowIndices, columnIndices, nodeIndices, blockGroupList, blockRows, blockColumns, offsets, markers, levels, size, header);
    }
}
