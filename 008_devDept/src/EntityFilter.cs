using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class EntityFilter
{
    private readonly IReadOnlyDictionary<NodeKey, DescriptorBase> _entries;
    private readonly ValueDictionary _document;
    private readonly Transform _context;
    private readonly bool _filtered;
    private readonly IReadOnlyList<DescriptorBase> _items;

    #region Constructors and Destructors

    internal EntityFilter(ValueDictionary document, Transform context, bool filtered, IReadOnlyDictionary<NodeKey, DescriptorBase> entries)
    {
        _document = document ?? throw new ArgumentNullException(paramName: ResourceStrings.GetString(984740051));
        _context = context;
        _filtered = filtered;
        _entries = entries ?? throw new ArgumentNullException(
                                                    paramName: ResourceStrings.GetString(984740036));

        // Takes a snapshot of the values when the filter is constructed, so later changes to the
        // dictionary do not appear in GetItems.
        _items = entries.Values.ToList();
    }

    #endregion

    #region Property Methods

    [PreserveAttribute]
    public ValueDictionary Document => _document;

    #endregion

    #region Methods

    public Transform GetContext()
    {
        return _context;
    }

    public bool IsFiltered()
    {
        return _filtered;
    }

    public IReadOnlyList<DescriptorBase> GetItems()
    {
        return _items;
    }

    /// <summary>
    /// Indexes are 1-based, so zero or negative values throw. An item is yielded when its own first
    /// index matches, or when it is a Container with a child whose first index matches; each item
    /// is yielded at most once.
    /// </summary>
    public IEnumerable<DescriptorBase> FindByIndex(int index)
    {
        if (index <= 0)
        {
            throw new ArgumentOutOfRangeException(
                paramName: ResourceStrings.GetString(984739856), 
                message: string.Format(ResourceStrings.GetString(984739843), index));
        }

        foreach (var item in GetItems())
        {
            if (item.GetFirstIndex() == index)
            {
                yield return item;
            }
            else if (item is Container container && container.glv().Any(predicate: child => child.GetFirstIndex() == index))
            {
                yield return item;
            }
        }
    }

    public override string ToString()
    {
        return Document.ToString();
    }

    #endregion
}
