/// <summary>
/// A mutable group holding a level, a long timestamp and a list of SegmentEntry items. GetEntries
/// returns the live list, so callers change the entries through it. A new group starts empty with
/// zeros.
/// </summary>
internal sealed class SegmentEntryGroup
{
    private int level;
    private long timestamp;
    private System.Collections.Generic.List<SegmentEntry> entries;
    public SegmentEntryGroup()
    {
        level = 0;
        timestamp = 0;
        entries = new System.Collections.Generic.List<SegmentEntry>();
    }

    public int GetLevel()
    {
        return level;
    }

    public void SetLevel(int value)
    {
        level = value;
    }

    public long GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(long value)
    {
        timestamp = value;
    }

    public System.Collections.Generic.List<SegmentEntry> GetEntries()
    {
        return entries;
    }
}
