/*
 * Holds a list of doubles exposed through GetValues; the constructor sets it to null and then
 * calls Load with its string.
 */
using System;
using System.Collections.Generic;

internal sealed class NumericSeries : CachedNode
{
    private List<Double> values;
    internal NumericSeries(String a)
    {
        values = null;
        Load(a);
    }
    internal List<Double> GetValues()
    {
        return values;
    }
    internal void Load(String a)
    {
        return;
    }
}
