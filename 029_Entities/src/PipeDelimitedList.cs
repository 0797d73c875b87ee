/// <summary>
/// A list of strings that can be read from and written to text separated by the pipe (|) character.
/// </summary>
[System.Serializable()]
internal sealed class PipeDelimitedList : ItemCollectionBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool validating;

    public PipeDelimitedList()
    {
        // Validation starts enabled, so every value stored through the base collection's set hook
        // is checked unless a caller turns it off.
        SetValidating(true);
    }

    /// <summary>
    /// Built once per type from message catalog lookups; the numbers are catalog keys and only
    /// stand for strings resolved at type load.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly string[] ShortNames = new string[] { MessageCatalog.GetString(-1628317552), MessageCatalog.GetString(-1628317537) };

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly string[] AllNames = new string[] { MessageCatalog.GetString(-1628317552), MessageCatalog.GetString(-1628356352), MessageCatalog.GetString(-1628359530), MessageCatalog.GetString(-1628317537), MessageCatalog.GetString(-1628313942), MessageCatalog.GetString(-1628317557) };


    /// <summary>
    /// Gets or sets the string at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("IndexerObjectD")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string this[int index]
    {
        get { return this.GetItems()[index] as string ; }
        set { this.GetItems()[index] = value; }
    }


    /// <summary>
    /// Determines whether values are validated when they are stored.
    /// </summary>
    /// <returns>True if validation is enabled.</returns>
    public bool IsValidating()
    {
        return validating;
    }

    
    /// <summary>
    /// Sets whether values are validated when they are stored.
    /// </summary>
    /// <param name="isEnabled">True to enable validation.</param>
    public void SetValidating(bool isEnabled)
    {
        validating = isEnabled;
    }


    /// <summary>
    /// Validates a value.
    /// </summary>
    protected override void OnValueSet(MessageArgs args)
    {
        // A non-string value becomes null here, so the check below receives null rather than the
        // original object.
        string s = args.GetValue() as string;

        // When validation is off, the value is stored without any character check.
        if (IsValidating())
            Validator.EnsureValidUnicodeCharacters(s, true);

        // The base hook runs only after the check, so a value rejected by the check is never
        // passed on.
        base.OnValueSet(args);
    }


    /// <summary>
    /// Adds an item to the <see cref="System.Collections.IList"/>.
    /// </summary>
    /// <param name="value">The object to add to the <see cref="System.Collections.IList"/>.</param>
    public int AddItem(string value)
    {
        return this.GetItems().Add(value);
    }


    /// <summary>
    /// Adds the elements of an array to the end of the <see cref="PipeDelimitedList"/>.
    /// </summary>
    /// <param name="values">The strings to add to the PipeDelimitedList.</param>
    public void AddStrings(string[] values)
    {
        if (values == null)
            return;

        foreach (string value in values)
            AddItem(value);
    }


    /// <summary>
    /// Adds the elements of a string, containing values separated by the pipe (|) character, to the end of the <see cref="PipeDelimitedList"/>.
    /// </summary>
    /// <param name="values">The string containing the values to add.</param>
    public void AddDelimited(string values)
    {
        // Null and empty input add nothing rather than one empty entry.
        if (values == null || values.Length == 0)
            return;

        // Entries keep their surrounding whitespace; only entries that are blank after trimming
        // are skipped. For example, "a| b||" adds "a" and " b".
        string[] values_array = values.Split('|');
        foreach (string str in values_array)
        {
            if (str.Trim().Length != 0)
                this.AddItem(str);
        }
    }

    
    /// <summary>
    /// Adds the elements of a PipeDelimitedList to the end of the <see cref="PipeDelimitedList"/>.
    /// </summary>
    /// <param name="values">The PipeDelimitedList to add to the PipeDelimitedList.</param>
    public void AddStrings(PipeDelimitedList values)
    {
        if (values == null)
            return;

        foreach (string value in values)
            AddItem(value);
    }


    /// <summary>
    /// Inserts an item to the <see cref="System.Collections.IList"/> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="value">The object to insert into the <see cref="System.Collections.IList"/>.</param>
    public void InsertAt(int index, string value)
    {
        this.GetItems().Insert(index, value);
    }


    /// <summary>
    /// Removes the specified item from the <see cref="System.Collections.IList"/>.
    /// </summary>
    /// <param name="value">The object to remove from the <see cref="System.Collections.IList"/>.</param>
    public void RemoveItem(string value)
    {
        this.GetItems().Remove(value);
    }


    /// <summary>
    /// Copies the elements of the <see cref="PipeDelimitedList"/> to an array, starting at a particular array index.
    /// </summary>
    /// <param name="array">The one-dimensional array that is the destination of the elements copied from the PipeDelimitedList.</param>
    /// <param name="index">The zero-based index in the destination array at which copying begins.</param>
    public void CopyItemsTo(string[] array, int index)
    {
        this.GetItems().CopyTo(array, index);
    }


    /// <summary>
    /// Determines the index of a specific item in the <see cref="System.Collections.IList"/>.
    /// </summary>
    /// <param name="value">The object to locate in the <see cref="System.Collections.IList"/>.</param>
    /// <returns>The index of value if found in the list; otherwise, -1.</returns>
    public int IndexOfItem(string value)
    {
        return this.GetItems().IndexOf(value);
    }


    /// <summary>
    /// Determines whether the <see cref="System.Collections.IList"/> contains a specific value.
    /// </summary>
    /// <param name="value">The object to locate in the <see cref="System.Collections.IList"/>.</param>
    /// <returns>true if the Object is found in the <see cref="System.Collections.IList"/>; otherwise, false.</returns>
    public bool ContainsItem(string value)
    {
        return this.GetItems().Contains(value);
    }


    /// <summary>
    /// Returns the list of strings contained in the collection separated using the pipe character (|).
    /// </summary>
    /// <returns>A string with the values separated by the pipe (|) character.</returns>
    public string JoinWithPipes()
    {
        // An empty list yields null, not an empty string, so callers must handle null.
        if(this.Count==0)
            return null;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (string str in this)
        {
            // The pipe is written only between entries. A stored empty string makes no output at
            // the start, so it vanishes on a later parse.
            if (sb.Length > 0)
                sb.Append('|');

            sb.Append(str);
        }
        return sb.ToString();
    }


    /// <summary>
    /// Parses a string of values separated by the pipe (|) character.
    /// </summary>
    /// <param name="source">The string of values to parse.</param>
    /// <returns>A PipeDelimitedList that contains the values in the source that are separated by the pipe (|) character.</returns>
    public static PipeDelimitedList Parse(string source)
    {
        if (source == null || source.Length == 0)
            return null;

        // Unlike AddDelimited, entries here are trimmed before they are stored: " a | b |" gives
        // "a" and "b".
        string[] split = source.Split('|');
        PipeDelimitedList list = new PipeDelimitedList();

        foreach (string str in split)
        {
            string trimmed = str.Trim();

            // Every piece, blank ones included, is checked before the blank test, so an invalid
            // character anywhere makes the whole parse fail.
            Validator.EnsureValidUnicodeCharacters(trimmed, true);

            if (trimmed.Length != 0)
                list.AddItem(trimmed);
        }

        // Input made only of pipes and whitespace returns null rather than an empty list, the same
        // as null or empty input.
        if (list.Count==0)
            return null;

        return list;
    }

    /// <summary>
    /// Converts the value of this instance to its equivalent string representation.
    /// </summary>
    /// <returns>A string that contains the values in the <see cref="PipeDelimitedList"/> that are separated by the pipe (|) character.</returns>
    public override string ToString()
    {
        // Shares the rule of JoinWithPipes, so an empty list gives null, not an empty string.
        return JoinWithPipes();
    }
}
