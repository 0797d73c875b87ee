using System;
using System.Collections.Generic;

/// <summary>
/// The constructor registers each entry with the base table through SetEntry.
/// </summary>
internal abstract class EntryListBase : CodeNameTable
{
  private readonly IReadOnlyList<EntryListBase.EntryItem> entries;

  /// <summary>
  /// The list reference is kept as given, not copied. A null list, or a null element, throws
  /// NullReferenceException during the loop. Entries are applied in list order, so any duplicate-Id
  /// handling follows that order.
  /// </summary>
  protected EntryListBase (IReadOnlyList<EntryListBase.EntryItem> items)
  {
    this.entries = items;
    foreach (EntryListBase.EntryItem item in (IEnumerable<EntryListBase.EntryItem>) items)
      this.SetEntry (item.Id(), item.Count(), item.Label());
  }

  /// <summary>
  /// Returns the same list that was passed to the constructor.
  /// </summary>
  public IReadOnlyList<EntryListBase.EntryItem> GetEntries() => this.entries;

  public sealed class EntryItem
  {
    private readonly int id;
    private readonly int count;
    private readonly string label;

    public EntryItem (int id, int count, string label)
    {
      this.id = id;
      this.count = count;
      this.label = label;
    }

    public int Id() => this.id;

    public int Count() => this.count;

    public string Label() => this.label;
  }
}
