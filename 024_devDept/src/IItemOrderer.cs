/// <summary>
/// Contract that turns a sequence of data items into a read-only list of item records.
/// </summary>
internal interface IItemOrderer
{
    System.Collections.Generic.IReadOnlyList<ItemRecord> OrderItems(System.Collections.Generic.IEnumerable<DataItem> items);
}
