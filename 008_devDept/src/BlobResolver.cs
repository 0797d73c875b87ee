using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class BlobResolver
{
    /// <summary>
    /// The temporary flag picks which table is searched; a string entry is tried before a text
    /// entry, and null is returned when neither exists.
    /// </summary>
    private static byte[] ResolveBytes(ValueDictionary values, ComponentKind kind, bool temporary)
    {
        ComponentTypes type = temporary ? ComponentTypes.tmp : ComponentTypes.tgr;

        StringItem item;

        if (LookupExtensions.TryGetTable(values, type, kind, out item))
        {
            return ByteEncoder.GetBytes(item.GetValue());
        }

        TextItem text;

        if (LookupExtensions.TryGetTable(values, type, kind, out text))
        {
            return Enumerable.ToArray<byte>(text.xvu());
        }

        return null;
    }
}
