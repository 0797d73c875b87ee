using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps an optional symbol. With no symbol, text lookups report false.
/// </summary>
internal sealed class TextCache
{
    [DisplayAttribute]
    private readonly Symbol symbol;

    private readonly bool hasPrefix;

    public TextCache([DisplayAttribute] Symbol symbol)
    {
        this.symbol = symbol;

        // The prefix check runs once, ignores case, and uses the invariant culture. A symbol with
        // a null name counts as having no prefix.
        if (HasSource())
        {
            hasPrefix = symbol.GetName()?.StartsWith(ResourceStrings.GetString(984648366), StringComparison.InvariantCultureIgnoreCase) ?? false;
        }
    }

    public bool HasSource()
    {
        return symbol != null;
    }

    public bool HasPrefix()
    {
        return hasPrefix;
    }

    public bool TryGetText(int code, out string text)
    {
        text = null;

        if (!HasSource())
        {
            return false;
        }

        return symbol.TryMapCode(code, out text);
    }

    public int GetEntryFor(ByteReader reader)
    {
        return symbol.GetCode(reader);
    }
}
