using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal sealed class IntStringMap : FontMap
{
    public IntStringMap(
            System.Collections.Generic.IReadOnlyDictionary<int, string> entries)
    {
        // Entries are added in the dictionary's enumeration order; the dictionary guarantees
        // unique keys.
        foreach (var d in entries)
        {
            Add(d.Key, d.Value);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetTitle()
    {
        return ResourceStrings.GetString(984680079);
    }
}
