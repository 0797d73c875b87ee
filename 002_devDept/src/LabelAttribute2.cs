/*
 * Attribute carrying one label string, usable several times on assemblies, properties and fields.
 * Its setter is private, so the label is fixed by the constructor.
 */
using System;
using System.Diagnostics;

[AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = true)]
internal sealed class LabelAttribute2 : System.Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    /// <summary>
    /// The argument is stored as given, with no check.
    /// </summary>
    public LabelAttribute2([NonLocalized] string a)
    {
        this.Label = a;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [NonLocalized]
    public string Label
    {
        get
        {
            return this.label;
        }
        private set
        {
            this.label = value;
        }
    }
}
