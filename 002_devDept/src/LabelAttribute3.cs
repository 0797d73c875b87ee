using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class LabelAttribute3 : System.Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    public LabelAttribute3([NonLocalized] string label)
      : base()
    {
        this.Label = label;
    }

    [NonLocalized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label
    {
        get => this.label;
        private set => this.label = value;
    }
}
