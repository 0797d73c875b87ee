using System.Diagnostics.CodeAnalysis;
/// <summary>
/// Can be applied several times to one method or parameter.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter, AllowMultiple = true)]
sealed class InfoAttribute : System.Attribute {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    string description;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    int code;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    string remarks;
    public InfoAttribute() {
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] [AllowNull] public string Description {
        get {
            return description;
        }
        set {
            description = value;
        }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public int Code {
        get {
            return code;
        }
        set {
            code = value;
        }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] [AllowNull] public string Remarks {
        get {
            return remarks;
        }
        set {
            remarks = value;
        }
    }
}
