/*
 * Element2 built from fields of a ConfigRecord and a Hashtable, whose list of doubles a.ffp fills.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ValueList : Element2
{
    private List<double> values;

    internal ValueList(ConfigRecord a, Hashtable b) : base(a.ffa, a.fez, string.Empty, b)
    {
        this.values = new List<double>();
        a.ffp(0, ref this.values);
    }
}
