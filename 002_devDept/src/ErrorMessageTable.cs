/*
 * Maps integer codes to message text and passes each entry on to the base name table through Add.
 * NameOf returns a fixed fallback string for any unknown code. Subclasses fill the table through
 * SetMessage, either with text they supply or with text taken from StringTable2.
 */
using System.Collections.Generic;

abstract class ErrorMessageTable : NameTableBase
{
    readonly Dictionary<int, string> names = new Dictionary<int, string>(250);
    readonly string tableName = StringTable.plg(-908891841);

    protected ErrorMessageTable()
    {
    }

    public override string Describe() => tableName;

    public override string NameOf(int a)
    {
        string b;
        if (!names.TryGetValue(a, out b))
            return StringTable.plg(-908918652);
        return b;
    }

    public void SetMessage(int a, int b, string c)
    {
        // The indexer overwrites any earlier message for the same code instead of throwing, so the
        // last SetMessage wins.
        names[a] = c;

        Add(a, c);
    }

    protected void SetMessage(int a, int b)
    {
        var c = StringTable2.GetEntry(b);
        names[a] = c;

        Add(a, c);
    }
}
