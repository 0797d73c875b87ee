using System.Collections.Generic;

internal abstract class CodeNameTable : CodeTableBase
{
    /// <summary>
    /// This is the code-to-name map. Codes with no entry resolve to the default name.
    /// </summary>
    private readonly Dictionary<int, string> _names = new Dictionary<int, string>(250);
    private readonly string _tableName = StringTable.lha(873873191);

    protected CodeNameTable()
    {
    }

    public override string GetTableName()
    {
        return _tableName;
    }

    public override string GetName(int code)
    {
        string name;
        if (!_names.TryGetValue(code, out name))
        {
            return StringTable.lha(873862266);
        }
        return name;
    }

    /// <summary>
    /// The name is stored both here and in the base table, so lookups through either one agree. The
    /// glyph argument is not used.
    /// </summary>
    public void SetEntry(int code, int glyph, string name)
    {
        _names[code] = name;
        Add(code, name);
    }

    protected void SetEntryFromCode(int code, int glyph)
    {
        // The name is derived from the glyph number instead of being passed in.
        string name = bfw.uva(glyph);
        _names[code] = name;
        Add(code, name);
    }
}
