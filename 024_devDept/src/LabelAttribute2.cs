using System;

/// <summary>
/// Attaches a display label to a property, field or parameter.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
internal sealed class LabelAttribute2 : Attribute
{
    public LabelAttribute2([BindingAttribute2] string label)
    {
        Label = label;
    }

    [BindingAttribute2]
    public string Label { get; private set; }
}
