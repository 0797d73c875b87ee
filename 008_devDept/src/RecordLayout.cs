/// <summary>
/// Plain holder for a record's position and length as signed ints and its offset, size, checksum
/// and capacity as unsigned ints.
/// </summary>
internal sealed class RecordLayout {
    private int position;

    private int length;

    /// <summary>
    /// No setter checks these values against each other, e.g. a size above the capacity is stored
    /// as given, so callers must keep them consistent.
    /// </summary>
    private uint offset;

    private uint size;

    private uint checksum;

    private uint capacity;

    public RecordLayout() {
    }

    public int GetPosition() {
        return position;
    }

    public void SetPosition(int value) {
        position = value;
    }

    public int GetLength() {
        return length;
    }

    public void SetLength(int value) {
        length = value;
    }

    public uint GetOffset() {
        return offset;
    }

    public void SetOffset(uint value) {
        offset = value;
    }

    public uint GetSize() {
        return size;
    }

    public void SetSize(uint value) {
        size = value;
    }

    public uint GetChecksum() {
        return checksum;
    }

    public void SetChecksum(uint value) {
        checksum = value;
    }

    public uint GetCapacity() {
        return capacity;
    }

    public void SetCapacity(uint value) {
        capacity = value;
    }
}
