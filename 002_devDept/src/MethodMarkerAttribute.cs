using System;

/// <summary>
/// Marker attribute for methods.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute : Attribute
{
}
