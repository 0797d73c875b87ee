/// <summary>
///     A numbered chunk of stored bytes with its offset and capacity.
/// </summary>
internal sealed class StoredChunk : RecordBase
{
    private int number;
    /// <summary>
    /// The array is stored as given, without a copy.
    /// </summary>
    private byte[] payload;
    private long offset;
    /// <summary>
    /// Kept apart from the payload's length. None of the setters check their value against another
    /// field.
    /// </summary>
    private int capacity;

    public StoredChunk()
    {
    }

    public int Number
    {
        get
        {
            return number;
        }
    }

    public void SetNumber(int value)
    {
        number = value;
    }

    public byte[] Payload
    {
        get
        {
            return payload;
        }
    }

    public void SetPayload(byte[] value)
    {
        payload = value;
    }

    public long Offset
    {
        get
        {
            return offset;
        }
    }

    public void SetOffset(long value)
    {
        offset = value;
    }

    public int Capacity()
    {
        return capacity;
    }

    public void SetCapacity(int value)
    {
        capacity = value;
    }
}
