/*
 * Attribute that attaches a fixed, non-localized label to a property, field or parameter, set once
 * at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
internal sealed class LabelAttribute2 : Attribute
{
    public LabelAttribute2([NonLocalized] string label)
    {
        Label = label;
    }

    [NonLocalized]
    public string Label { get; private set; }
}
