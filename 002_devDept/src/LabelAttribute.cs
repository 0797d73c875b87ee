/*
 * Attribute carrying one non-localized text label; it may be applied repeatedly to assemblies,
 * properties and fields.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class LabelAttribute : Attribute
{
    public LabelAttribute([NonLocalized] string label)
    {
        Label = label;
    }

    [NonLocalized]
    public string Label { get; private set; }
}
