using System.Collections.Generic;

/// <summary>
/// Font map that keeps a name for each character code
/// </summary>
internal abstract class GlyphNameTable : FontMap
{
    #region Private

    /// <summary>
    /// Initial capacity of 250 sized for a single-byte code range; more entries still grow the
    /// dictionary.
    /// </summary>
    private readonly Dictionary<int, string> _names = new Dictionary<int, string>( 250);
    private readonly string _title = ResourceStrings.GetString(984682346);

    #endregion Private

    #region Protected Methods

    protected GlyphNameTable() { }

    #endregion Protected Methods

    #region Public Methods

    public override string GetTitle()
    {
        return _title;
    }

    /// <summary>
    /// An unknown code returns a fixed resource name instead of null.
    /// </summary>
    public override string GetName(int code)
    {
        string name;
        if (!_names.TryGetValue(code, out name))
            return ResourceStrings.GetString(984692743);

        return name;
    }

    /// <summary>
    /// The glyph argument is not used here; the name is stored and then forwarded to Add so both
    /// stay in step.
    /// </summary>
    public void SetName(int code, int glyph, string name)
    {
        _names[code] = name;
        Add(code, name);
    }

    #endregion Public Methods

    /// <summary>
    /// Unlike SetName, the name is derived from the glyph number rather than supplied by the
    /// caller.
    /// </summary>
    protected void SetNameFromCode(int code, int glyph)
    {
        string name = avw.tpb(glyph);
        _names[code] = name;
        Add(code, name);
    }
}
