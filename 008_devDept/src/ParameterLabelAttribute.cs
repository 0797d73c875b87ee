/// <summary>
/// Parameter attribute holding an optional label. The label can only be set through the
/// one-argument constructor, because the setter is private; the parameterless constructor leaves it
/// null.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Parameter)]
internal sealed class ParameterLabelAttribute : System.Attribute
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string label;

    public ParameterLabelAttribute()
    {
    }

    public ParameterLabelAttribute([PreserveAttribute] string a)
    {
        Label = a;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), DisplayAttribute]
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
