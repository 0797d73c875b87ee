/// <summary>
/// Attribute for constructors, methods, properties and delegates that carries a single string. The
/// string is fixed by the constructor, and the private setter keeps it from being changed
/// afterwards.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Delegate)]
internal sealed class LabelAttribute3 : System.Attribute {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string value;
    public LabelAttribute3([PreserveAttribute] string value) {
        Value = value;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [PreserveAttribute]
    public string Value {
        get {
            return value;
        }
        private set {
            this.value = value;
        }
    }
}
