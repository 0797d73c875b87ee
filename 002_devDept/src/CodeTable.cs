using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class CodeTable : IStringTable
{
    #region fields
    /// <summary>
    /// Entries of the table, by code.
    /// </summary>
    protected readonly IReadOnlyDictionary<int, (int numNodes, string name)> entries;

    private readonly bool IsNotEmpty;

    #endregion

    #region constructors

    /// <summary>
    /// Constructor of CodeTable.
    /// </summary>
    /// <param name="elementTypes">Code, number and name of each entry.</param>
    protected CodeTable(IReadOnlyList<(int elementTypeNum, int maxNumberOfNodes, string name)> elementTypes)
    {
        if (elementTypes == null)
        {
            throw new ArgumentNullException(nameof(elementTypes));
        }

        // Code 0 is always present, so lookups of 0 succeed and GetIndexOf's 0 fallback can't be
        // told apart from a real match on this entry.
        Dictionary<int, (int numNodes, string name)> temp = new Dictionary<int, (int, string)>()
            {
                { 0, (0, "whatever") }
            };
        foreach (var item in elementTypes)
        {
            // A repeated code overwrites the earlier entry, so the last one wins.
            temp[item.elementTypeNum] = (item.maxNumberOfNodes, item.name);
        }
        this.entries = temp;
        this.IsNotEmpty = elementTypes.Count > 0;
    }

    #endregion constructors

    #region Properties

    public bool IsAvailable()
    {
        // This field is set in the constructor from whether any element types were given.
        return IsNotEmpty;
    }

    #endregion Properties

    #region Methods
    /// <summary>
    /// Returns the name stored for the given code.
    /// </summary>
    /// <param name="elVal">Code of the entry.</param>
    /// <returns>name of the entry.</returns>
    public virtual string GetFontName(int elVal)
    {
        // An unknown code throws KeyNotFoundException; GetGlyphIndex is the variant that does not
        // throw.
        var item = entries[elVal];
        return item.name;
    }

    /// <summary>
    /// Returns the name of the single entry with the given number.
    /// </summary>
    /// <param name="maxNodes">The number stored in the entry.</param>
    /// <returns></returns>
    public virtual string GetFamilyName(int maxNodes)
    {
        // Single throws when no entry or more than one entry has this number, and the seeded entry
        // 0 already uses number 0.
        var entry = entries.Single(p => p.Value.numNodes == maxNodes);
        return entry.Value.name;
    }

    /// <summary>
    /// Returns the number stored for the given code, or 0 if the code is unknown.
    /// </summary>
    /// <param name="elVal">Code of the entry.</param>
    /// <returns>number stored in the entry</returns>
    public virtual int GetGlyphIndex(int elVal)
    {
        // On a miss the out value is the default tuple, so the result is 0.
        entries.TryGetValue(elVal, out var item);
        return item.numNodes;
    }

    /// <summary>
    /// Returns the code of the first entry with the given name, or 0 if there is none.
    /// </summary>
    public int GetIndexOf(string name)
    {
        // Dictionary order is not guaranteed, so "first" is only well defined when names are
        // unique.
        foreach (KeyValuePair<int, (int numNodes, string name)> entry in entries)
        {
            if (string.Equals(entry.Value.name, name, StringComparison.Ordinal))
            {
                return entry.Key;
            }
        }
        return 0;
    }
    #endregion
}
