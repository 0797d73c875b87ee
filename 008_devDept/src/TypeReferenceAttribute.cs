/// <summary>
/// Marks a class with a Type, and a class may carry several of these. The type is fixed in the
/// constructor and cannot be changed through the private setter. The attribute is itself marked
/// with typeof(System.Attribute).
/// </summary>
[TypeReferenceAttribute(typeof(System.Attribute))]
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
internal sealed class TypeReferenceAttribute : System.Attribute {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Type targetType;
    public TypeReferenceAttribute([PreserveAttribute] System.Type targetType) {
        TargetType = targetType;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [PreserveAttribute]
    public System.Type TargetType {
        get {
            return targetType;
        }
        private set {
            targetType = value;
        }
    }
}
