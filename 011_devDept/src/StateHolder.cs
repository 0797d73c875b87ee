/// <summary>
/// Stores counters, a CursorNode bucket array, an EntryTable created with each instance, and a
/// private owner link that get_Owner and set_Owner read and replace without checks.
/// </summary>
internal sealed class StateHolder
{
    private SlotTableState owner;

    public ushort Revision;

    public uint Checksum;

    public uint Capacity;

    public uint Generation;

    public CursorNode[] Buckets;

    public EntryTable Table = new EntryTable();

    [System.Runtime.CompilerServices.SpecialName]
    public SlotTableState get_Owner()
    {
        return owner;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Owner(SlotTableState value)
    {
        owner = value;
    }
}
