/// <summary>
/// Holds four tagged plane points, two cursor states and two edge slots, along with a stored hash
/// that both GetHashCode and ToString report. Total and Used read the Ids of the first and second
/// records, while GetSubset exposes a slot's cell.
/// </summary>
internal sealed class Contour2 : IElementSource, ICountedItem {
    internal int hashValue;
    internal CursorState[] caps;
    internal TaggedPlanePoint[] records;
    internal Edge3[] slots;
    internal int recordCount;

    /// <summary>
    /// recordCount starts at zero and is kept separately from the fixed record array length of
    /// four.
    /// </summary>
    public Contour2() {
        this.records = new TaggedPlanePoint[4];
        this.recordCount = 0;
        this.caps = new CursorState[2];
        this.slots = new Edge3[2];
    }

    public int Total() {
        return records[0].Id;
    }

    public int Used() {
        return records[1].Id;
    }

    public int Count() {
        return this.recordCount;
    }

    public TaggedPlanePoint GetPoint(int index) {
        return this.records[index];
    }

    /// <summary>
    /// Returns null when the slot's cell Id is -1.
    /// </summary>
    public IIndexedValues GetSubset(int index) {
        if (this.slots[index].Cell.Id != -1)
            return this.slots[index].Cell;
        return null;
    }

    public override int GetHashCode() {
        return this.hashValue;
    }

    public override string ToString() {
        return string.Format(StringResources.GetString(923196638), this.hashValue);
    }
}
