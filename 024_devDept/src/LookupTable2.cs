/*
 * Maps integer keys to a code and name pair built once from the supplied items, then answers
 * lookups by key, by code or by exact name.
 */
using System.Collections.Generic;
using System.Linq;

internal abstract class LookupTable2 : IResourceLookup2
{
    #region Protected fields

    protected readonly IReadOnlyDictionary<int, (int Code, string Name)> entries;

    #endregion

    #region Private fields

    private readonly bool loaded;

    #endregion

    #region Protected constructors

    protected LookupTable2(IReadOnlyList<(int Key, int Code, string Name)> items)
    {
        if (items == null)
        {
            throw new System.ArgumentNullException(nameof(items));
        }

        var table = new Dictionary<int, (int, string)>()
        {
            // Key 0 is seeded with code 0 and an empty name, so key 0 always resolves; an item
            // with key 0 replaces this entry.
            [ 0 ] = (0, "")
        };

        foreach (var item in items)
        {
            // A repeated key keeps the code and name of its last item.
            table[item.Key] = (item.Code, item.Name);
        }

        entries = table;
        loaded = true;
    }
    #endregion

    #region Methods

    public bool IsLoaded() => loaded;

    public virtual string GetName(int key) => entries[key].Name;

    /// <summary>
    /// Single throws when no entry, or more than one, has the code; code 0 also matches the seeded
    /// entry, so it throws if an item under another key uses code 0.
    /// </summary>
    public virtual string GetLabel(int code) => entries.Single(entry => entry.Value.Code == code).Value.Name;

    public virtual int GetSortOrder(int key)
    {
        if (entries.TryGetValue(key, out var entry))
        {
            return entry.Code;
        }

        // An unknown key gives 0 here, while GetName throws for it.
        return 0;
    }

    public int IndexOf(string name)
    {
        foreach (var entry in entries)
        {
            if (string.Equals(entry.Value.Name, name, System.StringComparison.Ordinal))
            {
                return entry.Key;
            }
        }

        // An unmatched name gives 0, the same key as the seeded entry.
        return 0;
    }

    #endregion
}
