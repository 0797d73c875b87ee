/*
 * Holds a version number, a timestamp and a list of TimedCounter items, which start at zero, zero
 * and empty.
 */
using System.Collections.Generic;

internal sealed class RecordSet
{
    private int version;
    private long timestamp;
    private List<TimedCounter> items;

    public RecordSet()
    {
        this.version = 0;
        this.timestamp = 0L;
        this.items = new List<TimedCounter>();
    }

    public int GetVersion() =>
        this.version;

    public void SetVersion(int a)
    {
        this.version = a;
    }

    public long GetTimestamp() =>
        this.timestamp;

    public void SetTimestamp(long a)
    {
        this.timestamp = a;
    }

    /// <summary>
    /// Returns the live list, so callers add and remove items directly.
    /// </summary>
    public List<TimedCounter> GetItems() =>
        this.items;
}
