using System.Collections.Generic;

/// <summary>
/// A font encoding: the glyph name of each character code, filled by the encoding that derives
/// from it.
/// </summary>
internal abstract class FontMap
{
    private readonly Dictionary<int, string> names = new Dictionary<int, string>();

    /// <summary>
    /// The code-to-name entries added so far.
    /// </summary>
    public IReadOnlyDictionary<int, string> GetCodeToNameMap()
    {
        return names;
    }

    /// <summary>
    /// Sets the glyph name of a code; a later name for the same code replaces the earlier one.
    /// </summary>
    protected void Add(int code, string name)
    {
        names[code] = name;
    }

    /// <summary>
    /// The glyph name of a code, or the name of the undefined glyph when the code has none.
    /// </summary>
    public virtual string GetName(int code)
    {
        string name;
        if (!names.TryGetValue(code, out name))
            return ResourceStrings.GetString(984692743);

        return name;
    }

    /// <summary>
    /// The encoding's name.
    /// </summary>
    public abstract string GetTitle();
}
