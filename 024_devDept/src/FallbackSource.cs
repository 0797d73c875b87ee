/*
 * Answers resource lookups as a placeholder. It reports itself loaded, maps every name to index 0,
 * and rejects name, label and sort-order queries by index with NotSupportedException.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal sealed class FallbackSource : IResourceLookup2
{
    private readonly int code;
    private readonly bool loaded = true;

    public FallbackSource(int code)
    {
        this.code = code;
    }

    [SpecialName]
    public bool IsLoaded()
    {
        return loaded;
    }

    public string GetName(int index)
    {
        throw new NotSupportedException(StringTable.lha(873862351));
    }

    public string GetLabel(int index)
    {
        throw new NotSupportedException(StringTable.lha(873862351));
    }

    public int GetSortOrder(int index)
    {
        throw new NotSupportedException(StringTable.lha(873862351));
    }

    /// <summary>
    /// Returns 0 for any name, null included, without reading any stored state.
    /// </summary>
    public int IndexOf(string name)
    {
        return 0;
    }
}
