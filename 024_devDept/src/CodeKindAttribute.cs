/// <summary>
/// Attribute for classes and generic parameters that records a Level and a Mode. Every constructor
/// chains to the two-argument one and fills an omitted value with Default, and the private setters
/// keep both values fixed after construction.
/// </summary>
[System.AttributeUsage(validOn: System.AttributeTargets.Class | System.AttributeTargets.GenericParameter)]
internal sealed class CodeKindAttribute : System.Attribute {
    /// <summary>
    /// These backing fields are hidden from the debugger; callers read them through Kind and Mode.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Level kind;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Mode mode;
    public CodeKindAttribute() : this(Level.Default, global::Mode.Default) { }
    public CodeKindAttribute(Level level) : this(level, global::Mode.Default) { }
    public CodeKindAttribute(Mode targetMode) : this(Level.Default, targetMode) { }
    public CodeKindAttribute(Level level, Mode targetMode) {
        Kind = level;
        Mode = targetMode;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), chu]
    public Level Kind {
        get {
            return kind;
        }
        private set {
            kind = value;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), chu]
    public Mode Mode {
        get {
            return mode;
        }
        private set {
            mode = value;
        }
    }
}
