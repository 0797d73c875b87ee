/*
 * Holds the state of a list box form field. The base class receives the flags as an unsigned
 * number along with the name, label, page and bounds. This class keeps the typed flags, options,
 * values, indices and selected index for its accessors.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// List box form field
/// </summary>
internal sealed class ListBoxField : DescriptorBase
{
    private readonly FieldFlags _flags;
    private readonly IReadOnlyList<ChoiceOption> _options;
    private readonly IReadOnlyList<string> _values;
    private readonly IReadOnlyList<int> _indices;
    private readonly int _selectedIndex;

    public ListBoxField(ValueDictionary dictionary, string name, FieldFlags flags, LabelInfo label, IReadOnlyList<ChoiceOption> options, IReadOnlyList<string> values, IReadOnlyList<int> indices, int? selectedIndex, int? pageIndex, PdfRectangle? bounds)
        : base(dictionary, name, (uint)flags, FormFieldKind.ListBox, label, pageIndex, bounds)
    {
        _flags = flags;
        // Options and values must be non-null. The indices list may be null and is stored as
        // given.
        _options = options ?? throw new ArgumentNullException(ResourceStrings.GetString(984740864));
        _values = values ?? throw new ArgumentNullException(ResourceStrings.GetString(984740917));
        _indices = indices;
        // A missing selected index becomes 0, so GetSelectedIndex cannot tell an absent selection
        // from the first entry.
        _selectedIndex = selectedIndex.GetValueOrDefault();
    }

    public FieldFlags GetFlags2()
    {
        return _flags;
    }

    [Preserve]
    public IReadOnlyList<ChoiceOption> Options2
    {
        get { return _options; }
    }

    [Preserve]
    public IReadOnlyList<string> Values
    {
        get { return _values; }
    }

    [Display]
    public IReadOnlyList<int> Indices
    {
        get { return _indices; }
    }

    public int GetSelectedIndex()
    {
        return _selectedIndex;
    }

    /// <summary>
    /// This tests the MultiSelect bit, so it is true whenever MultiSelect is set, even alongside
    /// other flags.
    /// </summary>
    public bool HasMultiSelect()
    {
        return (GetFlags2() & FieldFlags.MultiSelect) == FieldFlags.MultiSelect;
    }
}
