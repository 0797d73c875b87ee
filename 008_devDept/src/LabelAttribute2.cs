/*
 * Attaches a string label, set once through the constructor, to an assembly, property or field;
 * AllowMultiple lets one target carry several labels.
 */
using System;
using System.Diagnostics;

[AttributeUsage(
	AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
	AllowMultiple=true)]
internal sealed class LabelAttribute2 : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;
    
    public LabelAttribute2([Preserve] string name)
    {
        Label = name;
    }

    [Preserve]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label
    {
        get
        {
            return label;
        }

        private set
        {
            label = value;
        }
    }
}
