/// <summary>
/// Data-less attribute that may be placed only on methods.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute : System.Attribute
{
    public MethodMarkerAttribute()
    {
    }
}
