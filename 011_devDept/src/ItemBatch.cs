/// <summary>
/// Holds a record count, the SizedRecord array and a timestamp, with no logic of its own.
/// </summary>
sealed class ItemBatch
{
    public uint Count;

    public SizedRecord[]
        Items;

    public long Timestamp;
}
