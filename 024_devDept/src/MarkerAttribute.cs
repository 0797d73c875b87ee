using System;

/// <summary>
/// Marks a method or property.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
internal sealed class MarkerAttribute : Attribute
{
}
