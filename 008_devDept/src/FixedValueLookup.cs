/*
 * A DataProvider that stores one integer and always reports itself enabled. The label, name and
 * code lookups all throw NotSupportedException.
 */
using System;

internal sealed class FixedValueLookup : DataProvider
{
    private readonly int value;
    private readonly bool isEnabled = true;

    public FixedValueLookup(int a)
    {
        this.value = a;
    }

    public bool GetIsEnabled()
    {
        return isEnabled;
    }

    public string GetLabel(int a)
    {
        throw new NotSupportedException(ResourceStrings.GetString(984693074));
    }

    public string GetName(int a)
    {
        throw new NotSupportedException(ResourceStrings.GetString(984693074));
    }

    public int GetCode(int a)
    {
        throw new NotSupportedException(ResourceStrings.GetString(984693074));
    }

    /// <summary>
    /// Every string, null included, maps to index 0.
    /// </summary>
    public int GetIndex(string a)
    {
        return 0;
    }
}
