internal sealed class DocumentSummaryInfo : ISurfaceKeyAccessor {
    private ChunkData handle;
    public ushort version;
    public string title;
    public string subject;
    public string keywords;
    public string comment;
    public uint createdTicks;
    public uint modifiedTicks;
    public uint flags;
    public ushort widthPx;
    public ushort heightPx;
    public ushort depth;
    public ushort xResolution;
    public ushort yResolution;
    public ushort colorsUsed;
    public ushort colorsImportant;
    public ushort compression;
    public uint imageSize;
    public string profileName;
    public uint profileSize;
    public RequestContext[] children;
    public Frame2 extra;
    public DocumentSummaryInfo() {
    }
    public ChunkData GetHandle() {
        return handle;
    }
    public void SetHandle(ChunkData value) {
        handle = value;
    }
}
