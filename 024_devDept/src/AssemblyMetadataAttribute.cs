/// <summary>
/// Assembly-level attribute that may be applied more than once to one assembly, each instance
/// carrying a single string fixed by its constructor and read back through Value.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyMetadataAttribute : System.Attribute
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string value;

    public AssemblyMetadataAttribute([NonLocalized] string value)
    {
        this.Value = value;
    }

    [NonLocalized]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Value
    {
        get
        {
            return this.value;
        }

        // The setter is private, so Value cannot change after construction.
        private set
        {
            this.value = value;
        }
    }
}
