using System;

/// <summary>
/// Marker attribute for methods; it carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute : Attribute
{
    public MethodTagAttribute()
    {
    }
}
