/// <summary>
/// Contract that maps a read-only list of item records into a sequence of item records.
/// </summary>
internal interface IItemSequenceMapper
{
    System.Collections.Generic.IEnumerable<ItemRecord> MapItems(System.Collections.Generic.IReadOnlyList<ItemRecord> items);
}
