/// <summary>
/// Marker attribute with no data, allowed on classes, structs, enums and interfaces.
/// </summary>
[System.AttributeUsage(validOn: System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Interface)]
internal sealed class TypeMarkerAttribute : System.Attribute {
    public TypeMarkerAttribute() { }
}
