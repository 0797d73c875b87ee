/// <summary>
/// Data-less attribute that may be placed on methods and on parameters.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
internal sealed class MarkerAttribute : System.Attribute
{
    public MarkerAttribute()
    {
    }
}
