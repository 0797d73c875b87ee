/// <summary>
/// Pairs an integer key and count with a GridVertex payload; the debugger attributes hide the raw
/// fields, and ToString formats payload, count and key through a resource string.
/// </summary>
internal struct KeyedValue
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public GridVertex Payload;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Key;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Count;
    public KeyedValue(int key, int count, GridVertex payload)
    {
        Key = key;
        Payload = payload;
        Count = count;
    }
    public override string ToString()
    {
        return string.Format(StringResources.GetString(922898424), Payload, Count, Key);
    }
}
