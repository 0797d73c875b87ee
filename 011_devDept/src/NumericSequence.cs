/*
 * An element that is built from a source token and exposes a list of double values through
 * GetValues.
 */
using System.Collections.Generic;

sealed class NumericSequence : Element2
{
    List<double> values;

    internal NumericSequence(string token)
    {
        values = null;
        SetSource(token);
    }

    internal List<double> GetValues()
    {
        return values;
    }

    internal void SetSource(string buffer)
    {
    }

}
